/*
 * Weakness buff timers, a material profile and a gray enemy profile. CreateBuff attaches a
 * WeaknessBuff through the base helper.
 */
using UnityEngine;

public class WeaknessBuffProfile : BuffProfile
{
	public float StartTimer;
	public float SkillTimer;
	public float ChangeTimer;
	public float BackgroundTimer;
	public MaterialProfile MaterialParam;
	public EnemyProfile GrayEnemyProfile;

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<WeaknessBuff>(gameObject, buffStarter);
	}
}
