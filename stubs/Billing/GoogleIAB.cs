// Stand-in for the Google Play billing plug-in: billing is supported, the inventory lists the products asked for at
// one test price with no purchases, and every purchase answers unpaid; only a test's own call makes one succeed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Purchases are kept in a static list for this run only, so owned products are gone after a
/// restart, unlike Google Play, which keeps them until they are consumed.
/// </summary>
public class GooglePurchase
{
  public string productId { get; internal set; }
  public string orderId { get; internal set; }
  public string signature { get; internal set; }
  public string purchaseToken { get; internal set; }
}

public class GoogleSkuInfo
{
  public string productId { get; internal set; }
  public string price { get; internal set; }
  public string priceCurrencyCode { get; internal set; }
  public long priceAmountMicros { get; internal set; }
}

public static class GoogleIAB
{
  public static void enableLogging(bool shouldEnable)
  {
    GoogleIABManager.Logging = shouldEnable;
  }

  public static void init(string publicKey)
  {
    // The public key is ignored here; the real plug-in uses it to check purchase signatures.
    GoogleIABManager.Init();
  }

  public static void queryInventory(string[] skus)
  {
    GoogleIABManager.QueryInventory(skus);
  }

  public static void purchaseProduct(string sku)
  {
    GoogleIABManager.Purchase(sku);
  }

  public static void consumeProduct(string sku)
  {
    GoogleIABManager.Consume(sku);
  }
}

/// <summary>The billing service's answers, as events; it answers each call at once.</summary>
public static class GoogleIABManager
{
  private const int ResultError = 6;
  private static readonly List<GooglePurchase> Owned = new List<GooglePurchase>();
  private static int _orders;
  private static bool _payNext;
  internal static bool Logging;

  public static event Action billingSupportedEvent;
  public static event Action<string> billingNotSupportedEvent;
  public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
  public static event Action<string> queryInventoryFailedEvent;
  public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
  public static event Action<GooglePurchase> purchaseSucceededEvent;
  public static event Action<string, int> purchaseFailedEvent;
  public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
  public static event Action<string> consumePurchaseFailedEvent;

  /// <summary>For tests only (the start never calls it): the next purchase is paid.</summary>
  public static void PayNextPurchaseForTest()
  {
    _payNext = true;
  }

  internal static void Init()
  {
    Log("billing supported");
    billingSupportedEvent?.Invoke();
  }

  internal static void QueryInventory(string[] skus)
  {
    Log("inventory of " + skus.Length + " products, " + Owned.Count + " owned");
    queryInventorySucceededEvent?.Invoke(
      Owned.Where(p => skus.Contains(p.productId)).ToList(),
      skus.Select(sku => new GoogleSkuInfo { productId = sku, price = "$0.99", priceCurrencyCode = "USD", priceAmountMicros = 990000 }).ToList());
  }

  internal static void Purchase(string sku)
  {
    if (!_payNext)
    {
      Log("purchase " + sku + ": unpaid");
      purchaseFailedEvent?.Invoke("unpaid", ResultError);
      return;
    }
    _payNext = false;
    _orders++;
    // The signature is left empty here, where Google Play signs each purchase; orders are numbered
    // from 1 in each run.
    var purchase = new GooglePurchase { productId = sku, orderId = "order-" + _orders, signature = string.Empty, purchaseToken = "token-" + _orders };
    Owned.Add(purchase);
    Log("purchase " + sku + ": paid, " + purchase.orderId);
    purchaseSucceededEvent?.Invoke(purchase);
  }

  internal static void Consume(string sku)
  {
    var purchase = Owned.FirstOrDefault(p => p.productId == sku);
    Log("consume " + sku + (purchase == null ? ": not owned" : ": " + purchase.orderId));
    if (purchase == null)
    {
      consumePurchaseFailedEvent?.Invoke("not owned");
      return;
    }
    Owned.Remove(purchase);
    consumePurchaseSucceededEvent?.Invoke(purchase);
  }

  private static void Log(string message)
  {
    if (Logging) Debug.Log("[Billing] " + message);
  }
}
