using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// A star to be filled in endless mode, becomes filled once the game time passes its threshold
/// </summary>
public class EndlessScoreStarsUIController : UIController
{
    public int threshold;
    public Sprite filledSprite;
    private bool setFilled = false;
        
    // Update is called once per frame
    void Update()
    {
        // The sprite is filled once, the first time the game seconds go past the threshold.
        if (!setFilled && gameManager.GetGameSeconds() > threshold)
        {
            gameObject.GetComponent<Image>().sprite = filledSprite;
            setFilled = true;
        }
    }
}
