/*
 * Completes an App Store purchase locally by finding the shop item whose Sku matches the purchase
 * and adding its rewards to the inventory. Nothing is charged in gold or crystals. The purchase
 * fails with CantBuyItem when no item matches or the item does not suit the active hero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Connection;
using static ItemsDB;
using System.Xml.Serialization;
using ConnectionLayer.ConnectionLocal;

namespace ConnectionLayer.ConnectionLocal
{
    public class PurchaseAppStoreHandler : CoroutineHandler<PurchaseAppStoreContext>
    {
        protected override IEnumerator Process(PurchaseAppStoreContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            ShopItemInfo shopItemInfo = null;
            // Every shop item is compared and the last match is kept.
            foreach (ShopItemInfo item in ItemsDB.GetAllShopItems())
            {
                if (item.GetSku() == context._purchase.Sku)
                {
                    shopItemInfo = item;
                }
            }

            // Because && binds tighter than ||, the rule reads "no match, or (not All and no
            // shared hero bit)".
            if (shopItemInfo == null ||
                shopItemInfo.SuitableHeroes != PlayerInfo.HeroId.All && (shopItemInfo.SuitableHeroes & PlayerInfo.ActiveHero.HeroId) == 0)
            {
                context.ErrorCode = ErrorCode.CantBuyItem;
                yield break;
            }

            // Each reward is created and added in turn. A null result is only logged, and the
            // purchase still succeeds.
            foreach (var reward in shopItemInfo.Rewards)
            {
                InventoryItem rewardItem = Helpers.CreateRewardItem(reward);
                if (rewardItem != null)
                {
                    PlayerInfo.Inventory.HACK_AddItem(rewardItem);
                }
                else
                {
                    Debug.LogWarning("Failed to create item for reward '" + reward.ItemId + "'");
                }
            }

            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
