/*
 * Counts instant kills made while the most recently started buff came from a Skill, and marks the
 * achievement reached once the count meets KillCount. The count is synced with the server as a
 * plain number, and the tracked buff is cleared at level start.
 */
using UnityEngine;

public class KilledByOneSkillAchievementHandler : AchievementHandlerBase<KilledByOneSkillAchievement>
{
    override public void OnInstantKill (Unit victim)
    {
        base.OnInstantKill (victim);
        if (_currentBuff == null)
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

    override public string ServerProgress
    {
        get { return _killCount.ToString (); }
    }//Property

    override public bool HasContent
    {
        get { return true; }
    }//Property

    override public void OnLevelStarted ()
    {
        base.OnLevelStarted ();
        _currentBuff = null;
    }//Method

    override public void OnBuffStarted (AbstractBuff buff)
    {
        base.OnBuffStarted (buff);
        // Any buff start replaces the tracked buff, so a non-skill buff starting clears it even
        // while an earlier skill buff is still running.
        _currentBuff = buff.BuffStarter is Skill ? buff : null;
    }//Method

    override public void OnBuffStopped (AbstractBuff buff)
    {
        base.OnBuffStopped (buff);
        // Stopping a buff other than the tracked one leaves the current one in place.
        if (_currentBuff == buff)
            _currentBuff = null;
    }//Method

    private int _killCount;
    private AbstractBuff _currentBuff;
}//Class
