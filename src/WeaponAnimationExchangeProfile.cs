/*
 * Describes how a weapon swaps unit animations. Base hit, block and hurt types each map to a list
 * of int replacement values. It also holds idle, walk and step-back values, an offset, special
 * idles tied to fx events, and a main state index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponAnimationExchangeProfile : ScriptableObject 
{
    [Serializable]
    public class HitAnimationExchanger
    {
        public Unit.HitType BaseState;
        /// <summary>
        /// ExchangeList holds plain ints rather than enum values, so nothing here checks them
        /// against any animation set.
        /// </summary>
        public List<int> ExchangeList = new List<int>();
    }

    [Serializable]
    public class BlockAnimationExchanger
    {
        public Unit.BlockType BaseState;
        public List<int> ExchangeList = new List<int>();
    }

    [Serializable]
    public class HurtAnimationExchanger
    {
        public Unit.HurtType BaseState;
        public List<int> ExchangeList = new List<int>();
    }

    /// <summary>
    /// A struct, so List elements are copies: changing a field through the list's indexer does not
    /// compile, and an edited copy has to be assigned back.
    /// </summary>
    [Serializable]
    public struct SpecialIdle
    {
        public Unit.IdleType Type;
        public FxEventMapProfile.FxEvent Event;
    }

    public int AnimationTypeAdd;
    public int IdleAnimation;
    public int WalkAnimation;
    public int StepBackAnimation;

    public bool IgnoreBaseAnimations;
    /// <summary>
    /// Defaults to 100, while the other int values here start at 0.
    /// </summary>
    public int WeaponMainStateIndex = 100;

    public List<HitAnimationExchanger> HitAnimationList = new List<HitAnimationExchanger>();
    public List<BlockAnimationExchanger> BlockAnimationList = new List<BlockAnimationExchanger>();
    public List<HurtAnimationExchanger> HurtAnimationList = new List<HurtAnimationExchanger>();

    public List<SpecialIdle> SpecialIdles = new List<SpecialIdle>();
}
