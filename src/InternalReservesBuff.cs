/*
 * Heals the character by Profile.Health, shows an effect that follows the character for
 * EffectTimer seconds, and runs a material event until Stop removes both.
 */
using UnityEngine;

public class InternalReservesBuff : BuffBase<InternalReservesBuffProfile>
{
    private FxController.ParticleSystemContainer _effect;

    public InternalReservesBuff()
    {
        
    }

    public override bool IsReadyToExecute
    {
        get { return true; }
    }

    public override void Execute()
    {
        // Scoring's LockState is held during base.Execute only when the character is below max
        // health, and released right after.
        if (Character.Health < Character.MaxHealth)
            Scoring.Instance.LockState = true;
        base.Execute();
        Scoring.Instance.LockState = false;

        MainCharacter character = Global.Instance.Character;
        character.AddHealth(Profile.Health);
        _effect = FxController.Instance.StartEffect(Profile.EffectPrefab);
        _effect.Unlimited = true;
        Timer = Profile.EffectTimer;
        
        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.InternalReverses, this);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs,  6);
    }

    public override void Update()
    {
        // Moves the effect to the character every frame; _effect is set in Execute, so Update
        // relies on Execute having run.
        _effect.Effect.transform.position = Global.Instance.Character.transform.position;
        base.Update();
    }

    public override void Stop()
    {
        FxController.Instance.RemoveFx(_effect, true);
        base.Stop();
        MaterialController2.Instance.StopEvent(this);
    }
}
