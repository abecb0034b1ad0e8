/*
 * Shows the saved endless-mode best time and raises and saves it whenever the current run's whole
 * seconds pass it, so once a record is being set the label follows the live time.
 */
using FMODUnity;
using UnityEngine;

public class EndlessHighScoreController : UIController
{
    protected TMPro.TextMeshProUGUI timeText;
    protected int highscore;

    void Start()
    {
        base.Start();
        timeText = GetComponentInChildren<TMPro.TextMeshProUGUI>();
      
        highscore = PlayerPrefs.GetInt(PlayerPrefsKeys.ENDLESS_HIGH_SCORE, 0);


    }

    protected override void Render()
    {
        int seconds = (int)Mathf.Floor(gameManager.GetGameSeconds());

        if (seconds > highscore) {
            highscore = seconds;
            PlayerPrefs.SetInt(PlayerPrefsKeys.ENDLESS_HIGH_SCORE, highscore);
            Debug.Log("setting highscore: " + highscore);
        }

        timeText.text = TimeFormat(highscore);
    }


    protected string TimeFormat(int seconds)
    {
        // Whole minutes, then leftover seconds padded to two digits: 125 gives "2:05".
        return "" + (int)Mathf.Floor(seconds / 60) + ":" + (seconds % 60).ToString().PadLeft(2, '0');
    }
}
