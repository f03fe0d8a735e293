/*
 * Anchors this object's UIWidget to its UIRoot with 10 units of overhang on each side, also in
 * edit mode. It does nothing without a widget or a root.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIFullScreenWidget : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	    var widget = GetComponent<UIWidget>();
	    if (widget == null)
	    {
	        return;
	    }

	    var root = widget.GetComponentInParent<UIRoot>();
	    if (root == null)
	    {
	        return;
	    }

        widget.SetAnchor(root.gameObject, -10, -10, 10, 10);
	}
}
