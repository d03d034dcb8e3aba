// Stand-in for OpenIAB (OnePF): OpenIAB, the store calls (no store; every purchase is cancelled unless a test says so).
using System;
using System.Collections.Generic;

namespace OnePF
{
    /// <summary>
    /// Answers as a store that nobody pays: billing is there, it knows no product details, and
    /// every purchase ends through purchaseFailedEvent with the user-cancelled response. Only
    /// TestSetNextPurchasePaid, which tests alone call, lets the next purchase be paid. Answers
    /// are raised on OpenIABEventManager during the call.
    /// </summary>
    public static class OpenIAB
    {
        /// <summary>The store's response code when the buyer backs out of the purchase.</summary>
        const int ResponseUserCanceled = 1;

        static bool nextPurchasePaid;
        static int orderCount;
        static readonly List<Purchase> owned = new List<Purchase>();

        /// <summary>
        /// Called only by tests: with true the next purchaseProduct is paid and owned until it is
        /// consumed. False (the only state outside tests) takes it back.
        /// </summary>
        public static void TestSetNextPurchasePaid(bool paid)
        {
            nextPurchasePaid = paid;
        }

        public static void init(Options options)
        {
            OpenIABEventManager.RaiseBillingSupported();
        }

        /// <summary>Returns the owned, not yet consumed purchases and no product details.</summary>
        public static void queryInventory(string[] skus)
        {
            OpenIABEventManager.RaiseQueryInventorySucceeded(new Inventory(owned));
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (!nextPurchasePaid)
            {
                OpenIABEventManager.RaisePurchaseFailed(ResponseUserCanceled, "Purchase of '" + sku + "' cancelled: there is no store to pay.");
                return;
            }
            nextPurchasePaid = false;
            var purchase = new Purchase(sku, "TEST." + (++orderCount), Guid.NewGuid().ToString("N"), developerPayload);
            owned.Add(purchase);
            OpenIABEventManager.RaisePurchaseSucceeded(purchase);
        }

        public static void consumeProduct(Purchase purchase)
        {
            if (purchase == null || !owned.Remove(purchase))
            {
                OpenIABEventManager.RaiseConsumePurchaseFailed("Item not owned");
                return;
            }
            OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase);
        }
    }
}
