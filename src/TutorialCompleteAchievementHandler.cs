/// <summary>
/// Marks the achievement reached when the tutorial-complete event arrives; there is no counter, so
/// nothing is stored or sent as server progress.
/// </summary>
public class TutorialCompleteAchievementHandler : AchievementHandlerBase<TutorialCompleteAchievement>
{
    override public string ServerProgress
    {
        get { return string.Empty; }
    }//Property

    override public bool HasContent
    {
        get { return false; }
    }//Property

    override public void OnTutorialComplete ()
    {
        base.OnTutorialComplete();
        IsArrived = true;
    }//Method

    override public void MergeServerProgress (string progress)
    {}//Method
}//Class
