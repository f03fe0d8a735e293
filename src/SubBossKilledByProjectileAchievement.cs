/*
 * Achievement profile that stores a sub-boss count; CreateHandler returns a new matching handler
 * on each call.
 */
using UnityEngine;

public class SubBossKilledByProjectileAchievement : AchievementProfileBase
{
	public int SubBossCount;

	public override IAchievementHandler CreateHandler ()
	{
		return new SubBossKilledByProjectileAchievementHandler();
	}
}
