using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// Purchase operation result for Android
/// </summary>
public class AndroidPurchaseResult : PurchaseResultBase
{
    /// <summary>
    /// Used when loading saved data. Every field stays unset until Deserialize fills it.
    /// </summary>
    public AndroidPurchaseResult()
    {
        
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="AndroidPurchaseResult"/> class.
    /// </summary>
    /// <param name="purchaseResult">The purchase operation result</param>
    /// <param name="productType">The product type</param>
    /// <param name="orderId">The order ID of the purchase</param>
    /// <param name="signature">The signature of the purchase</param> 
    /// <param name="token">The token of the purchase</param>
    public AndroidPurchaseResult(PurchaseResultBase.PurchaseResultType purchaseResult, BillingController.ProductType productType, string orderId, string signature, string token, bool log = true)
    {
        // Logging is on by default and writes the order ID. Clone and the controller's consume
        // paths pass false.
        if (log)
        {
            Debug.Log("AndroidPurchaseResult :" + productType.ToString() + " orderId = " + orderId);
        }
        PurchaseResult = purchaseResult;
        ProductType = productType;
        OrderId = orderId;
        Signature = signature;
        Token = token;
    }

    /// <summary>
    /// Gets order ID of the purchase
    /// </summary>
    public string OrderId { get; private set; }

    /// <summary>
    /// Gets signature of the purchase
    /// </summary>
    public string Signature { get; private set; }

    /// <summary>
    /// Gets token of the purchase
    /// </summary>
    public string Token { get; private set; }

    /// <summary>
    /// Creates a copy of result object
    /// </summary>
    /// <returns>Copy of result object</returns>
    public override PurchaseResultBase Clone()
    {
        var copy = new AndroidPurchaseResult(PurchaseResult, ProductType, OrderId, Signature, Token, false);
        return copy;
    }

    /// <summary>
    /// Converts object to xml text
    /// </summary>
    /// <param name="document">Xml document</param>
    /// <returns>XmlElement on success, otherwise null</returns>
    public override XmlNode Serialize(XmlDocument document)
    {
        if (document == null)
        {
            return null;
        }

        // Only ProductType, OrderId, Signature and Token are written. PurchaseResult is not
        // stored, so a loaded result keeps its default.
        XmlElement node = document.CreateElement("AndroidPurchaseResult");
        XmlAttribute productType = document.CreateAttribute("ProductType");
        XmlAttribute orderId = document.CreateAttribute("OrderId");
        XmlAttribute signature = document.CreateAttribute("Signature");
        XmlAttribute token = document.CreateAttribute("Token");
        productType.Value = ProductType.ToString();
        orderId.Value = OrderId;
        signature.Value = Signature;
        token.Value = Token;
        node.Attributes.Append(productType);
        node.Attributes.Append(orderId);
        node.Attributes.Append(signature);
        node.Attributes.Append(token);

        return node;
    }

    /// <summary>
    /// Converts xml node to purchase object.
    /// </summary>
    /// <param name="element">The xml node</param>
    /// <returns>True on success, otherwise false</returns>
    public override bool Deserialize(XmlNode element)
    {
        // The element name must match the one Serialize writes.
        if (element == null || element.Name != "AndroidPurchaseResult" || element.Attributes == null)
        {
            return false;
        }

        XmlAttribute productTypeAttribute = element.Attributes["ProductType"];
        XmlAttribute orderIdAttribute = element.Attributes["OrderId"];
        XmlAttribute signatureAttribute = element.Attributes["Signature"];
        XmlAttribute tokenAttribute = element.Attributes["Token"];
        if (productTypeAttribute == null || orderIdAttribute == null || signatureAttribute == null || tokenAttribute == null)
        {
            return false;
        }

        try
        {
            // Parsing ignores case and also accepts numeric values. On failure the method returns
            // before any field is changed.
            ProductType = (BillingController.ProductType)Enum.Parse(typeof(BillingController.ProductType), productTypeAttribute.Value, true);
        }
        catch (Exception)
        {
            return false;
        }

        OrderId = orderIdAttribute.Value;
        Signature = signatureAttribute.Value;
        Token = tokenAttribute.Value;
        return true;
    }

    /// <summary>
    /// Computes hash for object
    /// </summary>
    /// <returns>Hash of object</returns>
    public override int GetHashCode()
    {
        // BillingLogger keys its records on this hash, so results with the same token, including
        // an empty one, replace each other there.
        return Token.GetHashCode();
    }
}
