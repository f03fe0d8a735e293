/*
 * Holds inspector references to a hit-hint scroll view and two line widgets, with no logic.
 */
using UnityEngine;

public class BossGUI : MonoBehaviour
{
    public UIScrollView HitHintContainer;
    public UIWidget TopLine;
    public UIWidget BottomLine;
	
	
}
