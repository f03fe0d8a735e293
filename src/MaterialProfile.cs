/*
 * A data asset holding one set of material overrides. Each value has a Use flag beside it, and
 * there are Enabled and three Affect flags.
 */
using UnityEngine;

public class MaterialProfile : ScriptableObject
{
    /// <summary>
    /// Chooses the slot this profile takes in TargetTypeMap.MaterialProfiles when passed to
    /// SetMaterialProperties. Two profiles with the same Target replace each other there.
    /// </summary>
    public CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType Target;
    
    public bool Enabled;

    public bool UseRimColor;
    public Color RimColor;
    
    public bool UseRimPower;
    public float RimPower;
    
    public bool UseLumination;
    public float Lumination;

    public bool UseShadeColor;
    public Color ShadeColor;
    
    public bool UseShadePower;
    public float ShadePower;
    
    public bool UseFillColor;
    public Color FillColor;
    
    public bool UseFillColorPower;
    public float FillColorPower;

    public bool AffectOnCharacter;
    public bool AffectOnSceneObjects;
    public bool AffectOnBackground;
}
