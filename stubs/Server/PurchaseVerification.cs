// Stand-in for the purchase verification server: it refuses every purchase unless a test's own call sets AcceptAll
public static class PurchaseVerification
{
    // Only a test's own call sets this.
    public static bool AcceptAll;

    public static bool Verify(string sku, string orderId, string originalJson, string signature)
    {
        return AcceptAll;
    }
}
