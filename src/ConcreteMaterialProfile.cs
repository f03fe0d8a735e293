/*
 * A data asset holding rim color and power, lumination, and shade color and power values.
 */
using UnityEngine;

public class ConcreteMaterialProfile : ScriptableObject
{

    public Color RimColor;
    public float RimPower;
    public float Lumination;
    public Color ShadeColor;
    public float ShadePower;
}
