/*
 * Scrolls a UITexture's UV rect sideways by Speed units per second to make its pattern appear to
 * move; a Speed of zero skips the update.
 */
using System.Diagnostics;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class UIMovingArrows : MonoBehaviour
{
    public float Speed;
    private UITexture _uitex;

	void Awake()
    {
        _uitex = GetComponent<UITexture>();
	}
	
	void Update () 
    {
        if(Mathf.Approximately(Speed, 0))
            return;
        
        var rect = _uitex.uvRect;
        rect.x += Time.deltaTime * Speed;
        _uitex.uvRect = rect;

	}
}
