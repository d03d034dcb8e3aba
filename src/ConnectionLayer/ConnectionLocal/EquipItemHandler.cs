/*
 * Moves an equipment item from the inventory into a hero slot using local data. The item is found
 * by the shared helper, and the target slot is checked with CanEquipItem. The item is then removed
 * from the inventory, the slot is cleared and the item is equipped, after which the player is
 * saved.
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
    public class EquipItemHandler : CoroutineHandler<EquipItemContext>
    {
        protected override IEnumerator Process(EquipItemContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            EquipmentItem itemToEquip = Helpers.GetEquipmentItemForOperation(context, true, false);

            // Errors from the helper are kept as the helper set them.
            if (itemToEquip == null || context.ErrorCode != ErrorCode.None)
            {
                yield break;
            }
            
            if (!PlayerInfo.ActiveHero.CanEquipItem(itemToEquip, context.TargetSlot))
            {
                context.ErrorCode = ErrorCode.CantEquipItem;
                yield break;
            }

            // The slot is emptied before equipping so the new item does not land on top of an
            // occupied slot.
            PlayerInfo.Inventory.HACK_RemoveItem(itemToEquip);
            PlayerInfo.ActiveHero.HACK_UnequipItem(context.TargetSlot);
            PlayerInfo.ActiveHero.HACK_EquipItem(itemToEquip, context.TargetSlot);

            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
