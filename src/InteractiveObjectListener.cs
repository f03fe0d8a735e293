/*
 * Static hub that relays kill, destroy, hurt and start notifications for interactive objects to
 * every registered listener. During a dispatch, adds and removes are queued in side sets rather
 * than changing the set being enumerated; the outermost dispatch then applies removals, then
 * additions. A dispatch raised from inside a listener finds the flag already set and leaves the
 * flushing to the outer one.
 */
using System.Collections.Generic;

public static class InteractiveObjectListener
{
	#region Helper collections
	private static readonly HashSet<IInteractiveObjectListener> InteractiveObjectListeners = new HashSet<IInteractiveObjectListener>();
	private static readonly HashSet<IInteractiveObjectListener> ListenersToAdd = new HashSet<IInteractiveObjectListener>();
	private static readonly  HashSet<IInteractiveObjectListener> ListenersToRemove = new HashSet<IInteractiveObjectListener>();
	#endregion
	private static bool _isIterating;

	public static void AddInteractiveObjectListener(IInteractiveObjectListener listener)
	{
		// Adding a listener already present changes nothing, since these are sets.
		if (_isIterating)
			ListenersToAdd.Add(listener);
		else
			InteractiveObjectListeners.Add(listener);
	}

	public static void RemoveInteractiveObjectListener(IInteractiveObjectListener listener)
	{
		if (_isIterating)
			ListenersToRemove.Add(listener);
		else
			InteractiveObjectListeners.Remove(listener);
	}

	private static void AddListeners()
	{
		InteractiveObjectListeners.UnionWith(ListenersToAdd);
		ListenersToAdd.Clear();
	}

	private static void RemoveListeners()
	{
		foreach (var listener in ListenersToRemove)
			InteractiveObjectListeners.Remove(listener);
		ListenersToRemove.Clear();
	}

	public static void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
	{
		var wasInterating = _isIterating;
		_isIterating = true;
		foreach (var listener in InteractiveObjectListeners)
			listener.OnInteractiveObjectKilled(interactiveObject);
		// Removals go first, so a listener both removed and added during one dispatch stays
		// registered, in either order; a listener queued for removal can still be called later in
		// the same pass.
		if (!wasInterating)
		{
			_isIterating = false;
			RemoveListeners();
			AddListeners();
		}
	}

	public static void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
	{
		var wasInterating = _isIterating;
		_isIterating = true;
		foreach (var listener in InteractiveObjectListeners)
			listener.OnInteractiveObjectDestoyed(interactiveObject);
		if (!wasInterating)
		{
			_isIterating = false;
			RemoveListeners();
			AddListeners();
		}
	}

	public static void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
	{
		var wasInterating = _isIterating;
		_isIterating = true;
		foreach (var listener in InteractiveObjectListeners)
			listener.OnInteractiveObjectHurt(interactiveObject);
		if (!wasInterating)
		{
			_isIterating = false;
			RemoveListeners();
			AddListeners();
		}
	}

	public static void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
	{
		var wasInterating = _isIterating;
		_isIterating = true;
		foreach (var listener in InteractiveObjectListeners)
			listener.OnInteractiveObjectStarted(interactiveObject);
		if (!wasInterating)
		{
			_isIterating = false;
			RemoveListeners();
			AddListeners();
		}
	}
	/// <summary>
	/// Clears live and queued listeners directly, so it must not be called from inside a dispatch.
	/// </summary>
	public static void Clear()
	{
		InteractiveObjectListeners.Clear();
		ListenersToAdd.Clear();
		ListenersToRemove.Clear();
	}
}
