/*
 * Achievement profile that stores a skill count and creates a new matching handler on each call.
 */
using UnityEngine;

public class OpenSkillAchiement : AchievementProfileBase
{
	public int SkillCount;

	public override IAchievementHandler CreateHandler ()
	{
		return new OpenSkillAchiementHandler();
	}
}
