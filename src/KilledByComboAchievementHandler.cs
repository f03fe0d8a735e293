/*
 * Counts instant kills made while at least one buff started by a ComboController is active, and
 * marks the achievement reached once the count meets KillCount. Buff start and stop events
 * maintain the set of active combo buffs, which is emptied at each level start. The kill count
 * persists in a KillCount XML attribute and is synced as a plain number.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class KilledByComboAchievementHandler : AchievementHandlerBase<KilledByComboAchievement>
{
    override public void OnInstantKill (Unit victim)
    {
        base.OnInstantKill (victim);
        // Several overlapping combo buffs still add only one per kill.
        if (!_activeBuffs.Any ())
            return;

        _killCount++;
        IsDirty = true;
        CheckArrive ();
    }//Method

    override public void CheckArrive ()
    {
        IsArrived = _killCount >= Profile.KillCount;
    }//Method

    override public void MergeServerProgress (string progress)
    {
        MergeCounter (progress, ref _killCount);
    }//Method

    override public void OnLevelStarted ()
    {
        base.OnLevelStarted ();
        _activeBuffs.Clear ();
    }//Method

    override public void OnBuffStarted (AbstractBuff buff)
    {
        base.OnBuffStarted (buff);
        // Only combo buffs are tracked, and the HashSet stores a buff once even if its start is
        // reported twice.
        if (buff.BuffStarter is ComboController)
            _activeBuffs.Add (buff);
    }//Method

    override public void OnBuffStopped (AbstractBuff buff)
    {
        base.OnBuffStopped (buff);
        // Removal is attempted for every stopped buff; HashSet.Remove simply returns false for
        // buffs that were never tracked.
        _activeBuffs.Remove (buff);
    }//Method

    override public string ServerProgress
    {
        get { return _killCount.ToString(); }
    }//Property

    override public bool HasContent
    {
        get { return true; }
    }//Property

    public override XmlNode CreateNode (XmlDocument document)
    {
        var node = base.CreateNode (document);

        var attribute = document.CreateAttribute ("KillCount");
        attribute.Value = ServerProgress;
        node.Attributes.Append (attribute);

        return node;
    }//Method

    public override void ReadNode (XmlNode node)
    {
        _killCount = 0;
        base.ReadNode (node);

        string progressValue = node.Attributes ["KillCount"].Value;
        int.TryParse (progressValue, out _killCount);
    }//Method

    private int _killCount = 0;
    private readonly HashSet<AbstractBuff> _activeBuffs = new HashSet<AbstractBuff>();
}//Class
