/*
 * Lists, per hit type, the allowed hurt, block and death reactions.
 * HitReactionMapProfileDictionary turns that list into a dictionary keyed by hit type for lookup.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class HitReactionMapProfile : ScriptableObject {
    [Serializable]
    public class HitActionConfig {
        public Unit.HitType Hit;
        public List<Unit.HurtType> Hurts     = new List<Unit.HurtType>();
        public List<Unit.BlockType> Blocks   = new List<Unit.BlockType>();
        public List<Unit.DeathType> Deaths   = new List<Unit.DeathType>();
    }

    public List<HitActionConfig> HitConfigs = new List<HitActionConfig>();
}


public class HitReactionMapProfileDictionary {
    public Dictionary<Unit.HitType, HitReactionMapProfile.HitActionConfig> ReactionMap =
        new Dictionary<Unit.HitType, HitReactionMapProfile.HitActionConfig>();

    /// <summary>
    /// A null profile leaves the map empty. Duplicate hit types keep the last entry: if configs A
    /// and then B share a hit type, B ends up in the map.
    /// </summary>
    public HitReactionMapProfileDictionary(HitReactionMapProfile profile) {
        if (profile == null) {
            return;
        }

        foreach (var item in profile.HitConfigs) {
            if (ReactionMap.ContainsKey(item.Hit)) {
                ReactionMap[item.Hit] = item;
            }
            else {
                ReactionMap.Add(item.Hit, item);
            }
        }
    }
}
