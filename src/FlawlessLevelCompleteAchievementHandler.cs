/*
 * Records the indexes of levels finished with the character's health equal to the scenario's
 * CharacterHealth. It marks the achievement reached once the number of distinct such levels meets
 * FlawlessLevelsCount. The same sequenced text of the index set serves as the server progress and
 * as the CompleteLevels XML attribute, and merging with the server takes the union of both sets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

public class FlawlessLevelCompleteAchievementHandler : AchievementHandlerBase<FlawlessLevelCompleteAchievement>
{
    override public string ServerProgress
    {
        get
        {
            return CreateSequencedData(_completeLevels);
        }
    }//Property

    override public bool HasContent
    {
        get { return true; }
    }//Property

    override public void OnLevelComplete ()
    {
        base.OnLevelComplete ();

        // Without a running spawner or scenario there is no level index or health to compare, so
        // the completion is ignored.
        if (EnemySpawner.Instance == null || EnemySpawner.Instance.CurrentLevelScenario == null)
            return;

        if (Global.Instance.Character.Health != EnemySpawner.Instance.CurrentLevelScenario.CharacterHealth)
            return;

        var count = _completeLevels.Count;
        _completeLevels.Add (EnemySpawner.Instance.CurrentLevelScenario.LevelIndex);
        // Replaying a level already in the set leaves its size unchanged, so the handler is
        // flagged dirty only for a newly added index.
        if (count != _completeLevels.Count)
            IsDirty = true;

        CheckArrive ();
    }//Method

    override public void CheckArrive ()
    {
        IsArrived = _completeLevels.Count >= Profile.FlawlessLevelsCount;
    }//Method

    public override XmlNode CreateNode (XmlDocument document)
    {
        var node = base.CreateNode (document);

        var attribute = document.CreateAttribute ("CompleteLevels");
        attribute.Value = ServerProgress;
        node.Attributes.Append (attribute);

        return node;
    }//Method

    public override void ReadNode (XmlNode node)
    {
        base.ReadNode (node);
        _completeLevels.Clear ();

        string levelsData = node.Attributes ["CompleteLevels"].Value;
        _completeLevels.UnionWith (ParseIntSequence (levelsData));
    }//Method

    override public void MergeServerProgress (string progress)
    {
        var serverLevels = ParseIntSequence (progress);
        var count = serverLevels.Distinct ().Count ();
        _completeLevels.UnionWith (serverLevels);

        // For local {1,2} and server "2,3", the union {1,2,3} has three entries against 2 distinct
        // server values, so the handler is marked unsynchronised.
        if (count != _completeLevels.Count)
            IsServerSynchronized = false;

        CheckArrive ();
    }//Method

    private readonly HashSet<int> _completeLevels = new HashSet<int> ();
}//Class
