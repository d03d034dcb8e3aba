// Stand-in for OpenIAB (OnePF): Inventory, the answer to an inventory query (this stand-in's store owns and lists nothing).
using System.Collections.Generic;

namespace OnePF
{
    public class Inventory
    {
        internal Inventory()
        {
        }

        /// <summary>Empty: the store lists no products.</summary>
        public List<SkuDetails> GetAllAvailableSkus()
        {
            return new List<SkuDetails>();
        }

        /// <summary>Empty: nothing was ever paid for.</summary>
        public List<string> GetAllOwnedSkus()
        {
            return new List<string>();
        }

        /// <summary>Null: nothing was ever paid for.</summary>
        public Purchase GetPurchase(string sku)
        {
            return null;
        }

        /// <summary>There is no purchase to forget.</summary>
        public void ErasePurchase(string sku)
        {
        }

        public override string ToString()
        {
            return "{purchases: [], skuDetails: []}";
        }
    }
}
