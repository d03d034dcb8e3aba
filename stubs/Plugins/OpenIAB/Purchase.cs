// Stand-in for OpenIAB (OnePF): Purchase, one paid order (made only through the test hook in OpenIAB).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OnePF
{
    public class Purchase
    {
        public string ItemType { get; private set; }
        public string OrderId { get; private set; }
        public string Sku { get; private set; }
        public string Token { get; private set; }
        /// <summary>The order as the store's JSON text.</summary>
        public string OriginalJson { get; private set; }
        /// <summary>The App Store receipt; empty for these orders.</summary>
        public string Receipt { get; private set; }

        internal Purchase(string sku, string orderId, string token, string developerPayload)
        {
            ItemType = "inapp";
            Sku = sku;
            OrderId = orderId;
            Token = token;
            Receipt = string.Empty;
            OriginalJson = new JObject
            {
                { "orderId", orderId },
                { "productId", sku },
                { "purchaseToken", token },
                { "developerPayload", developerPayload }
            }.ToString(Formatting.None);
        }

        public override string ToString()
        {
            return "{sku: " + Sku + ", orderId: " + OrderId + "}";
        }
    }
}
