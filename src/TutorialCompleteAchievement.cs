/*
 * Achievement profile with no settings; CreateHandler returns a new tutorial-complete handler each
 * time.
 */
using UnityEngine;

public class TutorialCompleteAchievement : AchievementProfileBase
{
	public override IAchievementHandler CreateHandler ()
	{
		return new TutorialCompleteAchievementHandler();
	}
}
