using System;
using UnityEngine;

public class Purchaser : SingletonMonoBehaviour<Purchaser>
{

    protected Action saveBuySuccess;
    protected Action saveBuyFailed;

    protected string saveCurrentId = "";

    protected virtual void Start()
    {

    }

    /// <summary>
    /// Buy product by id
    /// </summary>
    /// <param name="productId"></param>
    public virtual void BuyProductID(string productId, Action buySuccess, Action buyFailed)
    {
        // Stored for a subclass to call later. A second call replaces the earlier id and
        // callbacks.
        saveCurrentId = productId;
        saveBuySuccess = buySuccess;
        saveBuyFailed = buyFailed;
    }

    /// <summary>
    /// Restore
    /// </summary>
    public virtual void RestorePurchases()
    {
    }

    /// <summary>
    /// Current price
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public virtual string GetPriceLocalized(string id)
    {
        // An empty string means no localized price, and GetPricePurchase then uses its default.
        return "";
    }
}
