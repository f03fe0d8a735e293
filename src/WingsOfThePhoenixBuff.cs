/*
 * Runs a two-phase screen-clearing skill. Execute arms it by showing a flame on the character,
 * playing an activation sound and listening for input. The first left or right touch calls
 * StartSkill, which snapshots the nearby targets, sets the timers and plays the buff animation.
 * From then on, Update drives three countdowns in character time: an animation delay that starts
 * the phoenix effect, an ignition timer that sets the targets burning, and a burning timer that
 * kills everything in range. Stop restores the character, kills whatever is in range, and undoes
 * the material, input and sound changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using UnityEngine;

public class WingsOfThePhoenixBuff : BuffBase<WingsOfThePhoenixProfile>, IInputListener
{
    /// <summary>
    /// Filled by ScanTargets; BurnTargets works on this snapshot from StartSkill, while KillTargets
    /// rescans first.
    /// </summary>
    private List<IInteractiveObject> _targets = new List<IInteractiveObject>();
    private float _delay;
    private UnitBase.Side _oldOrientation;
    private float _enemyBurnDelayTimer;
    private float _enemySmokeDelayTimer;
    /// <summary>
    /// Every phase-dependent property reads this flag, so before the first touch the buff reports
    /// itself as not started while still locking input.
    /// </summary>
    private bool _isStarted;
    private List<FxController.ParticleSystemContainer> _characterFlame;
    private EventInstance _activationSound;

    public override bool LockInput
    {
        get
        {
            return true;
        }
    }

    public override bool HasSpecialAnimation
    {
        get
        {
            return this._isStarted;
        }
    }

    public override bool LockEnemies
    {
        get
        {
            return this._isStarted;
        }
    }

    /// <summary>
    /// Enemies killed during the skill drop no weapons; KillTargets also strips them before the
    /// kill.
    /// </summary>
    public override bool KilledEnemiesDropWeapons
    {
        get
        {
            return !this._isStarted;
        }
    }

    public override bool IsStarted
    {
        get
        {
            return this._isStarted;
        }
    }

    /// <summary>
    /// Disables game-mode material changes and restarts this buff's material event on the
    /// character's own handler; Stop reverses both steps.
    /// </summary>
    public override void Execute()
    {
        base.Execute();
        IMode currentGameMode = Global.Instance.CurrentGameMode;
        if (currentGameMode != null)
        {
            currentGameMode.IsMaterialChangeEnabled = false;
        }
        MaterialController2.Instance.StopEvent(this);
        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.WingsOfThePhoenix, this, new MaterialHandler2[1]
        {
      this.Character.GetComponent<MaterialHandler2>()
        });
        Global.Instance.AddInputListener(this);
        this._activationSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 26);
        // Kept so that StartSkill, or Stop when the skill never started, can remove these flame
        // effects.
        this._characterFlame = this.Character.OnFxEvent(FxEventMapProfile.FxEvent.WingsOfThePhoenixCharacterFlame, true);
    }

    private void StartSkill()
    {
        // Both touch handlers route here, so any later touch after the first is ignored.
        if (this._isStarted)
        {
            return;
        }
        // Targets are fixed at this moment; objects that enter range later are not burned but can
        // still be caught by the rescan in KillTargets.
        this.ScanTargets();
        this.Timer = this.Profile.SkillTimer;
        this._delay = this.Profile.AnimationDelay;
        this._enemyBurnDelayTimer = this.Profile.IgnitionTimer;
        this._enemySmokeDelayTimer = this.Profile.BurningTimer;
        // Stored so that Stop can turn the character back after it is forced to face right.
        this._oldOrientation = this.Character.Orientation;
        this.Character.IsWeaponHidden = true;
        this.Character.CurrentState = Unit.UnitState.Buff;
        this.Character.SetAnimation(Unit.MainAnimationState.Buff, 1, false);
        this.Character.RotateToSide(UnitBase.Side.Right);
        foreach (FxController.ParticleSystemContainer container in this._characterFlame)
        {
            FxController.Instance.RemoveFx(container, true);
        }
        if (this._activationSound != null)
        {
            this._activationSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 15);
        this._isStarted = true;
    }

    /// <summary>
    /// Before the first touch only the base update runs; the three countdowns run only once the
    /// skill has started.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (!this._isStarted)
        {
            return;
        }
        this.UpdateDelay();
        this.UpdateEnemyBurnTimer();
        this.UpdateSmokeTimer();
    }

    /// <summary>
    /// A delay already at or below zero does nothing, so StartFx runs once, on the frame the delay
    /// first drops to zero or below.
    /// </summary>
    private void UpdateDelay()
    {
        if (this._delay <= 0f)
        {
            return;
        }
        this._delay -= this.Character.DeltaTime;
        if (this._delay > 0f)
        {
            return;
        }
        this.StartFx();
    }

    private void ScanTargets()
    {
        CombatCamera instance = CombatCamera.Instance;
        // A target must be a Unit or a Projectile other than the character, alive and not
        // destroyed, and have its collider edge within half a screen horizontally.
        this._targets = Global.Instance.AllInteractiveObjects.Where<IInteractiveObject>(x =>
        {
            if ((x as Unit) == null && (x as Projectile) == null || x == this.Character || (x.IsDead || x.IsDestroyed))
            {
                return false;
            }
            // Example: with the character at x=0, ScreenHalfDistance 10, and a target radius of 1,
            // a target at x=10.5 gives 9.5 and is taken, while one at x=12 gives 11 and is
            // skipped.
            return (double)Mathf.Abs(x.Pos.x - this.Character.Pos.x) - (double)x.ColliderRadius < (double)instance.ScreenHalfDistance;
        }).ToList<IInteractiveObject>();
    }

    private void UpdateSmokeTimer()
    {
        // Waits until the ignition timer has fired and stops after this timer itself runs out, so
        // KillTargets fires once, BurningTimer after the burn.
        if (this._enemyBurnDelayTimer >= 0f || this._enemySmokeDelayTimer < 0f)
        {
            return;
        }
        this._enemySmokeDelayTimer -= this.Character.DeltaTime;
        if (this._enemySmokeDelayTimer >= 0f)
        {
            return;
        }
        this.KillTargets();
    }

    private void UpdateEnemyBurnTimer()
    {
        // A negative value marks the burn as done, so BurnTargets runs exactly once.
        if (this._enemyBurnDelayTimer < 0f)
        {
            return;
        }
        this._enemyBurnDelayTimer -= this.Character.DeltaTime;
        if (this._enemyBurnDelayTimer >= 0f)
        {
            return;
        }
        this.BurnTargets();
    }

    private void KillTargets()
    {
        // Rescanning catches objects that entered range after the burn; those already gone fail
        // the scan's dead or destroyed checks.
        this.ScanTargets();
        foreach (IInteractiveObject interactiveObject in this._targets)
        {
            if (interactiveObject != null && !interactiveObject.IsDestroyed)
            {
                Enemy enemy = interactiveObject as Enemy;
                if (enemy != null)
                {
                    // Releases the lock set in BurnTargets so the death animation can play.
                    enemy.LockAnimationChange = false;
                    enemy.RemoveAllWeapons();
                }
                if (enemy != null)
                {
                    enemy.InstantKill(new Scoring.HitType?(Scoring.HitType.SkillCast), true);
                }
                else
                {
                    // Objects that are not enemies are killed in the character's name.
                    interactiveObject.InstantKill((Unit)this.Character);
                }
                MonoBehaviour monoBehaviour = interactiveObject as MonoBehaviour;
                if (monoBehaviour != null)
                {
                    // The GameObject is destroyed right after the kill.
                    UnityEngine.Object.Destroy(monoBehaviour.gameObject);
                }
            }
        }
    }

    private void BurnTargets()
    {
        // Null targets and targets without an effect map are skipped, so they neither burn nor get
        // the hurt pose.
        foreach (IInteractiveObject interactiveObject in this._targets.Where<IInteractiveObject>(x =>
      {
            if (x != null)
                return x.FxEventMap != null;
            return false;
        }))
        {
            interactiveObject.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.FlamingPhoenix);
            Unit unit = interactiveObject as Unit;
            if (unit != null)
            {
                unit.SetAnimation(Unit.MainAnimationState.Hurt, 2, true);
                // Locked so the hurt pose holds until KillTargets unlocks it.
                unit.LockAnimationChange = true;
            }
        }
    }

    public override void Stop()
    {
        // Stop runs KillTargets whether or not the skill started, after restoring the saved
        // orientation and idle state.
        this.Character.RotateToSide(this._oldOrientation);
        this.Character.CurrentState = Unit.UnitState.Idle;
        this.KillTargets();
        base.Stop();
        MaterialController2.Instance.StopEvent(this);
        IMode currentGameMode = Global.Instance.CurrentGameMode;
        if (currentGameMode != null)
        {
            currentGameMode.IsMaterialChangeEnabled = true;
        }
        Global.Instance.RemoveInputListener(this);
        // StartSkill already removed the flame and stopped the sound if it ran, so this only
        // cleans up when the buff was executed but never triggered.
        if (this.IsExecuted && !this._isStarted)
        {
            foreach (FxController.ParticleSystemContainer container in this._characterFlame)
            {
                FxController.Instance.RemoveFx(container, true);
            }
            if (this._activationSound != null)
            {
                this._activationSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }
    }

    private void StartFx()
    {
        MaterialController2.Instance.StopEvent(this);
        // Restarts the material event with no handler list, replacing the one that Execute limited
        // to the character.
        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.WingsOfThePhoenix, (IBuff2)this, null);
        FxController instance = FxController.Instance;
        this.Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.Pheonix);
    }

    /// <summary>
    /// Either touch starts the skill; the guard in StartSkill ignores repeats.
    /// </summary>
    public void OnLeftTouch()
    {
        this.StartSkill();
    }

    public void OnRightTouch()
    {
        this.StartSkill();
    }
}
