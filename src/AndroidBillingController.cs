using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Wraps the GoogleIAB plugin behind IPlatformBillingController. Each operation keeps a single
/// pending callback, which the matching plugin event takes and clears.
/// </summary>
public class AndroidBillingController : IPlatformBillingController
{
    private const string Key = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

    /// <summary>
    /// The current init callback
    /// </summary>
    private Action<bool> _initCallback;

    /// <summary>
    /// Current purchase callback
    /// </summary>
    private Action<PurchaseResultBase> _purchaseProductCallback;

    /// <summary>
    /// Current consume callback
    /// </summary>
    private Action<PurchaseResultBase> _consumeProductCallback;

    /// <summary>
    /// The google sku infos
    /// </summary>
    private List<GoogleSkuInfo> _googleSkuInfos;

    /// <summary>
    /// The unconsumed purchases
    /// </summary>
    private List<PurchaseResultBase> _nonConsumedPurchases = new List<PurchaseResultBase>();

    /// <summary>
    /// Initializes a new instance of the <see cref="AndroidBillingController"/> class.
    /// </summary>
    public AndroidBillingController()
    {
        // Handlers subscribe to static plugin events, and this class never unsubscribes them, so
        // every instance created keeps receiving them.
        GoogleIABManager.billingSupportedEvent += OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailed;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerification;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailed;
    }

