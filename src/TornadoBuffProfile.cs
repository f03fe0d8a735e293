/*
 * Tornado buff timings and the tornado, meat and enemy effect prefabs. CreateBuff attaches a
 * TornadoBuff through the base helper, which returns null when the buff's Init fails.
 */
using UnityEngine;

public class TornadoBuffProfile : BuffProfile
{
	public float Timer = 3f;
	public float AllEnemyDeadTime = 2.5f;
	public float CharacterDisappearTimer;
	public float EnemyMoveDelay = 1f;
	public float EffectSoftRemoveTimer = 1f;

	public GameObject TornadoEffectPrefab;
	public GameObject MeatEffectPrefab;
	public GameObject EnemyEffectPrefab;

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<TornadoBuff>(gameObject, buffStarter);
	}
}
