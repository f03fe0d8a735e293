/*
 * Turns left and right arrow presses into left and right touches on the frame GetKeyDown reports
 * them; the array, sized from KeyState, holds the previous frame's values.
 */
using System.Linq;
using UnityEngine;

public class KeyboardController : InputcontrollerBase
{
	private readonly bool[] _keyStates = new bool[System.Enum.GetNames(typeof(KeyState)).Count()];

	enum KeyState
	{
		LeftArrow,
		RightArrow
	}

	protected override void OnUpdate()
	{
		var left = Input.GetKeyDown(KeyCode.LeftArrow);
		var right = Input.GetKeyDown(KeyCode.RightArrow);

		if (_keyStates[(int)KeyState.LeftArrow] != left && left)
			OnLeftTouch();
		if (_keyStates[(int)KeyState.RightArrow] != right && right)
			OnRightTouch();

		_keyStates[(int)KeyState.LeftArrow] = left;
		_keyStates[(int)KeyState.RightArrow] = right;
	}
}
