/// <summary>
/// Marks the achievement reached when a level is completed in the game mode chosen by the profile's
/// CurrentMode with no character miss. The character's health must also equal the scenario's
/// CharacterHealth. A miss flag is reset at each level start and set by any miss, and nothing is
/// saved or synced.
/// </summary>
public class ModeFlawlessCompleteAchievementHandler : AchievementHandlerBase<ModeFlawlessCompleteAchievement>
{
    override public void OnLevelStarted ()
    {
        base.OnLevelStarted ();
        _isCharacterMissed = false;
    }//Method

    override public void OnCharacterMissed ()
    {
        base.OnCharacterMissed ();
        _isCharacterMissed = true;
    }//Method

    override public void MergeServerProgress (string progress)
    {}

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
        // One miss anywhere in the level rules out the completion before the mode is even checked.
        if (_isCharacterMissed)
            return;

        var isRightGameMode = false;

        switch (Profile.CurrentMode)
        {
            case ModeFlawlessCompleteAchievement.ModeType.MobRound:
                // MobRound is identified by the absence of any special game mode.
                isRightGameMode = Global.Instance.CurrentGameMode == null;
                break;

            case ModeFlawlessCompleteAchievement.ModeType.DefenderMode:
                isRightGameMode = Global.Instance.CurrentGameMode is DefenderMode;
                break;

            case ModeFlawlessCompleteAchievement.ModeType.ThunderStormMode:
                isRightGameMode = Global.Instance.CurrentGameMode is ThunderstormMode;
                break;

            case ModeFlawlessCompleteAchievement.ModeType.TimedMode:
                isRightGameMode = Global.Instance.CurrentGameMode is TimedMode;
                break;

            case ModeFlawlessCompleteAchievement.ModeType.WeaponMode:
                isRightGameMode = Global.Instance.CurrentGameMode is WeaponMode;
                break;
        }//switch

        // A mode value with no case leaves isRightGameMode false, so this handler never sets
        // IsArrived for it.
        if (!isRightGameMode)
            return;

        var health = Global.Instance.Character.Health;
        IsArrived = health == EnemySpawner.Instance.CurrentLevelScenario.CharacterHealth;
    }//Method

    private bool _isCharacterMissed;
}//Class
