/*
 * Asset describing one level: objectives, difficulty factors, star thresholds, visuals, music, and
 * timeline events kept in three typed lists. AllEvents is a merged, spawn-time-sorted view of
 * those lists that is cached, not saved, and rebuilt on demand; AddTimelineEvent and RemoveEvent
 * edit the typed lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class LevelScenario : ScriptableObject
{
	public LevelObjectives Objectives = new LevelObjectives();
	public int LevelIndex;
	public GameModeProfileBase GameMode;
	public LevelBackgroundProfile Layer;
	public int CharacterHealth = 10;
	public float EnemySpeedFactor = 1.0f;
	public float DefaultWarpFactor = 1.0f;
	public float ChainingFactor = 2.0f;
	public int FlawlessCompleteScore;
	public int BronzeStarScore;
	public int SilverStarScore;
	public int GoldStarScore;

	public int StartDestructibleObjects = 5;
	public float DestrObjMinCharacterDistance = 0.2f;
	public float DestrObjMaxCharacterDistance = 0.8f;
	public float DestrObjNextObjectTimer = 3;

	public string PreloaderTextKey;
	public Color UITintColor = Color.white;
	public SoundControllerProfile.MusicSounds Music = SoundControllerProfile.MusicSounds.Fight;

	public List<SkillProfile> CompleteLevelSkills = new List<SkillProfile>();
	public List<SpawnEvent> SpawnEvents = new List<SpawnEvent>();
	public List<AccelerationEvent> AccelerationEvents = new List<AccelerationEvent>();
	public List<LoopingEvent> LoopingEvents = new List<LoopingEvent>();
	public List<GameObject> DestructibleObjectsPrefabs = new List<GameObject>();
	public GameTutorialProfile Tutorial;

	[NonSerialized]
	private List<TimelineEvent> _allEvents;
	public Guid Id = Guid.NewGuid();

	public int TimelineEventsCount
	{
		get { return SpawnEvents.Count + AccelerationEvents.Count + LoopingEvents.Count; }
	}

	public List<TimelineEvent> AllEvents
	{
		get {
			// An empty cache counts as stale, so a scenario without events rebuilds it on every
			// read.
			if (_allEvents == null || _allEvents.Count == 0)
				UpdateAllEvents();
			return _allEvents; }
		protected set { _allEvents = value; }
	}

	/// <summary>
	/// Other TimelineEvent subtypes are ignored, and the cached AllEvents is not rebuilt here.
	/// </summary>
	public void AddTimelineEvent(TimelineEvent timelineEvent)
	{
		if (timelineEvent == null) return;
		var spawnEvent = timelineEvent as SpawnEvent;
		var accelerationEvent = timelineEvent as AccelerationEvent;
		var loopingEvent = timelineEvent as LoopingEvent;
		if (spawnEvent != null)
			SpawnEvents.Add(spawnEvent);
		else if (accelerationEvent != null)
			AccelerationEvents.Add(accelerationEvent as AccelerationEvent);
		else if (loopingEvent != null)
			LoopingEvents.Add(loopingEvent as LoopingEvent);
	}

	/// <summary>
	/// Extends LevelTime to the last cached event's spawn time when that is later (LevelTime 60,
	/// last event at 75 gives 75), then rebuilds the cache from the typed lists.
	/// </summary>
	public void Resort()
	{
		AllEvents = AllEvents.OrderBy(x => x.SpawnTime).ToList();
		if(AllEvents.Any())
			Objectives.LevelTime = Mathf.Max(Objectives.LevelTime, AllEvents.Last().SpawnTime);
		UpdateAllEvents();
	}

	public void RemoveEvent(Guid id)
	{
		SpawnEvents.RemoveAll(x => x.Id == id);
		AccelerationEvents.RemoveAll(x => x.Id == id);
		LoopingEvents.RemoveAll(x => x.Id == id);
		UpdateAllEvents();
	}

	/// <summary>
	/// Refills the cached list in place; List.Sort is unstable, so events sharing a spawn time may
	/// come out in any order.
	/// </summary>
	private void UpdateAllEvents()
	{
		if (_allEvents == null)
			_allEvents = new List<TimelineEvent>();
		_allEvents.Clear();
		_allEvents.AddRange(SpawnEvents.Select(e => (TimelineEvent)e));
		_allEvents.AddRange(LoopingEvents.Select(e => (TimelineEvent)e));
		_allEvents.AddRange(AccelerationEvents.Select(e => (TimelineEvent)e));
		_allEvents.Sort((a, b) => a.SpawnTime.CompareTo(b.SpawnTime));
	}
	/// <summary>
	/// Highest threshold first, inclusive: with bronze 100, silver 200, gold 300, a score of 250
	/// gives 2, 300 gives 3 and 99 gives 0.
	/// </summary>
	public int GetStarsCount(int score)
	{
		if (score >= GoldStarScore)
			return 3;
		if (score >= SilverStarScore)
			return 2;
		if (score >= BronzeStarScore)
			return 1;
		return 0;
	}

	public LevelInfo CreateLevelInfo()
	{
		var levelInfo = new LevelInfo
		{
			LevelName = name
		};
		return levelInfo;
	}
}
