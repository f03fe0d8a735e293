/*
 * Asset with a level's descriptive data and star score thresholds; LevelScenario.CreateLevelInfo
 * fills only its name.
 */
using UnityEngine;

public class LevelInfo : ScriptableObject
{
	public static string LevelInfoFolderPath
	{
		get { return "DesignData/"; }
	}

	public string LevelName;
	public int EnemiesCount;
	public GameModeProfileBase GameMode;
	public string OpenedSkill;
	public int LevelIndex;
	public int BronzeStarScore;
	public int SilverStarScore;
	public int GoldStarScore;
	public bool IsTutorial;
}
