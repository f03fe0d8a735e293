/*
 * Settings holding a health amount and an effect prefab with its timer; CreateBuff attaches an
 * InternalReservesBuff.
 */
using UnityEngine;

public class InternalReservesBuffProfile : BuffProfile
{
	public int Health;
	public GameObject EffectPrefab;
	public float EffectTimer = 2f;

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<InternalReservesBuff>(gameObject, buffStarter);
	}
}
