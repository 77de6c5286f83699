/// <summary>
/// One achievement's state: how far the player has come (stages reached, taps made, ...).
/// </summary>
public class AchievementInfo
{
    public double progress;

    public double GetProgress()
    {
        return progress;
    }
}
