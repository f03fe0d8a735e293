/*
 * A MonoBehaviour with three counters, a check interval of 20, and empty Start and Update
 * handlers.
 */
using UnityEngine;

public class DebugGUI : MonoBehaviour 
{
    float _fps;

    int _updateCount;
    float _timer;
    int _fpsCheckInterval = 20;
	
	void Start () 
    {
	}
	
	void Update () 
    {
	
	}
}
