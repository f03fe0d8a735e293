/*
 * Marks the achievement reached when a single character-team projectile kills KillCount enemies. A
 * dictionary holds the running kill count per projectile, and entries are dropped when the
 * projectile is destroyed; nothing is saved or synced.
 */
using System.Collections.Generic;

public class KilledByProjectileAchievementHandler : AchievementHandlerBase<KilledByProjectileAchievement>
{
    override public string ServerProgress
    {
        get { return string.Empty; }
    }//Property

    override public bool HasContent
    {
        get { return false; }
    }//Property

    override public void MergeServerProgress (string progress)
    {}//Method

    override public void OnEnemyKilled (Unit killer, Unit opponent, Projectile projectile)
    {
        base.OnEnemyKilled (killer, opponent, projectile);
        if (projectile == null || projectile.Team != Unit.Team.Character)
            return;

        var killCount = _killMap.ContainsKey (projectile) ? _killMap [projectile] : 0;
        killCount++;

        // With KillCount 3, a projectile's kills store 1 and then 2, and the third reaches 3 and
        // sets IsArrived without storing the count.
        if (killCount >= Profile.KillCount)
            IsArrived = true;
        else
            _killMap [projectile] = killCount;
    }//Method

    override public void OnInteractiveObjectDestoyed (IInteractiveObject interactiveObject)
    {
        var projectile = interactiveObject as Projectile;
        if (projectile == null || projectile.Team != Unit.Team.Character)
            return;

        // Entries exist only for projectiles that killed at least once without reaching the goal.
        if (!_killMap.ContainsKey (projectile))
            return;
        
        _killMap.Remove (projectile);
    }//Method

    private Dictionary<Projectile, int> _killMap = new Dictionary<Projectile, int> (10);
}//Class
