/// <summary>
/// Counts the character's misses within one level. When a level completes in Thunderstorm mode, it
/// marks the achievement reached if that level had at least the profile's MissCount misses. The
/// count resets at each level start and is not written to server progress, so misses never carry
/// over between levels.
/// </summary>
public class CompleteThunderStormWithMissAchievementHandler : AchievementHandlerBase<CompleteThunderStormWithMissAchievement>
{
    private int _missCount;

    override public void OnLevelStarted ()
    {
        base.OnLevelStarted ();
        _missCount = 0;
    }

    override public void OnCharacterMissed ()
    {
        base.OnCharacterMissed ();
        _missCount++;
    }//Method

    override public void MergeServerProgress (string progress)
    {}

    override public string ServerProgress
    {
        get { return string.Empty; }
    }

    override public bool HasContent
    {
        get { return true; }
    }

    override public void CheckArrive ()
    {
        IsArrived = (Global.Instance.CurrentGameMode is ThunderstormMode) && _missCount >= Profile.MissCount;
    }

    override public void OnLevelComplete ()
    {
        base.OnLevelComplete ();
        CheckArrive();
    }
}
