/*
 * Holds level selector visuals: colors for gold, opened and closed levels, medal materials, an
 * open-level effect prefab, and rotation and timing values for level and medal animations.
 */
using UnityEngine;

public class LevelSelectorProfile : ScriptableObject {

    public Color GoldLevelColor;

    public Color OpenedLevelColor;

    public Color ClosedLevelColor;

    public Material UnknownMedalMaterial;
    public Material MobMedalMaterial;

    public GameObject OpenLevelEffectPrefab;

    public float MaxOpenedLevelAngle = 15f;

    public float OpenedLevelRotationInterval = 0.5f;

    public float CurrentLevelRotationSpeed = 90.0f;

    public float DotsColorChangeInterval = 0.3f;

    public float MedalTextureChangeDelay = 0.4f;
}
