/*
 * Base asset for camera shake settings. CreateShaker adds the subclass's ShakerType component to
 * the camera object. If that component does not implement ICameraShaker, it is destroyed and null
 * is returned; otherwise it is initialised with this profile.
 */
using System;
using UnityEngine;

public abstract class CameraShakerBaseProfile : ScriptableObject
{
	public float Delay;

	public abstract Type ShakerType { get; }

	public ICameraShaker CreateShaker(GameObject cameraGameObject)
	{
		var shakerObj = cameraGameObject.AddComponent(ShakerType);

		var cameraShaker = shakerObj as ICameraShaker;

		if (cameraShaker == null)
		{
			Destroy(shakerObj);
			return null;
		}

		cameraShaker.Init(this);

		return cameraShaker;
	}
}
