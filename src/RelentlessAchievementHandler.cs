/*
 * Tracks level starts that follow a lost game and marks the achievement reached once that count
 * meets RestartCount. Being killed sets a lost flag, completing a level clears it, and each level
 * start while the flag is set adds one to the count, which is never reset. The count and flag
 * travel together as a two-value sequence, used both for server progress and for the Progress XML
 * attribute.
 */
using System;
using System.Xml;

public class RelentlessAchievementHandler : AchievementHandlerBase<RelentlessAchievement>
{
    override public bool HasContent
    {
        get { return true; }
    }//Property

    override public void MergeServerProgress (string progress)
    {
        if (string.IsNullOrEmpty(progress))
            return;

        var parsedValues = ParseIntSequence(progress);
        if (parsedValues.Count < 2)
            return;

        // The lost flag is taken from the server before the counts are compared, so it is replaced
        // even when the local count is kept.
        _isLastGameHasBeenLosed = parsedValues[1] != 0;

        // Like the counters elsewhere, this keeps the larger value. For example, local 5 and
        // server 3 gives 5.
        if (_restartedCount >= parsedValues[0])
            return;

        _restartedCount = parsedValues[0];
        CheckArrive();
    }//Method

    override public string ServerProgress
    {
        get 
        { 
            // For a count of 4 after a loss this produces the sequence 4, 1.
            return CreateSequencedData(
                new int[2] { _restartedCount, _isLastGameHasBeenLosed ? 1 : 0}); 
        }//Getter
    }//Property

    override public void CheckArrive ()
    {
        // With the flag clear the goal is not re-evaluated, so IsArrived keeps its value.
        if (!_isLastGameHasBeenLosed)
            return;

        IsArrived = _restartedCount >= Profile.RestartCount;
    }//Method

    override public void OnLevelStarted ()
    {
        if (!_isLastGameHasBeenLosed)
            return;

        _restartedCount++;
        CheckArrive();
    }//Method

    override public void OnLevelComplete ()
    {
        _isLastGameHasBeenLosed = false;
    }//Method

    override public void OnCharacterKilled ()
    {
        _isLastGameHasBeenLosed = true;
    }//Method

    public override XmlNode CreateNode (XmlDocument document)
    {
        var node = base.CreateNode (document);

        var attribute = document.CreateAttribute ("Progress");
        attribute.Value = ServerProgress;
        node.Attributes.Append (attribute);

        return node;
    }//Method

    public override void ReadNode (XmlNode node)
    {
        _restartedCount = 0;
        _isLastGameHasBeenLosed = false;

        base.ReadNode(node);

        var attribute = node.Attributes ["Progress"];
        if (attribute == null)
            return;

        var parsedValues = ParseIntSequence(attribute.Value);
        if (parsedValues.Count >= 2)
        {
            _restartedCount = parsedValues[0];
            _isLastGameHasBeenLosed = parsedValues[1] != 0;
        }//if
    }//Method

    private int _restartedCount;
    private bool _isLastGameHasBeenLosed;
}//Class
