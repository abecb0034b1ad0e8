/// <summary>
/// Formats the score on screen when render is called
/// </summary>
public class TimeTrialScoreUIController : ScoreUIController
{
    protected override string FormatText(int score)
    {
        // The score is shown as a bare number.
        return string.Format("{0}", score);   
    }
}
