/*
 * Drives a timed series of hits against the character for an Enemy on the same object. Start
 * builds one countdown per entry of the enemy's hit-hint side sequence. UpdateHits, fed an
 * external delta, counts them down and strikes when any reaches zero, then rebases them. Interact
 * drops the front countdown on a correct hit, and OnMiss rebases and strikes. Start opens the boss
 * fight in the GUI and breaks the character's chain; StopBossFight closes it, clears the global
 * boss and removes the component.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class SubBoss : MonoBehaviour
{
    private Enemy _parent;
    private SubBossCommonProfile _profile;

    private readonly List<float> _actionTimers = new List<float>();

    public bool AllowAttack { get; private set; }

    void Start()
    {
        _parent = GetComponent<Enemy>();
        // The component removes itself unless a living Enemy with a sub-boss profile is present,
        // so later methods can rely on both.
        if (_parent == null || _parent.IsDead)
        {
            Destroy(this);
            return;
        }
        _profile = _parent.Profile.SubBossProfile;
        if (_profile == null)
        {
            Destroy(this);
            return;
        }
        InitActions();
        CombatSceneGuiMap.Instance.StartBossFight();
        Global.Instance.Character.BreakChain();
    }

    /// <summary>
    /// Timers are cumulative. The first fires after QuantumPullCapacity, and each later one adds
    /// ActionTimeQuantum, plus FlipTimeQuantum when the side changes. Example: sides L, L, R with
    /// capacity 1, action 0.5 and flip 0.3 give 1, 1.5 and 2.3.
    /// </summary>
    private void InitActions()
    {
        float accTimer = 0f;
        List<UnitBase.Side> sideSequence = _parent.CreateHitHintsSequence();        
        for (int sideI = 0; sideI < sideSequence.Count; ++sideI)
        {
            if (sideI != 0)
            {
                accTimer += _profile.ActionTimeQuantum;
                if (sideSequence[sideI] != sideSequence[sideI - 1])
                { 
                    accTimer += _profile.FlipTimeQuantum;
                }
            }
            _actionTimers.Add(_profile.QuantumPullCapacity + accTimer);
        }
    }

    public void UpdateHits(float deltaTime)
    {
        if (_actionTimers == null || _actionTimers.Count == 0 || Global.Instance.Character == null || Global.Instance.Character.IsDead)
            return;

        if (GameTuturialController.Instance != null && GameTuturialController.Instance.IsEnemiesLocked)
            return;

        // Captured before this frame's subtraction and clamped at zero; it is the baseline for the
        // rebase below.
        float minTimer = Mathf.Max(_actionTimers.Min(), 0f);

        // When even the nearest action is further away than capacity plus flip time, countdowns
        // run faster by FarSpeedMultiplier.
        if (minTimer > _profile.QuantumPullCapacity + _profile.FlipTimeQuantum)
        {
            deltaTime *= _profile.FarSpeedMultiplier;
        }

        deltaTime *= _parent.SubbossFastMoveMultiplier;

        for (int i = 0; i < _actionTimers.Count; i++)
        {
            _actionTimers[i] -= deltaTime;
        }

        // No timer is removed here. Negatives are clamped to 0, then every timer is shifted by
        // capacity minus minTimer. Example: timers 0.1 and 0.6, delta 0.2, capacity 1 become -0.1
        // and 0.4, then 0 and 0.4, then 0.9 and 1.3.
        if (_actionTimers.Any(x => x <= 0f))// Attack
        {
            HitCharacter();
            for (int i = 0; i < _actionTimers.Count; i++)
            {
                float f = _actionTimers[i];
                if (f < 0f)
                    f = 0f;
                _actionTimers[i] = f + _profile.QuantumPullCapacity - minTimer;
            }
        }


        // The GUI hints advance by the same scaled delta as the timers.
        CombatSceneGuiMap.Instance.UpdateSubBossHitHints(deltaTime);
    }

    public void ResetTimers()
    {
        // Guards Min, which throws on an empty list.
        float minTimer = _actionTimers.Count == 0 ? 0f : _actionTimers.Min();
        if (minTimer < 0f) minTimer = 0f;
        for (int i = 0; i < _actionTimers.Count; i++)
        {
            float f = _actionTimers[i];
            if (f < 0f)
                f = 0f;
            // Same rebase as in UpdateHits, but using the current minimum; the adjustment keeps
            // timers in order.
            _actionTimers[i] = f + _profile.QuantumPullCapacity - minTimer;
        }
    }

    public void OnMiss()
    {
        ResetTimers();
        HitCharacter();
    }

    private void HitCharacter()
    {
        Global.Instance.Character.OrientTo(_parent);
        _parent.InstantHitCharacter();
        CombatSceneGuiMap.Instance.OnSubBossMiss();
    }

    public void StopBossFight()
    {
        CombatSceneGuiMap.Instance.StopBossFight();
        Global.Instance.CurrentBoss = null;
        Destroy(this);
    }

    /// <summary>
    /// List order follows the side sequence, so a correct hit always consumes the earliest entry;
    /// once the list is empty, UpdateHits stops attacking.
    /// </summary>
    public void Interact()
    {
        if (_parent.IsDead)
            return;

        int i = _actionTimers.Count;
        if (i == 0) return;

        _actionTimers.RemoveAt(0);
        CombatSceneGuiMap.Instance.OnCorrectHit();
    }
}
