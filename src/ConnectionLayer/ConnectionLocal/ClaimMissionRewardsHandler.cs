/*
 * Emulates the server-side claim of mission rewards for the local connection. After simulated
 * latency it checks that the claimed mission is the one currently running and is known to
 * MissionsDB, then computes rewards into the context. Only on victory does it grant them and mark
 * the mission accomplished; it then removes used potions, saves locally and sets Success. A failed
 * check sets ErrorCode and stops without saving.
 */
using System.Collections;
using System.Collections.Generic;
using ConnectionLayer.ConnectionLocal;
using ConnectionLayer;

namespace ConnectionLayer.ConnectionLocal
{
	public class ClaimMissionRewardsHandler : CoroutineHandler<Connection.ClaimMissionRewardsContext>
	{
		protected override IEnumerator Process(Connection.ClaimMissionRewardsContext context) {
			yield return LocalConnection.EmulateConnectionLatency();

			if (LocalConnection.CurrentMissionData == null ||
				LocalConnection.CurrentMissionData.MissionId != context.MissionId) {
				context.ErrorCode = Connection.ErrorCode.GameNotFound;
				yield break;
			}

			// Find out mission reward
			var missionInfo = MissionsDB.Instance.GetMissionInfo(context.MissionId);
			if (missionInfo == null) {
				context.ErrorCode = Connection.ErrorCode.UnknownId;
				yield break;
			}

			// This must run before the mission is marked accomplished, because first-victory
			// campaign rewards are only added while it is still unmarked.
			context.Rewards = Helpers.CalculateMissionRewards(LocalConnection.CurrentMissionData, context.Result, context.KilledEnemies);

			if (context.Result == GameResult.victory) {
				// Mark mission as accomplished
				PlayerInfo.ActiveHero.CampaignInfo.HACK_SetMissionAccomplished(context.MissionId, true);

				// Give rewards
				Helpers.AddRewards(context.Rewards);
			}
			
			if (context.UsedPotions != null) {
				foreach (var pair in context.UsedPotions) {
					PlayerInfo.ActiveHero.HACK_RemovePotion(pair.Key, pair.Value);
				}
			}
			
			// Save the results
			LocalConnection.SavePlayerLocal ();

			context.Success = true;
		}
	}
}
