/*
 * Maps shake events to camera shakers: each ShakeInfo pairs one ShakeEvent with a list of shaker
 * profiles, and ShakeInfos holds all the pairs in asset order.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraShakerMap : ScriptableObject {

    public enum ShakeEvent {
        CharacterHurt,
        EarthQuake,
        CharacterDeath,
        PropsFall,
        LesserDeflectionDestroy,
    }

    [System.Serializable]
    public class ShakeInfo {
        public ShakeEvent ShakeType;
        public List<CameraShakerBaseProfile> Shakers = new List<CameraShakerBaseProfile>();
    }

    public List<ShakeInfo> ShakeInfos = new List<ShakeInfo>();
   
}
