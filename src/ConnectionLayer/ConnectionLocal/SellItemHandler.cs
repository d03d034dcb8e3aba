/*
 * Sells an inventory item for gold, using local data. The item is found by the shared helper and
 * priced with SellGoldAmount. It is removed from the inventory, and only after a successful
 * removal is the gold added and the player saved.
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
    public class SellItemHandler : CoroutineHandler<SellItemContext>
    {
        protected override IEnumerator Process(SellItemContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            InventoryItem itemToSell = Helpers.GetInventoryItemForOperation(context);

            // Any error code set by the helper is left as it is. This path only logs.
            if (itemToSell == null || context.ErrorCode != ErrorCode.None)
            {
                Debug.LogError("No item to Sell!");
                yield break;
            }
            
            int goldAmount = itemToSell.SellGoldAmount();

            // A negative price fails before removal is attempted, because || short-circuits. A
            // removal that returns false also fails, before any gold is paid.
            if (goldAmount < 0 || !PlayerInfo.Inventory.HACK_RemoveItem(itemToSell))
            {
                context.ErrorCode = ErrorCode.CantSellItem;
                yield break;
            }

            PlayerInfo.Instance.HACK_AddGold(goldAmount);

            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
