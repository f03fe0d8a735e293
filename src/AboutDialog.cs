/*
 * Runs the about screen. It logs a screen view each time it is enabled and auto-scrolls the text
 * until the player first drags it. It opens localized links. On collapse it reverses its group 3
 * and 4 tweens, moves the text out of the scroll view, waits half a second and then asks the main
 * menu to hide the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AboutDialog : MonoBehaviour
{
    public UIScrollView TextScrollView;
    public UIWidget Text;
    public float AutoScrollSpeed = -0.03f;

    /// <summary>
    /// The first drag clears this and nothing sets it again, so auto-scroll stays off for this
    /// instance even after it is re-enabled.
    /// </summary>
    private bool _enableScroll = true;

    private void Start()
    {
        TextScrollView.onDragStarted += OnDragStarted;
    }

    private void OnEnable()
    {
        InGameData.Analytics.LogScreen("About screen");
    }

    public void Collapse()
    {
        StartCoroutine(CollapseCoroutine());
    }

    private void LateUpdate()
    {
        if (!_enableScroll)
            return;

        TextScrollView.Scroll(AutoScrollSpeed);
        TextScrollView.RestrictWithinBounds(false);
    }

    private void OnDragStarted()
    {
        _enableScroll = false;
    }

    private IEnumerator CollapseCoroutine()
    {
		List<UITweener> tweeners = GetComponentsInChildren<UITweener>().Where(t => t.tweenGroup == 3 || t.tweenGroup == 4).ToList();
		
		foreach (UITweener tweener in tweeners)
        {
            tweener.PlayReverse();
        }
		
		// Moves the text under the dialog root so it leaves the scroll view's panel while the
		// reverse tweens play. The panel refreshes and ParentHasChanged calls below let the panels
		// and widgets pick up the new parent.
		Text.gameObject.transform.parent = gameObject.transform;
		
		TextScrollView.GetComponent<UIPanel>().Refresh();
		
        GetComponent<UIPanel>().Refresh();
		    
		foreach (UIWidget widget in Text.gameObject.GetComponentsInChildren<UIWidget>())
        {
            widget.ParentHasChanged();
        }
		
		yield return new WaitForSeconds(0.5f);
		
		MainMenuController.Instance.HideDialog(false, null);
    }

    public void ShowPrivacy()
    {
        Application.OpenURL(Localization.Get("privacy_policy"));
    }

    public void ShowGameSite()
    {
        Application.OpenURL(Localization.Get("game_site"));
    }

    public void ShowTorSite()
    {
		Application.OpenURL(Localization.Get("tor_site"));
    }
	
	public void ShowTraceSite()
    {
		Application.OpenURL(Localization.Get("trace_site"));
    }
}
