/*
 * Generic shaker base: Init stores the profile cast to T, so a profile of another type leaves
 * Profile null.
 */
using UnityEngine;

public abstract class CameraShakerBase<T> : MonoBehaviour, ICameraShaker where T : CameraShakerBaseProfile
{
    public T Profile { get; private set; }

    public virtual void Init(CameraShakerBaseProfile profile)
    {
        this.Profile = (object)profile as T;
    }

    public abstract void Stop();
}
