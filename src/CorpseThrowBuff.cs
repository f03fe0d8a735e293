/*
 * Arms the character to turn the next enemy that is killed or hurt into a thrown projectile.
 * Execute registers for interactive-object and pre-hit events and starts character effects, a
 * material event and an activation sound. Outside a boss fight, the first eligible enemy is
 * killed, loses its Enemy component and is launched, and each hit kills enemies or destroys
 * projectiles. The throw starts time warp and FOV itself, which the overrides stop the base from
 * doing on execution, and then stops and destroys the buff. A miss or hurt before the throw also
 * ends it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CorpseThrowBuff : BuffBase<CorpseThrowBuffProfile>, IInteractiveObjectListener
{
    private bool _corpseThrown;
    private List<FxController.ParticleSystemContainer> _characterEffects;
    private FMOD.Studio.EventInstance _activationEffect;

    public override bool IsReadyToExecute { get { return true; } }
    public override bool IsCanKillFlippers { get { return true; } }
    public override bool KilledEnemiesDropWeapons { get { return false; } }
    public override bool CanStartBossFight { get { return false; } }
    public override bool DestroyOnMissOrHurt { get { return true; } }
    /// <summary>
    /// CalculateKilledUnitsAll scans all registered buffs, so this keeps it false from Awake until
    /// destruction, not only while the buff runs.
    /// </summary>
    public override bool CalculateKilledUnits { get { return false; } }
    public override bool IsReadyToTimeWarp { get { return false; } }
    public override bool IsReadyToFovChange { get { return false; } }

    public override bool IsStarted
    {
        get { return _corpseThrown; }
    }

    public override void Execute()
    {
        base.Execute();

        // A very large value keeps the base countdown running without any practical expiry; the
        // buff ends through the throw or a miss or hurt.
        Timer = 999999;
        Character.PreHitEnemyEvent += OnCharacterAboutToHit;

        _characterEffects = Character.OnFxEvent(FxEventMapProfile.FxEvent.CorpseThrowCharacter, true);

        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.CorpseThrow, this, new[] { Character.GetComponent<MaterialHandler2>() });

        _activationEffect = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 27);

        InteractiveObjectListener.AddInteractiveObjectListener(this);
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        UseBuff(interactiveObject);
    }

    public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
        UseBuff(interactiveObject);
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }

    private void OnCharacterAboutToHit(Enemy enemy)
    {
        // Each pre-hit forces the hit animation and locks animation changes; Stop releases the
        // lock.
        Character.SetAnimation(Unit.MainAnimationState.Hit, 8, false);
        Character.LockAnimationChange = true;
    }

    private void UseBuff(IInteractiveObject interactiveObject)
    {
        if (Global.Instance.IsBossFight || _corpseThrown)
        {
            return;
        }

        var enemy = interactiveObject as Enemy;
        // Only enemies qualify, and an enemy whose last hurt came from a projectile is skipped.
        if (enemy == null || enemy.LastHurtedProjectile != null)
        {
            return;    
        }
        // Set first, so further kill or hurt events are ignored from here on.
        _corpseThrown = true;
        enemy.SetAnimation(Unit.MainAnimationState.Buff, 7, false);
        enemy.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.CorpseThrow);
        enemy.LockAnimationChange = true;
        enemy.RemoveAllWeapons();
        enemy.InstantKill(Scoring.HitType.SkillHit);
        // Unity delays destruction to the end of the frame, so enemy.gameObject and its transform
        // stay usable below. The GameObject itself survives and becomes the projectile.
        Destroy(enemy.GetComponent<MaterialHandler2>());
        Destroy(enemy);
        var proj = Projectile.ThrowAsProjectile(Profile.ProjectileProfile, enemy.gameObject, Character);
        proj.CollidingAction =  OnEnemyHit;
        // Rotates the body to -90 degrees around y when the enemy is to the right of the
        // character, and to 90 otherwise.
        enemy.transform.rotation = Quaternion.Euler(0, enemy.transform.position.x - Character.transform.position.x > 0 ? -90 : 90, 0);
        Global.Instance.StartCoroutine(ChangeMaterial(proj));
        Global.Instance.StartCoroutine(DestroyPropsCoroutine(proj));
        // Called directly because IsReadyToTimeWarp and IsReadyToFovChange are false; these
        // methods check only the profile's enable flags.
        StartTimeWarp();
        StartFovChange();

        if (_activationEffect != null)
        {
            _activationEffect.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 1);

        if (_characterEffects != null)
        {
            foreach (var fx in _characterEffects)
            {
                FxController.Instance.RemoveFx(fx, true);
            }
            _characterEffects = null;
        }
        Stop();
        CallDestoy();
    }

    private IEnumerator ChangeMaterial(MonoBehaviour obj)
    {
        // Waits one frame and returns early if the projectile is already destroyed. It then
        // re-registers the projectile's material handler as an enemy target and stops the event a
        // frame later.
        yield return null;
        if (obj == null)
        {
            yield break;
        }
        var matHandler = obj.GetComponent<MaterialHandler2>();
        MaterialController2.Instance.OnMaterialhandlerDestroyed(matHandler);
        matHandler.ObjectType = CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.Enemy;
        MaterialController2.Instance.OnMaterialHandlerStarted(matHandler);
        var handlers = new[] { matHandler };
        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.CorpseThrow, this, handlers);
        MaterialController2.Instance.RemoveHandlersFromParentNodes(handlers);
        yield return null;
        MaterialController2.Instance.StopEvent(this);
    }

    private IEnumerator DestroyPropsCoroutine(Projectile proj)
    {
        while (true)
        {
            yield return null;
            if (proj == null)
            {
                yield break;
            }
            // Each frame while the projectile exists, any destructible object at its position is
            // crashed toward its flight side; any side other than Right counts as Left.
            var destrObj = DestructibleObjectBase.CheckPoint(proj.Pos);
            if (destrObj != null)
            {
                destrObj.Crash(proj.FlightSide == UnitBase.Side.Right ? UnitBase.Side.Right : UnitBase.Side.Left);    
            }
        }
    }

    private void OnEnemyHit(ISceneObject obj)
    {
        var enemy = obj as Enemy;
        var proj = obj as Projectile;
        if (enemy != null)
        {
            enemy.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.CorpseExplosion);
            enemy.LockAnimationChange = true;
            enemy.RemoveAllWeapons();
            enemy.InstantKill(Scoring.HitType.SkillCast);
            // Destroys the whole GameObject, while the thrown corpse lost only its Enemy
            // component.
            Destroy(enemy.gameObject);
        }
        else if (proj != null)
        {
            proj.CallDestroy();
        }
    }

    public override void Stop()
    {
        MaterialController2.Instance.StopEvent(this);
        // UseBuff may already have cleared the effects, hence the null check and the reset.
        if (_characterEffects != null)
        {
            foreach (var fx in _characterEffects)
            {
                FxController.Instance.RemoveFx(fx, true);
            }
            _characterEffects = null;
        }

        Character.PreHitEnemyEvent -= OnCharacterAboutToHit;
        Character.LockAnimationChange = false;

        base.Stop();
    }

    protected override void OnDestroy()
    {
        // Unregistered before the base cleanup, so no kill or hurt event reaches a destroyed buff.
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        
        base.OnDestroy();
    }
}
