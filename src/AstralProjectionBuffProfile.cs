/*
 * Settings for the astral projection buff. CreateBuff attaches an AstralProjectionBuff through the
 * base helper, which returns null if the buff's Init fails.
 */
using UnityEngine;

public class AstralProjectionBuffProfile : BuffProfile
{
	public GameObject AstralProjectionPrefab;
	public WeaponProfile AstralThrower;
	public float AstralSpeed = 2f;
	public float CloneLifetime = 0.6f;
	public float InRangeKillInterval = 0.4f;
	public float KillDelay = 0.3f;

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<AstralProjectionBuff>(gameObject, buffStarter);
	}
}
