using UnityEngine;

/// <summary>
/// Formats (locally localized) time on screen to display COUNTDOWN_SECONDS, when render is called
/// </summary>
public class CountdownTimeUIController : TimeUIController
{
    protected override void Render()
    {
        // This shows the whole seconds left until GAME_END_SECONDS.
        timeText.text = TimeFormat(gameManager.GAME_END_SECONDS - (int) Mathf.Floor(gameManager.GetGameSeconds()));
    }
}
