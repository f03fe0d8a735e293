/*
 * Drives a popup that shows a localized text key with either one or two buttons. Yes and No raise
 * their events and then close the popup through CallDestroy, which also hides the dialog. The
 * _isDestroyed flag makes the closing sound play only once, whether the popup closes through a
 * button or is destroyed some other way.
 */
using System;
using UnityEngine;

public class PopupController : MonoBehaviour
{
    public enum PopupType
    {
        None,
        Info,
        Warning,
        Error,
    }

    public UILocalize TextLabel;
    public GameObject TwoButtonsContainer;
    public GameObject OneButtonContainer;

    /// <summary>
    /// Both events start with an empty handler, so Invoke works even when nothing has subscribed.
    /// </summary>
    public event Action YesClick = ()=>{};
    public event Action NoClick = ()=>{};

    private bool _twoButtons;
    /// <summary>
    /// Set by whichever of CallDestroy or OnDestroy runs first, so the closing sound plays only
    /// once.
    /// </summary>
    private bool _isDestroyed;

    /// <summary>
    /// Does nothing if TextLabel is missing; otherwise it shows only the button container that
    /// matches twoButtons.
    /// </summary>
    public void Init(string textKey, PopupType type, bool twoButtons)
    {
        if (TextLabel == null)
        {
            return;
        }

        _twoButtons = twoButtons;
        TextLabel.key = textKey;

        if (TwoButtonsContainer != null)
        {
            NGUITools.SetActive(TwoButtonsContainer, twoButtons);
        }

        if (OneButtonContainer != null)
        {
            NGUITools.SetActive(OneButtonContainer, !twoButtons);
        }
    }

    private void OnEnable() {
        InGameData.Analytics.LogScreen("Popup");
    }

    void Start()
    {
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, 1);
    }

    public void Yes()
    {
        YesClick.Invoke();
        CallDestroy();
    }

    public void No()
    {
        NoClick.Invoke();
        CallDestroy();
    }

    private void OnDestroy()
    {
        if (_isDestroyed)
            return;
        _isDestroyed = true;
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, 2);
    }
    
    /// <summary>
    /// Destroy then fires OnDestroy, which returns early because the flag is already set, so the
    /// sound is not played twice.
    /// </summary>
    private void CallDestroy()
    {
        if (_isDestroyed)
            return;
        _isDestroyed = true;
        if (MainMenuController.Instance != null)
            MainMenuController.Instance.HideDialog(false, null);
        
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, 2);
        Destroy(gameObject);
    }
}
