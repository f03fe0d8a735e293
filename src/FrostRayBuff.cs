/*
 * Runs a two-phase buff. Execute shows a charged effect on the character, starts a character-only
 * material event and registers for input. A touch turns the character to that side and calls
 * StartSkill. StartSkill collects units and projectiles in front of the character within the
 * screen, extends the FrostRay material event to their handlers, locks the character in a hit pose
 * with the ray effect, and sets Timer to SkillTimer. After FrostTimer, Update calls KillTargets
 * once, which replaces each enemy with a rising DestructibleUnit and destroys projectiles. Stop
 * undoes the locks, effects, material event and listener.
 */
using System.Linq;
using FMOD.Studio;
using UnityEngine;
using System.Collections.Generic;

public class FrostRayBuff : BuffBase<FrostRayBuffProfile>, IInputListener
{
    /// <summary>
    /// Initialised empty so _targets.Count is usable even when ScanTargets returns early without a
    /// camera.
    /// </summary>
    private List<ISceneObject> _targets = new List<ISceneObject>();
    private readonly List<FxController.ParticleSystemContainer> _frostRayEffects 
        = new List<FxController.ParticleSystemContainer>();
    private bool _fxStarted;
    private float _frozenTimer;
    private bool _frostStarted;
    private bool _isStarted;
    private List<FxController.ParticleSystemContainer> _characterEffect;
    /// <summary>
    /// Target handlers plus the character's handler, passed to the FrostRay material event in
    /// StartSkill.
    /// </summary>
    List<MaterialHandler2> _materialHandlers;

    public FrostRayBuff()
    {
        
    }

    public override bool LockInput
    {
        get { return true; }
    }

    public override bool HasSpecialAnimation
    {
        get { return _isStarted; }
    }

    public override bool LockEnemies
    {
        get { return _isStarted; }
    }

    public override bool KilledEnemiesDropWeapons
    {
        get { return !_isStarted; }
    }

    public override bool LockOrientation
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
        
