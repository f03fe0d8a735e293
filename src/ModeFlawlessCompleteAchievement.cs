/*
 * Achievement profile that records which game mode it targets and creates its own handler.
 */
using UnityEngine;

public class ModeFlawlessCompleteAchievement : AchievementProfileBase
{
	public enum ModeType
	{
		MobRound,
		WeaponMode,
		ThunderStormMode,
		DefenderMode,
		TimedMode,
	}

	/// <summary>
	/// Set per profile to one of the five modes above.
	/// </summary>
	public ModeType CurrentMode;

	public override IAchievementHandler CreateHandler()
	{
		return new ModeFlawlessCompleteAchievementHandler();
	}
}
