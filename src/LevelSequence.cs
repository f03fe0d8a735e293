/*
 * Asset holding an ordered list of level scenarios.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSequence : ScriptableObject
{
	public List<LevelScenario> Levels = new List<LevelScenario>();
}
