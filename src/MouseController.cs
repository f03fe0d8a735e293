/*
 * Maps left and right clicks to touches, except during pause, level end or game over, or with the
 * pointer over UI.
 */
using UnityEngine;

public class MouseController : InputcontrollerBase
{
	protected override void OnUpdate()
	{
		var global = Global.Instance;

		if (global.GamePause || global.IsLevelComplete || global.IsGameOver)
			return;

		if (UICamera.Raycast(Input.mousePosition))
			return;

		if (Input.GetMouseButtonDown(0))
			OnLeftTouch();
		else if (Input.GetMouseButtonDown(1))
			OnRightTouch();
	}
}