    /// <summary>
    /// Gets non consumed purchases
    /// </summary>
    public IEnumerable<PurchaseResultBase> NonConsumedPurchases
    {
        // Returns the live list, not a copy. It changes as purchases succeed or are consumed, and
        // it is replaced after an inventory query.
        get
        {
            return _nonConsumedPurchases;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is initialized.
    /// </summary>
    public bool IsInited { get; private set; }

    /// <summary>
    /// Initialize IAB
    /// </summary>
    /// <param name="result">True callback if success, false in fail</param>
    public void Init(Action<bool> result)
    {
        // Once initialized, the callback gets true at once and the plugin is not initialized
        // again.
        if (IsInited)
        {
            GameObjectUtility.UseCallback(result, true);
            return;
        }

        // Only one init request is held. Calling Init again before the plugin answers replaces the
        // earlier callback, which then never runs.
        _initCallback = result;
        GoogleIAB.enableLogging(true);
        GoogleIAB.init(Key);
    }

    /// <summary>
    /// Purchase the managed product
    /// </summary>
    /// <param name="productType">The product type to purchase</param>
    /// <param name="result">If success return GooglePlayPurchaseResult, otherwise null</param>
    public void PurchaseProduct(BillingController.ProductType productType, Action<PurchaseResultBase> result)
    {
        var productId = GetProductId(productType);
        // Unmapped products and calls made before initialization get a null result rather than a
        // Failed result object.
        if (string.IsNullOrEmpty(productId) || !IsInited)
        {
            GameObjectUtility.UseCallback(result, null);
            return;
        }

        // A second purchase started before the first one finishes overwrites this callback.
        _purchaseProductCallback = result;
        GoogleIAB.purchaseProduct(productId);
    }

    /// <summary>
    /// Consume the managed product
    /// </summary>
    /// <param name="productType">The product type to Consume</param>
    /// <param name="result">If success return GooglePlayPurchaseResult, otherwise null</param>
    public void ConsumeProduct(BillingController.ProductType productType, Action<PurchaseResultBase> result)
    {
        var productId = GetProductId(productType);
        // Unlike PurchaseProduct, a consume that cannot start reports a Failed result that keeps
        // the requested product type.
        if (string.IsNullOrEmpty(productId) || !IsInited)
        {
            var purchaseResult = new AndroidPurchaseResult(
                PurchaseResultBase.PurchaseResultType.Failed,
                productType,
                string.Empty,
                string.Empty,
                string.Empty,
                false);

            GameObjectUtility.UseCallback(result, purchaseResult);
            return;
        }

        _consumeProductCallback = result;
        GoogleIAB.consumeProduct(productId);
    }

    /// <summary>
    /// Called when billing supported
    /// </summary>
    private void OnBillingSupported()
    {
        // Queries every product type that has a store ID. None drops out because GetProductId
        // returns null for it. Initialization completes only when this query answers.
        var productsId =
            Enum.GetValues(typeof(BillingController.ProductType))
                .Cast<BillingController.ProductType>()
                .Select(x => GetProductId(x))
                .Where(x => !string.IsNullOrEmpty(x))
                .ToArray();

        GoogleIAB.queryInventory(productsId);
    }

    /// <summary>
    /// Called if billing not supported
    /// </summary>
    /// <param name="message">Error message</param>
    private void OnBillingNotSupported(string message)
    {
        GameObjectUtility.UseCallback(_initCallback, false);
        _initCallback = null;
    }

    /// <summary>
    /// Called if succed query inventory
    /// </summary>
    /// <param name="googlePurchases">Complete and unconsumed purchases list</param>
    /// <param name="googleSkuInfos">Managed products statistics list</param>
    private void QueryInventorySucceeded(List<GooglePurchase> googlePurchases, List<GoogleSkuInfo> googleSkuInfos)
    {
        // The List constructor copies the entries, so later changes to the plugin's list do not
        // affect price lookups.
        _googleSkuInfos = new List<GoogleSkuInfo>(googleSkuInfos);

        // Cleared in place before the list is replaced, so a caller still holding the old list
        // from NonConsumedPurchases sees it empty.
        _nonConsumedPurchases.Clear();
        // Set before the callback runs, so code inside the callback sees the controller as
        // initialized. The callback is taken and cleared first so it runs at most once.
        IsInited = true;

        var initCallback = _initCallback;
        _initCallback = null;

        _nonConsumedPurchases =
            googlePurchases.Select(
                x =>
                {
                    var productType = GetProductType(x.productId);
                    var purchaseResult =
                        new AndroidPurchaseResult(
                            PurchaseResultBase.PurchaseResultType.Complete,
                            productType,
                            x.orderId,
                            x.signature,
                            x.purchaseToken,
                            true);

                    return (PurchaseResultBase)purchaseResult;
                }).ToList();

        GameObjectUtility.UseCallback(initCallback, true);
    }

    /// <summary>
    /// Called if failed query inventory
    /// </summary>
    /// <param name="message">Error message</param>
    private void QueryInventoryFailed(string message)
    {
        // A failed inventory query still counts as initialized and reports true. The SKU list
        // stays null, so price lookups return null.
        IsInited = true;

        var initCallback = _initCallback;
        _initCallback = null;

        GameObjectUtility.UseCallback(initCallback, true);
    }

    /// <summary>
    /// Called if purchse awaits for verification (not used)
    /// </summary>
    /// <param name="purchaseData">Purchased product Json</param>
    /// <param name="signature">Token</param>
    private void PurchaseCompleteAwaitingVerification(string purchaseData, string signature)
    {
    }

    /// <summary>
    /// Called if purchase success
    /// </summary>
    /// <param name="googlePurchase">Google Pyrchase data</param>
    private void PurchaseSucceeded(GooglePurchase googlePurchase)
    {
        var productType = GetProductType(googlePurchase.productId);
        var purchaseResult =
            new AndroidPurchaseResult(
                PurchaseResultBase.PurchaseResultType.Complete,
                productType,
                googlePurchase.orderId,
                googlePurchase.signature,
                googlePurchase.purchaseToken,
                true);
        // Kept as unconsumed until a consume event with the same order ID removes it.
        _nonConsumedPurchases.Add(purchaseResult);

        // The slot is cleared before the callback runs, so the callback can start another purchase
        // without it being wiped.
        var purchaseProductCallback = _purchaseProductCallback;
        _purchaseProductCallback = null;
        GameObjectUtility.UseCallback<PurchaseResultBase>(purchaseProductCallback, purchaseResult);
    }

    /// <summary>
    /// Called if purchase failed
    /// </summary>
    /// <param name="message">Error message</param>
    /// <param name="errorCode">IAB error code</param>
    private void PurchaseFailed(string message, int errorCode)
    {
        // A failure with no pending purchase callback is dropped.
        if (_purchaseProductCallback == null)
        {
            return;
        }

        // Only error code -1005 is reported as Cancelled; every other code is Failed.
        var purchaseResult = errorCode == -1005
            ? PurchaseResultBase.PurchaseResultType.Cancelled
            : PurchaseResultBase.PurchaseResultType.Failed;
        // The failure event carries no product ID, so the result uses ProductType None and empty
        // IDs.
        var failedResult = new AndroidPurchaseResult(purchaseResult, BillingController.ProductType.None, string.Empty, string.Empty, string.Empty);

        var purchaseProductCallback = _purchaseProductCallback;
        _purchaseProductCallback = null;
        GameObjectUtility.UseCallback<PurchaseResultBase>(purchaseProductCallback, failedResult);
    }

    /// <summary>
    /// Called if purchase data was changed (the product has been consumed)
    /// </summary>
    /// <param name="googlePurchase">Google Pyrchase data</param>
    private void ConsumePurchaseSucceeded(GooglePurchase googlePurchase)
    {
        // Matches on order ID. Entries that are not AndroidPurchaseResult are never removed here.
        _nonConsumedPurchases.RemoveAll(x =>
        {
            var result = x as AndroidPurchaseResult;
            return result != null && result.OrderId == googlePurchase.orderId;
        });

        var consumeProductCallback = _consumeProductCallback;
        _consumeProductCallback = null;
        var productType = GetProductType(googlePurchase.productId);
        var purchaseResult = new AndroidPurchaseResult(PurchaseResultBase.PurchaseResultType.Complete, productType, googlePurchase.orderId, googlePurchase.signature, googlePurchase.purchaseToken, false);
        GameObjectUtility.UseCallback<PurchaseResultBase>(consumeProductCallback, purchaseResult);
    }

    /// <summary>
    /// Called if failed consume product
    /// </summary>
    /// <param name="message">Error message</param>
    private void ConsumePurchaseFailed(string message)
    {
        var consumeProductCallback = _consumeProductCallback;
        _consumeProductCallback = null;
        var purchaseResult = new AndroidPurchaseResult(PurchaseResultBase.PurchaseResultType.Failed, BillingController.ProductType.None, string.Empty, string.Empty, string.Empty, false);
        GameObjectUtility.UseCallback<PurchaseResultBase>(consumeProductCallback, purchaseResult);
    }

    /// <summary>
    /// Gets the price of the managed product in local currency
    /// </summary>
    /// <param name="productType">The product type to get the price</param>
    /// <returns>Formatted price</returns>
    public string GetProductPriceForCurrentReginon(BillingController.ProductType productType)
    {
        var productId = GetProductId(productType);
        // Returns null until an inventory query has succeeded, for unmapped products, and for
        // products missing from the SKU list. BillingController then falls back to its USD price.
        if (_googleSkuInfos == null || string.IsNullOrEmpty(productId))
        {
            return null;
        }

        var googleSkuInfo = _googleSkuInfos.FirstOrDefault(x => x.productId == productId);
        return googleSkuInfo == null ? null : ConvertToLocalPrice(googleSkuInfo);
    }

    /// <summary>
    /// Gets the store product ID by product type
    /// </summary>
    /// <param name="productType">The product type</param>
    /// <returns>The store product ID</returns>
    public static string GetProductId(BillingController.ProductType productType)
    {
        // Must stay the exact inverse of GetProductType. None and any enum value without a case
        // return null and are left out of the inventory query.
        switch (productType)
        {
            case BillingController.ProductType.LivePack1:
                return "android.fatal_fight.live_pack_1_managed";

            case BillingController.ProductType.LivePack2:
                return "android.fatal_fight.live_pack_2_managed";

            case BillingController.ProductType.LivePack3:
                return "android.fatal_fight.live_pack_3_managed";

            case BillingController.ProductType.LivePack4:
                return "android.fatal_fight.live_pack_4_managed";

            case BillingController.ProductType.PassTheGate:
                return "android.fatal_fight.pass_gate";

            case BillingController.ProductType.SkillSlot4:
                return "android.fatal_fight.skill_slot_4_managed";

            case BillingController.ProductType.SkillSlot5:
                return "android.fatal_fight.skill_slot_5_managed";

            case BillingController.ProductType.Gate1:
                return "android.fatal_fight.gate1";

            case BillingController.ProductType.Gate2:
                return "android.fatal_fight.gate2";

            case BillingController.ProductType.Gate3:
                return "android.fatal_fight.gate3";

            case BillingController.ProductType.Gate4:
                return "android.fatal_fight.gate4";

            case BillingController.ProductType.Donate1:
                return "android.fatal_fight.donate_1_managed";

            case BillingController.ProductType.Donate2:
                return "android.fatal_fight.donate_2_managed";

            case BillingController.ProductType.Donate3:
                return "android.fatal_fight.donate_3_managed";

            case BillingController.ProductType.Donate4:
                return "android.fatal_fight.donate_4_managed";

            case BillingController.ProductType.Donate5:
                return "android.fatal_fight.donate_5_managed";

            default:
                return null;
        }
    }

    /// <summary>
    /// Gets the product type enum value
    /// </summary>
    /// <param name="productType">The store product type ID</param>
    /// <returns>The product type</returns>
    public static BillingController.ProductType GetProductType(string productType)
    {
        switch (productType)
        {
            case "android.fatal_fight.live_pack_1_managed":
                return BillingController.ProductType.LivePack1;

            case "android.fatal_fight.live_pack_2_managed":
                return BillingController.ProductType.LivePack2;

            case "android.fatal_fight.live_pack_3_managed":
                return BillingController.ProductType.LivePack3;

            case "android.fatal_fight.live_pack_4_managed":
                return BillingController.ProductType.LivePack4;

            case "android.fatal_fight.pass_gate":
                return BillingController.ProductType.PassTheGate;

            case "android.fatal_fight.skill_slot_4_managed":
                return BillingController.ProductType.SkillSlot4;

            case "android.fatal_fight.skill_slot_5_managed":
                return BillingController.ProductType.SkillSlot5;

            case "android.fatal_fight.gate1":
                return BillingController.ProductType.Gate1;

            case "android.fatal_fight.gate2":
                return BillingController.ProductType.Gate2;

            case "android.fatal_fight.gate3":
                return BillingController.ProductType.Gate3;

            case "android.fatal_fight.gate4":
                return BillingController.ProductType.Gate4;

            case "android.fatal_fight.donate_1_managed":
                return BillingController.ProductType.Donate1;

            case "android.fatal_fight.donate_2_managed":
                return BillingController.ProductType.Donate2;

            case "android.fatal_fight.donate_3_managed":
                return BillingController.ProductType.Donate3;

            case "android.fatal_fight.donate_4_managed":
                return BillingController.ProductType.Donate4;

            case "android.fatal_fight.donate_5_managed":
                return BillingController.ProductType.Donate5;

            default:
                return BillingController.ProductType.None;
        }
    }

    /// <summary>
    /// Converts Google product price in informal format
    /// </summary>
    /// <param name="googleSkuInfo">The Google product data converts from</param>
    /// <returns>Formatted value like "[$]13.00"</returns>
    public static string ConvertToLocalPrice(GoogleSkuInfo googleSkuInfo)
    {
        // Converts micros to units. For example, 990000 micros becomes 0.99 and prints as
        // "[$]0.99" for USD, and 149000000 RUB prints as "149.00[₽]". The decimal separator
        // follows the current culture.
        var price = googleSkuInfo.priceAmountMicros / 1000000.0f;
        switch (googleSkuInfo.priceCurrencyCode.ToUpper())
        {
            case "USD":
                return string.Format("[$]{0:0.00}", price);

            case "RUB":
                return string.Format("{0:0.00}[₽]", price);

            default:
                // Other currencies use the store's own formatted price string as is.
                return googleSkuInfo.price;
        }
    }
}
