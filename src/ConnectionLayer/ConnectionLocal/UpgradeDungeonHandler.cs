/*
 * Starts a dungeon upgrade for gold, using local data. The dungeon is created if the hero has none
 * yet, refreshed, and checked with CanUpgradeDungeon. The cost is taken from the current level's
 * settings before the level changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Connection;
using static ItemsDB;
using System.Xml.Serialization;

namespace ConnectionLayer.ConnectionLocal
{
    public class UpgradeDungeonHandler : CoroutineHandler<DungeonOperationContext>
    {
        protected override IEnumerator Process(DungeonOperationContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            // A missing dungeon is created first so the lookup below always finds an entry.
            if (!PlayerInfo.ActiveHero.CampaignInfo.Dungeons.ContainsKey(context.DungeonId))
            {
                PlayerInfo.ActiveHero.CampaignInfo.Dungeons.Add(
                    context.DungeonId,
                    DungeonInstance.HACK_CreateDungeonInstance(context.DungeonId));
            }

            var dungeon = PlayerInfo.ActiveHero.CampaignInfo.Dungeons[context.DungeonId];
            // Refreshing before CanUpgradeDungeon lets the check see the dungeon's current state.
            dungeon.HACK_Update();

            if (!dungeon.CanUpgradeDungeon())
            {
                context.ErrorCode = ErrorCode.InternalError;
                yield break;
            }

            // The price is read at the current level, so moving from level N costs
            // Levels[N].UpgradeCost.
            int upgradeCost = dungeon.DungeonInfo.Levels[dungeon.Level].UpgradeCost;

            if (PlayerInfo.Instance.Gold < upgradeCost)
            {
                context.ErrorCode = ErrorCode.NotEnoughGold;
                yield break;
            }

            // Gold is charged before the upgrade is applied, and only after both checks have
            // passed.
            PlayerInfo.Instance.HACK_AddGold(-upgradeCost);
            dungeon.HACK_UpgradeDungeon();

            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
