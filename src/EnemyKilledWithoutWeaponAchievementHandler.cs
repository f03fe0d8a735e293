/*
 * Marks the achievement reached when KillCount kills made without a weapon or projectile fall
 * within KillDuration of each other. Each such kill appends the character's LastHitTime to a queue
 * trimmed to the latest KillCount entries, and the span from first to last is compared with the
 * limit. The queue is cleared at level start, and nothing is saved or synced.
 */
using System.Collections.Generic;

public class EnemyKilledWithoutWeaponAchievementHandler : AchievementHandlerBase<EnemyKilledWithoutWeaponAchievement>
{
    override public string ServerProgress
    {
        get { return string.Empty; }
    }//Property

    override public bool HasContent
    {
        get { return false; }
    }//Property

    override public void OnEnemyKilled (Unit killer, Unit victim, Projectile projectile)
    {
        base.OnEnemyKilled (killer, victim, projectile);
        if (projectile != null)
            return;

        var character = Global.Instance.Character;
        if (character.CurrentWeapon != null)
            return;

        _killMoments.AddLast (character.LastHitTime);
        if (_killMoments.Count < Profile.KillCount)
            return;

        while(_killMoments.Count > Profile.KillCount)
            _killMoments.RemoveFirst ();

        // For KillCount 3 and KillDuration 2, times 1.0, 2.5 and 3.5 span 2.5 and fail; a further
        // kill at 3.9 drops 1.0 and leaves a span of 1.4, which succeeds.
        if (_killMoments.Last.Value - _killMoments.First.Value <= Profile.KillDuration)
            IsArrived = true;
    }//Method

    override public void OnLevelStarted ()
    {
        base.OnLevelStarted ();
        _killMoments.Clear ();
    }//Method

    override public void MergeServerProgress (string progress)
    {}//Method

    readonly LinkedList<float> _killMoments = new LinkedList<float> ();
}//Class
