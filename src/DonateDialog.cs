/*
 * Wires five donate buttons to purchases and fills their price labels once billing initialization
 * reports back. It thanks the player only after a donation has been both bought and consumed.
 */
using UnityEngine;

public class DonateDialog : MonoBehaviour
{
    public GameObject[] DonateWidgets;

    /// <summary>
    /// Needs at least five widgets. Each needs a UIButton child and a "PriceLabel" child holding a
    /// UILabel, and indices 0 to 4 map to Donate1 to Donate5.
    /// </summary>
    private void Start()
    {
        DonateWidgets[0].GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(() => Buy(BillingController.ProductType.Donate1)));
        DonateWidgets[1].GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(() => Buy(BillingController.ProductType.Donate2)));
        DonateWidgets[2].GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(() => Buy(BillingController.ProductType.Donate3)));
        DonateWidgets[3].GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(() => Buy(BillingController.ProductType.Donate4)));
        DonateWidgets[4].GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(() => Buy(BillingController.ProductType.Donate5)));

        // The init result is ignored, so prices are filled whatever the outcome.
        BillingController.Instance.InitPlatformBillingController((res) =>
        {
            FillDonatePrices();
        });

        InGameData.Analytics.LogScreen("Donate");
    }

    private void FillDonatePrices()
    {
        DonateWidgets[0].transform.FindChild("PriceLabel").GetComponent<UILabel>().text = BillingController.Instance.GetProductPriceForCurrentReginon(BillingController.ProductType.Donate1);
        DonateWidgets[1].transform.FindChild("PriceLabel").GetComponent<UILabel>().text = BillingController.Instance.GetProductPriceForCurrentReginon(BillingController.ProductType.Donate2);
        DonateWidgets[2].transform.FindChild("PriceLabel").GetComponent<UILabel>().text = BillingController.Instance.GetProductPriceForCurrentReginon(BillingController.ProductType.Donate3);
        DonateWidgets[3].transform.FindChild("PriceLabel").GetComponent<UILabel>().text = BillingController.Instance.GetProductPriceForCurrentReginon(BillingController.ProductType.Donate4);
        DonateWidgets[4].transform.FindChild("PriceLabel").GetComponent<UILabel>().text = BillingController.Instance.GetProductPriceForCurrentReginon(BillingController.ProductType.Donate5);
    }

    /// <summary>
    /// Two paths lead to the thank-you. A not-yet-validated earlier purchase of this type is
    /// consumed without buying again; otherwise a new purchase is made and then consumed.
    /// </summary>
    public void Buy(BillingController.ProductType type)
    {
        if (BillingController.Instance.HasNonValidatetProduct(type))
        {
            BillingController.Instance.ConsumeProduct(type, (res) =>
                                                 {
                                                     // A null or incomplete result ends quietly, with no
                                                     // message to the player.
                                                     if (res == null || res.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete)
                                                     {
                                                         return;
                                                     }

                                                     OnPurchaseDone();
                                                 }, true);
            return;
        }

        // The thank-you also waits for the consume step, so a complete purchase whose consume
        // fails shows nothing.
        BillingController.Instance.Purchase(type, (purchaseRes) =>
                                      {
                                          if (purchaseRes == null || purchaseRes.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete)
                                          {
                                              return;
                                          }

                                          BillingController.Instance.ConsumeProduct(type, (res) =>
                                          {
                                              if (res == null || res.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete)
                                              {
                                                  return;
                                              }

                                              OnPurchaseDone();
                                          }, true);
                                      });
    }

    private void OnPurchaseDone()
    {
        InGameData.Instance.ShowPopupDialog("donate_thank_you");
    }

    public void Close()
    {
        MainMenuController.Instance.HideDialog(true, null);
    }
}
