/*
 * Critical death buff settings: death and intermediate animation entries plus an Enemy reference.
 * CreateBuff attaches a CriticalDeathBuff through the base helper.
 */
using UnityEngine;

public class CriticalDeathBuffProfile : BuffProfile
{
	public CriticalDeathMapProfile.CriticalDeath CriticalDeath;
	public CriticalDeathMapProfile.IntermediateAnimation InermediateAnimation;
	public Enemy Enemy;

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter = null)
	{
		return CreateBuff<CriticalDeathBuff>(gameObject, buffStarter);
	}
}
