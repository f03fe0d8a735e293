/*
 * Abstract base asset for buff settings: score, camera FOV, time warp, background fade and
 * notification fields, plus a factory. Each subclass's CreateBuff passes its concrete buff type to
 * the generic helper. The helper adds that component to the target object, gives it the starter
 * and this profile, and removes it again when Init reports failure.
 */
using UnityEngine;

public abstract class BuffProfile : ScriptableObject
{
	public bool CanBeParallellyExecuted;
	public int ScoreMultiplierIncrease;
	public Sprite CombatPopupIcon;
	public bool FovEnabled;
	public AnimationCurve CameraFovCurve;

	// Time Warp effect properties
	public bool TimeWarpEnabled;
	public bool TimeWarpStopOnTouch = true;
	public float MaxFactorToLockInput = -1f;
	public float TimeWarpCharacterFactor;
	public float TimeWarpEnemiesFactor;
	public float TimeWarpParticlesFactor;
	public float TimeWarpChance = 100;
	/// <summary>
	/// The default curve starts at 1, drops to 0.3 by 0.3, holds 0.3 until 0.8, and returns to 1 at
	/// 1.2.
	/// </summary>
	public AnimationCurve TimeWarpCurve = new AnimationCurve(
		new Keyframe(0, 1),
		new Keyframe(0.3f, 0.3f),
		new Keyframe(0.8f, 0.3f),
		new Keyframe(1.2f, 1));

	// Background fading effect properties
	public LevelBackgroundProfile.Layer.LayerType BackgroundFadeLayer = LevelBackgroundProfile.Layer.LayerType.WingsOfThePoenix;
	public bool BacgroindFadeEnabled;
	public float BackgroundFadeInTime;
	public float BackgroundFadeOutTime;
	public float BackgroundFadeInAlpha;
	public float BackgroundInDelay;
	public float BackgroundOutDelay;

	public string NameKey = string.Empty;
	public Color NotificationColor = Color.white;

	public abstract AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter = null);

	/// <summary>
	/// BuffStarter is assigned before Init(this) so that Init can use it. The method returns the
	/// new component, or null after scheduling the component's destruction when Init returns false.
	/// </summary>
	protected AbstractBuff CreateBuff<T>(GameObject gameObject, IBuffStarter buffStarter) where T: AbstractBuff
	{
		var buff = gameObject.AddComponent<T>();
		buff.BuffStarter = buffStarter;
		var isFine = buff.Init(this);
		if (!isFine)
		{
			Destroy(buff);
		}
		return isFine ? buff : null;

	}
}
