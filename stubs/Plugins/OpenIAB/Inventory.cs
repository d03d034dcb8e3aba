// Stand-in for OpenIAB (OnePF): Inventory, the answer to an inventory query (owned purchases and product details).
using System.Collections.Generic;
using System.Linq;

namespace OnePF
{
    public class Inventory
    {
        readonly Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();

        internal Inventory(IEnumerable<Purchase> ownedPurchases)
        {
            foreach (var purchase in ownedPurchases)
                purchases[purchase.Sku] = purchase;
        }

        /// <summary>Empty: this stand-in's store lists no products.</summary>
        public List<SkuDetails> GetAllAvailableSkus()
        {
            return new List<SkuDetails>();
        }

        public List<string> GetAllOwnedSkus()
        {
            return purchases.Keys.ToList();
        }

        public Purchase GetPurchase(string sku)
        {
            Purchase purchase;
            return purchases.TryGetValue(sku, out purchase) ? purchase : null;
        }

        /// <summary>Forgets the purchase in this answer only; the store still holds it until it is consumed.</summary>
        public void ErasePurchase(string sku)
        {
            purchases.Remove(sku);
        }

        public override string ToString()
        {
            return "{purchases: [" + string.Join(", ", purchases.Values.Select(p => p.ToString()).ToArray()) + "], skuDetails: []}";
        }
    }
}
