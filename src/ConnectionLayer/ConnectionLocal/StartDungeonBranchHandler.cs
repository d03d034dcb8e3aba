/*
 * Starts a run on one dungeon branch locally and charges the entry gold. The dungeon is created if
 * needed, refreshed, and required to be in the Generated state. The fee depends on whether the
 * branch is the final one. Every check passes before LocalConnection's run and mission session is
 * replaced, and that session is then returned to the caller.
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
    public class StartDungeonBranchHandler : CoroutineHandler<StartDungeonBranchContext>
    {
        protected override IEnumerator Process(StartDungeonBranchContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            // A missing dungeon is created so the lookup below always succeeds.
            if (!PlayerInfo.ActiveHero.CampaignInfo.Dungeons.ContainsKey(context.DungeonId))
            {
                PlayerInfo.ActiveHero.CampaignInfo.Dungeons.Add(
                    context.DungeonId,
                    DungeonInstance.HACK_CreateDungeonInstance(context.DungeonId));
            }

            var dungeon = PlayerInfo.ActiveHero.CampaignInfo.Dungeons[context.DungeonId];
            dungeon.HACK_Update();

            if (dungeon.GetCurrentState() != DungeonInstance.DungeonState.Generated)
            {
                Debug.LogWarning("LC: cant start dungeon: it is not generated yet!");
                context.ErrorCode = ErrorCode.InternalError;
                yield break;
            }

            // The branch that holds the dungeon's last room costs StartFinalBranchCost. Every
            // other branch costs StartBranchCost, both taken from the dungeon's current level.
            bool isLastBranch = context.BranchIdx == dungeon.LastRoom.BranchIdx;
            int goldCost = isLastBranch ? dungeon.DungeonInfo.Levels[dungeon.Level].StartFinalBranchCost : dungeon.DungeonInfo.Levels[dungeon.Level].StartBranchCost;

            if (PlayerInfo.Instance.Gold < goldCost)
            {
                context.ErrorCode = ErrorCode.NotEnoughGold;
                yield break;
            }

            var firstRoom = dungeon.GetBranchFirstRoom(context.BranchIdx);

            // A branch whose first room is already cleared cannot be started again.
            if (firstRoom.IsCleared)
            {
                Debug.LogWarning("LC: cant start dungeon: branch is cleared!");
                context.ErrorCode = ErrorCode.InternalError;
                yield break;
            }

            // Any run already in progress is overwritten. CurrentRoomIdx starts at 0 to match the
            // RoomIdx of the first room claim, and the reward totals start empty.
            LocalConnection.CurrentDungeonData = new GameLoader.StartDungeonData()
            {
                DungeonGameGuid = System.Guid.NewGuid().ToString(),
                DungeonId = context.DungeonId,
                BranchIdx = context.BranchIdx,
                CurrentRoomIdx = 0,
                AllRoomsRewards = new GameLoader.MissionRewards()
            };
            LocalConnection.CurrentMissionData = Helpers.StartDungeonRoom(dungeon, firstRoom);

            // Gold is taken only after the new session has been built.
            PlayerInfo.Instance.HACK_AddGold(-goldCost);

            context.DungeonData = LocalConnection.CurrentDungeonData;
            context.FirstMissionData = LocalConnection.CurrentMissionData;

            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
