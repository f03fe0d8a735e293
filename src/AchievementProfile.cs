/*
 * Defines data assets, one subclass per achievement kind, that carry an achievement's identifiers
 * and goal values and build the matching handler. A caller asks a profile for
 * CreateAndInitHandler. That method makes the concrete handler through the overridden
 * CreateHandler and passes the profile itself to Init, so the handler can read its goal values
 * through Profile. The goal fields are plain public values set on the asset, and the handlers
 * compare their own counters against them.
 */
using UnityEngine;

/// <summary>
/// Deriving from ScriptableObject lets each achievement's settings live as a Unity asset rather
/// than on a scene object.
/// </summary>
public abstract class AchievementProfileBase : ScriptableObject
{
    public int Id;
    public string GoogleId;

    /// <summary>
    /// Returns null without calling Init when the subclass supplies no handler; otherwise the
    /// handler is initialised with this profile before it is returned, so callers of this method
    /// get only initialised handlers.
    /// </summary>
    public IAchievementHandler CreateAndInitHandler ()
    {
        var handler = CreateHandler ();
        if (handler == null)
            return null;

        handler.Init (this);
        return handler;
    }//Method

    /// <summary>
    /// Each shown subclass returns a new handler instance per call, so every call yields separate
    /// progress state.
    /// </summary>
    public abstract IAchievementHandler CreateHandler ();
}//Class

public class BlindFuryAchievement : AchievementProfileBase
{
    public int MissCount;
    public override IAchievementHandler CreateHandler ()
    {
        return new BlindFuryAchievementHandler ();
    }
}//Class

public class BossKillAchievement : AchievementProfileBase
{
    /// <summary>
    /// Number of distinct boss-mode level indexes the handler must record.
    /// </summary>
    public int KilledBossesCount;

    override public IAchievementHandler CreateHandler ()
    {
        return new KillBossAchievementHandler();
    }//Method
}//Class

public class CharacterKilledAchievement : AchievementProfileBase
{
    public int LoseCount;

    override public IAchievementHandler CreateHandler ()
    {
        return new CharacterKilledAchievementHandler ();
    }//Method
}//Class
    
public class CompleteThunderStormWithMissAchievement : AchievementProfileBase
{
    public int MissCount;

    override public IAchievementHandler CreateHandler ()
    {
        return new CompleteThunderStormWithMissAchievementHandler ();
    }//Method
}//Class

public class CriticalDeathAchievement : AchievementProfileBase
{
    public int CriticalDeathsCount;

    override public IAchievementHandler CreateHandler ()
    {
        return new CriticalDeathAchievementHandler ();
    }//Method
}//Class

public class EnemyKilledByWeaponAchievement : AchievementProfileBase
{
    public int KilledEnemiesCount;

    override public IAchievementHandler CreateHandler ()
    {
        return new EnemyKilledByWeaponAchievementHandler();
    }//Method
}//Class

public class EnemyKilledWithoutWeaponAchievement : AchievementProfileBase
{
    public int KillCount;
    /// <summary>
    /// Maximum span, in the units of the character's LastHitTime, between the first and last of
    /// KillCount weaponless kills.
    /// </summary>
    public float KillDuration;

    override public IAchievementHandler CreateHandler ()
    {
        return new EnemyKilledWithoutWeaponAchievementHandler ();
    }//Method
}//Class

public class FirstCriticalDeathAchievement : AchievementProfileBase
{
    override public IAchievementHandler CreateHandler ()
    {
        return new FirstCriticalDeathAchievementHandler ();
    }//Method
}//Class

public class FirstDefenderLevelCompleteAchievement : AchievementProfileBase
{
    override public IAchievementHandler CreateHandler ()
    {
        return new FirstDefenderLevelCompleteAchievementHandler();
    }//Method
}//Class

public class FlawlessLevelCompleteAchievement : AchievementProfileBase
{
    public int FlawlessLevelsCount;

    override public IAchievementHandler CreateHandler ()
    {
        return new FlawlessLevelCompleteAchievementHandler ();
    }//Method
}//Class

public class ForcedVengeanceAchievement : AchievementProfileBase
{
    /// <summary>
    /// Compared for exact equality with the character's health at level completion, not used as a
    /// minimum.
    /// </summary>
    public int Health;

    override public IAchievementHandler CreateHandler ()
    {
        return new ForcedVengeanceAchievementHandler ();
    }//Method
}//Class

public class KilledByComboAchievement : AchievementProfileBase
{
    public int KillCount;

    override public IAchievementHandler CreateHandler ()
    {
        return new KilledByComboAchievementHandler ();
    }//Method
}//Class

public class KilledByOneSkillAchievement : AchievementProfileBase
{
    public int KillCount;

    override public IAchievementHandler CreateHandler ()
    {
        return new KilledByOneSkillAchievementHandler ();
    }//Method
}//Class

public class KilledByProjectileAchievement : AchievementProfileBase
{
    /// <summary>
    /// Kills needed from a single projectile; counts from different projectiles do not add up.
    /// </summary>
    public int KillCount;

    override public IAchievementHandler CreateHandler ()
    {
        return new KilledByProjectileAchievementHandler ();
    }//Method
}//Class
