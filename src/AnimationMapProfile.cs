/*
 * Asset of animation timings: a list of per-state entries with a duration and an optional hit
 * time, plus jump, jump-down, gravity and flip-jump values that other code reads.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AnimationMapProfile : ScriptableObject
{
	[Serializable]
	public class AnimationConfig
	{
		public Unit.MainAnimationState AnimationState;
		public float Duration = 0.5f;
		public bool IsHitAnimation;
		public float HitTime;
	}
	public List<AnimationConfig> Animations = new List<AnimationConfig>();

	public float JumpDownDuration = 0.1f;
	public float JumpHeight = 1.5f;
	public float Gravitation = 20;
	public float FlipJumpHeight = 2;
}
