/*
 * Start screen of the main menu. Start keeps the screen awake and finds the
 * SocialNetworkBackground on each network button. It then registers as a login listener, so every
 * login state change copies the network states onto the buttons. The network click handlers log in
 * or out, and Hide leaves the screen. The About button plays tween groups 3 and 4 in reverse
 * before opening the about window and deactivating the start screen.
 */
using System.Collections;
using System.Linq;
using LoginState = SocialNetworkManager.NetworkState;
using NetworkType = SocialNetworkManager.NetworkType;

using UnityEngine;

public class StartScreenDialog : MonoBehaviour, ILoginStateListener
{
    public UISprite GooglePlayBackground;
    public UISprite FacebookBackground;
    public GameObject AboutWindowPrefab;

    private SocialNetworkBackground _googlePlayBackgroundComponent;
    private SocialNetworkBackground _facebookBackgroundComponent;

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        if (GooglePlayBackground != null)
        {
            _googlePlayBackgroundComponent = GooglePlayBackground.GetComponent<SocialNetworkBackground>();
        }
        if (FacebookBackground != null)
        {
            _facebookBackgroundComponent = FacebookBackground.GetComponent<SocialNetworkBackground>();
        }
        UpdateSocialNetworkButtonsState();
    }

    public void Hide()
    {
        // Until the tutorial is complete, hiding the start screen sets the level name to Tutorial
        // and starts loading it through the main menu controller.
        if (!GameTuturialController.IsTutorialComplete)
        {
            InGameData.Instance.CurrentLevelName = "Tutorial";
            MainMenuController.Instance.StartLevelLoading();
        }

        // Without a main menu controller, the dialog is not hidden, the listener stays registered
        // and no gifts are shown.
        if (MainMenuController.Instance == null)
            return;

        MainMenuController.Instance.HideDialog();
        SocialNetworkManager.Instance.RemoveLoginStateListener(this);
        ShowReceivedGifts();
    }

    public void OnEnable()
    {
        InGameData.Analytics.LogScreen("Start screen");
        var tweeners = GetComponentsInChildren<UITweener>();
        foreach (var tweener in tweeners)
        {
            if (tweener.tweenGroup == 3 ||
                tweener.tweenGroup == 4)
            {
                tweener.PlayForward();
            }
        }
    }


    private void ShowReceivedGifts()
    {
        if (GiftController.Instance == null || !GiftController.Instance.HasNewGifts)
        {
            return;
        }

        MainMenuController.Instance.ShowGiftsRecievedPopup();
    }

    public void UpdateSocialNetworkButtonsState()
    {
        // Registering means later state changes arrive through OnNetworkStateChanged, which
        // refreshes the buttons; the immediate UpdateStates covers the current state.
        SocialNetworkManager.Instance.AddLoginStateListener(this);
        UpdateStates();
    }

    public void GoogleClick()
    {
        SocialNetworkManager.GooglePlayController.Login(
            delegate(SocilaNetworkCallbackParams res)
            {
                // Runs in the callback, after the login attempt finishes, whatever its result.
                SocialNetworkManager.StoreGooglePlayLoginState();
            });
    }

    public void FacebookClick()
    {
        if (SocialNetworkManager.FacebookController.IsLoggedIn)
        {
            SocialNetworkManager.FacebookController.Logout(delegate(SocilaNetworkCallbackParams cbParams)
            {
                SocialNetworkManager.StoreFacebookInstantState(false);
            });
        }
        else
        {
            var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
            // Remembers the internal player id, 0 when there is no player, so the callback can
            // tell whether the Facebook login switched to a different player.
            int prevPlayerId = player == null ? 0 : player.InternalNetworkId;
            SocialNetworkManager.FacebookController.Login(delegate(SocilaNetworkCallbackParams cbParams)
            {
                var newPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
                var newPlayerId = newPlayer == null ? 0 : newPlayer.InternalNetworkId;
                // Only a changed player reloads gift data; the main menu is told once the gifts
                // arrive, if it still exists.
                if (prevPlayerId != newPlayerId)
                {
                    GiftController.Instance.InitGiftsData((bool result) =>
                    {
                        if (MainMenuController.Instance != null)
                        {
                            MainMenuController.Instance.OnGiftsReceived();
                        }
                    });
                }
            });
        }
    }

    public void OnNetworkStateChanged(NetworkType networkType, LoginState networkState)
    {
        UpdateStates();
    }

    private void UpdateStates()
    {
        var social = SocialNetworkManager.Instance;
        if (social == null)
        {
            return;
        }

        if (_googlePlayBackgroundComponent != null)
        {
            // Google Play reads entry 2 of NetworkStates and Facebook reads entry 1.
            _googlePlayBackgroundComponent.State = social.NetworkStates[2];
        }
        if (_facebookBackgroundComponent != null)
        {
            _facebookBackgroundComponent.State = social.NetworkStates[1];
        }
    }

    public void AboutButtonClick()
    {
        StartCoroutine(AboutCoroutine());
    }

    private IEnumerator AboutCoroutine()
    {
        var tweeners = GetComponentsInChildren<UITweener>();
        foreach (var tweener in tweeners)
        {
            if (tweener.tweenGroup == 3 ||
                tweener.tweenGroup == 4)
            {
                tweener.PlayReverse();
            }
        }
        // Waits half a second for the reverse tweens before opening the about window, then 0.1 s
        // more before hiding the start screen dialog, which it finds by its prefab.
        yield return new WaitForSeconds(0.5f);
        MainMenuController.Instance.ShowDialog(AboutWindowPrefab, MainMenuController.MainMenuState.MainMenu, true, false);
        yield return new WaitForSeconds(0.1f);
        // First throws if no dialog was created from StartScreenPrefab.
        var startScreen = MainMenuController.Instance.Dialogs.First(dd => dd.Prefab == MainMenuController.Instance.StartScreenPrefab);
        NGUITools.SetActive(startScreen.Dialog, false);
    }
}
