/*
 * Grants an ad reward locally after a simulated network delay. An energy reward adds a fixed
 * amount to the active hero, a boost reward sets a random free boost scroll, and any other reward
 * type changes nothing. Either way the player is saved and the request is marked successful.
 */
using System.Collections;
using System.Collections.Generic;
using static Advertisements;

namespace ConnectionLayer.ConnectionLocal
{
    public class ClaimUnityAdsRewardHandler : CoroutineHandler<Connection.ClaimUnityAdsRewardContext>
    {
        #region overrides

        protected override IEnumerator Process(Connection.ClaimUnityAdsRewardContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            if (context.RewardType == RewardType.Energy)
            {
                PlayerInfo.ActiveHero.HACK_AddEnergy(StatsDB.TapjoyEnergyAmount);
            }
            else if (context.RewardType == RewardType.Boost)
            {
                // Unity's integer Random.Range leaves out the upper bound, so this picks a scroll
                // value from 0 to 3.
                PlayerInfo.ActiveHero.FreeBoost = (HeroStats.ScrollType) UnityEngine.Random.Range(0, 4);
            }

            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }

        #endregion
    }
}
