// Stand-in for OpenIAB (OnePF): SkuDetails, a product as the store lists it (this stand-in's store lists none).
namespace OnePF
{
    public class SkuDetails
    {
        public string Sku { get; private set; }
        public string Price { get; private set; }
        /// <summary>The price in micro-units, as text.</summary>
        public string PriceValue { get; private set; }
        public string CurrencyCode { get; private set; }
    }
}
