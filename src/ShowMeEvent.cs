/*
 * When ShowMe runs, it activates showCuts and deactivates every object in hideParts.
 */
using UnityEngine;

public class ShowMeEvent : MonoBehaviour {
	public GameObject showCuts = null;
	public GameObject[] hideParts = null;
	
	private void ShowMe () {
		if(showCuts != null)
		{
			showCuts.SetActive(true);
		}
		
		if(hideParts != null)
		{
			foreach(GameObject go in hideParts)
			{
				// Only the array is null-checked, not its elements.
				go.SetActive(false);
			}
		}
	}
}
