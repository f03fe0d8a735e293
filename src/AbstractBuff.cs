/*
 * Defines the shared contract and global registries for buffs that run as components. Subclasses
 * override the virtual flags to declare how they affect input, camera, enemies, scoring and
 * effects. The static aggregate properties fold those flags across the registries, so other code
 * can ask one question about all buffs at once. AllBuffs holds every registered buff and
 * ExecutedBuffs only the running ones. Flags are read live on each query, so a subclass whose flag
 * depends on its own state changes the aggregate as that state changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class AbstractBuff : MonoBehaviour, IBuff2
{
    /// <summary>
    /// Both lists are static and span every character until items are removed. Any over an empty
    /// list is false and All is true, so with no running buffs nothing is locked and every "All"
    /// permission holds.
    /// </summary>
    public static List<AbstractBuff> ExecutedBuffs = new List<AbstractBuff>();
    public static List<AbstractBuff> AllBuffs = new List<AbstractBuff>();

    public virtual bool LockInput { get { return false; } }
    public virtual bool LockCamera { get { return false; } }
    public virtual bool HasSpecialAnimation { get { return false; } }
    public virtual bool LockEnemies { get { return false; } }
    public virtual bool CalculateKilledUnits { get { return true; } }
    public virtual IBuffStarter BuffStarter { get; set; }
    public virtual bool IsCanKillFlippers { get { return false; } }
    public virtual bool KilledEnemiesDropWeapons { get { return true; } }
    public virtual bool EnemiesCanHit { get { return true; } }
    public virtual bool CanBeParallellyExecuted { get { return false; } }
    public virtual bool CanStartBossFight { get { return true; } }
    public virtual bool IsReadyToExecute { get { return true; } }
    public virtual bool LockOrientation { get { return false; } }
    public virtual bool DestroyOnMissOrHurt { get { return false; } }
    public virtual bool IsReadyToTimeWarp { get { return true; } }
    public virtual bool IsReadyToFovChange { get { return true; } }
    public virtual bool IsReadyToFadeBackground { get { return true; } }

    /// <summary>
    /// Defaults to IsExecuted; subclasses with a separate activation step report that step instead.
    /// </summary>
    public virtual bool IsStarted { get { return IsExecuted; } }
    public bool IsExecuted { get; protected set; }
    public bool IsTimeWarpStarted { get; protected set; }
    public bool IsCameraFovChanged { get; protected set; }
    public bool IsBackgroundFaded { get; set; }
    public bool IsStopped { get; protected set; }

    public static bool HasSpecialAnimationAny { get { return ExecutedBuffs.Any(b => b.HasSpecialAnimation); } }

    public static bool LockInputAny { get { return ExecutedBuffs.Any(b => b.LockInput); } }

    public static bool LockCameraAny { get { return ExecutedBuffs.Any(b => b.LockCamera); } }

    public static bool LockEnemiesAny { get { return ExecutedBuffs.Any(b => b.LockEnemies); } }

    /// <summary>
    /// Unlike the other aggregates this scans AllBuffs, so a buff that is registered but not
    /// executed, or already stopped, can still make it false.
    /// </summary>
    public static bool CalculateKilledUnitsAll { get { return AllBuffs.All(b => b.CalculateKilledUnits); } }

    public static bool IsCanKillFlippersAny { get { return ExecutedBuffs.Any(b => b.IsCanKillFlippers); } }

    public static bool KilledEnemiesDropWeaponsAll { get { return ExecutedBuffs.All(b => b.KilledEnemiesDropWeapons); } }

    public static bool EnemiesCanHitAll { get { return ExecutedBuffs.All(b => b.EnemiesCanHit); } }

    public static bool CanStartBossFightAll { get { return ExecutedBuffs.All(b => b.CanStartBossFight); } }

    public static bool LockOrientationAny { get { return ExecutedBuffs.Any(b => b.LockOrientation); } }

    /// <summary>
    /// Returns the first buff that must run alone, or null. This one looks at all registered buffs,
    /// while ExecutedSequentalBuff looks only at running ones.
    /// </summary>
    public static AbstractBuff AnySequentalBuff { get { return AllBuffs.FirstOrDefault(b => !b.CanBeParallellyExecuted); } }
    public static AbstractBuff ExecutedSequentalBuff { get { return ExecutedBuffs.FirstOrDefault(b => !b.CanBeParallellyExecuted); } }

    public abstract BuffProfile BaseProfile { get; }

    public abstract void Execute();

    public abstract bool Init(BuffProfile buffProfile);

    public abstract bool AcceptAnimation(Unit.MainAnimationState animation);

    public abstract void OnWeaponAggregated(Weapon weapon);

    public abstract void OnWeaponDropped(Weapon weapon);

    public abstract void Stop();

    public abstract void CallDestoy();
}
