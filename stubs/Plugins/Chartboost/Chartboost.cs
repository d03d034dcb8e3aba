// Stand-in for the Chartboost SDK: Chartboost (no ad service; no ad loads, none is watched, unless a test says so).
using System;

namespace ChartboostSDK
{
    /// <summary>
    /// Answers as an ad service with no ads: nothing is ever cached, so a cache or show request
    /// raises the matching didFailToLoad event at once. Only TestSetAdsWatched, which tests alone
    /// call, makes ads load and rewarded videos play to their end.
    /// </summary>
    public static class Chartboost
    {
        static bool adsWatched;

        /// <summary>
        /// Called only by tests. With true every location has an ad ready and a shown rewarded
        /// video is watched to its end; with false (the only state outside tests) no ad loads.
        /// </summary>
        public static void TestSetAdsWatched(bool watched)
        {
            adsWatched = watched;
        }

        // The click, dismiss, more-apps, in-play and confirmation events are never raised here:
        // there are no such ads, clicks or dialogs without the service.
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
            return adsWatched;
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return adsWatched;
        }

        public static void cacheInterstitial(CBLocation location)
        {
            if (adsWatched)
            {
                if (didCacheInterstitial != null) didCacheInterstitial(location);
            }
            else if (didFailToLoadInterstitial != null)
                didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            if (adsWatched)
            {
                if (didCacheRewardedVideo != null) didCacheRewardedVideo(location);
            }
            else if (didFailToLoadRewardedVideo != null)
                didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
        }

        /// <summary>An ad shown under the test hook is displayed and then closed.</summary>
        public static void showInterstitial(CBLocation location)
        {
            if (!adsWatched)
            {
                if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
                return;
            }
            if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location))
                return;
            if (didDisplayInterstitial != null) didDisplayInterstitial(location);
            if (didCloseInterstitial != null) didCloseInterstitial(location);
        }

        /// <summary>A video shown under the test hook is displayed, completed and then closed.</summary>
        public static void showRewardedVideo(CBLocation location)
        {
            if (!adsWatched)
            {
                if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
                return;
            }
            if (shouldDisplayRewardedVideo != null && !shouldDisplayRewardedVideo(location))
                return;
            if (willDisplayVideo != null) willDisplayVideo(location);
            if (didDisplayRewardedVideo != null) didDisplayRewardedVideo(location);
            if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 0);
            if (didCloseRewardedVideo != null) didCloseRewardedVideo(location);
        }
    }
}
