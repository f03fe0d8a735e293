/*
 * Timeline event naming a track; the copy constructor and Clone carry the name over the base
 * fields, and its timeline sizes match AccelerationEvent's.
 */
using System;

[Serializable]
public class LoopingEvent : TimelineEvent
{
	public string TrackName;

	public LoopingEvent()
	{
	}

	public LoopingEvent(LoopingEvent other) : base(other)
	{
		TrackName = other.TrackName;
	}

	public override float TimelineWidth
	{
		get { return 20; }
	}

	public override float TimelineHeight
	{
		get { return 180; }
	}

	public override float TimelineSelectedWidth
	{
		get { return 22; }
	}

	public override float TimelineSelectedHeight
	{
		get { return 182; }
	}

	public override TimelineEvent Clone()
	{
		return new LoopingEvent(this);
	}
}
