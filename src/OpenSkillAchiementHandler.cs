/*
 * Collects the server ids of skills granted by completed level scenarios and marks the achievement
 * reached once the number of distinct ids meets SkillCount. The id set is written as sequenced
 * text both as the server progress and as the OppenedSkills XML attribute. Merging unions the
 * server's ids into the set and flags the handler unsynchronised when either side held ids the
 * other lacked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

public class OpenSkillAchiementHandler : AchievementHandlerBase<OpenSkillAchiement>
{
    override public XmlNode CreateNode (XmlDocument document)
    {
        var node = base.CreateNode (document);

        var attribute = document.CreateAttribute ("OppenedSkills");
        attribute.Value = ServerProgress;
        node.Attributes.Append (attribute);

        return node;
    }//Method

    override public void ReadNode (XmlNode node)
    {
        base.ReadNode (node);
        _oppenedSkills.Clear ();

        string productsData = node.Attributes ["OppenedSkills"].Value;
        _oppenedSkills.UnionWith (ParseIntSequence (productsData));
    }//Method

    override public void MergeServerProgress (string progress)
    {
        var count = _oppenedSkills.Count;
        var serverSkills = ParseIntSequence (progress);
        _oppenedSkills.UnionWith (serverSkills);
        // Skills that the server lacks are flagged for upload.
        if (_oppenedSkills.Count > serverSkills.Distinct ().Count ())
            IsServerSynchronized = false;

        // When the server brings no new ids there is nothing new to test against the goal.
        if (count == _oppenedSkills.Count)
            return;

        IsServerSynchronized = false;
        CheckArrive ();
    }//Method

    override public string ServerProgress
    {
        get { return CreateSequencedData (_oppenedSkills); }
    }//Property

    override public bool HasContent
    {
        get { return true; }
    }//Property

    override public void OnLevelComplete ()
    {
        base.OnLevelComplete ();
        var skills = EnemySpawner.Instance.CurrentLevelScenario.CompleteLevelSkills;
        // Levels that grant no skills leave both the set and the dirty flag untouched.
        if (skills == null || !skills.Any ())
            return;

        var skillIds = skills.Select (x => x.ServerId);

        var count = _oppenedSkills.Count;
        foreach (var id in skillIds)
            _oppenedSkills.Add (id);

        // IsDirty is assigned, so completing a level whose skills are all already known sets it to
        // false.
        IsDirty = count < _oppenedSkills.Count;
        CheckArrive ();
    }//Method

    override public void CheckArrive ()
    {
        IsArrived = _oppenedSkills.Count >= Profile.SkillCount;
    }//Method

    private readonly HashSet<int> _oppenedSkills = new HashSet<int>();
}//Class
