/*
 * Ki strikes duration and range factor; CreateBuff attaches a KiStrikesBuff through the base
 * helper.
 */
using UnityEngine;

public class KiStrikesBuffProfile : BuffProfile
{
	public float Duration;
	public float RangeFactor = 1f;

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<KiStrikesBuff>(gameObject, buffStarter);
	}
}
