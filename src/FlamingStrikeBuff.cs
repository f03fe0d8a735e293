/*
 * Keeps a flame effect on the character and listens to kill and hurt events on interactive
 * objects. The first such event on an Enemy that was not last hurt by a projectile, outside a boss
 * fight, uses up the buff: it spawns trail and hit FX, kills the enemy instantly, starts the time
 * warp and FOV change, and stops. Stop removes the effects and material event and destroys this
 * component, whose OnDestroy unregisters the listener. Picking up or dropping a weapon rebuilds
 * the flame effect.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class FlamingStrikeBuff : BuffBase<FlamingStrikeBuffProfile>, IInteractiveObjectListener
{
    private List<FxController.ParticleSystemContainer> _effects;
    /// <summary>
    /// Set once the strike has fired and also reported as IsStarted.
    /// </summary>
    private bool _stop;

    public FlamingStrikeBuff()
    {
        
    }

    public override bool IsReadyToExecute
    {
        get { return true; }
    }

    public override bool IsCanKillFlippers
    {
        get { return true; }
    }

    public override bool KilledEnemiesDropWeapons
    {
        get { return false; }
    }

    public override bool CanStartBossFight
    {
        get { return false; }
    }

    public override bool DestroyOnMissOrHurt
    {
        get { return true; }
    }

    public override bool CalculateKilledUnits
    {
        get { return false; }
    }

    public override bool IsReadyToTimeWarp
    {
        get { return false; }
    }

    public override bool IsReadyToFovChange
    {
        get { return false; }
    }

    public override bool IsStarted {
        get { return _stop; }
    }

    public override void Execute()
    {
        base.Execute();
        StartFx();
        
        InteractiveObjectListener.AddInteractiveObjectListener(this);

        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.FlamingStrike, this);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 3);
    }

    public override void Stop()
    {
        MaterialController2.Instance.StopEvent(this);
        StopFx();
        base.Stop();
        
        // Destroying the component triggers OnDestroy, which removes the interactive-object
        // listener registered in Execute.
        Destroy(this);
    }

    protected override void OnDestroy()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        base.OnDestroy();
    }
    
    void StartFx()
    {
        _effects = Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.FlamingFlame);
        // OnEvent may return null; then there is no flame and StopFx does nothing.
        if (_effects == null)
            return;

        // Marked unlimited so the flames last until StopFx removes them.
        foreach (var fxContainer in _effects)
            fxContainer.Unlimited = true;
    }

    void StopFx()
    {
        if (_effects == null)
            return;
        
        var fxController = FxController.Instance;
        foreach (var effectContainer in _effects)
            fxController.RemoveFx(effectContainer, true);

        // Clearing the list lets StopFx run again harmlessly, for example from Stop after a weapon
        // change.
        _effects = null;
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

    void UseBuff(IInteractiveObject interactiveObject)
    {
        // Once _stop is set below, every later kill or hurt event returns here, so the strike
        // fires at most once.
        if (_stop || Global.Instance.IsBossFight)
            return;

        Enemy enemy = interactiveObject as Enemy;
        // Non-enemies and enemies whose last hit came from a projectile do not trigger the strike.
        if (enemy == null || enemy.LastHurtedProjectile != null)
            return;

        _stop = true;
        // The trail effect is chosen by the character's facing.
        Character.OnFxEvent(Character.Orientation == UnitBase.Side.Right
            ? FxEventMapProfile.FxEvent.FlamingStrikeTrailRight
            : FxEventMapProfile.FxEvent.FlamingStrikeTrailLeft);

        Character.OnFxEvent(FxEventMapProfile.FxEvent.FlameHit, true);
        enemy.RemoveAllWeapons();
        enemy.InstantKill(Scoring.HitType.SkillHit, true);

        StartTimeWarp();
        StartFovChange();

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 23);

        Stop();
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
        
    }
    
    public override void OnWeaponAggregated(Weapon weapon)
    {
        base.OnWeaponAggregated(weapon);
        // Removing and restarting the flame re-reads the character's FX map after the weapon
        // change.
        StopFx();
        StartFx();
    }

    public override void OnWeaponDropped(Weapon weapon)
    {
        base.OnWeaponDropped(weapon);
        StopFx();
        StartFx();
    }
}
