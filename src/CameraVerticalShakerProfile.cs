/*
 * Holds vertical shake settings (angle, side switch count and per-side duration) and always
 * reports CameraVerticalShaker as its shaker type.
 */
using System;
using UnityEngine;


public class CameraVerticalShakerProfile : CameraShakerBaseProfile {
    public float Angle = 15;
    public int SideSwitchCount = 2;
    public float DurationForOneSide = 0.2f;
    
    public override Type ShakerType {
        get {
            return typeof(CameraVerticalShaker);
        }
    }
}
