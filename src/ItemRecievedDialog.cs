/*
 * Shows the reward popup with an icon and a count. A click or Escape plays the closing tweens and,
 * after KillTime, asks the main menu to hide the popup, with a guard so that request is made once.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Class implements behaviour of medal-bought notification
/// </summary>
public class ItemRecievedDialog : MonoBehaviour
{
    public UISprite IconSprite;
    public UILabel CountLabel;
    public GameObject CountContainer;
    public GameObject MedalEffect;
    public float KillTime = 0.8f;

    private bool _hide = false;
    private bool _isHidden = false;

    public static ItemRecievedDialog Instance;

    private void Awake()
    {
        Instance = this;
    }
    private void OnEnable()
    {
        InGameData.Analytics.LogScreen("Item recieved popup");
        // Coroutines end when their object is disabled, so a popup that was already closing
        // restarts its hide wait when it is enabled again.
        if (_hide)
        {
            StopCoroutine("Hide");
            StartCoroutine(Hide());
        }
    }

    private void OnClick()
    {

        ButtonAnalytics.LogClick("Item recieved popup", "Unknown");
        foreach (UITweener tweener in GetComponentsInChildren<UITweener>(true))
        {
            if (tweener.tweenGroup == 1)
                tweener.PlayForward();
        }
        if (MedalEffect != null)
        {
            MedalEffect.SetActive(false);
        }

        collider.enabled = false;
        StartCoroutine(Hide());
        _hide = true;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            OnClick();
    }

    public void Init(string spriteName, int count)
    {
        IconSprite.spriteName = spriteName;
        // A count of 0 hides the count container, although the label is still set.
        if (count == 0)
            CountContainer.SetActive(false);
        CountLabel.text = count.ToString();
    }

    IEnumerator Hide()
    {
        yield return new WaitForSeconds(KillTime);
        // Repeated clicks or Escape presses can leave several Hide coroutines running; this check
        // lets only the first one reach HideDialog.
        if (_isHidden)
        {
            yield break;
        }

        _isHidden = true;
        MainMenuController.Instance.HideDialog(false, MainMenuController.Instance.RecievedPopupPrefab);
    }

}
