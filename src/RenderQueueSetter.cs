/*
 * Each time it is enabled, sets the render queue of every active child renderer's material, which
 * makes each renderer its own material copy.
 */
using UnityEngine;

public class RenderQueueSetter : MonoBehaviour
{
    public int RenderQueue = 4000;
    
	private void OnEnable ()
	{
	    var renderers = GetComponentsInChildren<Renderer>();
	    foreach (var rend in renderers)
	    {
	        rend.material.renderQueue = RenderQueue;
	    }
	}
}
