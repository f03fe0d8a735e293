/*
 * Settings asset for the camera; MoveTime sets the auto-move duration.
 */
#region Using Directives

using UnityEngine;

#endregion



public class MainMenuCameraControllerProfile : ScriptableObject
{
	#region Fields

	public float Height;
	public float MoveTime = 1f;

	#endregion
}
