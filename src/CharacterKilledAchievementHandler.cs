/*
 * Counts how often the character is killed and marks the achievement reached once that count meets
 * the profile's LoseCount. Each death flags the handler dirty and rechecks the goal. The count is
 * stored as a LoseCount XML attribute, reported to the server as a plain number and merged back
 * through MergeCounter.
 */
using System.Linq;
using System.Xml;
using UnityEngine;

public class CharacterKilledAchievementHandler : AchievementHandlerBase<CharacterKilledAchievement>
{
    override public void OnCharacterKilled ()
    {
        base.OnCharacterKilled ();
        _loseCount++;
        IsDirty = true;
        CheckArrive ();
    }//Method

    override public void CheckArrive ()
    {
        IsArrived = _loseCount >= Profile.LoseCount;
    }//Method

    override public void MergeServerProgress (string progress)
    {
        MergeCounter (progress, ref _loseCount);
    }//Method

    override public string ServerProgress
    {
        get { return _loseCount.ToString(); }
    }//Property

    override public bool HasContent
    {
        get { return true; }
    }//Property

    public override XmlNode CreateNode (XmlDocument document)
    {
        var node = base.CreateNode (document);

        var attribute = document.CreateAttribute ("LoseCount");
        attribute.Value = _loseCount.ToString ();
        node.Attributes.Append (attribute);

        return node;
    }//Method

    public override void ReadNode (XmlNode node)
    {
        _loseCount = 0;
        base.ReadNode (node);

        string progressValue = node.Attributes ["LoseCount"].Value;
        // If the attribute text is not a valid integer, TryParse leaves the count at 0.
        int.TryParse (progressValue, out _loseCount);
    }//Method

    private int _loseCount;
}//Class
