/*
 * Finishes one dungeon room locally and decides where the run goes next. The request must match
 * the run and mission that LocalConnection holds in CurrentDungeonData and CurrentMissionData. On
 * a victory, the room's rewards are added to the run's running totals. A checkpoint room pays out
 * the whole run and clears the session, and any other room advances to the next room's mission.
 * The resulting run and mission data are copied to the context so the caller can continue.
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
    public class ClaimDungeonRoomResultsHandler : CoroutineHandler<ClaimDungeonRoomResultsContext>
    {
        protected override IEnumerator Process(ClaimDungeonRoomResultsContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            // The run guid, dungeon id, room index and mission guid must all match the stored
            // session. A stale or repeated claim fails with GameNotFound.
            if (LocalConnection.CurrentDungeonData == null ||
                LocalConnection.CurrentDungeonData.DungeonGameGuid != context.DungeonGameGuid ||
                LocalConnection.CurrentDungeonData.DungeonId != context.DungeonId ||
                LocalConnection.CurrentDungeonData.CurrentRoomIdx != context.RoomIdx ||
                LocalConnection.CurrentMissionData == null ||
                LocalConnection.CurrentMissionData.GameGuid != context.MissionGameGuid)
            {
                context.ErrorCode = ErrorCode.GameNotFound;
                yield break;
            }

            // Potions are removed before the dungeon state is checked, so they are spent on every
            // path past validation.
            if (context.UsedPotions != null)
                foreach (KeyValuePair<string, int> usedPotion in context.UsedPotions)
                    PlayerInfo.ActiveHero.HACK_RemovePotion(usedPotion.Key, usedPotion.Value);

            var dungeon = PlayerInfo.ActiveHero.CampaignInfo.Dungeons[context.DungeonId];
            dungeon.HACK_Update();

            // HACK_Update is called first so that the state read here is current. Any state other
            // than Generated is treated as a collapse.
            context.IsDungeonCollapsed = dungeon.GetCurrentState() != DungeonInstance.DungeonState.Generated;
            // A collapsed dungeon ends the run with zero rewards. The last run and mission data
            // are returned, and then the session is cleared.
            if (context.IsDungeonCollapsed)
            {
                context.IsDungeonCollapsed = true;
                context.IsDungeonFinished = true;
                context.Rewards = new GameLoader.MissionRewards(0, 0, 0, new List<RewardItemInfo>());
                context.DungeonData = LocalConnection.CurrentDungeonData;
                context.NextMissionData = LocalConnection.CurrentMissionData;
                LocalConnection.CurrentDungeonData = null;
                LocalConnection.CurrentMissionData = null;
                context.Success = true;
                yield break;
            }

            var room = dungeon.GetRoom(LocalConnection.CurrentDungeonData.BranchIdx, LocalConnection.CurrentDungeonData.CurrentRoomIdx);

            if (room == null)
            {
                context.ErrorCode = ErrorCode.InternalError;
                yield break;
            }

            // Rewards for this room alone are calculated from the mission, the result and the kill
            // count.
            context.Rewards = Helpers.CalculateMissionRewards(
                LocalConnection.CurrentMissionData,
                context.Result,
                context.KilledEnemies);

            // On a victory, Experience and Gold in context.Rewards stay per-room, but Items is
            // replaced with the run's accumulated list. For example, rooms giving 10 and 15
            // experience leave AllRoomsRewards.Experience at 25.
            if (context.Result == GameResult.victory)
            {
                LocalConnection.CurrentDungeonData.AllRoomsRewards.Experience += context.Rewards.Experience;
                LocalConnection.CurrentDungeonData.AllRoomsRewards.Gold += context.Rewards.Gold;

                LocalConnection.CurrentDungeonData.AllRoomsRewards.Items.AddRange(context.Rewards.Items);
                context.Rewards.Items = LocalConnection.CurrentDungeonData.AllRoomsRewards.Items;

                context.IsDungeonFinished = room.IsCheckpoint;

                // Reaching a checkpoint marks the branch cleared and grants the whole accumulated
                // reward at once. The session is then nulled, so the context returns null run and
                // mission data.
                if (room.IsCheckpoint)
                {
                    dungeon.HACK_SetBranchCleared(LocalConnection.CurrentDungeonData.BranchIdx);
                    Helpers.AddRewards(LocalConnection.CurrentDungeonData.AllRoomsRewards);
                    LocalConnection.CurrentDungeonData = null;
                    LocalConnection.CurrentMissionData = null;
                }
                else
                {
                    // The room index must advance here so that the next claim's RoomIdx check
                    // matches. The first entry of NextRooms is always the one taken.
                    LocalConnection.CurrentDungeonData.CurrentRoomIdx++;
                    LocalConnection.CurrentMissionData = Helpers.StartDungeonRoom(dungeon, room.NextRooms.First().Value);
                }
            }
            else
            {
                // A result other than victory ends the run without adding rewards, and the session
                // data is left as it is.
                context.IsDungeonFinished = true;
            }

            context.DungeonData = LocalConnection.CurrentDungeonData;
            context.NextMissionData = LocalConnection.CurrentMissionData;

            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
