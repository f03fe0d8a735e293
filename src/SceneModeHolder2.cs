/*
 * Copies a target-type map's lumination and shading settings together with an owner object, and
 * ApplySceneMode pushes them to the combat camera's level background.
 */
using UnityEngine;

public class SceneModeHolder2
{
	public object Holder { get; private set; }

	public bool UseLumination { get; private set; }

	public float LuminationValue { get; private set; }

	public bool UseShading { get; private set; }

	public Color ShadingColor { get; private set; }

	public float SwitchDuration { get; private set; }

	public SceneModeHolder2(object holder, CommonMaterialPropertiesMap.TargetTypeMap targetTypeMap)
	{
		Holder = holder;
		UseLumination = targetTypeMap.UseLumination;
		LuminationValue = targetTypeMap.LuminationValue;
		UseShading = targetTypeMap.UseShading;
		ShadingColor = targetTypeMap.ShadingColor;
		SwitchDuration = targetTypeMap.SwitchDuration;
	}

	/// <summary>
	/// An unused setting resets the background only when Holder is null, so an owned instance
	/// leaves earlier custom lumination or shading in place.
	/// </summary>
	public void ApplySceneMode()
	{
		if (UseLumination)
		{
			CombatCamera.Instance.LevelBackground.SetCustomLumination(LuminationValue, SwitchDuration);
		}
		else if (Holder == null)
		{
			CombatCamera.Instance.LevelBackground.ResetCustomLumination();
		}
		if (UseShading)
		{
			CombatCamera.Instance.LevelBackground.SetCustomShading(ShadingColor, SwitchDuration);
		}
		else if (Holder == null)
		{
			CombatCamera.Instance.LevelBackground.ResetCustomShade();
		}
	}
}
