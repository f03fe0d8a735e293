/*
 * Heavenly sword settings: a weapon, top and bottom effect prefabs, the top effect's height, a
 * timer and a distance. CreateBuff attaches a HeavenlySwordBuff, or returns null if its Init
 * fails.
 */
using UnityEngine;

public class HeavenlySwordBuffProfile : BuffProfile 
{
	public WeaponProfile WeaponType;
	public float TopEffectYPos = 2;
	public float HeavenlySwordTimer = 2;
	public float Distance;
	public GameObject TopEffectPrefab;
	public GameObject BottomEffectPrefab;
	
	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<HeavenlySwordBuff>(gameObject, buffStarter);
	}

}
