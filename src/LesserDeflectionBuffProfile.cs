/*
 * Reflection settings: a hit count, boss-only and all-sources flags, an enemy material timer and a
 * list of enemy profiles. CreateBuff attaches a LesserDeflectionBuff through the base helper.
 */
using System.Collections.Generic;
using UnityEngine;

public class LesserDeflectionBuffProfile : BuffProfile 
{
	public int ReflectedHitCount;
	public bool ReflectHitOnlyFromBoss;
	public bool ReflectFromAll;
	public float EnemyMaterialChangeTimer = 0.7f;

	public List<EnemyProfile> EnemyProfiles = new List<EnemyProfile>();

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter)
	{
		return CreateBuff<LesserDeflectionBuff>(gameObject, buffStarter);
	}
}
