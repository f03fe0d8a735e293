/*
 * Translates a unit's motion state and sub-state into weapon-specific animation states defined by
 * a WeaponAnimationExchangeProfile. The constructor groups the profile's block, hurt and hit lists
 * by base state into dictionaries. GetAnimationExchange swaps idle, run and step-back for fixed
 * profile animations and picks a random candidate for hit, block and hurt. It then replaces the
 * main state with the weapon's main state index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class WeaponAnimationExchanger
{
    public class ExchangeData
    {
        /// <summary>
        /// Candidate sub-states; one is chosen at random per exchange.
        /// </summary>
        public List<int> AnimationStates = new List<int>();
    }

    /// <summary>
    /// Stays null when the constructor receives null; GetAnimationExchange checks for that, while
    /// MainState, AnimationTypeAdd and GetRandomSpecialIdle read it directly.
    /// </summary>
    readonly WeaponAnimationExchangeProfile _profile;
    /// <summary>
    /// When true, idle, run, step-back, block and hurt states pass through unchanged; hit states
    /// are still exchanged.
    /// </summary>
    public bool IgnoreBaseAnimations;

    public Dictionary<int, ExchangeData> BlockTypeExchanger = new Dictionary<int, ExchangeData>();
    public Dictionary<int, ExchangeData> HitTypeExchanger = new Dictionary<int, ExchangeData>();
    public Dictionary<int, ExchangeData> HurtTypeExchanger = new Dictionary<int, ExchangeData>();

    public WeaponAnimationExchanger(WeaponAnimationExchangeProfile weaponAnimationExchangeProfile)
    {
        if (weaponAnimationExchangeProfile == null)
        {
            return;
        }
        IgnoreBaseAnimations = weaponAnimationExchangeProfile.IgnoreBaseAnimations;
        _profile = weaponAnimationExchangeProfile;
        // Entries that share a base state are merged: two block entries for one state with lists
        // [3] and [5, 6] give candidates [3, 5, 6].
        foreach (var blockAnimationExchanger in _profile.BlockAnimationList)
        {
            var state = (int)blockAnimationExchanger.BaseState;
            if (!BlockTypeExchanger.ContainsKey(state))
            {
                BlockTypeExchanger.Add(state, new ExchangeData());
            }
            var exchanger = BlockTypeExchanger[state];
            exchanger.AnimationStates.AddRange(blockAnimationExchanger.ExchangeList);
        }
        foreach (var hurtAnimationExchanger in _profile.HurtAnimationList)
        {
            var state = (int)hurtAnimationExchanger.BaseState;
            if (!HurtTypeExchanger.ContainsKey(state))
            {
                HurtTypeExchanger.Add(state, new ExchangeData());
            }
            var exchanger = HurtTypeExchanger[state];
            exchanger.AnimationStates.AddRange(hurtAnimationExchanger.ExchangeList);
        }
        foreach (var hitAnimationExchanger in _profile.HitAnimationList)
        {
            var state = (int)hitAnimationExchanger.BaseState;
            if (!HitTypeExchanger.ContainsKey(state))
            {
                HitTypeExchanger.Add(state, new ExchangeData());
            }
            var exchanger = HitTypeExchanger[state];
            exchanger.AnimationStates.AddRange(hitAnimationExchanger.ExchangeList);
        }
    }

    public int MainState
    {
        get
        {
            return _profile.WeaponMainStateIndex;
        }
    }

    public int AnimationTypeAdd
    {
        get
        {
            return _profile.AnimationTypeAdd;
        }
    }

    public WeaponAnimationExchangeProfile.SpecialIdle GetRandomSpecialIdle()
    {
        if (_profile.SpecialIdles.Count == 0)
        {
            // An empty list yields a new placeholder whose Event is None rather than null.
            return new WeaponAnimationExchangeProfile.SpecialIdle { Event = FxEventMapProfile.FxEvent.None };
        }
        // Random.Range with ints excludes the upper bound, so it covers every index and no more.
        return _profile.SpecialIdles[Random.Range(0, _profile.SpecialIdles.Count)];
    }

    /// <summary>
    /// Returns true when the states should be used, possibly unchanged under IgnoreBaseAnimations;
    /// false leaves both untouched. For a hit, subState holds the base hit type on entry and one of
    /// its candidates on exit.
    /// </summary>
    public bool GetAnimationExchange(ref int mainState, ref int subState)
    {
        ExchangeData exchangeData = null;
        if (_profile == null)
        {
            return false;
        }
        switch (mainState)
        {
            case (int)Unit.MotionState.Idle:
                if (IgnoreBaseAnimations)
                {
                    return true;
                }
                subState = _profile.IdleAnimation;
                break;
            case (int)Unit.MotionState.RunForward:
                if (IgnoreBaseAnimations)
                {
                    return true;
                }
                subState = _profile.WalkAnimation;
                break;
            case (int)Unit.MotionState.RunBack:
                if (IgnoreBaseAnimations)
                {
                    return true;
                }
                subState = _profile.StepBackAnimation;
                break;
            case (int)Unit.MotionState.Hit:
                if (!HitTypeExchanger.ContainsKey(subState))
                {
                    return false;
                }

                exchangeData = HitTypeExchanger[subState];
                var hitValues = exchangeData.AnimationStates;
                if (!GetRandomValueFromList(hitValues, ref subState))
                {
                    return false;
                }
                break;
            case (int)Unit.MotionState.ReadyForBlock:
                if (IgnoreBaseAnimations)
                {
                    return true;
                }
                if (!BlockTypeExchanger.ContainsKey(subState))
                {
                    return false;
                }
                exchangeData = BlockTypeExchanger[subState];
                var blockValues = exchangeData.AnimationStates;
                if (!GetRandomValueFromList(blockValues, ref subState))
                {
                    return false;
                }
                break;
            case (int)Unit.MotionState.Hurted:
                if (IgnoreBaseAnimations)
                {
                    return true;
                }
                if (!HurtTypeExchanger.ContainsKey(subState))
                {
                    return false;
                }

                exchangeData = HurtTypeExchanger[subState];
                var hurtValues = exchangeData.AnimationStates;
                if (!GetRandomValueFromList(hurtValues, ref subState))
                {
                    return false;
                }
                break;
            default:
                return false;
        }
        // Reached only after the sub-state was replaced, so the main state switches to the
        // weapon's main state index.
        mainState = _profile.WeaponMainStateIndex;
        return true;
    }

    /// <summary>
    /// Picks an element with a value from 0 to 999 modulo the count; with 3 entries, index 0 gets
    /// 334 of the 1000 values and each other index 333. Null or empty lists return false and leave
    /// value unchanged.
    /// </summary>
    public static bool GetRandomValueFromList <T>(List<T> list, ref T value)
    {
        if (list == null || !list.Any())
        {
            return false;
        }
        var randValue = Random.Range(0, 1000);
        value = list[randValue % list.Count];
        return true;
    }
}
