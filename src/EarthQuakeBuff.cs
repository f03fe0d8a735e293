/*
 * Runs a two-phase buff. Execute arms it with a character-only material event, charged FX, a
 * looping sound and an input listener. The first touch after that calls StartSkill, which collects
 * on-screen units and projectiles, starts the timers and the buff animation, and sets _isStarted.
 * Update then counts down three timers: after KillTimer it crashes nearby destructible objects
 * once and widens a kill radius each frame, and after EffectTimer it spawns the quake effect and
 * camera shake. The buff stops itself when no targets remain and Timer has run out. Many flags
 * depend on _isStarted, so before the first touch enemies can still hit.
 */
using System.Linq;
using FMOD.Studio;
using UnityEngine;
using System.Collections.Generic;

public class EarthQuakeBuff : BuffBase<EarthQuakeBuffProfile>, IInputListener
{
    /// <summary>
    /// Counts down from Profile.KillTimer; the killing wave and the object crash begin when it
    /// reaches zero.
    /// </summary>
    private float _skillStartTimer;
    private float _effectTimer;
    private bool _effectsStarted;
    private bool _objectsCrashed;
    /// <summary>
    /// Stays null if ScanTargets finds no CombatCamera, yet Update reads it once the skill has
    /// started.
    /// </summary>
    private List<ISceneObject> _targets;
    /// <summary>
    /// Starts at 0 and only grows; it is the horizontal reach of the killing wave.
    /// </summary>
    private float _killDistance;
    private float _timer;
    private bool _isStarted;
    private List<FxController.ParticleSystemContainer> _characterEffects;
    /// <summary>
    /// Looping sound from Execute, faded out by StartSkill or Stop.
    /// </summary>
    private EventInstance _loopEffect;

    public EarthQuakeBuff()
    {
        
    }

    public override bool KilledEnemiesDropWeapons
    {
        get { return !_isStarted; }
    }

    public override bool IsCanKillFlippers
    {
        get { return _isStarted; }
    }

    public override bool HasSpecialAnimation
    {
        get { return _isStarted; }
    }

    public override bool EnemiesCanHit
    {
        get { return !_isStarted; }
    }

    public override bool LockInput
    {
        get { return true; }
    }

    public override bool LockEnemies
    {
        get { return _isStarted; }
    }

    public override bool CalculateKilledUnits
    {
        get { return false; }
    }

    public override bool IsStarted {
        get { return _isStarted; }
    }

