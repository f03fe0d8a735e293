/*
 * Weapon mastery multiplier, flawless factor and a list of weapon types. CreateBuff attaches a
 * WeaponMasteryBuff through the base helper.
 */
using System.Collections.Generic;

public class WeaponMasteryBuffProfile : BuffProfile
{
	public float WeaponMasteryMultiplier = 1f;
	public float FlawlessFactor = 1f;
	public List<Weapon.WeaponType> WeaponTypes = new List<Weapon.WeaponType>();

	public override AbstractBuff CreateBuff(UnityEngine.GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<WeaponMasteryBuff>(gameObject, buffStarter);
	}
}
