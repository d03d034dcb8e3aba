/*
 * Buys extra inventory space for a fixed price of one crystal, working on local player data after
 * the simulated latency. The purchase fails with NotEnoughCrystals when the player has no
 * crystals.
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
    public class BuyInventorySlotsHandler : CoroutineHandler<ConnectionHandlerContext>
    {

        protected override IEnumerator Process(ConnectionHandlerContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            if  (PlayerInfo.Instance.Crystals < 1)
            {
                context.ErrorCode = ErrorCode.NotEnoughCrystals;
                yield break;
            }

            // Each purchase adds 8 slots to the current count. The slots are granted before the
            // crystal is taken, but both happen only after the balance check.
            PlayerInfo.Inventory.HACK_SetAvailableSlotsCount(PlayerInfo.Inventory.AvailableSlotsCount + 8);
            PlayerInfo.Instance.HACK_AddCrystals(-1);

            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
