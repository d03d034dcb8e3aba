/*
 * Tries to raise an equipment item's level, using local data. The item must carry the Upgradeable
 * flag and pass BlacksmithUpgrade.CheckCanUpgradeItem. The player pays a flat crystal price or a
 * rarity-based gold price, plus resource items, all looked up by the item's current level. Paying
 * with crystals always succeeds. Paying with gold succeeds with the configured chance, and the
 * cost and resources are spent either way.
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
    public class UpgradeItemHandler : CoroutineHandler<UpgradeItemContext>
    {
        protected override IEnumerator Process(UpgradeItemContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            EquipmentItem upgradingItem = Helpers.GetEquipmentItemForOperation(context, true, true);
            // Errors from the helper are kept as the helper set them.
            if (upgradingItem == null || context.ErrorCode != ErrorCode.None)
            {
                yield break;
            }

            // ItemType is a flag set, so an item without the Upgradeable bit is refused.
            if ((upgradingItem.Data.ItemType & InventoryItem.Type.Upgradeable) == 0)
            {
                context.ErrorCode = ErrorCode.CantUpgradeItem;
                yield break;
            }

            // The settings are chosen by the level before the upgrade.
            UpgradeSettings settings = ItemsDB.GetUpgradeSettings(upgradingItem.Level);

            if (!BlacksmithUpgrade.CheckCanUpgradeItem(upgradingItem, context.WithCristalls, true))
            {
                context.ErrorCode = ErrorCode.CantUpgradeItem;
                yield break;
            }

            // The crystal price is flat. The gold price is indexed by the item's rarity.
            if (context.WithCristalls)
            {
                PlayerInfo.Instance.HACK_AddCrystals(-settings.Crystals);
            }
            else
            {
                PlayerInfo.Instance.HACK_AddGold(-settings.Gold[upgradingItem.Rarity]);
            }

            // Matching resource stacks are used up in inventory order. Example: needing 3 with
            // stacks of 2 and 5 removes the 2-stack and then reduces the 5-stack to 4.
            int resourcesCount = settings.ResourceCount;
            var requiredResItemId = ItemsDB.GetResourceItemData(settings.ResourceRarity).ItemId;
            while (resourcesCount > 0)
            {
                bool found = false;
                for (int i = 0, itemsCount = PlayerInfo.Inventory.AvailableItemsCount; i < itemsCount; i++)
                {
                    var invItem = PlayerInfo.Inventory[i];
                    if (invItem != null && invItem.Data.ItemId == requiredResItemId)
                    {
                        if (invItem.Count > resourcesCount)
                        {
                            invItem.Count -= resourcesCount;
                            resourcesCount = 0;
                        }
                        else
                        {
                            resourcesCount -= invItem.Count;
                            PlayerInfo.Inventory.HACK_RemoveItem(invItem);
                        }
                        found = true;
                        break;
                    }
                }

                // If no matching stack is left while some amount is still owed, the inventory does
                // not agree with the upgrade check above.
                if (!found)
                {
                    Debug.LogError("Achtung! Player's data were corrupted!!");
                    context.ErrorCode = ErrorCode.InternalError;
                    yield break;
                }
            }

            // A Chance of 1 or more always succeeds. Otherwise Random.value must fall below it, so
            // Chance 0.7 with a roll of 0.8 fails.
            context.UpgradeSuccess = context.WithCristalls || (settings.Chance < 1.0f ? Random.value < settings.Chance : true);
            if (context.UpgradeSuccess)
            {
                // Hero stats are recomputed only when the level actually changes.
                upgradingItem.HACK_SetLevel(upgradingItem.Level + 1);
                PlayerInfo.ActiveHero.UpdateStats();
            }

            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
