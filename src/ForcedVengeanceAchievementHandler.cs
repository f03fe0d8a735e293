/// <summary>
/// Acts only on level completion outside any special game mode, that is with CurrentGameMode null.
/// There it sets IsArrived to whether the character's health exactly equals the profile's Health,
/// and completions in other modes leave the flag as it is.
/// </summary>
public class ForcedVengeanceAchievementHandler : AchievementHandlerBase<ForcedVengeanceAchievement>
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
        base.OnLevelComplete ();

        if (Global.Instance.CurrentGameMode != null)
            return;

        var health = Global.Instance.Character.Health;
        IsArrived = health == Profile.Health;
    }//Method

    override public void MergeServerProgress (string progress)
    {}//Method
}//Class
