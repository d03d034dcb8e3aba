/*
 * Tests rewards outside the shop: FinishQuest on the local server, and the energy and boost
 * rewards from video ads. Advertisement.TestSetNextShowResult and Chartboost.TestSetAdsWatched set
 * what the next ad reports, and Dispose clears both. Watch runs the player loop until the ad's
 * callback delivers a result.
 */
using ChartboostSDK;
using Connection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class QuestAndAdRewardTests : ShopperGame
{
    public override void Dispose()
    {
        Advertisement.TestSetNextShowResult(null);
        Chartboost.TestSetAdsWatched(false);
        base.Dispose();
    }

    /// <summary>Runs the game until the ad manager hands its result to the menu's handler.</summary>
    static Advertisements.Result Watch(System.Action<System.Action<Advertisements.Result>> show)
    {
        Advertisements.Result? result = null;
        // The callback sets result, which stays null until then.
        show(r => result = r);
        Assert.True(PlayerLoop.RunUntil(() => result != null, 10000), "the ad did not finish");
        return result.Value;
    }

    [Fact]
    public void FinishingAQuestSucceedsAndTouchesNothingOnTheLocalServer()
    {
        AddGold(10);
        var finish = Request(new FinishQuestContext("daily_1", OnFinished), Server.FinishQuest);
        Assert.True(finish.Success);
        // Only Success is reported: gold stays at 10 and the hero has no quests.
        Assert.Equal(10, Player.Gold);
        Assert.Empty(Hero.Quests);
    }

    [Fact]
    public void AUnityAdsEnergyRewardIsGrantedOnlyForAFinishedView()
    {
        int energy = Hero.EnergyPoints;
        // With no show result set, the Unity Ads video is Unavailable. A Skipped view is passed
        // through as is, and neither adds energy.
        Assert.Equal(Advertisements.Result.Unavailable, Watch(h => Advertisements.ShowVideo(h, Advertisements.RewardType.Energy)));
        Advertisement.TestSetNextShowResult(ShowResult.Skipped);
        Assert.Equal(Advertisements.Result.Skipped, Watch(h => Advertisements.ShowVideo(h, Advertisements.RewardType.Energy)));
        Assert.Equal(energy, Hero.EnergyPoints);

        Advertisement.TestSetNextShowResult(ShowResult.Finished);
        Assert.Equal(Advertisements.Result.Finished, Watch(h => Advertisements.ShowVideo(h, Advertisements.RewardType.Energy)));
        // A finished view adds 5 energy.
        Assert.Equal(energy + 5, Hero.EnergyPoints);
    }

    [Fact]
    public void AChartboostBoostRewardSetsAFreePveBoostOnlyForAWatchedVideo()
    {
        var chartboost = Server.GetComponent<ChartBoostManager>();
        // Without a watched video the Chartboost path reports Unavailable, and FreeBoost stays
        // ScrollTypeNone.
        Assert.Equal(Advertisements.Result.Unavailable, Watch(h => chartboost.ShowVideo(h, Advertisements.RewardType.Boost)));
        Assert.Equal(HeroStats.ScrollTypeNone, Hero.FreeBoost);

        Chartboost.TestSetAdsWatched(true);
        Assert.Equal(Advertisements.Result.Finished, Watch(h => chartboost.ShowVideo(h, Advertisements.RewardType.Boost)));
        // A watched video sets some PvE boost; InRange accepts any value from PveHealth to
        // PveCrit.
        Assert.InRange(Hero.FreeBoost, HeroStats.ScrollType.PveHealth, HeroStats.ScrollType.PveCrit);
    }
}
