/*
 * Counts critical deaths across sessions and marks the achievement reached once the count meets
 * the profile's CriticalDeathsCount. Each critical death bumps the counter, flags it dirty for
 * saving and rechecks the goal. The counter is kept in a CriticalDeathsCount XML attribute and
 * exchanged with the server as a plain number.
 */
using System.Linq;
using System.Xml;

public class CriticalDeathAchievementHandler : AchievementHandlerBase<CriticalDeathAchievement>
{
    override public string ServerProgress
    {
        get { return _counter.ToString(); }
    }//Property

    override public bool HasContent
    {
        get { return true; }
    }//Property

    override public void CheckArrive ()
    {
        IsArrived = _counter >= Profile.CriticalDeathsCount;
    }//Method

    override public void OnCriticalDeath ()
    {
        base.OnCriticalDeath ();
        _counter++;
        IsDirty = true;
        CheckArrive ();
    }//Method

    /// <summary>
    /// MergeCounter takes the field by ref, so it can overwrite the local count in place.
    /// </summary>
    override public void MergeServerProgress (string progress)
    {
        MergeCounter (progress, ref _counter);
    }//Method

    public override XmlNode CreateNode (XmlDocument document)
    {
        var node = base.CreateNode (document);

        var attribute = document.CreateAttribute ("CriticalDeathsCount");
        attribute.Value = _counter.ToString ();
        node.Attributes.Append (attribute);

        return node;
    }//Method

    public override void ReadNode (XmlNode node)
    {
        _counter = 0;
        base.ReadNode (node);

        string progressValue = node.Attributes ["CriticalDeathsCount"].Value;
        int.TryParse (progressValue, out _counter);
    }//Method

    private int _counter;
}//Class
