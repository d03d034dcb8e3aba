/*
 * Equips a potion by item id into the requested slot after checking the id with CanEquipPotion.
 * The request fails with CantEquipItem when the check refuses. Only the potion id is passed to the
 * check, not the slot.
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
    public class EquipPotionHandler : CoroutineHandler<EquipPotionContext>
    {
        protected override IEnumerator Process(EquipPotionContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            if (!PlayerInfo.ActiveHero.CanEquipPotion(context.PotionItemId))
            {
                context.ErrorCode = ErrorCode.CantEquipItem;
                yield break;
            }

            // The slot is passed straight through to the hero without a check of its own here.
            PlayerInfo.ActiveHero.HACK_EquipPotion(context.PotionItemId, context.TargetSlot);
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
