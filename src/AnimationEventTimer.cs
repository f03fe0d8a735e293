/*
 * Counts down the length of a unit's current animation and tells the unit when the hit frame and
 * the end are reached. Durations and hit times come from the unit's animation profile and are
 * indexed by state at Start. The count advances only when CustomUpdate is called, using the unit's
 * own DeltaTime.
 */
using UnityEngine;
using System.Collections.Generic;


public class AnimationEventTimer : MonoBehaviour
{
    public float FlipJumpHeight { get; private set; }

    public float JumpHeight { get; private set; }
    
    public float Gravitation { get; private set; }
    
    public float JumpDownDuration { get; private set; }
    
    private Unit _unit;

    public Unit.MainAnimationState CurrentState { get; private set; }

    private float _timer;
    private float _hitTime;
    private bool _useHit;

    public float TimeToHit
    {
        // Time left until the hit event while positive; for example, a timer of 0.9 and a hit mark
        // of 0.7 give 0.2.
        get { return _timer - _hitTime; }
    }

    private AnimationMapProfile _animationMapProfile;

    public readonly Dictionary<Unit.MainAnimationState, AnimationMapProfile.AnimationConfig> AnimationMap =
        new Dictionary<Unit.MainAnimationState, AnimationMapProfile.AnimationConfig>();

    private void Start()
    {
        // The profile is still unset here, so this call returns without assigning anything.
        InitJumparams();
        _unit = GetComponent<Unit>();
        if (_unit == null)
        {
            return;
        }
        _animationMapProfile = _unit.AnimationMap;
        if (_animationMapProfile == null)
        {
            return;
        }
        
        InitJumparams();
        foreach (var animationConfig in _animationMapProfile.Animations)
        {
            // Add throws if two configs in the profile share an AnimationState.
            AnimationMap.Add(animationConfig.AnimationState, animationConfig);
        }
    }

    private void InitJumparams()
    {
        if (_animationMapProfile == null)
        {
            return;
        }
        FlipJumpHeight = _animationMapProfile.FlipJumpHeight;
        JumpDownDuration = _animationMapProfile.JumpDownDuration;
        JumpHeight = _animationMapProfile.JumpHeight;
        Gravitation = _animationMapProfile.Gravitation;
    }

    private void Update()
    {
       
    }

    public void CustomUpdate()
    {
        // A non-positive timer means the animation has finished or been reset, so the done events
        // fire only once.
        if (_timer <= 0 || _unit == null)
        {
            return;
        }
        _timer -= _unit.DeltaTime;

        // When one large step crosses both marks, the hit event fires before the done event in the
        // same call.
        if (_useHit && _timer <= _hitTime)
        {
            _useHit = false;
            _unit.OnAnimationHitEvent();
        }

        if (_timer <= 0)
        {
            // A dead unit gets the death-complete callback in place of the normal done event.
            if (_unit.IsDead)
            {
                _unit.OnDeathComplete();
            }
            else
            {
                _unit.OnAnimationDoneEvent();
            }
        }
    }

    public void StartTimer(Unit.MainAnimationState animation)
    {
        if (_unit == null || animation == Unit.MainAnimationState.Null)
        {
            return;
        }

        // An unknown state leaves the previous timer running unchanged.
        if (!AnimationMap.ContainsKey(animation))
        {
            return;
        }

        CurrentState = animation;

        var animationInfo = AnimationMap[animation];

        _timer = animationInfo.Duration;
        _useHit = animationInfo.IsHitAnimation;
        // Converts elapsed hit time into a countdown mark: with Duration 1.0 and HitTime 0.3 the
        // mark is 0.7, so the hit fires after 0.3 seconds.
        _hitTime = animationInfo.Duration - animationInfo.HitTime;
    }

    public void ResetTimer()
    {
        // _timer becomes negative, so that CustomUpdate does nothing after a reset
        // and no Unit.OnAnimationDoneEvent will be called
        _timer = -1;
    }
}
