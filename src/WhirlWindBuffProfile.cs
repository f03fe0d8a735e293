/*
 * Whirlwind duration, attack distance, move velocity and ping-pong count, plus a time warp and a
 * character effect prefab. CreateBuff attaches a WhirlWindBuff.
 */
using UnityEngine;

public class WhirlWindBuffProfile : BuffProfile
{
	public float Duration = 5f;
	public float AttackDistance = 3f;
	public float MoveVelocity = 1f;
	public int PingPongCount = 3;

	public ADRTimeWarp TimeWarp;
	public GameObject CharacterEffectPrefab;

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<WhirlWindBuff>(gameObject, buffStarter);
	}

}
