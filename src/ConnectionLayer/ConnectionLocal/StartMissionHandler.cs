/*
 * Starts a mission for the active hero. It checks that the hero can pay (a survival token or
 * campaign energy) and has the level. It then builds the mission's start data with its enemy packs
 * and rewards, and only after that takes the payment and saves. The built data is kept in
 * LocalConnection.CurrentMissionData and returned in the context.
 */
using System.Collections;
using Connection;
using static GameLoader;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ConnectionLayer.ConnectionLocal
{
    public class StartMissionHandler : CoroutineHandler<StartMissionContext>
    {
        protected override IEnumerator Process(StartMissionContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            var missionInfo = MissionsDB.Instance.GetMissionInfo(context.MissionId);
            // Only survival and campaign missions have an entry cost; other game types skip both
            // this check and the deduction below.
            if (missionInfo.GameType == MissionsDB.GameType.Survival)
            {
                if (PlayerInfo.ActiveHero.SurvivalTokens < 1)
                {
                    Debug.LogError("Failed to start mission: not enough surv tokens!");
                    context.ErrorCode = ErrorCode.NotEnoughSurvivalTokens;
                    yield break;
                }
            }
            else if (missionInfo.GameType == MissionsDB.GameType.Campaign)
            {
                // For example, with 4 energy and a cost of 5 the request fails with
                // NotEnoughEnergy; with exactly 5 it passes.
                if (PlayerInfo.ActiveHero.EnergyPoints < missionInfo.EnergyCost)
                {
                    Debug.LogError("Failed to start mission: not enough energy!");
                    context.ErrorCode = ErrorCode.NotEnoughEnergy;
                    yield break;
                }
            }
            // The level check runs after the resource check, so a hero short on both gets the
            // resource error.
            if (PlayerInfo.ActiveHero.Level < missionInfo.MinLevel)
            {
                Debug.LogError("Failed to start mission: not enough level (hero level: " + PlayerInfo.ActiveHero.Level + ", minLevel: " + missionInfo.MinLevel + "!");
                context.ErrorCode = ErrorCode.NotEnoughLevel;
                yield break;
            }
            // Payment is taken only after this succeeds, so a mission that cannot be built costs
            // nothing.
            LocalConnection.CurrentMissionData = InitStartMissionData(context.MissionId);
            if (LocalConnection.CurrentMissionData == null)
            {
                context.ErrorCode = ErrorCode.GameNotFound;
                yield break;
            }
            if (missionInfo.GameType == MissionsDB.GameType.Survival)
                PlayerInfo.ActiveHero.HACK_AddSurvivalTokens(-1);
            else if (missionInfo.GameType == MissionsDB.GameType.Campaign)
                PlayerInfo.ActiveHero.HACK_AddEnergy(-missionInfo.EnergyCost);
            LocalConnection.SavePlayerLocal();
            context.StartMissionData = LocalConnection.CurrentMissionData;
            context.Success = true;
        }

        public static StartMissionData InitStartMissionData(string missionId)
        {
            var result = new StartMissionData
            {
                GameGuid = new System.Guid().ToString(),
                MissionId = missionId,
                DifficultyLevel = 0
            };
            // A mission with no enemies to spawn is treated as not found. Rewards are rolled
            // against the enemy count.
            int totalEnemiesToSpawn = Helpers.RollPacksForMission(result, 0, 0);
            if (totalEnemiesToSpawn <= 0)
            {
                return null;
            }
            if (!rollRewards(result, totalEnemiesToSpawn))
            {
                return null;
            }
            return result;
        }

        private static bool rollRewards(StartMissionData result, int totalEnemiesToSpawn)
        {
            // A mission without rewards data cannot start.
            var rewardsData = MissionsDB.Instance.GetMissionRewardsData(result.MissionId);
            if (rewardsData == null)
            {
                Debug.LogError("Rewards not found for mission '" + result.MissionId + "'");
                return false;
            }
            return Helpers.RollRewardsForMission(result, totalEnemiesToSpawn, rewardsData);
        }
    }
}
