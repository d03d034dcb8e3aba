/*
 * Merges lower-rarity resources into one resource of the next rarity, using local data. The gold
 * cost and required count come from the merge settings for that rarity. Gold and resource counts
 * are both checked before anything is taken. Gold is then taken, matching stacks are consumed one
 * at a time, and one item of rarity + 1 is added.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Connection;
using static ItemsDB;
using System.Xml.Serialization;
using ConnectionLayer.ConnectionLocal;

namespace ConnectionLayer.ConnectionLocal
{
    public class MergeResourcesHandler : CoroutineHandler<MergeResourcesContext>
    {
        protected override IEnumerator Process(MergeResourcesContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            MergeResourcesSettings settings = ItemsDB.GetMergeResourcesSettings(context.Rarity);
            // Missing settings or a negative gold cost are treated as an internal error.
            if (settings == null || settings.Gold < 0)
            {
                context.ErrorCode = ErrorCode.InternalError;
                yield break;
            }

            if (PlayerInfo.Instance.Gold < settings.Gold)
            {
                context.ErrorCode = ErrorCode.NotEnoughGold;
                yield break;
            }

            // This count must reach settings.ResourceCount. The loop below relies on it to find
            // enough stacks.
            int resourcesCount = PlayerInfo.Inventory.GetAvailableResourceCount(context.Rarity);
            if (resourcesCount < settings.ResourceCount)
            {
                context.ErrorCode = ErrorCode.NotEnoughResources;
                yield break;
            }

            PlayerInfo.Instance.HACK_AddGold(-settings.Gold);

            string requiredItemId = ItemsDB.GetResourceItemData(context.Rarity).ItemId;

            // The counter is reset to the amount to consume, not the amount held.
            resourcesCount = settings.ResourceCount;
            while(resourcesCount > 0)
            {
                bool found = false;
                // Each pass takes the first matching stack and then restarts the scan. Example:
                // needing 5 with stacks of 3 and 4 removes the 3-stack, leaving 2 to take, and
                // then reduces the 4-stack to 2.
                for (int i = 0, itemsCount = PlayerInfo.Inventory.AvailableItemsCount; i < itemsCount; i++)
                {
                    var item = PlayerInfo.Inventory[i];
                    if (item != null && item.Data.ItemId == requiredItemId)
                    {
                        if (resourcesCount >= item.Count)
                        {
                            resourcesCount -= item.Count;
                            PlayerInfo.Inventory.HACK_RemoveItem(item);
                        }
                        else
                        {
                            item.Count -= resourcesCount;
                            resourcesCount = 0;
                        }
                        found = true;
                        break;
                    }
                }

                // If no matching stack is left while some amount is still owed, the inventory
                // disagrees with the count checked earlier.
                if (!found)
                {
                    Debug.LogError("Achtung! Player's data were corrupted!!");
                    context.ErrorCode = ErrorCode.InternalError;
                    yield break;
                }
            }

            // The result is the resource item for the next rarity value, created with a count of
            // 1.
            var newItemData = ItemsDB.GetResourceItemData(context.Rarity + 1);
            var newItem = InventoryItem.FromItemData(newItemData);
            newItem.Count = 1;
            PlayerInfo.Inventory.HACK_AddItem(newItem);

            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
