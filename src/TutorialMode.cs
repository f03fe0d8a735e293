/// <summary>
/// Tutorial mode that only supplies its mode name key.
/// </summary>
public class TutorialMode : GameModeBase<TutorialModeProfile>
{
    public TutorialMode()
    {
    }

    public override string ModeName
    {
        get
        {
            return "tutorial_mode_name";
        }
    }
}
