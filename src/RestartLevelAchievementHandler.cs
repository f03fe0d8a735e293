/*
 * Counts how often the player breaks off a level and restarts it, marking the achievement reached
 * once the count meets RestartCount. The count is saved as a RestartCount XML attribute and
 * exchanged with the server as a plain number merged through MergeCounter.
 */
using System.Xml;

public class RestartLevelAchievementHandler : AchievementHandlerBase<RestartLevelAchievement>
{
    override public string ServerProgress
    {
        get { return _restartLevelCount.ToString(); }
    }//Property

    override public bool HasContent
    {
        get { return true; }
    }//Property

    override public void OnBreakLevelAndRestart ()
    {
        base.OnBreakLevelAndRestart();

        _restartLevelCount++;
        // Each restart flags both the server copy and the local save as needing an update.
        IsServerSynchronized = false;
        IsDirty = true;
        CheckArrive();
    }//Method

    override public void CheckArrive ()
    {
        IsArrived = _restartLevelCount >= Profile.RestartCount;
    }//Method

    public override XmlNode CreateNode (XmlDocument document)
    {
        var node = base.CreateNode (document);

        var attribute = document.CreateAttribute ("RestartCount");
        attribute.Value = _restartLevelCount.ToString ();
        node.Attributes.Append (attribute);

        return node;
    }//Method

    override public void MergeServerProgress (string progress)
    {
        MergeCounter (progress, ref _restartLevelCount);
    }//Method

    public override void ReadNode (XmlNode node)
    {
        _restartLevelCount = 0;
        base.ReadNode (node);
        string count = node.Attributes ["RestartCount"].Value;
        int.TryParse (count, out _restartLevelCount);
    }//Method

    private int _restartLevelCount;
}//Class
