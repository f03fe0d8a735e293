/*
 * Base timeline entry with a spawn time, a unique Id, and fixed sizes for drawing it on a
 * timeline. Subclasses override Clone to copy their own fields.
 */
using System;
using UnityEngine;

[Serializable]
public class TimelineEvent
{
    public float SpawnTime;
    /// <summary>
    /// Every instance gets its own Guid, and the copy constructor does not carry the Id over.
    /// </summary>
    public readonly Guid Id = Guid.NewGuid();

    protected TimelineEvent()
    {
    }

    public TimelineEvent(TimelineEvent other)
    {
        SpawnTime = other.SpawnTime;
    }

    public virtual float TimelineWidth { get { return 50; } }
    public virtual float TimelineHeight { get { return 50; } }
    /// <summary>
    /// A selected entry is drawn 2 units larger in each direction.
    /// </summary>
    public virtual float TimelineSelectedWidth { get { return 52; } }
    public virtual float TimelineSelectedHeight { get { return 52; } }

    public virtual TimelineEvent Clone()
    {
        return new TimelineEvent(this);
    }
}
