/*
 * Drives the dialog for the gate on the current level. It finds that gate and opens it at once if
 * enough friends were already invited. Otherwise it shows the key count, the buttons that fit the
 * gate type and the gate's price. The gate can open by purchase, by keys or by friend invites; a
 * purchase marks the dialog so it hides when next enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GateShopController : MonoBehaviour
{
    public UILabel TotalKeysLabel;
    public UILabel OpenGatePriceLabel;

    public UIButton AskKeyButton;
    public UIButton UseKeyButton;
    public UIButton InviteFriendsButton;

    public UILabel KeysCountForGateLabel;
    public UILabel PriceLabel;

    public UILabel FriendsToInviteLabel;

    private Gate _gate;
    /// <summary>
    /// Set only after a consumed purchase has opened the gate. OnEnable reads it to close the
    /// dialog instead of showing it again.
    /// </summary>
    private bool _isPurchaseDone;
    private int _userId;

    private void Start()
    {
        FindGate();

        if (_gate == null)
        {
            Hide();
            return;
        }

        // When enough friends were already invited, the gate opens, progress is saved and the
        // dialog hides, so none of the setup below runs.
        if (CheckInvitedFriends()) return;

        if (SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer != null)
        {
            _userId = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.InternalNetworkId;
        }

        UpdateKeysCount();

        // The init result is ignored. SetPrice still returns early when there is no gate or no
        // price label.
        BillingController.Instance.InitPlatformBillingController(rs => SetPrice());
    }

    private void SetPrice()
    {
        if (_gate == null || PriceLabel == null)
        {
            return;
        }

        string res = BillingController.Instance.GetProductPriceForCurrentReginon(_gate.ProductType);
        PriceLabel.text = res;
    }

    private void OnEnable()
    {
        if (_isPurchaseDone)
        {
            Hide();
        }
    }

    /// <summary>
    /// A pending unconsumed purchase of the gate's product is consumed without buying again.
    /// Otherwise the product is purchased and then consumed, and only a complete consume opens the
    /// gate.
    /// </summary>
    public void PurchaseToPass()
    {
        var notConsumedPurchases = BillingController.Instance.NonValidatetProducts;
        if (notConsumedPurchases != null && notConsumedPurchases.Any(x => x.ProductType == _gate.ProductType))
        {
            BillingController.Instance.ConsumeProduct(_gate.ProductType, (res) =>
            {
                if (res != null && res.PurchaseResult == PurchaseResultBase.PurchaseResultType.Complete)
                {
                    Open();
                    _isPurchaseDone = true;
                }
            }, true);
            return;
        }

        BillingController.Instance.Purchase(_gate.ProductType, (res) =>
        {
            if (res.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete) return;

            BillingController.Instance.ConsumeProduct(_gate.ProductType, (res1) =>
                                                                         {
                                                                             if (res1 != null && res1.PurchaseResult == PurchaseResultBase.PurchaseResultType.Complete)
                                                                             {
                                                                                 Open();
                                                                                 _isPurchaseDone = true;
                                                                             }
                                                                         }, true);
        });
    }

    /// <summary>
    /// When the gate's level selector has a next level, points the main menu camera at it before
    /// opening the gate.
    /// </summary>
    private void Open()
    {
        if (_gate.LevelSelector.NextLevel != null)
        {
            MainMenuCameraController.Instance.OnLevelTouch(_gate.LevelSelector.NextLevel.transform.position, false);
        }

        _gate.Open();
    }

    public void Hide()
    {
        MainMenuController.Instance.HideDialog(false, null);
    }

    private void FindGate()
    {
        // Picks the first gate whose LevelSelector name equals the current level name. With no
        // match, _gate stays null and Start hides the dialog.
        _gate = FindObjectsOfType<Gate>().FirstOrDefault(g => g.GetComponent<LevelSelector>().LevelName == InGameData.Instance.CurrentLevelName);

        if (_gate == null || KeysCountForGateLabel == null) return;

        KeysCountForGateLabel.text = _gate.KeysToOpen.ToString();
    }

    private void UpdateKeysCount()
    {
        if (TotalKeysLabel == null || _gate == null) return;

        InternalPlayerProfile player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;
        if (player == null) return;

        int keys = player.KeysCount;

        TotalKeysLabel.text = keys.ToString();

        // A player with 2 keys at a 3-key gate sees the ask button and not the use button, and
        // with 3 or more keys it is the reverse. Friend-invite gates hide both and show only the
        // invite button.
        bool isShopEnabled = keys < _gate.KeysToOpen;
        if (AskKeyButton != null)
        {
            NGUITools.SetActive(AskKeyButton.gameObject, isShopEnabled && !_gate.OpenByFriendsInviting);
        }

        if (UseKeyButton != null)
        {
            NGUITools.SetActive(UseKeyButton.gameObject, !isShopEnabled && !_gate.OpenByFriendsInviting);
        }

        if (InviteFriendsButton != null)
        {
            NGUITools.SetActive(InviteFriendsButton.gameObject, _gate.OpenByFriendsInviting);
        }
    }

    /// <summary>
    /// Returns true only when it opened the gate. It returns false for no gate, a non-invite gate,
    /// an already opened gate, missing progress or too few invites.
    /// </summary>
    private bool CheckInvitedFriends(bool saveProgress = true)
    {
        if (_gate == null || !_gate.OpenByFriendsInviting || _gate.IsOpened)
        {
            return false;
        }

        var progess = InGameData.Instance.Progress.FirstPlayerProgress;
        if (progess == null) return false;

        int invited = progess.InvitedFacebookFriendsForGates.ContainsKey(_gate.LevelSelector.LevelName)
                      ? progess.InvitedFacebookFriendsForGates[_gate.LevelSelector.LevelName].Count : 0;

        if (FriendsToInviteLabel != null)
        {
            // Shows the invites still needed; 5 required and 3 recorded show 2.
            FriendsToInviteLabel.text = (_gate.FriendsToInvite - invited).ToString();
        }

        if (invited < _gate.FriendsToInvite)
        {
            return false;
        }

        Open();
        if (saveProgress && InGameData.Instance != null && InGameData.Instance.Progress != null)
        {
            InGameData.Instance.Progress.SaveProgress();
        }
        Hide();
        return true;
    }

    /// <summary>
    /// Hides the dialog only when the callback arrives with null parameters; any other callback
    /// leaves it open.
    /// </summary>
    public void OnAskFriends()
    {
        SocialNetworkManager.FacebookController.AskForKeys(delegate(SocilaNetworkCallbackParams cbParams)
        {
            if (cbParams == null)
            {
                Hide();
            }
        });
    }

    public void OnUseKeys()
    {
        if (_gate != null)
        {
            _gate.OpenWithKeys();
        }
        Hide();
    }

    public void InviteFriends()
    {
        if (_gate == null || InGameData.Instance == null || InGameData.Instance.Progress == null)
        {
            return;
        }

        var progress = InGameData.Instance.Progress.FirstPlayerProgress;
        if (progress == null) return;

        // Collects the friend ids recorded for every gate, not just this one. When there are none,
        // it passes null instead of an empty set.
        HashSet<string> alreadyInvited = new HashSet<string>();
        foreach (var userIds in progress.InvitedFacebookFriendsForGates.Values)
        {
            alreadyInvited.UnionWith(userIds);
        }

        if (!alreadyInvited.Any())
        {
            alreadyInvited = null;
        }

        SocialNetworkManager.FacebookController.InviteToGame((res) =>
        {
            var cb = res as InviteFriendsCallback;
            if (cb == null || !cb.InvitedIds.Any()) return;

            HashSet<string> toInvite = new HashSet<string>();
            int friendsToInvite = _gate.FriendsToInvite;
            if (progress.InvitedFacebookFriendsForGates.ContainsKey(_gate.LevelSelector.LevelName))
            {
                friendsToInvite -= progress.InvitedFacebookFriendsForGates[_gate.LevelSelector.LevelName].Count;
                toInvite.UnionWith(progress.InvitedFacebookFriendsForGates[_gate.LevelSelector.LevelName]);
            }

            // Keeps only as many returned ids as the gate still needs, dropping ids from the
            // front. With 5 required, 2 recorded and 4 returned, room is left for 3, so the first
            // returned id is removed.
            List<string> mayInvite = new List<string>(cb.InvitedIds);
            if (mayInvite.Count > friendsToInvite)
            {
                mayInvite.RemoveRange(0, mayInvite.Count - friendsToInvite);
            }

            // The set merge drops ids already recorded for this gate, so a repeated friend does
            // not count twice.
            toInvite.UnionWith(mayInvite);

            progress.InvitedFacebookFriendsForGates[_gate.LevelSelector.LevelName] = toInvite.ToList();

            // Passes false so this check does not save. The save below runs only when a live
            // controller exists, and that branch also grants one extra amulet per successful
            // invite callback.
            CheckInvitedFriends(false);

            if (LiveController.Instance != null)
            {
                LiveController.Instance.AddExtraAmulets(1, false);
                InGameData.Instance.Progress.SaveProgress();
            }

        }, alreadyInvited);
    }
}