    public override void Execute()
    {
        base.Execute();
        
        var mode = Global.Instance.CurrentGameMode;
        if (mode != null)
            mode.IsMaterialChangeEnabled = false;

        MaterialHandler2[] characterMaterialHanlers = new[] {Character.GetComponent<MaterialHandler2>()};
        // Any earlier event for this buff is stopped before the one limited to the character's
        // material handler starts.
        MaterialController2.Instance.StopEvent(this);
        MaterialController2.Instance.StartEvent(
            CommonMaterialPropertiesMap.EventTypeMap.EventType.EarthQuake,
            this,
            characterMaterialHanlers);

        _characterEffects = Character.OnFxEvent(FxEventMapProfile.FxEvent.EarthQuakeCharacter, true);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 2);
        _loopEffect = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 22);
        
        Global.Instance.AddInputListener(this);
    }

    void StartSkill()
    {
        // Ignores touches once started, and any that arrive before base.Execute has marked the
        // buff executed.
        if (_isStarted || !IsExecuted)
            return;
        
        ScanTargets();

        _timer = Profile.Timer;
        _skillStartTimer = Profile.KillTimer;
        _effectTimer = Profile.EffectTimer;

        Character.IsWeaponHidden = true;
        Character.CurrentState = Unit.UnitState.Buff;
        Character.SetAnimation(Unit.MainAnimationState.Buff, 5, false);
        Character.RotateToSide(UnitBase.Side.Left);

        // The material event is restarted with null handlers instead of the character-only set
        // from Execute.
        MaterialController2.Instance.StopEvent(this);
        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.EarthQuake, this, null);
        
        foreach (FxController.ParticleSystemContainer particleSystemContainer in _characterEffects)
            FxController.Instance.RemoveFx(particleSystemContainer, true);

        if (_loopEffect != null)
            _loopEffect.stop(STOP_MODE.ALLOWFADEOUT);

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 21);
        _isStarted = true;
    }

    void ScanTargets()
    {
        CombatCamera cam = FindObjectOfType<CombatCamera>();
        if (cam == null)
            return;

        // Keeps live, undestroyed units and projectiles other than the character whose near
        // collider edge is within half a screen. For example, with ScreenHalfDistance 8, character
        // at x 0 and an object at x 9 with radius 1.5, 9 - 1.5 = 7.5 < 8 includes it.
        _targets = Global.Instance.AllInteractiveObjects.OfType<ISceneObject>()
            .Where(x => !ReferenceEquals(x, Character) && !x.IsDead && !x.IsDestroyed && 
                ((x as Unit != null) || (x as Projectile != null)) && 
                Mathf.Abs(x.Pos.x - Character.Pos.x) - x.ColliderRadius < cam.ScreenHalfDistance)
            .ToList();
    }

    public override void Update()
    {
        base.Update();

        if (!_isStarted)
            return;

        // Timers use the character's delta time, while the kill radius below grows with the
        // particle effect delta time.
        _timer -= Character.DeltaTime;
        _skillStartTimer -= Character.DeltaTime;
        if (_skillStartTimer <= 0 && !_objectsCrashed)
        {
            // The flag makes the crash happen only once even though the timer stays at or below
            // zero.
            _objectsCrashed = true;
            CrashDestructibleObjects();
        }

        if (_skillStartTimer <= 0f)
        {
            // For example, KillingWaveSpeed 10 and 0.1 s of particle time widen the reach by 1
            // unit.
            _killDistance += Profile.KillingWaveSpeed * TimeWarpContoller.Instance.ParticleEffectDeltaTime;
            
            // Iterates backwards so RemoveAt does not skip entries. Null or already dead entries
            // are dropped without a kill, live ones are killed once their centre is within
            // _killDistance, and the rest wait for a later frame.
            for (int i = _targets.Count - 1; i >= 0; i--)
            {
                ISceneObject obj = _targets[i];
                if (obj != null && (!(obj.IsDead) && Mathf.Abs(obj.Pos.x - Character.Pos.x) >= _killDistance))
                    continue;
                
                if (obj != null && !obj.IsDead)
                    KillEnemy(obj);
                
                _targets.RemoveAt(i);
            }
        }

        _effectTimer -= Character.DeltaTime;
        if (!_effectsStarted && _effectTimer <= 0f)
        {
            _effectsStarted = true;
            FxController.ParticleSystemContainer param =
                FxController.Instance.StartEffect(Profile.EffectPrefab);
            param.Effect.transform.position = Character.Pos;
            CombatCamera.Instance.OnShakeEvent(CameraShakerMap.ShakeEvent.EarthQuake);
        }

        // Both conditions are needed: a slow wave keeps the buff alive past Timer, and an empty
        // target list still waits for Timer.
        if (_targets.Count == 0 && _timer <= 0f)
        {
            Stop();
            CallDestoy();
        }
    }

    void KillEnemy(ISceneObject obj)
    {
        // Targets that are Units but not Enemies match neither cast, so they are only removed from
        // the list.
        var enemy = obj as Enemy;
        var projectile = obj as Projectile;

        if (enemy != null)
        {
            // Unlocks animation changes so death animation 6 can be set, then relocks so nothing
            // overrides it.
            enemy.LockAnimationChange = false;
            enemy.RemoveAllWeapons();
            enemy.InstantKill(Scoring.HitType.SkillCast, true);
            enemy.SetAnimation(Unit.MainAnimationState.Death, 6, true);
            enemy.LockAnimationChange = true;
        }

        if (projectile != null)
            projectile.CallDestroy();
    }

    void CrashDestructibleObjects()
    {
        // Uses a 0.3-unit margin beyond half the screen. Each object crashes toward Left when it
        // sits at or left of the character's x, otherwise toward Right.
        List<DestructibleObjectBase> destroyableObjects = DestructibleObjectsController.Instance.AllDestructibleObjects.Where(d => d != null && 
                                                                  Mathf.Abs(d.transform.position.x - Character.Pos.x) < CombatCamera.Instance.ScreenHalfDistance + 0.3f).ToList();
        foreach (var userObject in destroyableObjects)
            userObject.Crash((userObject.transform.position - Character.Pos).x <= 0.0 ? UnitBase.Side.Left : UnitBase.Side.Right);
    }

    public override void Stop()
    {
        // _isStarted is not reset here, so StartSkill stays blocked after a stop.
        base.Stop();

        if (_loopEffect != null)
            _loopEffect.stop(STOP_MODE.ALLOWFADEOUT);

        Character.CurrentState = Unit.UnitState.Idle;
        MaterialController2.Instance.StopEvent(this);
        Global.Instance.RemoveInputListener(this);
    }

    public void OnLeftTouch()
    {
        StartSkill();
    }

    public void OnRightTouch()
    {
        StartSkill();
    }

}
