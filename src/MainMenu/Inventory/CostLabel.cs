/*
 * Price tag for items and shop offers. It shows either an in-game amount with a gold or premium
 * sprite, or a store price string. Each UpdateCost overload chooses a mode from its input and ends
 * in the int overload, UpdateStoreCost or Hide. Both display methods activate the object, and
 * Awake starts it hidden.
 */
using UnityEngine;
using System.Globalization;

namespace MainMenu.Inventory
{
    public class CostLabel : MonoBehaviourExt
    {
        public UILabel Cost;

        public GameObject GoldSprite;
        public GameObject PremiumSprite;
        public UILabel StorePriceLabel;

        [TextArea(3, 10)]
        public string PriceFormat = "{0}";

        protected void Awake()
        {
            CheckProperty(Cost, "Cost");
            CheckProperty(GoldSprite, "GoldSprite");
            CheckProperty(PremiumSprite, "PremiumSprite");

            Hide();
        }

        /// <summary>
        /// An inventory item shows its crystal cost as premium when that cost is positive;
        /// otherwise it shows the gold it sells for.
        /// </summary>
        public void UpdateCost(InventoryItem item)
        {
            if (item == null)
            {
                Hide();
                return;
            }

            if (item.Data.CrystalsCost > 0)
                UpdateCost(item.Data.CrystalsCost, true);
            else
                UpdateCost(item.SellGoldAmount(), false);
        }

        public void UpdateCost(ItemsDB.ShopItemInfo shopItem)
        {
            if (shopItem == null)
            {
                Hide();
                return;
            }

            // Non-local shop items take their price from PurchaseManager by SKU. Local items show
            // crystals first, then gold. A local item with neither cost leaves the label in its
            // current state.
            if (!shopItem.IsLocalShop())
            {
                PurchaseManager.ProductInfo productInfo = PurchaseManager.Instance.GetProductInfo(shopItem.GetSku());
                UpdateStoreCost(productInfo.Price);
            }
            else
            {
                if (shopItem.CrystalsCost > 0)
                {
                    UpdateCost(shopItem.CrystalsCost, true);
                }
                else
                {
                    if (shopItem.GoldCost > 0)
                    {
                        UpdateCost(shopItem.GoldCost, false);
                    }
                }
            }
        }

        /// <summary>
        /// Only non-local discounts show a price, the store one; local or null discounts hide the
        /// label.
        /// </summary>
        public void UpdateCost(ItemsDB.ShopDiscountInfo discountInfo)
        {
            if (discountInfo != null)
            {
                if (!discountInfo.IsLocalShop())
                {
                    PurchaseManager.ProductInfo productInfo = PurchaseManager.Instance.GetProductInfo(discountInfo.GetSku());
                    UpdateStoreCost(productInfo.Price);
                }
                else
                {
                    Hide();
                }
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// The amount is formatted with the invariant culture and then placed into PriceFormat; any
        /// store price label is disabled.
        /// </summary>
        public void UpdateCost(int value, bool isPremium)
        {
            Cost.enabled = true;
            if (isPremium)
            {
                Cost.text = string.Format(PriceFormat, value.ToString(CultureInfo.InvariantCulture));
                GoldSprite.SetActive(false);
                PremiumSprite.SetActive(true);
            }
            else
            {
                Cost.text = string.Format(PriceFormat, value.ToString(CultureInfo.InvariantCulture));
                GoldSprite.SetActive(true);
                PremiumSprite.SetActive(false);
            }
            if (StorePriceLabel != null)
                StorePriceLabel.enabled = false;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Store mode disables the amount label and both sprites. It puts the price into
        /// StorePriceLabel when that label is assigned.
        /// </summary>
        public void UpdateStoreCost(string value)
        {
            Cost.enabled = false;
            GoldSprite.SetActive(false);
            PremiumSprite.SetActive(false);
            Cost.text = "Buy for";
            if (StorePriceLabel != null)
            {
                StorePriceLabel.text = value;
                StorePriceLabel.enabled = true;
            }

            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        enum Currency
        {
            Gold,
            Crystals,
            Store
        }
    }
}
