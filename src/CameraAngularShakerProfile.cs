/*
 * Angular shake settings; ShakerType makes the base class add a CameraAngularShaker component.
 */
using System;
using UnityEngine;

public class CameraAngularShakerProfile : CameraShakerBaseProfile
{
	public float Angle = 15;
	public int SideSwitchCount = 2;
	public float DurationForOneSide = 0.2f;

	public override Type ShakerType
	{
		get
		{
			return typeof (CameraAngularShaker);
		}
	}
}
