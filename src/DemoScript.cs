using UnityEngine;

public class DemoScript : MonoBehaviour {
	
	// this is the skin containing the Text Area style, see below
	public GUISkin guiSkin;
	
	void OnGUI () {
		
        // Subtracting half the 200-pixel width centres the label horizontally.
        GUI.TextArea (new Rect (Screen.width/2-100, 50, 200, 30), "Click Here", guiSkin.textArea);
	}
	
}
