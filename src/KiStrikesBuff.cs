/*
 * Widens the character's hit range for Profile.Duration seconds and shows a material event and
 * character FX meanwhile. It is ready only when the character holds no weapon or one that does not
 * shoot projectiles.
 */
using System.Collections.Generic;

public class KiStrikesBuff : BuffBase<KiStrikesBuffProfile>
{
    private List<FxController.ParticleSystemContainer> _effects;

    public KiStrikesBuff()
    {
        
    }

    public override bool IsReadyToExecute
    {
        get { return Character.CurrentWeapon == null || !Character.CurrentWeapon.IsShotsProjectiles; }
    }

    public override void Execute()
    {
        base.Execute();
        float hitRange = Character.HitRange + Character.WeaponHitRange;
        // The extra range is the combined range times (RangeFactor - 1), so the total becomes
        // hitRange * RangeFactor. For example, 1.5 + 0.5 = 2 with factor 1.5 adds 1, for 3 in
        // total; a factor of 1 adds nothing.
        float additinalHitRange = hitRange*(Profile.RangeFactor - 1f);
        Character.AdditionalHitRange = additinalHitRange;
        Timer = Profile.Duration;
        
        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.KiStrikes, this);
        _effects = Global.Instance.Character.OnFxEvent(FxEventMapProfile.FxEvent.KiStrikesCharacter, true);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs,  7);
    }

    public override void Stop()
    {
        base.Stop();
        MaterialController2.Instance.StopEvent(this);
        // _effects stays null if Execute never ran; the material event is stopped either way.
        if (_effects == null)
            return;
        
        foreach (FxController.ParticleSystemContainer particleSystemContainer in _effects)
            FxController.Instance.RemoveFx(particleSystemContainer, true);
    }
}
