/*
 * Achievement profile that stores a restart count; each CreateHandler call returns a new handler.
 */
using UnityEngine;

public class RestartLevelAchievement : AchievementProfileBase
{
	public int RestartCount;

	public override IAchievementHandler CreateHandler()
	{
		return new RestartLevelAchievementHandler();
	}
}
