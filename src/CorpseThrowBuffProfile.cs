/*
 * Settings for the corpse throw buff; CreateBuff attaches a CorpseThrowBuff through the base
 * helper.
 */
using UnityEngine;

public class CorpseThrowBuffProfile : BuffProfile 
{
	public ProjectileProfile ProjectileProfile;
	public GameObject EnemyExplosionPrefab;

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<CorpseThrowBuff>(gameObject, buffStarter);
	}
}
