/*
 * Loading screen back to the main menu that may show an interstitial ad first. Start decides
 * whether to show one and, if so, waits for its callback. OnSceneLoaded cancels an ad that is
 * still loading. Update waits for the scene, the ad and SceneLoader, then processes owned
 * purchases and finishes once they are done.
 */
using UnityEngine;
using Connection;

public class MainMenuLoadingScreen : BaseLoadingScreen
{
    /// <summary>
    /// Static, so the count carries across loads.
    /// </summary>
    private static int interstitialCounter = 0;
    public const string PrefabName = "MainMenuLoadingScreen";
    public GameObject LoadingIndicator;
    public static bool showAdNextLoad = false;
    public static Advertisements.InterstitialType nextAdLocaion;

    bool isReady;
    bool interstitialDone;

    protected override void Start()
    {
        // Skip interstitial if premium purchased.
        if (PlayerInfo.Instance.AdsDisabled || ConnectionManager.Instance.CurrentSessionNum == 0)
        {
            showAdNextLoad = false;
        }
        else if(!showAdNextLoad)
        {
            foreach(HeroStats hero in PlayerInfo.Instance.Heroes)
            {
                if (hero.CampaignInfo.IsMissionAccomplished(StatsDB.GetUnlockAdsMission()) &&
                        StatsDB.IsMissionStatusHasAds(TierMapPanel.LastMissionStatus))
                {
                    ++interstitialCounter;
                    // The counter rises once for each qualifying hero, and an ad is scheduled only
                    // on every Nth count, where N is the interstitial frequency; with a frequency
                    // of 3, counts 3, 6 and so on qualify.
                    if (interstitialCounter % StatsDB.GetInterstitialFrequency() == 0) 
                    {
                        nextAdLocaion = Advertisements.InterstitialType.LoadingMainMenu;
                        showAdNextLoad = true;
                    }
                }
            }
        }

        // Show interstitial after returning to mainmenu.
        if (showAdNextLoad)
        {
            Advertisements.ShowInterstitial((Advertisements.Result result) =>
            {
                interstitialDone = true;
            }, nextAdLocaion);
            showAdNextLoad = false;
        }
        else
        {
            // Proceed to loading/scene load.
            interstitialDone = true;
        }
        base.Start();
    }

    protected override void OnSceneLoaded()
    {
        // Auto-dismiss the ad if interstitial is still loading, and continue on.
        if (Advertisements.CancelInterstitialIfLoading())
        {
            // A cancelled ad does not use up its turn in the frequency count.
            interstitialCounter--;
            interstitialDone = true;
        }
        isReady = true;
    }

    protected void Update()
    {
        if (isReady && interstitialDone && SceneLoader.IsSceneLoaderDone)
        {
            // Runs every frame while the condition holds, reassigning the callback and requesting
            // processing until OnReadyToPlay destroys this object.
            PurchaseManager.Instance.OnOwnedPurchasesDone = () =>
            {
                Advertisements.Cache();
                OnReadyToPlay();
            };
            PurchaseManager.Instance.ProcessOwnedPurchases();
        }
    }
}
