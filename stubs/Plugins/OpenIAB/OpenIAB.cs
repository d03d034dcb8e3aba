// Stand-in for OpenIAB (OnePF): OpenIAB, the store calls (no store: every purchase is cancelled, nothing is ever owned).
namespace OnePF
{
    /// <summary>
    /// Answers as a store that nobody pays: billing is there, it knows no product details, owns
    /// nothing, and every purchase ends through purchaseFailedEvent with the user-cancelled
    /// response. Answers are raised on OpenIABEventManager during the call.
    /// </summary>
    public static class OpenIAB
    {
        /// <summary>The store's response code when the buyer backs out of the purchase.</summary>
        const int ResponseUserCanceled = 1;

        public static void init(Options options)
        {
            OpenIABEventManager.RaiseBillingSupported();
        }

        /// <summary>Answers with an inventory that owns nothing and lists no product details.</summary>
        public static void queryInventory(string[] skus)
        {
            OpenIABEventManager.RaiseQueryInventorySucceeded(new Inventory());
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            OpenIABEventManager.RaisePurchaseFailed(ResponseUserCanceled, "Purchase of '" + sku + "' cancelled: there is no store to pay.");
        }

        /// <summary>Nothing is ever owned, so there is nothing to consume.</summary>
        public static void consumeProduct(Purchase purchase)
        {
            OpenIABEventManager.RaiseConsumePurchaseFailed("Item not owned");
        }
    }
}
