using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; its Start and Update hooks do nothing, so attaching it adds no behaviour to
/// the scene.
/// </summary>
public class CombatSceneLogic : MonoBehaviour
{
	// ==========================================================================	
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// ==========================================================================	
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	// ==========================================================================	
}
