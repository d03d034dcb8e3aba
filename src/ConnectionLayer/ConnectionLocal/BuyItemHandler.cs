/*
 * Buys a shop item by id for the active hero using local data. It checks the hero, then crystals,
 * then gold, and only then deducts both costs and adds every reward to the inventory before
 * saving. Any check that fails ends the purchase before the player is changed.
 */
using System.Collections;
using UnityEngine;
using Connection;
using static ItemsDB;
using ConnectionLayer.ConnectionLocal;

namespace ConnectionLayer.ConnectionLocal
{
    public class BuyItemHandler : CoroutineHandler<BuyItemContext>
    {
        protected override IEnumerator Process(BuyItemContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            var shopItemInfo = ItemsDB.GetShopItem(context.ShopItemId);

            // SuitableHeroes is a bit mask. The item is refused unless it shares at least one bit
            // with the active hero's id.
            if ((shopItemInfo.SuitableHeroes & PlayerInfo.ActiveHero.HeroId) == 0)
            {
                context.ErrorCode = ErrorCode.CantBuyItem;
                yield break;
            }

            // A cost of zero or less means that currency is not required, so it is skipped in both
            // the check and the deduction.
            if (shopItemInfo.CrystalsCost > 0 && shopItemInfo.CrystalsCost > PlayerInfo.Instance.Crystals)
            {
                context.ErrorCode = ErrorCode.NotEnoughCrystals;
                yield break;
            }

            if (shopItemInfo.GoldCost > 0 && shopItemInfo.GoldCost > PlayerInfo.Instance.Gold)
            {
                context.ErrorCode = ErrorCode.NotEnoughGold;
                yield break;
            }

            // Both costs are charged when an item lists both. This runs only after both balance
            // checks have passed.
            if (shopItemInfo.CrystalsCost > 0)
            {
                PlayerInfo.Instance.HACK_AddCrystals(-shopItemInfo.CrystalsCost);
            }

            if (shopItemInfo.GoldCost > 0)
            {
                PlayerInfo.Instance.HACK_AddGold(-shopItemInfo.GoldCost);
            }

            // A reward that cannot be turned into an item is logged and skipped, and the rest of
            // the purchase still succeeds.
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
