/*
 * Plays a finishing move on the enemy held by the profile, after teleporting the character to it.
 * If Profile.CriticalDeath is set, a death effect prefab dressed in the enemy's material replaces
 * the hidden enemy; otherwise the enemy plays a special intermediate animation. Unless the random
 * simple-death roll succeeds, Execute also starts a time warp, a camera FOV curve and the critical
 * death UI, and Update ends the buff once that warp reports IsDone. Stop kills the enemy and
 * undoes these changes. A touch can end the buff early through Interrupt, which defers Stop by one
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
 
public class CriticalDeathBuff : BuffBase<CriticalDeathBuffProfile>, IInputListener
{
    /// <summary>
    /// Set only in StopDelayed. Until then LockEnemies and LockInput both report true, so enemies
    /// and input stay locked for the buff's whole life unless a touch interrupted it.
    /// </summary>
    private bool _isStopped;
    /// <summary>
    /// Assigned only when no simple death was rolled; while it is null, Update never ends the buff.
    /// </summary>
    private TimeWarp _timeWarp;
    // Simple death - buff has random chance to be as simple death
    private bool _isSimpleDeath;

    public CriticalDeathBuff()
    {
        
    }

    public override bool LockEnemies
    {
        get { return !_isStopped; }
    }

    public override bool LockInput
    {
        get { return !_isStopped; }
    }

    public override bool HasSpecialAnimation
    {
        get { return true; }
    }

    public override bool IsReadyToTimeWarp
    {
        get { return false; }
    }

    public override bool IsReadyToFovChange
    {
        get { return false; }
    }

    public override bool LockOrientation
    {
        get { return IsExecuted; }
    }

    public Enemy Enemy
    {
        get { return Profile.Enemy; }
    }

    private AnimationCurve TimeWarpCurve
    {
        get
        {
            // This property and the two below read from CriticalDeath when it is set and from
            // InermediateAnimation otherwise, matching the branch Execute takes.
            return Profile.CriticalDeath != null
                ? Profile.CriticalDeath.TimeWarpCurve
                : Profile.InermediateAnimation.TimeWarpCurve;
        }
    }

    private AnimationCurve CameraFovCurve
    {
        get
        {
            return Profile.CriticalDeath != null
                ? Profile.CriticalDeath.CameraFovCurve
                : Profile.InermediateAnimation.CameraFovCurve;
        }
    }

    private bool StopOnTouch
    {
        get
        {
            // A simple death always counts as stop-on-touch, whatever the profile says.
            return _isSimpleDeath ||
                (Profile.CriticalDeath != null
                    ? Profile.CriticalDeath.StopOnTouch
                    : Profile.InermediateAnimation.StopOnTouch);
        }
    }

    public override void Execute()
    {
        // Without an enemy the buff ends at once; base.Execute and the input listener registration
        // are skipped.
        if (Enemy == null)
        {
            Stop();
            CallDestoy();
            return;
        }
        
        // Random.value lies in [0, 1], so a SimpleDeathChance of 0.25 makes about a quarter of
        // executions simple deaths, and a chance of 0 never does.
        _isSimpleDeath = CriticalDeathController.Instance.Profile.SimpleDeathChance > Random.value;
        if (Profile.CriticalDeath != null)
        {
            FxController.ParticleSystemContainer second =
                FxController.Instance.StartEffect(new FxMap.EffectAndTransformInfo()
                {
                    EffectPrefab = Profile.CriticalDeath.DeathEffectPrefab,
                    WarpTarget = TimeWarp.WarpTarget.Enemy
                }, Enemy);

            // The effect copies the enemy's position and scale, turns to a fixed 90° yaw and lives
            // 5 seconds. Its skinned meshes get the enemy's material so it looks like the same
            // enemy.
            second.Effect.transform.position = Enemy.Pos;
            second.Effect.transform.localScale = Enemy.transform.localScale;
            second.Effect.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            second.Timer = 5f;
            Material enemyMaterial = Enemy.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial;
            foreach (SkinnedMeshRenderer meshRenderer in second.Effect.GetComponentsInChildren<SkinnedMeshRenderer>(true))
                meshRenderer.material = enemyMaterial;

            // The real enemy is hidden and its blood pool and death dust suppressed, so only the
            // effect shows the death.
            Enemy.SetVisible(false);
            Enemy.LeaveBloodPool = false;
            Enemy.PlayDustOnDeath = false;
        }
        else
        {
            Enemy.SetAnimation(Unit.MainAnimationState.IntermediateAnimation,
                (int) Profile.InermediateAnimation.SpecialAnimation, false);
                
            // Locking keeps the special animation from being replaced during the time warp; Stop
            // unlocks it before setting the death animation.
            if (!_isSimpleDeath)
                Enemy.LockAnimationChange = true;
        }

        Global.Instance.Character.TeleportToOpponent(Enemy, Profile.CriticalDeath != null
            ? Profile.CriticalDeath.HitDistance
            : Profile.InermediateAnimation.HitDistance);
        
        // Simple death - buff has random chance to be as simple death
        if (!_isSimpleDeath)
        {
            // A runtime TimeWarpProfile combines the chosen curve and stop-on-touch flag with the
            // controller-wide warp factors for character, enemies and particles.
            TimeWarpProfile timeProfile = ScriptableObject.CreateInstance<TimeWarpProfile>();
            timeProfile.WarpCurve = TimeWarpCurve;
            timeProfile.CharacterWarpFactor = CriticalDeathController.Instance.Profile.CharacterWarpFactor;
            timeProfile.EnemiesWarpFactor = CriticalDeathController.Instance.Profile.EnemiesWarpFactor;
            timeProfile.ParticlesWarpFactor = CriticalDeathController.Instance.Profile.ParticlesWarpFactor;
            timeProfile.StopOnTouch = StopOnTouch;
            // The returned warp is kept so Update can poll IsDone.
            _timeWarp = TimeWarpContoller.Instance.StartTimeWarp(timeProfile, true, true);
            CombatCamera.Instance.SetCustomSettings(CameraFovCurve);
            CombatSceneGuiMap.Instance.SetCriticalDeathUI(true);

            if (ThunderstormMode.Instance != null)
                MaterialController2.Instance.CurrentSceneMode = CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.ThunderstormLight; 
        }
        
        AchievementController.Instance.OnCriticalDeath();
        
        // Registering routes OnLeftTouch and OnRightTouch here; Stop removes the listener again.
        Global.Instance.AddInputListener(this);
        Character.OrientTo(Enemy);
        base.Execute();

        // For a simple death the buff ends within this same call, after base.Execute has run.
        if (_isSimpleDeath)
        {
            Stop();
            CallDestoy();
        }
    }

    public override void Update()
    {
        base.Update();

        // Normal end of a non-simple death; Interrupt reaches the same Stop and CallDestoy pair
        // through StopDelayed.
        if (_timeWarp != null && _timeWarp.IsDone)
        {
            Stop();
            CallDestoy();
        }
    }

    /// <summary>
    /// The enemy checks guard the early exit in Execute, where no enemy was given.
    /// </summary>
    public override void Stop()
    {
        CombatSceneGuiMap.Instance.SetFlawlessTimer();
        // Random.Range with ints excludes its maximum, so any index from 0 to Count - 1 may be
        // picked; the DeathAnimations list must not be empty.
        if (Enemy != null && Profile.InermediateAnimation != null)
        {
            List<Unit.DeathType> deathAnims = Profile.InermediateAnimation.DeathAnimations;
            Enemy.LockAnimationChange = false;
            Enemy.SetAnimation(Unit.MainAnimationState.Death,
                (int)deathAnims[Random.Range(0, deathAnims.Count)], false);
        }

        // The kill is credited to Character.
        if (Enemy != null)
            Enemy.InstantKill(Character);

        // Simple death - buff has random chance to be as simple death
        if (!_isSimpleDeath)
        {
            // Only state changed by the non-simple path in Execute is restored here.
            Character.LockAnimationChange = false;
            CombatCamera.Instance.CurrentMode = CombatCamera.CameraMode.Combat;
            CombatSceneGuiMap.Instance.SetCriticalDeathUI(false);

            if (ThunderstormMode.Instance != null)
                MaterialController2.Instance.CurrentSceneMode = CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.ThunderstormDark; 
        }
        
        Global.Instance.RemoveInputListener(this);
        base.Stop();
    }

    public void OnLeftTouch()
    {
        // Both touches behave the same; without StopOnTouch they are ignored and the buff waits
        // for the warp to finish.
        if (StopOnTouch)
            Interrupt();
    }

    public void OnRightTouch()
    {
        if (StopOnTouch)
            Interrupt();
    }

    private void Interrupt()
    {
        // Simple death - buff has random chance to be as simple death
        if (!_isSimpleDeath)
            CombatCamera.Instance.CurrentMode = CombatCamera.CameraMode.Combat;

        // The camera returns to combat mode at once, while Stop runs one frame later from the
        // coroutine.
        StartCoroutine(StopDelayed());
    }

    private IEnumerator StopDelayed()
    {
        yield return null;
        // Flipped before Stop so LockEnemies and LockInput report false from here on.
        _isStopped = true;
        Stop();
        CallDestoy();
    }
}
