/*
 * Timeline event carrying speed and warp factors, both 1 by default; the copy constructor and
 * Clone copy them over the base fields, and its timeline size is 20 by 180, or 22 by 182 when
 * selected.
 */
using System;

[Serializable]
public class AccelerationEvent : TimelineEvent
{
	public float SpeedFactor = 1.0f;
	public float WarpFactor = 1.0f;

	public AccelerationEvent()
	{
	}

	public AccelerationEvent(AccelerationEvent other) : base(other)
	{
		SpeedFactor = other.SpeedFactor;
		WarpFactor = other.WarpFactor;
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
		return new AccelerationEvent(this);
	}
}
