using System.Collections.Generic;
using UnityEngine;

public class WeaponMasteryBuff : BuffBase<WeaponMasteryBuffProfile>
{
	public float WeaponMasteryMultiplier { get { return Profile.WeaponMasteryMultiplier; } }

	public List<Weapon.WeaponType> WeaponTypes { get { return Profile.WeaponTypes; } }

	public float FlawlessFactor { get { return Profile.FlawlessFactor; } }

	/// <summary>
	/// Ready only while the character holds a weapon of one of the listed types.
	/// </summary>
	public override bool IsReadyToExecute { get { return Global.Instance.Character.CurrentWeapon != null && WeaponTypes.Contains(Global.Instance.Character.CurrentWeapon.CurrentType); } }

	public override void Update()
	{
		if (Global.Instance.Character.CurrentWeapon == null || !WeaponTypes.Contains(Global.Instance.Character.CurrentWeapon.CurrentType))
		{
			// Switching to an unlisted weapon or dropping it deactivates the buff before the base
			// update runs; the next listed weapon executes it again.
			IsExecuted = false;
			ExecutedBuffs.Remove(this);
		}
		base.Update();
	}
}
