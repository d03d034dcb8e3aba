/*
 * A static facade over one scene component. Init stores the component as the shared instance and
 * initializes the sibling UnityAdsManager and ChartBoostManager. The static methods then send
 * rewarded videos to UnityAdsManager, and interstitial caching, showing and cancelling to
 * ChartBoostManager. Init must run before these calls, since they read Instance unchecked;
 * CacheInterstitial alone does nothing when Instance or its ChartBoostManager is missing.
 */
using System;
using UnityEngine;

public class Advertisements : MonoBehaviour
{
  public enum InterstitialType
  {
    Startup,
    LoadingMainMenu,
  }

  public enum Result
  {
    Unknown = 0,
    Unloaded,
    Ready,
    Showing,
    Failed,
    Skipped,
    Finished,
    Unavailable,
  }

  public enum RewardType
  {
    Energy,
    Boost,
    Revive
  }

  private static Advertisements Instance;
  public UnityAdsManager UnityAdsManager;
  public ChartBoostManager ChartBoostManager;

  public void Init()
  {
    Instance = this;
    // GetComponent means both managers must sit on the same GameObject as this component.
    UnityAdsManager = GetComponent<UnityAdsManager>();
    UnityAdsManager.Init();
    ChartBoostManager = GetComponent<ChartBoostManager>();
    ChartBoostManager.Init();
  }

  public static void Cache()
  {
    Instance.ChartBoostManager.Cache();
  }

  public static void CacheInterstitial(InterstitialType location)
  {
    if (Instance && Instance.ChartBoostManager) {
      Instance.ChartBoostManager.CacheInterstitial(location);
    }
  }

  public static void ShowVideo(Action<Result> resultHandler, RewardType reward, float? timeout = null)
  {
    Instance.UnityAdsManager.Show(resultHandler, reward);
  }

  public static void ShowInterstitial(Action<Result> resultHandler, InterstitialType location, float? timeout = null)
  {
    Instance.ChartBoostManager.ShowInterstitial(resultHandler, location, timeout);
  }

  public static bool CancelInterstitialIfLoading()
  {
    return Instance.ChartBoostManager.CancelInterstitialIfLoading();
  }
}
