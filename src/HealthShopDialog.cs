/*
 * Runs the lives shop: four purchasable packs plus an ask-friends button that can be used once
 * every 24 hours. Start reads the last invite time and starts a 0.3-second poll that keeps the
 * ask-friends button and its countdown current. When billing initialisation calls back, FillPrices
 * clones the first pack entry into three more and fills in texts, images, prices and counts. A
 * completed purchase through Buy and a successful invite both end in AddExtraAmulets, which grants
 * the reward, closes the dialog and shows the received popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
public class HealthShopDialog : MonoBehaviour
{
    public HealthButtonWidget AskFriendsWidget;

    public HealthButtonWidget Pack1;
    public UIGrid ButtonGrid;

    public string SpriteNamePack2;
    public string SpriteNamePack3;
    public string SpriteNamePack4;

    public string GrayscaleAskFriendsSprite;
    /// <summary>
    /// Sprite name read from the widget at Start, restored whenever the button becomes usable
    /// again.
    /// </summary>
    private string _normalAskFriendsSprite;

    /// <summary>
    /// Time of the last invite, copied from player progress at start and updated after each invite
    /// that reaches someone.
    /// </summary>
    private DateTime _lastFacebookInviteTime;

    private void Start()
    {
        _normalAskFriendsSprite = AskFriendsWidget.ImageSprite.spriteName;
        EnableFacebookButton();
        StartCoroutine(UpdateFacebookButton());

        BillingController.Instance.InitPlatformBillingController(
            res =>
            {
                FillPrices();
            });
    }

    private void EnableFacebookButton()
    {
        // The button starts disabled and stays that way when no progress is loaded.
        SetAskFriendsActive(false);

        if (InGameData.Instance == null || InGameData.Instance.Progress == null)
            return;

        PlayerProgress progress = InGameData.Instance.Progress.FirstPlayerProgress;
        if (progress == null)
            return;

        _lastFacebookInviteTime = progress.LastFacebookInviteTime;
        CheckFacebookButton();
    }

    private void CheckFacebookButton()
    {
        // Time left until 24 hours after the last invite. Example: an invite made 2 hours ago
        // gives -2h plus one day, which is 22h, so the button stays disabled and shows 22:00. Once
        // a full day has passed, the value is zero or negative and the button is enabled.
        TimeSpan elapsed = _lastFacebookInviteTime - UnbiasedTime.UtcNow;
        elapsed = elapsed.Add(new TimeSpan(1, 0, 0, 0));
        SetAskFriendsActive(elapsed.TotalSeconds <= 0.0, elapsed);
    }

    private void SetAskFriendsActive(bool on, TimeSpan? elapsed = null)
    {
        if (AskFriendsWidget.TimeLabel != null && elapsed != null)
        {
            // Under an hour the label shows minutes:seconds, otherwise hours:minutes; for example
            // 22h 15m shows 22:15 and 40m 5s shows 40:05.
            if (elapsed.Value.Hours <= 0)
                AskFriendsWidget.TimeLabel.text = string.Format("{0:00}:{1:00}", elapsed.Value.Minutes, elapsed.Value.Seconds);
            else
                AskFriendsWidget.TimeLabel.text = string.Format("{0:00}:{1:00}", elapsed.Value.Hours, elapsed.Value.Minutes);
        }
        AskFriendsWidget.ImageSprite.spriteName = on ? _normalAskFriendsSprite : GrayscaleAskFriendsSprite;
        // Clicks are blocked by switching off the collider; the countdown container is shown only
        // while the button is off.
        AskFriendsWidget.ClickButton.collider.enabled = on;

        if (AskFriendsWidget.TimeContainer != null)
            NGUITools.SetActive(AskFriendsWidget.TimeContainer.gameObject, !on);
    }

    private IEnumerator UpdateFacebookButton()
    {
        // Runs for the dialog's lifetime, rechecking every 0.3 seconds so the countdown updates
        // and the button re-enables without reopening the dialog.
        while (true)
        {
            yield return new WaitForSeconds(0.3f);
            CheckFacebookButton();
        }
    }

    private void FillPrices()
    {
        // Pack1 is the template: three copies are added to the grid and then given their own text
        // keys, sprites, analytics names, prices and counts.
        var goPack2 = ButtonGrid.gameObject.AddChild(Pack1.gameObject);
        var goPack3 = ButtonGrid.gameObject.AddChild(Pack1.gameObject);
        var goPack4 = ButtonGrid.gameObject.AddChild(Pack1.gameObject);

        goPack2.name = "Pack2";
        goPack3.name = "Pack3";
        goPack4.name = "Pack4";

        var pack2 = goPack2.GetComponent<HealthButtonWidget>();
        var pack3 = goPack3.GetComponent<HealthButtonWidget>();
        var pack4 = goPack4.GetComponent<HealthButtonWidget>();

        pack2.TextLocalize.key = "health_pack_2_descr";
        pack2.Text.text = Localization.Get("health_pack_2_descr");
        pack3.TextLocalize.key = "health_pack_3_descr";
        pack3.Text.text = Localization.Get("health_pack_3_descr");
        pack4.TextLocalize.key = "health_pack_4_descr";
        pack4.Text.text = Localization.Get("health_pack_4_descr");

        pack2.ImageSprite.spriteName = SpriteNamePack2;
        pack3.ImageSprite.spriteName = SpriteNamePack3;
        pack4.ImageSprite.spriteName = SpriteNamePack4;

        pack2.Analytics.ButtonName = "Buy pack 2";
        pack3.Analytics.ButtonName = "Buy pack 3";
        pack4.Analytics.ButtonName = "Buy pack 4";

        Pack1.PriceLabel.text = BillingController.Instance.GetProductPriceForCurrentReginon(BillingController.ProductType.LivePack1);
        pack2.PriceLabel.text = BillingController.Instance.GetProductPriceForCurrentReginon(BillingController.ProductType.LivePack2);
        pack3.PriceLabel.text = BillingController.Instance.GetProductPriceForCurrentReginon(BillingController.ProductType.LivePack3);
        pack4.PriceLabel.text = BillingController.Instance.GetProductPriceForCurrentReginon(BillingController.ProductType.LivePack4);

        SetMedalsCountText(Pack1.LifeCountLabel, BillingController.ProductType.LivePack1);
        SetMedalsCountText(pack2.LifeCountLabel, BillingController.ProductType.LivePack2);
        SetMedalsCountText(pack3.LifeCountLabel, BillingController.ProductType.LivePack3);
        SetMedalsCountText(pack4.LifeCountLabel, BillingController.ProductType.LivePack4);

        // Handlers are cleared first so that each entry ends up calling only its own Buy method.
        Pack1.ClickButton.onClick.Clear();
        pack2.ClickButton.onClick.Clear();
        pack3.ClickButton.onClick.Clear();
        pack4.ClickButton.onClick.Clear();

        Pack1.ClickButton.onClick.Add(new EventDelegate(BuyPack1));
        pack2.ClickButton.onClick.Add(new EventDelegate(BuyPack2));
        pack3.ClickButton.onClick.Add(new EventDelegate(BuyPack3));
        pack4.ClickButton.onClick.Add(new EventDelegate(BuyPack4));

        // Asks the grid to lay out the new entries on its next update.
        ButtonGrid.repositionNow = true;
    }

    private void SetMedalsCountText(UILabel label, BillingController.ProductType productType)
    {
        int count = 0;
        bool infinity = false;
        GetMedalsCount(productType, out count, out infinity);
        // The unlimited pack shows an infinity sign instead of a number.
        if (infinity)
        {
            label.text = "∞";
            return;
        }
        label.text = count.ToString();
    }

    private void OnEnable()
    {
        InGameData.Analytics.LogScreen("Health shop dialog");
    }

    private void GetMedalsCount(BillingController.ProductType type, out int extraAmuletsCount, out bool infinityMedals)
    {
        // Rewards per pack are 1, 6 and 15 amulets for the first three and unlimited for the
        // fourth; any other type yields 0 and false.
        extraAmuletsCount = 0;
        infinityMedals = false;

        switch (type)
        {
            case BillingController.ProductType.LivePack1:
                extraAmuletsCount = 1;
                break;
            case BillingController.ProductType.LivePack2:
                extraAmuletsCount = 6;
                break;
            case BillingController.ProductType.LivePack3:
                extraAmuletsCount = 15;
                break;
            case BillingController.ProductType.LivePack4:
                infinityMedals = true;
                break;
        }
    }

    public void Buy(BillingController.ProductType type)
    {
        if (LiveController.Instance == null)
            return;

        int extraAmuletsCount = 0;
        bool infinity = false;
        GetMedalsCount(type, out extraAmuletsCount, out infinity);
        // A type with no reward just closes the dialog.
        if (extraAmuletsCount == 0 && !infinity)
        {
            Close();
            return;
        }

        // Image for the received popup: Pack1's own sprite for the first pack, the configured
        // sprite names for the others.
        string spriteName = Pack1.ImageSprite.spriteName;

        switch (type)
        {
            case BillingController.ProductType.LivePack1:
                spriteName = Pack1.ImageSprite.spriteName;
                break;
            case BillingController.ProductType.LivePack2:
                spriteName = SpriteNamePack2;
                break;
            case BillingController.ProductType.LivePack3:
                spriteName = SpriteNamePack3;
                break;
            case BillingController.ProductType.LivePack4:
                spriteName = SpriteNamePack4;
                break;
        }

        // When HasNonValidatetProduct reports a pending product, that product is only consumed and
        // no new purchase is made; otherwise it is purchased first and then consumed.
        if (BillingController.Instance.HasNonValidatetProduct(type))
        {
            BillingController.Instance.ConsumeProduct(type,
                purchaseRes =>
                {
                    if (purchaseRes == null || purchaseRes.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete)
                        return;

                    AddExtraAmulets(extraAmuletsCount, infinity, spriteName);
                },
                false);
        }
        else
        {
            BillingController.Instance.Purchase(type,
                purchaseRes =>
                {
                    // The reward is granted only after both the purchase and the consume report
                    // Complete; a null or other result stops without any message.
                    if (purchaseRes == null || purchaseRes.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete)
                        return;

                    BillingController.Instance.ConsumeProduct(type,
                        res =>
                        {
                            if (res == null || res.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete)
                                return;

                            AddExtraAmulets(extraAmuletsCount, infinity, spriteName);
                        },
                        false);
                }
            );
        }
    }

    public void BuyPack1()
    {
        Buy(BillingController.ProductType.LivePack1);
    }

    public void BuyPack2()
    {
        Buy(BillingController.ProductType.LivePack2);
    }

    public void BuyPack3()
    {
        Buy(BillingController.ProductType.LivePack3);
    }

    public void BuyPack4()
    {
        Buy(BillingController.ProductType.LivePack4);
    }

    public void AskFriendsForHelp()
    {
        if (InGameData.Instance == null || InGameData.Instance.Progress == null)
            return;

        PlayerProgress playerProgress = InGameData.Instance.Progress.FirstPlayerProgress;
        if (playerProgress == null)
            return;

        // The ids already invited are passed to the invite call along with the callback.
        SocialNetworkManager.FacebookController.InviteToGame(
            res =>
            {
                InviteFriendsCallback invitationResult = res as InviteFriendsCallback;
                // Nothing is rewarded or recorded when the callback is of another type or invited
                // nobody.
                if (invitationResult == null || !invitationResult.InvitedIds.Any())
                    return;
                    
                // Merging through a set keeps each id once; for example, stored {a,b} plus invited
                // {b,c} saves {a,b,c}.
                var resultList = new HashSet<string>(playerProgress.InvitedFacebookFriendsIds);
                resultList.UnionWith(invitationResult.InvitedIds);

                playerProgress.InvitedFacebookFriendsIds = resultList.ToList();

                // Stamping the time restarts the 24-hour wait. One amulet is then granted,
                // progress is saved and the button is rechecked at once.
                playerProgress.LastFacebookInviteTime = UnbiasedTime.UtcNow;
                _lastFacebookInviteTime = playerProgress.LastFacebookInviteTime;
                AddExtraAmulets(1, false, Pack1.ImageSprite.spriteName);
                InGameData.Instance.Progress.SaveProgress();
                CheckFacebookButton();
            },
        playerProgress.InvitedFacebookFriendsIds);
    }

    private void AddExtraAmulets(int amuletsCount, bool infinity, string spriteName)
    {
        // Sets the medal display's static flags before the lives controller is updated.
        UIMedal.InstatLiveInitialization = false;
        UIMedal.JustBoughtMedal = true;
        if (LiveController.Instance != null)
            LiveController.Instance.AddExtraAmulets(amuletsCount, infinity);
        else Debug.LogError("LiveController.Instance == null. " + amuletsCount + " " + infinity +".\n" + new System.Diagnostics.StackTrace());
                            
        Close();
        if (MainMenuController.Instance != null)
            MainMenuController.Instance.ShowRecievedPopup(spriteName, infinity ? 0 : amuletsCount);
    }

    public void Close()
    {
        // Falls back to destroying the dialog when no main menu controller exists.
        if (MainMenuController.Instance != null)
            MainMenuController.Instance.HideDialog();
        else
            Destroy(gameObject);
    }
}
