/*
 * Empties one equipment slot on the active hero using local data and saves the player. The shared
 * helper chooses and validates the slot from the request.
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
    public class UnequipItemHandler : CoroutineHandler<UnequipItemContext>
    {
        protected override IEnumerator Process(UnequipItemContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            EquipmentSlot.SlotType slot = Helpers.GetEquipmentSlotForOperation(context);

            // None means the helper rejected the request. No error code is set here and Success
            // stays false.
            if (slot == EquipmentSlot.SlotType.None)
            {
                yield break;
            }
            
            PlayerInfo.ActiveHero.HACK_UnequipItem(slot);
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
