/*
 * Timing settings for the phoenix wings skill; CreateBuff attaches a WingsOfThePhoenixBuff through
 * the base helper.
 */
using UnityEngine;

public class WingsOfThePhoenixProfile : BuffProfile
{
	public float AnimationDelay = 1;
	public float SkillTimer = 4;
	public float IgnitionTimer = .5f;
	public float BurningTimer = .5f;

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<WingsOfThePhoenixBuff>(gameObject, buffStarter);
	}
}
