using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Billing (IAB) controller behavior.
/// </summary>
public class BillingController : MonoBehaviour
{
    /// <summary>
    /// Defines the available products.
    /// </summary>
    public enum ProductType
    {
        None,
        LivePack1,
        LivePack2,
        LivePack3,
        PassTheGate,
        SkillSlot4,
        SkillSlot5,

        /// <summary>
        /// Gate packs
        /// </summary>
        Gate1, Gate2, Gate3, Gate4,

        LivePack4,

        // store products	
        Donate1,
        Donate2,
        Donate3,
        Donate4,
        Donate5,
    }

    /// <summary>
    /// Defines actions made in operation of in-app billing.
    /// </summary>
    private enum BillingAction
    {
        Purchase = 0,
        Consume = 1,
    }

    /// <summary>
    /// Prices map
    /// </summary>
    private static readonly Dictionary<ProductType, float> PriceList = new Dictionary<ProductType, float>()
    {
        {ProductType.None, 0f},
        {ProductType.LivePack1, 0.99f},
        {ProductType.LivePack2, 4.99f},
        {ProductType.LivePack3, 9.99f},
        {ProductType.PassTheGate, 2f},
        {ProductType.SkillSlot4, 1f},
        {ProductType.SkillSlot5, 1f},
        {ProductType.Gate1, 1f},
        {ProductType.Gate2, 2f},
        {ProductType.Gate3, 3f},
        {ProductType.Gate4, 4f},
        {ProductType.LivePack4, 19.99f},
        {ProductType.Donate1, 0.99f},
        {ProductType.Donate2, 4.99f},
        {ProductType.Donate3, 9.99f},
        {ProductType.Donate4, 19.99f},
        {ProductType.Donate5, 49.99f},
    };

    /// <summary>
    /// IAB wrapper
    /// </summary>
    private IPlatformBillingController _platformBillingController;

    /// <summary>
    /// Initialization callback
    /// </summary>
    private static Action<bool> _initCallback;

    /// <summary>
    /// billing Logger
    /// </summary>
    private readonly BillingLogger _billingLogger = new BillingLogger();

