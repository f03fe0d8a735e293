/*
 * Records the indexes of levels completed in BossMode and marks the achievement reached once the
 * number of distinct indexes meets KilledBossesCount. The set is written as sequenced text both as
 * the server progress and as the CompleteLevels XML attribute, and merging unions the server's
 * indexes into it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

public class KillBossAchievementHandler : AchievementHandlerBase<BossKillAchievement>
{
    override public void OnLevelComplete ()
    {
        // This check comes before the base call, so the base completion handling is skipped
        // entirely when no scenario is running.
        if (EnemySpawner.Instance == null || EnemySpawner.Instance.CurrentLevelScenario == null)
            return;

        base.OnLevelComplete();
        var mode = Global.Instance.CurrentGameMode;

        var count = _completeBossLevels.Count;
        if (mode is BossMode)
            _completeBossLevels.Add (EnemySpawner.Instance.CurrentLevelScenario.LevelIndex);

        // IsDirty is assigned rather than only set, so a completion that adds no new index, such
        // as a repeat or a non-boss level, leaves it false.
        IsDirty = _completeBossLevels.Count > count;
        CheckArrive ();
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
        _completeBossLevels.Clear ();

        string levelsData = node.Attributes ["CompleteLevels"].Value;
        _completeBossLevels.UnionWith (ParseIntSequence (levelsData));
    }//Method

    override public void MergeServerProgress (string progress)
    {
        var count = _completeBossLevels.Count;
        var serverLevels = ParseIntSequence (progress);
        _completeBossLevels.UnionWith (serverLevels);
        // Levels that the server lacks are flagged for upload.
        if (_completeBossLevels.Count > serverLevels.Distinct ().Count ())
            IsServerSynchronized = false;

        // When the server adds nothing new, the goal is left untouched.
        if (count == _completeBossLevels.Count)
            return;

        // For local {1,2} and server "2,5", the union grows to three entries, so the goal is
        // rechecked and the handler is marked unsynchronised.
        CheckArrive ();
        IsServerSynchronized = false;
    }//Method

    override public string ServerProgress
    {
        get
        {
            return CreateSequencedData(_completeBossLevels);
        }
    }//Property

    override public bool HasContent
    {
        get { return true; }
    }//Property

    override public void CheckArrive ()
    {
        // With no profile attached there is no goal to compare, so IsArrived keeps its value.
        if (Profile == null)
            return;

        IsArrived = _completeBossLevels.Count >= Profile.KilledBossesCount;
    }//Method

    private readonly HashSet<int> _completeBossLevels = new HashSet<int> ();
}//Class
