/*
 * Declares two touch callbacks, one for the left side and one for the right.
 */
using UnityEngine;

public interface IInputListener
{
	void OnLeftTouch();
	void OnRightTouch();
}
