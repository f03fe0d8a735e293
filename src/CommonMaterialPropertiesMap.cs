/*
 * Stores material settings in three nested levels: a slot per event type, then a slot per scene
 * mode, then a slot per target object type. Each level is an array indexed by the integer value of
 * its enum. FindOrAddTargetTypeMap walks the first two levels. In create mode it grows short
 * arrays and fills empty slots; in lookup mode it returns null when something is missing.
 * SetMaterialProperties looks up in create mode and refills the profile slots. The lumination,
 * shading and switch-duration setters and getters look up with creation off, so they only touch
 * pairs that a creating call has already set up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommonMaterialPropertiesMap : ScriptableObject
{
    /// <summary>
    /// The root container. Its SceneTypeMaps array is indexed by (int)EventType, with None = 0
    /// taking slot 0. Unity serializes enums and array positions by number, so inserting or
    /// reordering EventType members would move each stored entry under a different event.
    /// </summary>
    [Serializable]
    public class EventTypeMap
    {
        public enum EventType
        {
            None = 0,
            WinterChill,
            LesserDeflection,
            LethalBlow,
            Weakness,
            WingsOfThePhoenix,
            AstralProjection,
            CorpseThrow,
            EarthQuake,
            FlamingStrike,
            FrostRay,
            HeavenlySword,
            InternalReverses,
            KiStrikes,
            RangedMastery, 
            Tornado,
            WeaponMastery,
            WhirlWind,
            LesserDeflectionEnemy,
            VillageDefault,
            ForestDefault,
            MountainDefault,
            TempleDefault,
            CityDefault,
            CharacterDeath,
        }

        /// <summary>
        /// Indexed by event type. Starts null and is brought up to the EventType count (25 values)
        /// only by a creating lookup.
        /// </summary>
        [SerializeField]
        public SceneTypeMap[] SceneTypeMaps;
    }

    [Serializable]
    public class SceneTypeMap
    {
        public enum SceneMode
        {
            Basic = 0,
            ThunderstormDark,
            ThunderstormLight,
            WeaponMode
        }
        
        /// <summary>
        /// Indexed by (int)SceneMode, so it holds up to 4 entries for one event.
        /// </summary>
        [SerializeField]
        public TargetTypeMap[] TargetTypeMaps;
    }

    [Serializable]
    public class TargetTypeMap
    {
        /// <summary>
        /// Character = 0 through Weapon = 4. A MaterialProfile's Target picks which of the 5
        /// MaterialProfiles slots it fills.
        /// </summary>
        public enum TargetObjectType
        {
            Character,
            Enemy,
            Props,
            CharacterWeapon,
            Weapon
        }
        
        /// <summary>
        /// One slot per TargetObjectType, filled by SetMaterialProperties. A null slot means that
        /// target has no profile for this event and scene-mode pair.
        /// </summary>
        [SerializeField]
        public MaterialProfile[] MaterialProfiles;
        
        public bool UseLumination;
        public float LuminationValue;
        
        public bool UseShading;
        public Color ShadingColor;
        public float SwitchDuration;
    }
    
    /// <summary>
    /// Initialized inline so MaterialProperties is never null on a new instance. Its SceneTypeMaps
    /// array still starts null.
    /// </summary>
    public EventTypeMap MaterialProperties = new EventTypeMap();
    
    /// <summary>
    /// Returns the entry for one event and scene-mode pair. Example in create mode: for FrostRay
    /// (10) and WeaponMode (3), the top array is grown to 25 slots and slot 10 gets a SceneTypeMap.
    /// That map's array is grown to 4 slots and slot 3 gets a new TargetTypeMap. In lookup mode the
    /// same call returns null if either slot is empty.
    /// </summary>
    public TargetTypeMap FindOrAddTargetTypeMap(EventTypeMap.EventType eventType, SceneTypeMap.SceneMode sceneMode, bool createIfNotExist = true)
    {
        int eventTypesCount = Enum.GetValues(typeof(EventTypeMap.EventType)).Length;
        if (MaterialProperties.SceneTypeMaps == null)
        {
            if (createIfNotExist)
            {
                MaterialProperties.SceneTypeMaps = new SceneTypeMap[eventTypesCount];    
            }
            else
            {
                return null;
            }
     
        }

        // Growth copies the old entries to the same indices, so existing events keep their data.
        // In lookup mode a short array is left as it is, and the bounds check below covers it.
        if (MaterialProperties.SceneTypeMaps.Length < eventTypesCount && createIfNotExist)
        {
            var oldArray = MaterialProperties.SceneTypeMaps;
            MaterialProperties.SceneTypeMaps = new SceneTypeMap[eventTypesCount];
            for (int i = 0; i < oldArray.Length; i++)
            {
                MaterialProperties.SceneTypeMaps[i] = oldArray[i];
            }
        }

        if (!createIfNotExist)
        {
            // Lookup mode stops here for an event index past the end of the array or for an empty
            // slot, so it never creates an event-level entry.
            if ((int)eventType >= MaterialProperties.SceneTypeMaps.Length || MaterialProperties.SceneTypeMaps[(int) eventType] == null)
            {
                return null;
            }
        }
        
        // This slot can only still be null here in create mode, because lookup mode has already
        // returned for a null slot.
        if (MaterialProperties.SceneTypeMaps[(int)eventType] == null)
        {
            MaterialProperties.SceneTypeMaps[(int) eventType] = new SceneTypeMap();
        }

        var typeMap = MaterialProperties.SceneTypeMaps[(int) eventType];
        int sceneModesCount = Enum.GetValues(typeof(SceneTypeMap.SceneMode)).Length;

        // As at the top level, a short array here is grown by copying, so existing scene-mode
        // entries for that event keep their index; this runs even when createIfNotExist is false.
        if (typeMap.TargetTypeMaps == null || typeMap.TargetTypeMaps.Length < sceneModesCount)
        {
            var oldTargetArray = typeMap.TargetTypeMaps;
            typeMap.TargetTypeMaps = new TargetTypeMap[sceneModesCount];
            if (oldTargetArray != null)
            {
                Array.Copy(oldTargetArray, typeMap.TargetTypeMaps, oldTargetArray.Length);
            }
        }

        // Even in lookup mode the TargetTypeMaps array may have just been replaced by a longer
        // one, so a lookup can still change the asset.
        if (typeMap.TargetTypeMaps[(int)sceneMode] == null)
        {
            if (!createIfNotExist)
            {
                return null;
            }
            typeMap.TargetTypeMaps[(int)sceneMode] = new TargetTypeMap();
        }

        var targetTypeMap = typeMap.TargetTypeMaps[(int)sceneMode];
        
        return targetTypeMap;
    }

    /// <summary>
    /// Replaces the whole profile set for the pair, creating the entries if they are missing.
    /// </summary>
    public void SetMaterialProperties(
    EventTypeMap.EventType eventType,
    SceneTypeMap.SceneMode sceneMode,
    IEnumerable<MaterialProfile> materialProfiles)
    {
        var targetTypeMap = FindOrAddTargetTypeMap(eventType, sceneMode);
        
        int targetObjectTypeCount = Enum.GetValues(typeof(TargetTypeMap.TargetObjectType)).Length;
        
        // Arrays shorter than the TargetObjectType count (5) are replaced; longer ones are kept.
        if (targetTypeMap.MaterialProfiles == null ||
            targetTypeMap.MaterialProfiles.Length < targetObjectTypeCount)
        {
            targetTypeMap.MaterialProfiles = new MaterialProfile[targetObjectTypeCount];
        }
        
        // Every slot is cleared first, so a target left out of the new sequence ends up null
        // instead of keeping an earlier profile. An empty sequence therefore leaves all slots
        // null.
        for (int i = 0; i < targetTypeMap.MaterialProfiles.Length; i++)
        {
            targetTypeMap.MaterialProfiles[i] = null;
        }
                
        foreach (var materialProfile in materialProfiles)
        {
            // Each profile goes to the slot of its Target. If two profiles share a Target, the
            // later one wins.
            targetTypeMap.MaterialProfiles[(int)materialProfile.Target] = materialProfile;
        }
    }
    
    /// <summary>
    /// Does nothing unless the pair already exists, for example after SetMaterialProperties. It
    /// never creates entries. SetBackgroundShading and SetEventSwitchDuration below follow the same
    /// rule.
    /// </summary>
    public void SetBackgroundLumination(
        EventTypeMap.EventType eventType,
        SceneTypeMap.SceneMode sceneMode,
        bool useLumination,
        float lumination)
    {
        var targetTypeMap = FindOrAddTargetTypeMap(eventType, sceneMode, false);

        if (targetTypeMap == null)
        {
            return;
        }
        
        targetTypeMap.UseLumination = useLumination;
        targetTypeMap.LuminationValue = lumination;
    }
    
    public void SetBackgroundShading(
        EventTypeMap.EventType eventType,
        SceneTypeMap.SceneMode sceneMode,
        bool useShading,
        Color color)
    {
        var targetTypeMap = FindOrAddTargetTypeMap(eventType, sceneMode, false);

        if (targetTypeMap == null)
        {
            return;
        }
        
        targetTypeMap.UseShading = useShading;
        targetTypeMap.ShadingColor = color;
    }
    
    public void SetEventSwitchDuration(
    EventTypeMap.EventType eventType,
    SceneTypeMap.SceneMode sceneMode,
    float duration)
    {
        var targetTypeMap = FindOrAddTargetTypeMap(eventType, sceneMode, false);

        if (targetTypeMap == null)
        {
            return;
        }

        targetTypeMap.SwitchDuration = duration;
    }
    
    public bool GetBackgroundLumination(
        EventTypeMap.EventType eventType,
        SceneTypeMap.SceneMode sceneMode,
        out bool useLumination,
        out float lumination)
    {
        // The out values are reset first, so they hold false and 0 whenever the method returns
        // false.
        useLumination = false;
        lumination = 0;
        
        var targetTypeMap = FindOrAddTargetTypeMap(eventType, sceneMode, false);

        if (targetTypeMap == null)
        {
            return false;
        }

        useLumination = targetTypeMap.UseLumination;
        lumination = targetTypeMap.LuminationValue;

        return true;
    }

    public bool GetBackgroundShading(
        EventTypeMap.EventType eventType,
        SceneTypeMap.SceneMode sceneMode,
        out bool useShading,
        out Color color)
    {
        useShading = false;
        // Black is the color handed back when no entry exists.
        color = Color.black;
        
        var targetTypeMap = FindOrAddTargetTypeMap(eventType, sceneMode, false);

        if (targetTypeMap == null)
        {
            return false;
        }

        useShading = targetTypeMap.UseShading;
        color = targetTypeMap.ShadingColor;

        return true;
    }
        
    public bool GetEventSwitchDuration(
    EventTypeMap.EventType eventType,
    SceneTypeMap.SceneMode sceneMode,
    out float duration)
    {
        // Duration stays 0 when the pair has no entry.
        duration = 0;

        var targetTypeMap = FindOrAddTargetTypeMap(eventType, sceneMode, false);

        if (targetTypeMap == null)
        {
            return false;
        }
        
        duration = targetTypeMap.SwitchDuration;
        return true;
    }
}
