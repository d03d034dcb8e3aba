/*
 * Sells the second sack kept from the last disassembly for a crystal price taken from the
 * disassembly settings. The request's DisassembleGuid must match the pending sack. After a
 * successful purchase the pending sack is cleared, so each disassembly can grant at most one extra
 * sack through this handler.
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
    public class DissassembleItemExtraSuckHandler : CoroutineHandler<DissassembleItemExtraSuckContext>
    {
        protected override IEnumerator Process(DissassembleItemExtraSuckContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            // The request fails when nothing is pending, which covers a disassembly that failed or
            // a sack already bought.
            if (LocalConnection.LastDisassemblySacks == null ||
                context.DisassembleGuid != LocalConnection.LastDisassemblySacks.DisassembleGuid)
            {
                context.ErrorCode = ErrorCode.UnknownId;
                yield break;
            }

            ItemsDB.DisassembleSettings settings = ItemsDB.GetDisassembleSettings();

            // The crystal cost is checked before anything changes.
            if (PlayerInfo.Instance.Crystals < settings.ExtraSuckCrystalsCost)
            {
                context.ErrorCode = ErrorCode.NotEnoughCrystals;
                yield break;
            }

            PlayerInfo.Instance.HACK_AddCrystals(-settings.ExtraSuckCrystalsCost);
            PlayerInfo.Inventory.HACK_AddItem(Helpers.CreateRewardItem(LocalConnection.LastDisassemblySacks.SecondSackReward));

            // Clearing the pending sack before saving stops the same id from being redeemed twice.
            LocalConnection.LastDisassemblySacks = null;
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
