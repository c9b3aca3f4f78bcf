// Stand-in for the Google Play billing plugin's Android side (GoogleIAB, GoogleIABManager, GooglePurchase): no billing service on this machine
using System;
using System.Collections.Generic;

public class GooglePurchase
{
    public string orderId;
    public string productId;
    public long purchaseTime;
    public string originalJson;
    public string signature;
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

    internal static void FireBillingSupported()
    {
        if (billingSupportedEvent != null) billingSupportedEvent();
    }

    internal static void FirePurchaseSucceeded(GooglePurchase purchase)
    {
        if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
    }

    internal static void FireConsumePurchaseSucceeded(GooglePurchase purchase)
    {
        if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
    }
}

public static class GoogleIAB
{
    // The service connects: billing is there, every purchase will still answer unpaid.
    public static void init(string publicKey)
    {
        GoogleIABManager.FireBillingSupported();
    }

    // No signature is checked on this machine: no purchase is ever paid here.
    public static void setAutoVerifySignatures(bool shouldVerify)
    {
    }

    // Consumes the owned (unconsumed) purchases of these products.
    public static void consumeProducts(string[] skus)
    {
        foreach (GooglePurchase purchase in IAP.androidPurchasedItems.FindAll(p => Array.IndexOf(skus, p.productId) >= 0))
        {
            IAP.androidPurchasedItems.Remove(purchase);
            GoogleIABManager.FireConsumePurchaseSucceeded(purchase);
        }
    }
}
