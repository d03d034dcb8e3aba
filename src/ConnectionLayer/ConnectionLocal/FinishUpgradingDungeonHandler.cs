/*
 * Finishes a dungeon's upgrade early by paying crystals, using local data. The dungeon is created
 * if the hero has none yet and refreshed with HACK_Update. The request is accepted only while the
 * dungeon is in the Upgrading state. The crystal cost comes from FinishUpgradingCost on the
 * dungeon.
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
    public class FinishUpgradingDungeonHandler : CoroutineHandler<DungeonOperationContext>
    {
        protected override IEnumerator Process(DungeonOperationContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            // A missing dungeon is created and stored first so that the lookup below always finds
            // an entry.
            if (!PlayerInfo.ActiveHero.CampaignInfo.Dungeons.ContainsKey(context.DungeonId))
            {
                PlayerInfo.ActiveHero.CampaignInfo.Dungeons.Add(
                    context.DungeonId,
                    DungeonInstance.HACK_CreateDungeonInstance(context.DungeonId));
            }

            var dungeon = PlayerInfo.ActiveHero.CampaignInfo.Dungeons[context.DungeonId];
            // The dungeon is refreshed before its state is read, so an upgrade whose time has
            // already run out is no longer reported as Upgrading.
            dungeon.HACK_Update();

            if (dungeon.GetCurrentState() != DungeonInstance.DungeonState.Upgrading)
            {
                context.ErrorCode = ErrorCode.InternalError;
                yield break;
            }

            int finishCost = dungeon.FinishUpgradingCost();

            if (PlayerInfo.Instance.Crystals < finishCost)
            {
                context.ErrorCode = ErrorCode.NotEnoughCrystals;
                yield break;
            }

            // Crystals are charged only after the state and balance checks have both passed.
            PlayerInfo.Instance.HACK_AddCrystals(-finishCost);
            dungeon.HACK_FinishUpgradingDungeon();

            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
