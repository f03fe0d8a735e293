using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Logger of purchases
/// </summary>
public class BillingLogger
{
    /// <summary>
    /// The start purchases.
    /// </summary>
    private readonly Dictionary<int, PurchaseResultBase> _startedPurchases = new Dictionary<int, PurchaseResultBase>();

    /// <summary>
    /// The complete purchases.
    /// </summary>
    private readonly Dictionary<int, PurchaseResultBase> _completePurchases = new Dictionary<int, PurchaseResultBase>();

    /// <summary>
    /// Gets billing data file name.
    /// </summary>
    public string BillingDataFile
    {
        get
        {
            return Application.persistentDataPath + "/BL.dat";
        }
    }

    /// <summary>
    /// Gets a value indicating whether has complete purchases.
    /// </summary>
    public bool HasCompletePurchases
    {
        get
        {
            return _completePurchases.Any();
        }
    }

    /// <summary>
    /// Load billing information from file
    /// </summary>
    /// <param name="result">The async operation result</param>
    public void Load(Action<bool> result)
    {
        _startedPurchases.Clear();
        _completePurchases.Clear();

        if (!File.Exists(BillingDataFile))
        {
            GameObjectUtility.UseCallback(result, false);
            return;
        }

        try
        {
            using (FileStream fileStream = File.Open(BillingDataFile, FileMode.Open))
            {
                int size = (int) fileStream.Length;
                byte[] data = new byte[size];
                fileStream.Read(data, 0, size);

                string encryptedData = Encoding.ASCII.GetString(data);

                string decryptedData = AESEncryptor.Decrypt(encryptedData, "BillingData");
                XmlDocument document = new XmlDocument();
                try
                {
                    document.LoadXml(decryptedData);
                }
                catch (Exception ex)
                {
                    decryptedData = AESEncryptor.Decrypt(encryptedData, "AchievementData");
                    try
                    {
                        document.LoadXml(decryptedData);
                    }
                    catch (Exception exx)
                    {
                        Debug.LogError("error in BillingLogger.Load1\n" + ex);
                        Debug.LogError("error in BillingLogger.Load2\n" + exx);
                        GameObjectUtility.UseCallback(result, false);
                        return;
                    }
                }

                for (int i = 0; i < document.ChildNodes.Count; ++i)
                {
                    XmlNode purchasesNode = document.ChildNodes[i];
                    if (purchasesNode.Name != "BillingData")
                    {
                        continue;
                    }

                    for (int j = 0; j < purchasesNode.ChildNodes.Count; ++j)
                    {
                        //Platform specific start
                        XmlNode state = purchasesNode.ChildNodes[j];
                        for (int k = 0; k < state.ChildNodes.Count; ++k)
                        {
#if UNITY_ANDROID
                            var purchase = new AndroidPurchaseResult();
#elif UNITY_IOS
                            var purchase = new IosPurchaseResult();
#endif
                            if (!purchase.Deserialize(state.ChildNodes[k]))
                            {
                                continue;
                            }

                            switch (state.Name)
                            {
                                case "Purchased":
                                    _startedPurchases[purchase.GetHashCode()] = purchase;
                                    break;
                                case "Consumed":
                                    _completePurchases[purchase.GetHashCode()] = purchase;
                                    break;
                                default:
                                    break;
                            }
                        }
                        //Platform specific end
                    }
                }

                GameObjectUtility.UseCallback(result, true);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("error in BillingLogger.Load\n" + ex);
            GameObjectUtility.UseCallback(result, false);
        }
    }

    /// <summary>
    /// Save data to file
    /// </summary>
    /// <param name="result">The async operation result</param>
    public void Save(Action<bool> result)
    {
        try {
            XmlDocument xdoc = new XmlDocument();
            XmlElement dataElement = xdoc.CreateElement("BillingData");
            xdoc.AppendChild(dataElement);

            XmlElement purchasedElement = xdoc.CreateElement("Purchased");
            dataElement.AppendChild(purchasedElement);
            foreach (PurchaseResultBase purchaseBase in _startedPurchases.Values)
            {
                XmlNode purchasedNode = purchaseBase.Serialize(xdoc);
                if (purchasedNode != null)
                {
                    purchasedElement.AppendChild(purchasedNode);
                }
            }

            XmlElement consumedElement = xdoc.CreateElement("Consumed");
            dataElement.AppendChild(consumedElement);
            foreach (PurchaseResultBase purchaseBase in _completePurchases.Values)
            {
                XmlNode consumedNode = purchaseBase.Serialize(xdoc);
                if (consumedNode != null)
                {
                    consumedElement.AppendChild(consumedNode);
                }
            }

            StringBuilder sb = new StringBuilder();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
            {
                Indent = true,
                    IndentChars = "    ",
                    NewLineChars = "\r\n",
                    NewLineHandling = NewLineHandling.Replace,
            };
            XmlWriter writer = XmlWriter.Create(sb, xmlWriterSettings);
            try {
                xdoc.Save(writer);
            }
            finally {
                if (writer != null)
                    ((IDisposable)writer).Dispose();
            }

            string encryptedData = sb.ToString();

            encryptedData = AESEncryptor.Encrypt(encryptedData, "BillingData");
            byte[] data = Encoding.ASCII.GetBytes(encryptedData);
            FileStream fileStream = File.Open(BillingDataFile, FileMode.Create);
            try {
                fileStream.Write(data, 0, data.Length);
            }
            finally {
                if (fileStream != null)
                    ((IDisposable)fileStream).Dispose();
            }

            GameObjectUtility.UseCallback(result, true);
        }
        catch (Exception) {
            GameObjectUtility.UseCallback(result, false);
            throw;
        }
    }

    /// <summary>
    /// Add purchase data to start purchase logger
    /// </summary>
    /// <param name="purchaseResult">The purchase data to add</param>
    public void AddStartedPurchase(PurchaseResultBase purchaseResult)
    {
        var product = purchaseResult.Clone();
        _startedPurchases[product.GetHashCode()] = product;
    }

    /// <summary>
    /// Add purchase data to complete purchase logger
    /// </summary>
    /// <param name="purchaseResult">The purchase data to add</param>
    public void AddCompletePurchase(PurchaseResultBase purchaseResult)
    {
        var product = purchaseResult.Clone();
        _completePurchases[product.GetHashCode()] = product;
    }
}
