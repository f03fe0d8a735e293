/*
 * Declares four notification methods. Each takes the IInteractiveObject that the event concerns
 * and returns nothing.
 */
using UnityEngine;

public interface IInteractiveObjectListener
{
	void OnInteractiveObjectKilled		(IInteractiveObject interactiveObject);
	void OnInteractiveObjectDestoyed	(IInteractiveObject interactiveObject);
	void OnInteractiveObjectHurt		(IInteractiveObject interactiveObject);
	void OnInteractiveObjectStarted		(IInteractiveObject interactiveObject);
}
