/*
 * Holds one checkout purchase record, with its state, product, amounts, currency and any error
 * text. It converts to and from a string-keyed dictionary for storage. Deserialize gives missing
 * entries a default value.
 */
using System.Collections.Generic;
using UnityEngine;

public class PurchaseData : IFSSerializable
{
    public NetCheckout.CheckoutClientType clientType;
    public string key;
    public long timestamp;
    public bool isPurchaseError;
    public bool isFSError;
    public string productKey;
    public PurchaseState state;
    public string orderKey;
    public string productName;
    public double price;
    public double total;
    public int quantity;
    public Currency currency;
    /// <summary>
    /// Starts as an empty string rather than null.
    /// </summary>
    public string error = "";

    public PurchaseData() { }

    /// <summary>
    /// Sets only the client type; all other fields keep their defaults.
    /// </summary>
    public PurchaseData(NetCheckout.CheckoutClientType clientType)
    {
        this.clientType = clientType;
    }

    public void Serialize(Dictionary<string, object> fs)
    {
        // Enums are stored as ints and the currency as its string form; Deserialize casts and
        // parses them back.
        fs.Add("clientType", (int)clientType);
        fs.Add("key", key);
        fs.Add("timestamp", timestamp);
        fs.Add("isPurchaseError", isPurchaseError);
        fs.Add("error", error);
        fs.Add("orderKey", orderKey);
        fs.Add("productKey", productKey);
        fs.Add("productName", productName);
        fs.Add("price", price);
        fs.Add("total", total);
        fs.Add("quantity", quantity);
        fs.Add("currency", currency.ToString());
        fs.Add("state", (int)state);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        // Missing entries become 0, "" or false, so a missing state turns into PurchaseState value
        // 0.
        clientType = (NetCheckout.CheckoutClientType)FSConverter.ToInt("clientType", fs, 0, true);
        key = FSConverter.ToString("key", fs, "", true);
        timestamp = FSConverter.ToLong("timestamp", fs, 0L, true);
        isPurchaseError = FSConverter.ToBool("isPurchaseError", fs, false, true);
        error = FSConverter.ToString("error", fs, "", true);
        orderKey = FSConverter.ToString("orderKey", fs, "", true);
        productKey = FSConverter.ToString("productKey", fs, "", true);
        productName = FSConverter.ToString("productName", fs, "", true);
        price = FSConverter.ToDouble("price", fs, 0d, true);
        total = FSConverter.ToDouble("total", fs, 0d, true);
        quantity = FSConverter.ToInt("quantity", fs, 0, true);
        // Rebuilt from its stored string, which is "" when the entry is missing.
        currency = new Currency(FSConverter.ToString("currency", fs, "", true));
        state = (PurchaseState)FSConverter.ToInt("state", fs, 0, true);
    }
}
