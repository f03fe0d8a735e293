/*
 * Turns a press of one of the first three mouse buttons into one touch per frame, left at or left
 * of screen center, otherwise right.
 */
using UnityEngine;

public class TouchController : InputcontrollerBase
{
	protected override void OnUpdate()
	{
		var global = Global.Instance;

		if (global.GamePause || global.IsLevelComplete || global.IsGameOver)
			return;

		if (UICamera.Raycast(Input.mousePosition))
			return;

		const int maxTouches = 3;
		var middle = Screen.width / 2;
		for (int i = 0; i < maxTouches; i++)
		{
			if (!Input.GetMouseButtonDown(i))
				continue;
			if (Input.mousePosition.x <= middle)
				OnLeftTouch();
			else
				OnRightTouch();
			break;
		}
	}
}
