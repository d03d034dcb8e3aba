// Stand-in for OpenIAB (OnePF): OpenIABEventManager, the events that carry the store's answers.
using System;

namespace OnePF
{
    /// <summary>
    /// Unlike OpenIAB's own manager, a MonoBehaviour whose events fire when the native store later
    /// sends it messages, this stub is a static class that raises each event at once from its
    /// internal Raise methods.
    /// </summary>
    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        // Never raised: this stand-in's billing is always there.
#pragma warning disable 0067
        public static event Action<string> billingNotSupportedEvent;
        // Never raised: the inventory query is answered locally.
        public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore 0067
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void RaiseBillingSupported()
        {
            if (billingSupportedEvent != null) billingSupportedEvent();
        }

        internal static void RaiseQueryInventorySucceeded(Inventory inventory)
        {
            if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inventory);
        }

        internal static void RaisePurchaseSucceeded(Purchase purchase)
        {
            if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
        }

        internal static void RaisePurchaseFailed(int response, string error)
        {
            if (purchaseFailedEvent != null) purchaseFailedEvent(response, error);
        }

        internal static void RaiseConsumePurchaseSucceeded(Purchase purchase)
        {
            if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
        }

        internal static void RaiseConsumePurchaseFailed(string error)
        {
            if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
        }
    }
}
