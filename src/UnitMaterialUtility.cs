/*
 * Singleton MonoBehaviour that, on Start, loads one MaterialMapProfile resource and indexes its
 * containers by unit type. It serves materials through two indexers: by unit type for the whole
 * container, and by unit type plus MaterialType for a single variant. Lookups made before loading,
 * for unknown types, or when the resource is missing return null rather than throwing.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitMaterialUtility : MonoBehaviour
{
    public static UnitMaterialUtility Instance { get; private set; }

    private readonly Dictionary<Unit.UnitType, MaterialMapProfile.MaterialContainer> _materialDictionary = new Dictionary<Unit.UnitType, MaterialMapProfile.MaterialContainer>(); 

    public MaterialMapProfile.MaterialContainer this[Unit.UnitType enemyType]
    {
        // The ContainsKey check makes missing types return null instead of raising
        // KeyNotFoundException.
        get { return _materialDictionary.ContainsKey(enemyType) ? _materialDictionary[enemyType] : null; }
    }

    public Material this[Unit.UnitType enemyType, MaterialType materialType]
    {
        get
        {
            // Builds on the single-key indexer, so an unknown type falls through to null here too.
            MaterialMapProfile.MaterialContainer container = this[enemyType];
            if (container == null)
                return null;

            switch (materialType)
            {
                case MaterialType.Origin:
                    return container.OriginMaterial;

                case MaterialType.ThunderStorm:
                    return container.ThunderStormMaterial;
                    
                case MaterialType.WingsOfThePhoenix:
                    return container.WingsOfThePhoenixMaterial;
                    
                case MaterialType.WinterChill:
                    return container.WinterChillMaterial;
                    
                case MaterialType.KiStrikes:
                    return container.KiStrikesMaterial;

                case MaterialType.LesserDeflection:
                    return container.LesserDeflectionMaterial;

                case MaterialType.LethalBlow:
                    return container.LethalBlowMaterial;

                case MaterialType.FrostRay:
                    return container.FrostRay;

                // Every declared MaterialType has a case; only integer values cast outside the
                // enum reach this default.
                default:
                    return null;
            }
        }
    }

    private void Start()
    {
        // Instance is set in Start, which runs after every Awake, so scripts reading it in Awake
        // do not get this object.
        Instance = this;
        LoadMaterialMap();
    }

    private void LoadMaterialMap()
    {
        // Clearing keeps a repeat load from retaining stale entries.
        _materialDictionary.Clear();

        // load all materials
        MaterialMapProfile materialMapProfile = Resources.Load<MaterialMapProfile>("DesignData/MaterialMap/MaterialMapProfile");
        // A missing resource leaves the dictionary empty, so every lookup returns null.
        if (materialMapProfile == null)
            return;

        foreach (MaterialMapProfile.MaterialContainer materialContainer in materialMapProfile.MaterialDictionary)
        {
            // When several containers share an EnemyType, the last one listed wins.
            if (!_materialDictionary.ContainsKey(materialContainer.EnemyType))
                _materialDictionary.Add(materialContainer.EnemyType, materialContainer);
            else
                _materialDictionary[materialContainer.EnemyType] = materialContainer;
        }
    }

    public enum MaterialType
    {
        Origin,
        ThunderStorm,
        WinterChill,
        WingsOfThePhoenix,
        KiStrikes,
        LesserDeflection,
        FrostRay,
        LethalBlow
    }
}
