using TMPro;
using UnityEngine;

/// <summary>
/// A UIController that shows a time in its TextMeshProUGUI.
/// </summary>
public class TimeUIController : UIController
{
    protected TextMeshProUGUI timeText;

    protected void Start()
    {
        base.Start();
        timeText = GetComponentInChildren<TextMeshProUGUI>();
    }

    // 125 seconds is shown as "2:05".
    protected string TimeFormat(int seconds)
    {
        return (seconds / 60) + ":" + (seconds % 60).ToString().PadLeft(2, '0');
    }
}
