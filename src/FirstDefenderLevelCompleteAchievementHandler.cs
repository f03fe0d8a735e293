/// <summary>
/// On each level completion sets IsArrived to whether the current game mode is DefenderMode, so
/// completions in other modes assign false; nothing is stored or synced.
/// </summary>
public class FirstDefenderLevelCompleteAchievementHandler : AchievementHandlerBase<FirstDefenderLevelCompleteAchievement>
{
    override public string ServerProgress
    {
        get { return string.Empty; }
    }//Property

    override public bool HasContent
    {
        get { return false; }
    }//Property

    override public void OnLevelComplete ()
    {
        base.OnLevelComplete();
        IsArrived = Global.Instance.CurrentGameMode is DefenderMode;
    }//Method

    override public void MergeServerProgress (string progress)
    {}//Method
}//Class
