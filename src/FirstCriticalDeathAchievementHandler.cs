/// <summary>
/// Marks the achievement reached on the first critical death reported to it; CheckArrive does
/// nothing and no progress is stored or synced, so only this event sets the flag.
/// </summary>
public class FirstCriticalDeathAchievementHandler : AchievementHandlerBase<FirstCriticalDeathAchievement>
{
    override public string ServerProgress
    {
        get { return string.Empty; }
    }//Property

    override public bool HasContent
    {
        get { return false; }
    }//Property

    override public void CheckArrive ()
    {}//Method

    override public void OnCriticalDeath ()
    {
        base.OnCriticalDeath ();
        IsArrived = true;
    }//Method

    override public void MergeServerProgress (string progress)
    {}//Method
}//Class
