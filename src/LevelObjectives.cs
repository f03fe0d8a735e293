/*
 * Serializable objectives a LevelScenario embeds: level time, game mode, target count.
 */
using System;

[Serializable]
public class LevelObjectives
{
	public float LevelTime;
	public GameMode LevelMode;
	public int TargetObjectsCount;

	public enum GameMode
	{
		MobMode,
		BossMode,
		DefenderMode,
		ThunderstormMode,
		WeaponMode,
		TimedMode,
		Tutorial,
	};
}
