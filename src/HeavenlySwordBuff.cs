/*
 * Spawns two weapons at Profile.Distance to the left and right of the character. Each is marked by
 * a bottom and a top effect that last HeavenlySwordTimer seconds, and a material event runs for
 * the same span.
 */
using UnityEngine;

public class HeavenlySwordBuff : BuffBase<HeavenlySwordBuffProfile>
{
    public HeavenlySwordBuff()
    {
        
    }

    public override bool LockInput
    {
        get { return true; }
    }

    public override bool LockEnemies
    {
        get { return true; }
    }

    public override bool IsReadyToExecute
    {
        get { return true; }
    }

    public override void Execute()
    {
        // Without a WeaponType it returns before base.Execute, so nothing spawns and the buff is
        // not executed.
        if (Profile.WeaponType == null)
            return;

        Vector3 pos = Character.Pos;
        // For example, character x 2 and Distance 3 give sword positions 5 and -1 at the
        // character's y and z.
        float rightPos = pos.x + Profile.Distance;
        float leftPos = pos.x - Profile.Distance;
        StartEffect(new Vector3(leftPos, pos.y, pos.z));
        StartEffect(new Vector3(rightPos, pos.y, pos.z));
        Timer = Profile.HeavenlySwordTimer;
        
        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.HeavenlySword, this);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 5);
        
        base.Execute();
    }

    public override void Stop()
    {
        base.Stop();
        MaterialController2.Instance.StopEvent(this);
    }


    private void StartEffect(Vector3 bottomPosition)
    {
        FxController.ParticleSystemContainer bottomEffect = FxController.Instance.StartEffect(Profile.BottomEffectPrefab);
        FxController.ParticleSystemContainer topEffect = FxController.Instance.StartEffect(Profile.TopEffectPrefab);
        // Both effects get the buff's duration, but the bottom one is then made unlimited and
        // given to the weapon as its lying effect.
        bottomEffect.Timer = topEffect.Timer = Profile.HeavenlySwordTimer;
        bottomEffect.Effect.transform.position = bottomPosition;
        // The top effect sits at the fixed TopEffectYPos height above each sword.
        Vector3 topPos = new Vector3(bottomPosition.x, Profile.TopEffectYPos, bottomPosition.z);
        topEffect.Effect.transform.position = topPos;
        Weapon weapon = Weapon.SpawnWeapon(Profile.WeaponType, bottomPosition);
        weapon.ActiveLyingEffect = bottomEffect;
        bottomEffect.Unlimited = true;
    }
}
