// Stand-in for the Chartboost SDK: Chartboost (no ad service: no ad loads, none is shown or watched).
using System;

namespace ChartboostSDK
{
    /// <summary>
    /// Answers as an ad service with no ads: nothing is ever cached, so a cache or show request
    /// raises the matching didFailToLoad event at once.
    /// </summary>
    public static class Chartboost
    {
        // Only the didFailToLoad events are ever raised here: without the service there are no
        // ads to cache, display, click, dismiss, close or complete, and no dialogs.
#pragma warning disable 0067
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;

        public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
        public static event Action<CBLocation> didDismissMoreApps;
        public static event Action<CBLocation> didCloseMoreApps;
        public static event Action<CBLocation> didClickMoreApps;
        public static event Action<CBLocation> didCacheMoreApps;
        public static event Func<CBLocation, bool> shouldDisplayMoreApps;
        public static event Action<CBLocation> didDisplayMoreApps;

        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> didClickRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didDisplayRewardedVideo;

        public static event Action<CBLocation> didCacheInPlay;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInPlay;
        public static event Action didPauseClickForConfirmation;
        public static event Action<CBLocation> willDisplayVideo;
        public static event Action<CBLocation, CBClickError> didFailToRecordClick;
#pragma warning restore 0067

        public static void setAutoCacheAds(bool autoCacheAds)
        {
        }

        public static bool hasInterstitial(CBLocation location)
        {
            return false;
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return false;
        }

        public static void cacheInterstitial(CBLocation location)
        {
            if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
        }

        public static void showInterstitial(CBLocation location)
        {
            if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
        }
    }
}
