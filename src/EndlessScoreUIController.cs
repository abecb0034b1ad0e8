/// <summary>
/// Formats the time on screen to be SCORE_SECONDS when render is called
/// </summary>
public class EndlessScoreUIController : ScoreUIController
{
    protected override string FormatText(int score)
    {
        // The score argument is ignored and the whole elapsed seconds are shown instead.
        return gameManager.GetGameSeconds().ToString("F0");
    }
}
