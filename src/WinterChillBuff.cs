/*
 * Runs a staged freeze skill. Execute puts the character in a locked buff pose and starts the on
 * tweens and sound. Update then moves through the steps: after AnimationTimer it puts living
 * enemies in a locked hurt pose and starts the frost effects and materials, and after StanceTimer
 * more it releases the character and input and slows every enemy's walk to TimeFactor. While
 * active, each enemy kill raises the score multiplier, and units that start mid-skill are slowed
 * too. Stop restores walk speeds, effects and materials and plays the off tweens.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WinterChillBuff : BuffBase<WinterChillBuffProfile>, IInteractiveObjectListener
{
    private List<FxController.ParticleSystemContainer> _winterChillEffects = new List<FxController.ParticleSystemContainer>();
    /// <summary>
    /// Starts at First, the enum's zero value; each update method checks its own step, so the steps
    /// run strictly in order.
    /// </summary>
    private WinterChillBuff.BuffSteps _currentStep;
    private float _stanceTimer;
    private float _animationDelay;
    /// <summary>
    /// Drives both LockEnemies and LockInput, so both lift together when the stance ends.
    /// </summary>
    private bool _lockEnemies = true;

    public override bool LockEnemies
    {
        get
        {
            return this._lockEnemies;
        }
    }

    public override bool LockInput
    {
        get
        {
            return this._lockEnemies;
        }
    }

    public override bool CanBeParallellyExecuted
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// The buff cannot start while the character carries a CriticalDeathBuff component.
    /// </summary>
    public override bool IsReadyToExecute
    {
        get
        {
            return this.Character.GetComponent<CriticalDeathBuff>() == null;
        }
    }

    public override void Execute()
    {
        base.Execute();
        // The stance countdown only begins after the animation delay. Example: AnimationTimer 1,
        // StanceTimer 2 and SkillTimer 5 give a Timer of 7, with enemies released 3 seconds after
        // Execute.
        this.Timer = this.Profile.StanceTimer + this.Profile.SkillTimer;
        this._animationDelay = this.Profile.AnimationTimer;
        this._stanceTimer = this.Profile.StanceTimer;
        this.Character.IsWeaponHidden = true;
        this.Character.CurrentState = Unit.UnitState.Buff;
        this.Character.SetAnimation(Unit.MainAnimationState.Buff, 2, true);
        // Stays locked through both steps until UpdateSecondStep releases it.
        this.Character.LockAnimationChange = true;
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.WinterChillOn, false, false, null);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 16);
    }

    private void UpdateFirstStep()
    {
        if (this._currentStep != WinterChillBuff.BuffSteps.First)
        {
            return;
        }
        this._animationDelay -= this.Character.DeltaTime;
        if (this._animationDelay > 0f)
        {
            return;
        }
        // The step moves on before the effects start, so this block runs only once.
        this._currentStep = WinterChillBuff.BuffSteps.Second;
        IEnumerable<Enemy> source = Global.Instance.AllInteractiveObjects.OfType<Enemy>();
        foreach (Enemy enemy in source.Where<Enemy>((System.Func<Enemy, bool>)(x => !x.IsDead)))
        {
            enemy.SetAnimation(Unit.MainAnimationState.Hurt, 2, true);
            enemy.LockAnimationChange = true;
        }
        this.Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.WinterChill);
        // Only the curse effects are kept; they are marked unlimited and last until StopFx removes
        // them.
        this._winterChillEffects = this.Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.WinterChillCurse);
        foreach (FxController.ParticleSystemContainer winterChillEffect in this._winterChillEffects)
        {
            winterChillEffect.Unlimited = true;
        }
        this.StartFx();
    }

    private void UpdateSecondStep()
    {
        if (this._currentStep != WinterChillBuff.BuffSteps.Second)
        {
            return;
        }
        // Uses the same strict test as the other countdowns: the stance ends when the timer drops
        // below zero, not when it reaches zero.
        this._stanceTimer -= this.Character.DeltaTime;
        if (this._stanceTimer >= 0f)
        {
            return;
        }
        this._currentStep = WinterChillBuff.BuffSteps.Third;
        this._lockEnemies = false;
        this.Character.IsWeaponHidden = false;
        this.Character.LockAnimationChange = false;
        this.Character.CurrentState = Unit.UnitState.Idle;
        this.Character.SetAnimation(Unit.MainAnimationState.Idle, 0, false);
        // Unlocks every enemy's animation, including the hurt pose set in the first step, and
        // applies the walk-speed factor.
        this.FreezeEnemies();
        this._currentStep = WinterChillBuff.BuffSteps.Third;
    }

    private void StartFx()
    {
        // Without a CombatCamera in the scene, the winter materials are never applied.
        CombatCamera combatCamera = (CombatCamera)Object.FindObjectOfType(typeof(CombatCamera));
        if (combatCamera == null)
        {
            return;
        }
        this.SetWinterMaterials();
    }

    private void StopFx()
    {
        foreach (FxController.ParticleSystemContainer winterChillEffect in this._winterChillEffects)
        {
            FxController.Instance.RemoveFx(winterChillEffect, true);
        }
        this.SetOriginMaterials();
    }

    public override void Stop()
    {
        base.Stop();
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        // Resets walk speed to 1 on every Unit, not just enemies, and not only those that were
        // slowed.
        this.UnfreezeEnemies();
        this.StopFx();
        TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.WinterChillOff, false, false, null);
    }

    public override void Update()
    {
        base.Update();
        if (!this.IsExecuted)
        {
            return;
        }
        this.UpdateFirstStep();
        this.UpdateSecondStep();
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        if (!(interactiveObject is Enemy))
        {
            return;
        }
        // Scoring's lock state is lifted only around the change and then put back, so the
        // multiplier rises by one for each enemy killed.
        bool lockState = Scoring.Instance.LockState;
        Scoring.Instance.LockState = false;
        Scoring.Instance.ScoreMultiplier += 1;
        Scoring.Instance.LockState = lockState;
    }

    public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
    }

    /// <summary>
    /// Units that start while Timer is positive get the slowed walk speed, even before
    /// FreezeEnemies has run.
    /// </summary>
    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
        if (this.Timer <= 0f)
        {
            return;
        }
        Unit unit = interactiveObject as Unit;
        if (unit == null)
        {
            return;
        }
        unit.WalkAnimationSpeed = this.Profile.TimeFactor;
    }

    private void FreezeEnemies()
    {
        // Dead enemies are included here, unlike the first-step filter.
        IEnumerable<Enemy> enemies = Global.Instance.AllInteractiveObjects.OfType<Enemy>();
        foreach (Enemy enemy in enemies)
        {
            enemy.LockAnimationChange = false;
            enemy.WalkAnimationSpeed = this.Profile.TimeFactor;
        }
    }

    private void UnfreezeEnemies()
    {
        IEnumerable<Unit> allObjects = Global.Instance.AllInteractiveObjects.OfType<Unit>();
        foreach (Unit unit in allObjects)
        {
            unit.WalkAnimationSpeed = 1f;
        }
    }

    private void SetWinterMaterials()
    {
        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.WinterChill, (IBuff2)this, null);
    }

    private void SetOriginMaterials()
    {
        MaterialController2.Instance.StopEvent(this);
    }

    private enum BuffSteps
    {
        First = 0,
        Second = 1,
        Third = 2,
    }
}