    /// <summary>
    /// Gets singleton instance
    /// </summary>
    public static BillingController Instance { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance is Initialized.
    /// </summary>
    public bool IsInited
    {
        get
        {
            return _platformBillingController != null && _platformBillingController.IsInited;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance has any complete purchase.
    /// </summary>
    public bool HasCompletePurchases
    {
        get
        {
            return _billingLogger != null && _billingLogger.HasCompletePurchases;
        }
    }

    /// <summary>
    /// Gets the unconsumed purchases, or null if billing is not initialized.
    /// </summary>
    public IEnumerable<PurchaseResultBase> NonValidatetProducts
    {
        get
        {
            if (_platformBillingController == null || !_platformBillingController.IsInited)
            {
                return null;
            }
            
            return _platformBillingController.NonConsumedPurchases;
        }
    }

    /// <summary>
    /// Create the component and initializes IAB controller
    /// </summary>
    /// <param name="parent">The parent game object for controller</param>
    public static void Init(GameObject parent, Action<bool> callback = null)
    {
        if (Instance != null)
        {
            return;
        }

        _initCallback = callback;
        parent.AddComponent<BillingController>();
    }

    /// <summary>
    /// Use for initialization instead of constructor
    /// </summary>
    private void Awake()
    {
        Instance = this;
        InitPlatformBillingController(_initCallback);
        _initCallback = null;
        _billingLogger.Load(null);
    }

    /// <summary>
    /// Initializes IAB controller
    /// </summary>
    /// <param name="callback">Callback on successful initialization, can be null</param>
    public void InitPlatformBillingController(Action<bool> callback)
    {
        if (IsInited)
        {
            GameObjectUtility.UseCallback(callback, true);
            return;
        }

#if UNITY_ANDROID
        _platformBillingController = new AndroidBillingController();
#elif UNITY_IOS
    _platformBillingController = new IosBillingController();
#endif

        _platformBillingController.Init((res) =>
        {
            Debug.Log(res ? "On Google IAB Initialized" : "Cannot initialize Google IAB");
            GameObjectUtility.UseCallback(callback, res);
        });

        if (_platformBillingController == null)
        {
            GameObjectUtility.UseCallback(callback, false);
        }
    }

    /// <summary>
    /// Called before destroy object
    /// </summary>
    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Checks if there are an unconsumed products 
    /// </summary>
    /// <param name="productType">The product type to check</param>
    /// <returns>True if the product found, otherwise false</returns>
    public bool HasNonValidatetProduct(ProductType productType)
    {
        var nonVale = NonValidatetProducts;
        return nonVale != null && nonVale.Any(x => x.ProductType == productType);
    }

    /// <summary>
    /// Purchase the managed product in google market
    /// </summary>
    /// <param name="productType">The product type to purchase</param>
    /// <param name="result">If success return GooglePlayPurchaseResult, otherwise null</param> 
    public void Purchase(ProductType productType, Action<PurchaseResultBase> result)
    {
        if (_platformBillingController == null || !_platformBillingController.IsInited)
        {
            ShowPurchaseInfoPupup(PurchaseResultBase.PurchaseResultType.Failed);
            GameObjectUtility.UseCallback(result, null);
            return;
        }
        
        _platformBillingController.PurchaseProduct(productType, (res) =>
        {
            LogAnalytics(productType, res.PurchaseResult, BillingAction.Purchase);
             
            if (res.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete)
            {
                ShowPurchaseInfoPupup(res.PurchaseResult);
            }

            GameObjectUtility.UseCallback(result, res);
            if (res.PurchaseResult == PurchaseResultBase.PurchaseResultType.Complete)
            {
                _billingLogger.AddStartedPurchase(res);
                _billingLogger.Save(null);
            }
        });
    }

    /// <summary>
    /// Consume the managed product in google market
    /// </summary>
    /// <param name="productType">The product type to Consume</param>
    /// <param name="result">If success return GooglePlayPurchaseResult, otherwise null</param>
    public void ConsumeProduct(ProductType productType, Action<PurchaseResultBase> result, bool showSuccessDialog = true)
    {
        if (_platformBillingController == null || !_platformBillingController.IsInited)
        {
            ShowPurchaseInfoPupup(PurchaseResultBase.PurchaseResultType.Failed);
#if UNITY_ANDROID
            var purchaseResult = new AndroidPurchaseResult(
                PurchaseResultBase.PurchaseResultType.Failed,
                productType,
                string.Empty,
                string.Empty,
                string.Empty,
                false);
#elif UNITY_IOS
    var purchaseResult = new IosPurchaseResult(
                PurchaseResultBase.PurchaseResultType.Failed,
                productType,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                false);
#endif
            GameObjectUtility.UseCallback<PurchaseResultBase>(result, purchaseResult);
            return;
        }

        _platformBillingController.ConsumeProduct(productType, (res) =>
        {
            LogAnalytics(productType, res.PurchaseResult, BillingAction.Consume);

            if (showSuccessDialog || res.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete)
            {
                ShowPurchaseInfoPupup(res.PurchaseResult);
            }
            
            GameObjectUtility.UseCallback(result, res);
            if (res.PurchaseResult == PurchaseResultBase.PurchaseResultType.Complete)
            {
                _billingLogger.AddCompletePurchase(res);
                _billingLogger.Save(null);
            }
        });
    }

    /// <summary>
    /// Log billing actions to analytics
    /// </summary>
    /// <param name="productType">The product type that manipulates with</param>
    /// <param name="result">Operation result</param>
    /// <param name="action">Consume or perchase</param>
    private void LogAnalytics(
        ProductType productType,
        PurchaseResultBase.PurchaseResultType result,
        BillingAction action)
    {
        if (InGameData.Analytics == null)
        {
            return;
        }

        var label = "unknown";

        if (Global.Instance != null)
        {
            label = Global.Instance.CurrentLevel.name;
        }
        else if (InGameData.Instance.ProgressLoaded)
        {
            var levelProgressDatas = InGameData.Instance.Progress.CurrentPlayerProgress.Progress;
            var globalProgress = InGameData.Instance.Progress;
            if (levelProgressDatas.Count != 0)
            {
                var nextLevelIdx = levelProgressDatas.Values.Max(lpd => globalProgress.GetLevelIdxByName(lpd.LevelName)) +
                                   1;
                label = globalProgress.GetLevelNameByIdx(nextLevelIdx);
            }
            else
            {
                label = globalProgress.GetLevelNameByIdx(1);
            }
        }

        int price = Mathf.RoundToInt(PriceList.Get(productType, 0f) * 100f);
        InGameData.Analytics.LogEvent("Billing", action.ToString("G") + " " + result.ToString("G") + " " + productType.ToString("G"), label, price);
    }

    /// <summary>
    /// Show purchase info pupup at the screen
    /// </summary>
    /// <param name="purchaseResultType">The purchase result type</param>
    public static void ShowPurchaseInfoPupup(PurchaseResultBase.PurchaseResultType purchaseResultType)
    {
        if (InGameData.Instance == null)
        {
            return;
        }

        var type = purchaseResultType == PurchaseResultBase.PurchaseResultType.Failed ? PopupController.PopupType.Error : PopupController.PopupType.Info;
        var messageId = string.Empty;
        switch (purchaseResultType)
        {
            case PurchaseResultBase.PurchaseResultType.Cancelled:
                messageId = "purchase_cancelled";
                break;
            case PurchaseResultBase.PurchaseResultType.Complete:
                messageId = "purchase_complete";
                break;
            case PurchaseResultBase.PurchaseResultType.Failed:
                messageId = "purchase_failed";
                break;
            default:
                break;
        }

        InGameData.Instance.ShowPopupDialog(messageId, null, null, type, false);
    }

    /// <summary>
    /// Gets product price in USD
    /// </summary>
    /// <param name="productType">The product type to get the price</param>
    /// <returns>Product price</returns>
    public static float GetProductPrice(ProductType productType)
    {
        float result;
        return PriceList.TryGetValue(productType, out result) ? result : 0.0f;
    }

    /// <summary>
    /// Gets the price of the managed product in local currency
    /// </summary>
    /// <param name="productType">The product type to get the price</param>
    /// <returns>Formatted price</returns>
    public string GetProductPriceForCurrentReginon(ProductType productType)
    {
		string result = null;
        if (_platformBillingController != null)
        {
            result = _platformBillingController.GetProductPriceForCurrentReginon(productType);
        }

        if (!string.IsNullOrEmpty(result))
        {
            return result;
        }

		result = string.Format("[$]{0:0.00}", GetProductPrice(productType));
		return result;
    }
}
