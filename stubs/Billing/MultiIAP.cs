// Stand-in for the billing plugin's cross-platform layer (MultiIAP, IAP, IAPProduct): products from the store listing Billing/products.txt; purchases answer unpaid
using System;
using System.Collections.Generic;
using System.IO;

public class IAPProduct
{
    public string productId;
    public string title;
    public string description;
    public string price;
    public string currencyCode;
}

public static class IAP
{
    // Owned purchases not consumed yet; nothing on this machine buys, so it stays empty.
    public static List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();
}

public class MultiIAP
{
    public const string UnpaidError = "unpaid: no billing on this machine";

    private static MultiIAP _instance;

    // Only a test's own call sets this; then purchases succeed.
    public static bool TestAnswersPaid;

    public static MultiIAP Instance
    {
        get { return _instance ?? (_instance = new MultiIAP()); }
    }

    public void init(string androidPublicKey)
    {
        GoogleIAB.init(androidPublicKey);
    }

    // Answers the listed products among the requested Android skus; null when the listing can't be read.
    public void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
    {
        string path = StandInFiles.Find("Billing/products.txt", "stubs/Billing/products.txt");
        if (path == null)
        {
            completionHandler(null);
            return;
        }
        List<IAPProduct> products = new List<IAPProduct>();
        foreach (string line in File.ReadAllLines(path))
        {
            string[] f = line.Split('|');
            if (f.Length == 5 && !line.StartsWith("#") && Array.IndexOf(androidSkus, f[0].Trim()) >= 0)
            {
                products.Add(new IAPProduct { productId = f[0].Trim(), title = f[1].Trim(), description = f[2].Trim(), price = f[3].Trim(), currencyCode = f[4].Trim() });
            }
        }
        completionHandler(products);
    }

    // completionHandler(success, error, orderId).
    public void purchaseConsumableProduct(string productId, Action<bool, string, string> completionHandler)
    {
        if (!TestAnswersPaid)
        {
            completionHandler(false, UnpaidError, null);
            return;
        }
        GooglePurchase purchase = new GooglePurchase
        {
            orderId = "GPA.test." + Guid.NewGuid().ToString("N").Substring(0, 16),
            productId = productId,
            purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            signature = string.Empty
        };
        purchase.originalJson = "{\"orderId\":\"" + purchase.orderId + "\",\"productId\":\"" + productId + "\",\"purchaseTime\":" + purchase.purchaseTime + "}";
        GoogleIABManager.FirePurchaseSucceeded(purchase);
        GoogleIABManager.FireConsumePurchaseSucceeded(purchase);
        completionHandler(true, null, purchase.orderId);
    }
}
