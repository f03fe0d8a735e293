/*
 * Describes a level background. It keeps ordered layers, each with textures, vertical bounds,
 * shift scale, depth, per-scene-mode color settings and snapped background objects. It also holds
 * custom background objects, a default event type, a starting effect event and a size margin.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LevelBackgroundProfile : ScriptableObject {
    [Serializable]
    public class SceneModeProperties {
        public Color FillColor;
        public float FillColorPower;
        public Color ShadeColor;
        public float ShadeColorPower;
        public float Lumination;
        /// <summary>
        /// Contrast defaults to 1, while the other fields start at zero.
        /// </summary>
        public float Contrast = 1.0f;
    }

    [Serializable]
    public class SnappedBackgroundInfo {
        public string ObjectPath;
        public Vector3 Scale;
        public Vector3 ProjectionPoint;
        public float RelativeZ;
    }

    [Serializable]
    public class Layer {
        public enum LayerType {
            Background,
            WinterChill,
            WingsOfThePoenix,
            FrostRay,
            Weakness,
        }
        
        public Texture Image;
        public Texture AlphaMask;
        public Texture BlinkTexture;
        /// <summary>
        /// Top defaults to 1 and Bottom to 0, so a new layer starts with Top above Bottom.
        /// </summary>
        public float Top    = 1.0f;
        public float Bottom = 0.0f;
        public float ShiftScale = 0.0f;
        public LayerType Type = LayerType.Background;
        public float Depth = 5f;

        /// <summary>
        /// The array length equals the number of values Enum.GetValues returns for SceneMode, one
        /// slot each, so adding a mode lengthens the default array.
        /// </summary>
        public SceneModeProperties[] ModeProperties = 
            new SceneModeProperties[Enum.GetValues(typeof(CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)).Length];
        public List<SnappedBackgroundInfo> SnappedBackgrounds = new List<SnappedBackgroundInfo>();
        public float DistanceBetween = 0;
    }

    [Serializable]
    public class CustomBackgroundInfo {
        public string BackgroundObjectPath;
        public float ShiftScale = 0.0f;
        public Vector3 CameraDistance;
        public Vector3 Scale;
    }

    public CommonMaterialPropertiesMap.EventTypeMap.EventType DefaultBackType;

    /// <summary>
    /// Set explicitly because None is not the enum's zero value; without this, the default would be
    /// HurtBottom.
    /// </summary>
    public FxEventMapProfile.FxEvent StartFxEvent = FxEventMapProfile.FxEvent.None;

    public float BackgroundSizeAdd = 0.5f;

    public List<Layer> Layers = new List<Layer>();

    public List<CustomBackgroundInfo> CustomBackgrounds = new List<CustomBackgroundInfo>();
}
