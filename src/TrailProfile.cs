/*
 * A data asset for choosing trails. Each TrailInfo ties a required buff, hit types and weapon
 * profiles to trail prefabs and to fx-event swaps. ColorExchange entries give per-buff tint and
 * core colors, next to default colors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrailProfile : ScriptableObject
{
    [Serializable]
    public class TrailInfo
    {
        public string Name;
        public BuffProfile RequiredBuff;
        public List<Unit.HitType> HitTypes = new List<Unit.HitType>();
        public List<WeaponProfile> WeaponTypes = new List<WeaponProfile>();
        public List<GameObject> Trails = new List<GameObject>();

        public List<HitEffectExchange> FxExchanges = new List<HitEffectExchange>();
    }

    [Serializable] 
    public class HitEffectExchange
    {
        public FxEventMapProfile.FxEvent ExchangedEvent;
        public FxEventMapProfile.FxEvent NormalEvent = FxEventMapProfile.FxEvent.CommonHit;
    }

    [Serializable] 
    public class ColorExchange
    {
        public BuffProfile Buff;
        /// <summary>
        /// Both colors default to red, while the profile-level default colors start at the zero
        /// value, transparent black.
        /// </summary>
        public Color TintColor = Color.red;
        public Color CoreColor = Color.red;
    }

    public Color DefaultTintColor;
    public Color DefaultCoreColor;

    public float ExcalationScaleAdd = 0.5f;
    public float MaxExcalationScale = 3.0f;
    
    public List<TrailInfo> Trails = new List<TrailInfo>();
    /// <summary>
    /// A list, so nothing prevents two entries for the same buff.
    /// </summary>
    public List<ColorExchange> CollorExchanges = new List<ColorExchange>();
}
