/*
 * Abstract purchase outcome that holds a result kind and a product type; subclasses implement
 * cloning and XML round-tripping, and Deserialize reports a bool.
 */
using System.Xml;

public abstract class PurchaseResultBase
{
    public PurchaseResultType PurchaseResult { get; protected set; }
    public BillingController.ProductType ProductType { get; protected set; }

    public enum PurchaseResultType
    {
        Complete,
        Cancelled,
        Failed
    }

    public abstract PurchaseResultBase Clone();

    public abstract XmlNode Serialize(XmlDocument document);

    public abstract bool Deserialize(XmlNode element);
}