        _characterEffect = Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.FrostRayCharacter);
        MaterialHandler2[] characterMaterialHanlers = new[] {Character.GetComponent<MaterialHandler2>()};
        MaterialController2.Instance.StartEvent(
            CommonMaterialPropertiesMap.EventTypeMap.EventType.FrostRay,
            this,
            characterMaterialHanlers);

        Global.Instance.AddInputListener(this);
    }

    void StartSkill()
    {
        // Unlike the earthquake buff, this does not check IsExecuted.
        if (_isStarted)
            return;

        ScanTargets();
        
        var characterHandler = Character.GetComponent<MaterialHandler2>();
        // Collects the MaterialHandler2 of each target that is a MonoBehaviour and has one. The
        // copy made before the character's handler is added means only target handlers are
        // detached from their parent nodes.
        _materialHandlers = _targets.OfType<MonoBehaviour>().Where(x => 
                                        x.GetComponent<MaterialHandler2>() != null).Select(x => 
                                            x.GetComponent<MaterialHandler2>()).ToList();
        List<MaterialHandler2> mapsHandlers = new List<MaterialHandler2>(_materialHandlers);
        _materialHandlers.Add(characterHandler);
        MaterialController2.Instance.StopEvent(this);
        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.FrostRay,
            this,
            _materialHandlers);
        MaterialController2.Instance.RemoveHandlersFromParentNodes(mapsHandlers);
        
        // Timer runs the whole skill; _frozenTimer separately schedules the freeze within it.
        Timer = Profile.SkillTimer;
        _frozenTimer = Profile.FrostTimer;
        
        Character.IsWeaponHidden = true;
        Character.CurrentState = Unit.UnitState.Buff;
        Character.SetAnimation(Unit.MainAnimationState.Hit, (int) Profile.HitPose, true);
        // The lock keeps the hit pose until Stop releases it.
        Character.LockAnimationChange = true;
        
        StartFrostRayEffect();
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 4);

        // The second sound plays only when at least one target was found.
        if (_targets.Count > 0)
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 17);

        _isStarted = true;
    }

    public override void Update()
    {
        base.Update();
        
        if (!_isStarted)
            return;
        
        _frozenTimer -= Character.DeltaTime;

        // The flag makes KillTargets run once even though the timer keeps falling.
        if (_frozenTimer <= 0f && !_frostStarted)
        {
            _frostStarted = true;
            KillTargets();
        }
    }

    void ScanTargets()
    {
        CombatCamera cam = FindObjectOfType<CombatCamera>();
        if (cam == null)
            return;

        // The side test compares 1 for objects at or right of the character's x and 0 otherwise
        // with the integer value of Orientation, so only objects on the faced side are kept.
        UnitBase.Side side = Character.Orientation;
        _targets = Global.Instance.AllInteractiveObjects.OfType<ISceneObject>()
            .Where(x => !ReferenceEquals(x, Character) && !x.IsDead && !x.IsDestroyed 
                        && (x as Unit != null || x as Projectile != null) 
                        && ((x.Pos.x - Character.Pos.x >= 0 ? 1 : 0) == (int) side) 
                        && Mathf.Abs(x.Pos.x - Character.Pos.x) - x.ColliderRadius < cam.ScreenHalfDistance)
            .ToList();
    }

    void KillTargets()
    {
        foreach (ISceneObject target in _targets)
        {
            var enemy = target as Enemy;
            var projectile = target as Projectile;

            if (enemy != null)
            {
                enemy.InstantKill(Scoring.HitType.SkillCast, true);
                enemy.SetAnimation(Unit.MainAnimationState.Hurt, 2, true);
                enemy.SetMaterial(UnitMaterialUtility.MaterialType.FrostRay);
                var frozenEffect = enemy.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.Frozen);
                // bottomPos is the higher of the enemy's z and DestructibleObjPosZ, and raiseSpeed
                // covers that gap over SkillTimer - FrostTimer clamped to 0..100. For example, z
                // 0, DestructibleObjPosZ 0.5, SkillTimer 3 and FrostTimer 1 give 0.5 / 2 = 0.25
                // per second.
                var bottomPos = Mathf.Max(enemy.Pos.z, enemy.Profile.CommonProfile.DestructibleObjPosZ);
                var raiseSpeed = (bottomPos - enemy.Pos.z)/ Mathf.Clamp(Profile.SkillTimer - Profile.FrostTimer, 0f, 100f);
                DestructibleUnit.Create(enemy, bottomPos, raiseSpeed, this, frozenEffect);
                
                // Unity defers Destroy to the end of the frame, so the enemy reference still works
                // for the GetComponent calls below.
                Destroy(enemy);
                Destroy(enemy.GetComponent<AnimationEventTimer>());
                Destroy(enemy.GetComponent<FxMap>());
            }

            if (projectile != null) 
                projectile.CallDestroy();
        }
    }

    public override void Stop()
    {
        // The ray effects and the animation lock are released before base.Stop; the material mode,
        // charged effect, material event and listener follow after it.
        StopFx();
        Character.LockAnimationChange = false;
        Character.CurrentState = Unit.UnitState.Idle;
        base.Stop();

        var mode = Global.Instance.CurrentGameMode;
        if (mode != null)
            mode.IsMaterialChangeEnabled = true;

        if (_characterEffect != null)
        {
            foreach (FxController.ParticleSystemContainer particleSystemContainer in _characterEffect)
                FxController.Instance.RemoveFx(particleSystemContainer, true);
        }

        MaterialController2.Instance.StopEvent(this);
        Global.Instance.RemoveInputListener(this);
    }

    private void StartFrostRayEffect()
    {
        var fxController = FxController.Instance;
        
        // Clears earlier ray effects first so repeated calls do not stack them.
        for (var i = 0; i < _frostRayEffects.Count; i++)
            fxController.RemoveFx(_frostRayEffects[i], true);
        _frostRayEffects.Clear();

        _frostRayEffects.AddRange(Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.FrostRay));
        // Unlimited so the ray lasts until StopFx removes it.
        foreach (var container in _frostRayEffects)
            container.Unlimited = true;
    }

    void StopFx()
    {
        foreach (var fxContainer in _frostRayEffects)
            FxController.Instance.RemoveFx(fxContainer, true);
        _frostRayEffects.Clear();
    }

    public void OnLeftTouch()
    {
        // Rotation comes before StartSkill because ScanTargets reads Orientation to pick the side.
        Character.RotateToSide(UnitBase.Side.Left);
        StartSkill();
    }

    public void OnRightTouch()
    {
        Character.RotateToSide(UnitBase.Side.Right);
        StartSkill();
    }
}
