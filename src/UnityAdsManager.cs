/*
 * Shows a rewarded ad for a chosen reward type. When the ad is watched to the end, it confirms the
 * reward with the game server before telling the caller. Init records whether the production
 * server is in use, and that choice selects the placement IDs Show uses; without Init, Show uses
 * the dev placements. The handler gets Skipped, Failed or Finished, or Unavailable when no ad is
 * ready.
 */
using System.Collections;
using UnityEngine;
using System;
using Connection;

public class UnityAdsManager : MonoBehaviour
{
    const string GameIDProd = "YOUR_UNITY_ADS_GAME_ID_PROD";
    const string GameIDDev = "YOUR_UNITY_ADS_GAME_ID_DEV";

    string GamerSid;
    bool UseProductionServer;

    public void Init()
    {
        UseProductionServer = ConnectionManager.Instance.IsProductionServer();
        string GameId = UseProductionServer ? GameIDProd : GameIDDev;

        if (UnityEngine.Advertisements.Advertisement.isSupported)
        {
        }
        else
        {
            Debug.Log("UnityAdsManager - Platform not supported");
        }
    }

    public void SetGamerSid(string sid)
    {
        GamerSid = sid;
    }

    public void Show(Action<Advertisements.Result> resultHandler, global::Advertisements.RewardType reward)
    {
        string placementId = null;
        // A reward type that matches no case leaves placementId null.
        switch (reward)
        {
            case global::Advertisements.RewardType.Boost:
                placementId = UseProductionServer ? StatsDB.UnityAdsBoostsPlacementIDProd : StatsDB.UnityAdsBoostsPlacementIDDev;
                break;
            case global::Advertisements.RewardType.Energy:
                placementId = UseProductionServer ? StatsDB.UnityAdsEnergyPlacementIDProd : StatsDB.UnityAdsEnergyPlacementIDDev;
                break;
            case global::Advertisements.RewardType.Revive:
                placementId = UseProductionServer ? StatsDB.UnityAdsRevivePlacementIDProd : StatsDB.UnityAdsRevivePlacementIDDev;
                break;
        }
        if (UnityEngine.Advertisements.Advertisement.IsReady(placementId))
        {
            var options = new UnityEngine.Advertisements.ShowOptions
            {
                resultCallback = result =>
                {
                    // The callback starts Confirm as a coroutine on this component, so
                    // resultHandler is called only once Confirm completes.
                    StartCoroutine(Confirm(result, resultHandler, reward));
                },
                gamerSid = GamerSid
            };

            UnityEngine.Advertisements.Advertisement.Show(placementId, options);
        }
        else
        {
            resultHandler(Advertisements.Result.Unavailable);
        }
    }

    IEnumerator Confirm(UnityEngine.Advertisements.ShowResult result, Action<Advertisements.Result> resultHandler, global::Advertisements.RewardType reward)
    {
        if (result == UnityEngine.Advertisements.ShowResult.Finished)
        {
            // A view that ran to the end counts as failed until the server confirms the claim.
            result = UnityEngine.Advertisements.ShowResult.Failed;
            ConnectionHandlerContext context;

            // Makes up to three claim attempts. Each one clears context, sends the claim and polls
            // every frame until the callback fills context. Every failed attempt, the last
            // included, is followed by a 3-second real-time wait, so three failures report Failed
            // after about 9 seconds plus request time.
            for (int retryCount = 3; retryCount > 0; retryCount--)
            {
                context = null;
                ConnectionManager.Instance.ClaimUnityAdsReward(new ClaimUnityAdsRewardContext(reward, ctx => context = ctx));

                while (context == null)
                    yield return null;

                if (context.Success == true)
                {
                    result = UnityEngine.Advertisements.ShowResult.Finished;
                    break;
                }

                float start = Time.realtimeSinceStartup;

                while (Time.realtimeSinceStartup < start + 3f)
                {
                    yield return null;
                }
            }
        }

		switch( result )
        {
            case UnityEngine.Advertisements.ShowResult.Skipped:
                resultHandler( Advertisements.Result.Skipped );
				break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                resultHandler( Advertisements.Result.Failed );
				break;
            case UnityEngine.Advertisements.ShowResult.Finished:
                resultHandler( Advertisements.Result.Finished );
				break;
		}
    }
}
