// Stand-in for OpenIAB (OnePF): Purchase, one paid order (this stand-in's store never makes one).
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
        /// <summary>The App Store receipt.</summary>
        public string Receipt { get; private set; }

        Purchase()
        {
        }

        public override string ToString()
        {
            return "{sku: " + Sku + ", orderId: " + OrderId + "}";
        }
    }
}
