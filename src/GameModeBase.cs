/*
 * Generic base for game modes bound to a profile type T. Init stores the profile only if it is a
 * T, Start calls Reset, and Reset applies the profile's critical-death map. Subclasses override
 * the mode name, the objective check, kill counting and the GUI hook.
 */
using UnityEngine;

public abstract class GameModeBase<T> : MonoBehaviour, IMode where T : GameModeProfileBase
{
    public T Profile { get; protected set; }

    public GameModeProfileBase BaseProfile
    {
        get
        {
            return Profile;
        }
    }

    private bool _isMaterialChangeEnabled = true;

    public virtual bool IsMaterialChangeEnabled
    {
        get
        {
            return _isMaterialChangeEnabled;
        }
        set
        {
            _isMaterialChangeEnabled = value;
        }
    }

    public string IconName
    {
        get
        {
            return Profile.IconName;
        }
    }

    public abstract string ModeName { get; }
    public virtual bool IsLevelObjectivesComplete
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Returns false when the given profile is not a profile of this mode.
    /// </summary>
    public virtual bool Init(GameModeProfileBase profile)
    {
        // A profile of any other type becomes null through the as cast, so Init returns false.
        this.Profile = profile as T;

        return Profile != null;
    }

    public virtual void Erase()
    {
        // Destroys only this component, not the GameObject it sits on.
        Destroy(this);
    }

	protected virtual void Start()
    {
        this.Reset();
    }

    protected virtual void Update()
    {

    }

    /// <summary>
    /// Reset all states and data variables here.
    /// </summary>
    public virtual void Reset()
    {
        // Subclasses call base.Reset first, so the critical-death profile is set before their own
        // state.
        if (this.Profile.CriticalDeathMap != null)
        {
            CriticalDeathController.Instance.SetProfile(this.Profile.CriticalDeathMap);
        }
    }

    public virtual void OnGameGui()
    {

    }

    public virtual bool CheckKillForCounter(IInteractiveObject interactiveObject)
    {
        return true;
    }
}
