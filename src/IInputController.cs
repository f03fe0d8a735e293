/*
 * Declares a registry of IInputListener objects, with a count, an enumerable view, and methods to
 * add and remove listeners.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public interface IInputController
{
	int               ListenersCount	{ get; }
	IEnumerable<IInputListener>	InputListeners	{ get; }

	void AddInputListener	(IInputListener inputListener);
	void RemoveInuputListener(IInputListener inputListener);
}
