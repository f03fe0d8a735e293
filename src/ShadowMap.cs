/*
 * Finds and caches the scene's ShadowMap on first access. It creates one shadow per unit from its
 * prefab, which must carry a Shadow component.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class ShadowMap : MonoBehaviour
{
    public GameObject ShadowPrefab;
    
    private static ShadowMap _instance;

    public static ShadowMap Instance
    {
        get
        {
            if (_instance == null)
            {
                // Searches again whenever the cached reference is null, such as after the object
                // is destroyed.
                _instance = FindObjectOfType<ShadowMap>();
            }

            return _instance;
        }
    }

    public void SetShadow(Unit unit)
    {
        GameObject shadowObject = (GameObject)Instantiate(ShadowPrefab);
        Shadow shadow = shadowObject.GetComponent<Shadow>();
		shadow.Init(unit);
    }
}
