/*
 * Frost ray settings with two timers and a hit pose; CreateBuff attaches a FrostRayBuff through
 * the base helper.
 */
using UnityEngine;

public class FrostRayBuffProfile : BuffProfile
{
	public float SkillTimer;
	public float FrostTimer;
	public Unit.HitType HitPose = Unit.HitType.pose01_hit_middle_01;

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<FrostRayBuff>(gameObject, buffStarter);
	}

}
