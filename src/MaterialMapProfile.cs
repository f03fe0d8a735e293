/*
 * A data asset that, per enemy unit type, holds an original material and alternate materials for a
 * thunderstorm mode and several skill effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaterialMapProfile : ScriptableObject
{
    [Serializable]
    public class MaterialContainer
    {
        public Unit.UnitType EnemyType;
        public Material OriginMaterial;
        public Material ThunderStormMaterial;
        public Material WinterChillMaterial;
        public Material WingsOfThePhoenixMaterial;
        public Material KiStrikesMaterial;
        public Material LesserDeflectionMaterial;
        public Material FrostRay;
        public Material LethalBlowMaterial;
    }

    /// <summary>
    /// A plain list in inspector order. Nothing in it enforces one entry per EnemyType, so finding
    /// a type means searching the list.
    /// </summary>
    public List<MaterialContainer> MaterialDictionary = new List<MaterialContainer>();
}
