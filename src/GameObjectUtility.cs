/*
 * Extension and static helpers for Unity hierarchies. They gather components under a Transform,
 * then recolor renderers, swap their materials, or set shader properties, layers or visibility on
 * them. Also included are linked-list helpers, a destroy that works both in and out of play mode,
 * and a callback invoke that ignores null. The two-type-parameter search prunes any object holding
 * the second component type. Every material and color setter passes ParticleSystem there, so
 * particle subtrees keep their materials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameObjectUtility 
{
    public static LinkedList<T> ToLinkedList<T>(this IEnumerable<T> collection)
    {
        return new LinkedList<T>(collection);
    }

    public static void AddRange<T>(this LinkedList<T> list, IEnumerable<T> range)
    {
        foreach (T element in range)
        {
            list.AddLast(element);
        }
    } 

    /// <summary>
    /// Includes parent's own components and those on inactive descendants.
    /// </summary>
    public static T[] FindAllComponents<T>(Transform parent) where T: Component
    {
        return parent.GetComponentsInChildren<T>(true);
    } 

    /// <summary>
    /// Depth-first: parent's components are appended before each child's subtree, and resList is
    /// appended to without being cleared.
    /// </summary>
    public static void FindAllComponents<T>(Transform parent, LinkedList<T> resList) where T: Component
    {
        T[] componentsArray = parent.GetComponents<T>();

        foreach (T component in componentsArray)
        {
            resList.AddLast(component);
        }

        for (int childIdx = 0; childIdx < parent.childCount; childIdx++)
        {
            FindAllComponents<T>(parent.GetChild(childIdx), resList);
        }
    }

    public static List<T> FindAllComponents<T, I>(Transform parent) where T : Component where I : Component
    {
        List<T> cacheList = new List<T>();
        List<T> resList = new List<T>();
        FindAllComponents<T, I>(parent, cacheList, resList);
        return resList;
    }

    /// <summary>
    /// One cache list is reused for the whole recursion. It is refilled per node and copied into
    /// res before recursing, so the child calls can overwrite it safely.
    /// </summary>
    private static void FindAllComponents<T, I>(Transform transf, List<T> cache, List<T> res) where T : Component where I : Component
    {
        if (transf.GetComponent<I>() != null) return;

        cache.Clear();
        transf.GetComponents<T>(cache);
        res.AddRange(cache);
        for (int childIdx = 0; childIdx < transf.childCount; childIdx++)
        {
            FindAllComponents<T, I>(transf.GetChild(childIdx), cache, res);
        }
    }

    /// <summary>
    /// Builds the full array, including inactive objects, then takes the first entry or null when
    /// none exists.
    /// </summary>
    public static T FindFirstComponent<T>(this Transform parent) where T: Component
    {
        return parent.GetComponentsInChildren<T>(true).FirstOrDefault();
    }

    /// <summary>
    /// Only materials exposing _Color are changed, so shaders without it are skipped. Reading
    /// Renderer.material gives each renderer its own material instance.
    /// </summary>
    public static void SetColor(GameObject go, Color color)
    {
        List<Renderer> componentsList = FindAllComponents<Renderer, ParticleSystem>(go.transform);

        foreach (Renderer component in componentsList)
        {
            if (component.material.HasProperty("_Color"))
                component.material.SetColor("_Color", color);
        }
    }

    /// <summary>
    /// Unlike the overload above, there is no property check: material.color is set on every T
    /// found.
    /// </summary>
    public static void SetColor<T>(GameObject go, Color color) where T:Renderer
    {
        List<T> componentsList = FindAllComponents<T, ParticleSystem>(go.transform);

        foreach (T component in componentsList)
        {
            component.material.color = color;            
        }
    }

    /// <summary>
    /// A null material leaves all renderers unchanged.
    /// </summary>
    public static void SetMaterial(GameObject go, Material material)
    {
        if (material == null)
            return;
        
        List<Renderer> componentsList = FindAllComponents<Renderer, ParticleSystem>(go.transform);

        foreach (Renderer component in componentsList)
        {
            component.material = material;
        }
    }

    public static void SetMaterialFloat(GameObject go, int propertyId, float value)
    {
        // Where is lazy, so the HasProperty filter runs during the foreach and SetFloat only
        // reaches materials that have the property.
        IEnumerable<Renderer> componentsList = FindAllComponents<Renderer, ParticleSystem>(go.transform).Where(x => x.material.HasProperty(propertyId));

        foreach (Renderer component in componentsList)
        {
            component.material.SetFloat(propertyId, value);
        }
    }

    public static void SetMaterialColor(GameObject go, int propertyId, Color value)
    {
        IEnumerable<Renderer> componentsList = FindAllComponents<Renderer, ParticleSystem>(go.transform).Where(x => x.material.HasProperty(propertyId));

        foreach (Renderer component in componentsList)
        {
            component.material.SetColor(propertyId, value);
        }
    }

    /// <summary>
    /// Only objects carrying a Renderer change layer; other objects in the hierarchy keep theirs.
    /// </summary>
    public static void SetRendererLayerRecursive(this GameObject go, int layer)
    {
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
        {
            r.gameObject.layer = layer;
        }
    }

    /// <summary>
    /// Destroy is deferred and only valid in play mode, so edit-mode callers get DestroyImmediate.
    /// </summary>
    public static void Destroy(GameObject go)
    {
        if (Application.isPlaying)
            UnityEngine.Object.Destroy(go);
        else 
            UnityEngine.Object.DestroyImmediate(go);
    }

    /// <summary>
    /// Uses the array overload, so inactive descendants and particle renderers are toggled too.
    /// </summary>
    public static void SetObjectVisible(GameObject go, bool visible)
    {
        Renderer[] renderers = FindAllComponents<Renderer>(go.transform);
        foreach (Renderer r in renderers)
        {
            r.enabled = visible;
        }
    }

    /// <summary>
    /// A null callback is a no-op.
    /// </summary>
    public static void UseCallback<T>(this Action<T> callback, T param)
    {
        if (callback == null)
            return;

        callback(param);
    }
}
