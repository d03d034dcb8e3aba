/*
 * Wraps the Chartboost SDK so callers can request a rewarded video or an interstitial and get back
 * one Result through a callback. Init subscribes handlers to the SDK's static events, and Cleanup
 * removes them. Cache pre-requests an ad for every RewardType and InterstitialType location.
 * ShowVideo and ShowInterstitial store a handler, a location and a starting state; the SDK event
 * handlers move that state forward only for the matching location. Update polls the state each
 * frame to show a ready ad, time out a load, or pass a final result to the handler. Video results
 * also go through Confirm, which claims the reward from the server before reporting success.
 */
using UnityEngine;
using System.Collections;
using static Advertisements;
using ChartboostSDK;
using System;
using Connection;

public class ChartBoostManager : MonoBehaviour
{
    /// <summary>
    /// Pending completion callbacks. While one is non-null, Update keeps polling that request. The
    /// wrappers set in ShowVideo and ShowInterstitial null these themselves, so each request
    /// reports only once.
    /// </summary>
    System.Action<Result> OnVideoResult=null;
    System.Action<Result> OnInterstitialResult=null;
    /// <summary>
    /// Per-request state, written by the Show calls and the SDK event handlers and read every frame
    /// in Update. Unloaded means the request is still waiting for the ad to cache.
    /// </summary>
    volatile Result VideoResult = Result.Unloaded;
    volatile Result InterstitialResult = Result.Unloaded;
    /// <summary>
    /// Seconds spent waiting in Unloaded, and the limit on that wait. A negative limit turns the
    /// timeout off.
    /// </summary>
    float VideoWaitTime;
    float VideoTimeOut;
    float InterstitialWaitTime;
    float InterstitialTimeOut;
    /// <summary>
    /// Locations of the current requests. The event handlers ignore events for any other location.
    /// </summary>
    CBLocation VideoLocation;
    CBLocation InterstitialLocation;
    /// <summary>
    /// Set after the first Cache call, so later calls do nothing.
    /// </summary>
    bool cached = false;
    object lockThis = new object();

    /// <summary>
    /// Subscribes every handler below to the SDK's static events. Calling this twice adds each
    /// handler twice, so each event would be handled twice. One Cleanup call undoes exactly one
    /// Init.
    /// </summary>
    public void Init()
    {
        Debug.Log("CB: Init");
        ChartboostSDK.Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didDismissInterstitial += didDismissInterstitial;
        ChartboostSDK.Chartboost.didCloseInterstitial += didCloseInterstitial;
        ChartboostSDK.Chartboost.didClickInterstitial += didClickInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial += didCacheInterstitial;
        ChartboostSDK.Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
        ChartboostSDK.Chartboost.didDisplayInterstitial += didDisplayInterstitial;
        ChartboostSDK.Chartboost.didFailToLoadMoreApps += didFailToLoadMoreApps;
        ChartboostSDK.Chartboost.didDismissMoreApps += didDismissMoreApps;
        ChartboostSDK.Chartboost.didCloseMoreApps += didCloseMoreApps;
        ChartboostSDK.Chartboost.didClickMoreApps += didClickMoreApps;
        ChartboostSDK.Chartboost.didCacheMoreApps += didCacheMoreApps;
        ChartboostSDK.Chartboost.shouldDisplayMoreApps += shouldDisplayMoreApps;
        ChartboostSDK.Chartboost.didDisplayMoreApps += didDisplayMoreApps;
        ChartboostSDK.Chartboost.didFailToRecordClick += didFailToRecordClick;
        ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        ChartboostSDK.Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        ChartboostSDK.Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        ChartboostSDK.Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        ChartboostSDK.Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        ChartboostSDK.Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
        ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
        ChartboostSDK.Chartboost.didCacheInPlay += didCacheInPlay;
        ChartboostSDK.Chartboost.didFailToLoadInPlay += didFailToLoadInPlay;
        ChartboostSDK.Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;
        ChartboostSDK.Chartboost.willDisplayVideo += willDisplayVideo;
    }

    /// <summary>
    /// Starts loading an interstitial for one location, named after the enum value's text, without
    /// showing it.
    /// </summary>
    public void CacheInterstitial(InterstitialType location)
    {
        Debug.Log("CB: CacheInterstitial");
        ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.locationFromName(location.ToString()));
    }

    /// <summary>
    /// Requests a rewarded video for each RewardType member and an interstitial for each
    /// InterstitialType member, using each member's name as the location. It then turns on the
    /// SDK's automatic caching. ShowVideo and ShowInterstitial later look ads up under the same
    /// names.
    /// </summary>
    public void Cache()
    {
        if (cached) return;
        Debug.Log("CB: Cache");
        foreach (RewardType v in Enum.GetValues(typeof(RewardType)))
            ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.locationFromName(v.ToString()));
        foreach (InterstitialType v in Enum.GetValues(typeof(InterstitialType)))
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.locationFromName(v.ToString()));
        ChartboostSDK.Chartboost.setAutoCacheAds(true);
        cached = true;
    }

    /// <summary>
    /// Removes the same handlers Init added. Static events keep references to their subscribers, so
    /// until this runs they keep calling into this object.
    /// </summary>
    public void Cleanup()
    {
        Debug.Log("CB: Cleanup");
        ChartboostSDK.Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didDismissInterstitial -= didDismissInterstitial;
        ChartboostSDK.Chartboost.didCloseInterstitial -= didCloseInterstitial;
        ChartboostSDK.Chartboost.didClickInterstitial -= didClickInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial -= didCacheInterstitial;
        ChartboostSDK.Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
        ChartboostSDK.Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
        ChartboostSDK.Chartboost.didFailToLoadMoreApps -= didFailToLoadMoreApps;
        ChartboostSDK.Chartboost.didDismissMoreApps -= didDismissMoreApps;
        ChartboostSDK.Chartboost.didCloseMoreApps -= didCloseMoreApps;
        ChartboostSDK.Chartboost.didClickMoreApps -= didClickMoreApps;
        ChartboostSDK.Chartboost.didCacheMoreApps -= didCacheMoreApps;
        ChartboostSDK.Chartboost.shouldDisplayMoreApps -= shouldDisplayMoreApps;
        ChartboostSDK.Chartboost.didDisplayMoreApps -= didDisplayMoreApps;
        ChartboostSDK.Chartboost.didFailToRecordClick -= didFailToRecordClick;
        ChartboostSDK.Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        ChartboostSDK.Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
        ChartboostSDK.Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
        ChartboostSDK.Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
        ChartboostSDK.Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
        ChartboostSDK.Chartboost.shouldDisplayRewardedVideo -= shouldDisplayRewardedVideo;
        ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;
        ChartboostSDK.Chartboost.didCacheInPlay -= didCacheInPlay;
        ChartboostSDK.Chartboost.didFailToLoadInPlay -= didFailToLoadInPlay;
        ChartboostSDK.Chartboost.didPauseClickForConfirmation -= didPauseClickForConfirmation;
        ChartboostSDK.Chartboost.willDisplayVideo -= willDisplayVideo;
    }

    /// <summary>
    /// A disabled component gets no Update calls. This keeps load wait time from building up while
    /// the app is paused, and polling resumes when the app returns.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        enabled = !pauseStatus;
    }

    /// <summary>
    /// Polls both requests each frame. While a request is Unloaded, frame time is added and the
    /// request reports Finished once it passes a non-negative timeout. When it is Ready, it is
    /// marked Showing and the SDK is asked to show it. Any state ordered after Showing in Result
    /// goes to the handler, which clears itself so it fires once.
    /// </summary>
    void Update()
    {
        if (OnVideoResult != null)
        {
            if (VideoResult == Result.Unloaded)
            {
                // Таймаут между.
                VideoWaitTime += Time.deltaTime;
                // Example: with a timeout of 5 at 60 fps, the report comes after about 300 frames,
                // the first time the wait exceeds 5. A timed-out video is reported as Finished, so
                // Confirm still tries to claim the reward.
                if ((VideoTimeOut >= 0) && (VideoWaitTime > VideoTimeOut))
                {
                    Debug.Log("CB: Video timeout");
                    OnVideoResult(Result.Finished);
                }
            }
            else
                if (VideoResult == Result.Ready)
                {
                    Debug.Log("CB: showRewardedVideo");
                    // Set to Showing before the show call. This stops the next frame from calling
                    // showRewardedVideo again, and lets the dismiss, close and complete handlers,
                    // which act only in Showing, move the state on.
                    VideoResult = Result.Showing;
                    ChartboostSDK.Chartboost.showRewardedVideo(VideoLocation);
                }
                else
                    if (VideoResult > Result.Showing)
                        OnVideoResult(VideoResult);
        }

        if (OnInterstitialResult != null)
        {
            if (InterstitialResult == Result.Unloaded)
            {
                // Таймаут между.
                InterstitialWaitTime += Time.deltaTime;
                if ((InterstitialTimeOut >= 0) && (InterstitialWaitTime > InterstitialTimeOut))
                {
                    Debug.Log("CB: Interstitial timeout");
                    OnInterstitialResult(Result.Finished);
                }
            }
            else
                if (InterstitialResult == Result.Ready)
                {
                    Debug.Log("CB: showInterstitial");
                    InterstitialResult = Result.Showing;
                    ChartboostSDK.Chartboost.showInterstitial(InterstitialLocation);
                }
                else
                    if (InterstitialResult > Result.Showing)
                        OnInterstitialResult(InterstitialResult);
        }
    }

    /// <summary>
    /// Coroutine that sits between a video result and the caller. Any result other than Finished
    /// passes straight through. Finished becomes Failed unless the server confirms the reward, with
    /// up to three claims and about three real-time seconds between failed tries. Example: if the
    /// first claim fails and the second succeeds, the handler gets Finished after two round trips
    /// and one pause. Three failures give Failed.
    /// </summary>
    IEnumerator Confirm(Result result, System.Action<Result> resultHandler, RewardType reward)
    {
        if (result == Result.Finished)
        {
            result = Result.Failed;
            var retryCount = 3;
            while (retryCount-- > 0)
            {
                ConnectionHandlerContext context = null;
                ConnectionManager.Instance.ClaimChartBoostReward(new ClaimChartBoostRewardContext(reward, ctx => context = ctx));
                // Yields one frame at a time until the claim callback assigns context.
                while (context == null)
                    yield return null;

                if (context.Success)
                {
                    result = Result.Finished;
                    break;
                }

                // Uses real time, so the pause between retries is not scaled by Time.timeScale.
                float start = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup < start + 3f)
                    yield return null;
            }
        }

        resultHandler(result);
    }

    /// <summary>
    /// Starts a rewarded video request for the location named after reward. The timeout comes from
    /// the argument or from StatsDB.VideoAdTimeout. If an ad is already cached, the state goes
    /// straight to Ready and Update shows it next frame. Otherwise it stays Unloaded while a load
    /// is requested, and didCacheRewardedVideo or didFailToLoadRewardedVideo moves it on. A call
    /// made while another video is pending replaces that request's handler and location.
    /// </summary>
    public void ShowVideo(System.Action<Result> resultHandler, RewardType reward, float? timeout = null)
    {
        Debug.Log("CB: Show video");
        VideoWaitTime = 0;
        VideoTimeOut = timeout != null ? timeout.Value : StatsDB.VideoAdTimeout;
        OnVideoResult = (result) =>
            {
                // Cleared first, so Update stops reporting this result while Confirm runs across
                // later frames.
                OnVideoResult = null;
                StartCoroutine(Confirm(result, resultHandler, reward));
            };

        VideoLocation = CBLocation.locationFromName(reward.ToString());
        if (Chartboost.hasRewardedVideo(VideoLocation))
            VideoResult = Result.Ready;
        else
        {
            VideoResult = Result.Unloaded;
            Chartboost.cacheRewardedVideo(VideoLocation);
        }

        Debug.Log(string.Format("CB: VideoResult = {0}", VideoResult.ToString()));
    }

    /// <summary>
    /// Drops the interstitial handler and returns true only while the ad is still loading. If the
    /// ad is Ready or Showing, or nothing is pending, it returns false and the request carries on.
    /// After a cancel the state stays Unloaded, but with no handler Update no longer acts on it.
    /// </summary>
    public bool CancelInterstitialIfLoading()
    {
        if ((OnInterstitialResult != null) && (InterstitialResult == Result.Unloaded))
        {
            OnInterstitialResult = null;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same flow as ShowVideo, but for an interstitial. There is no timeout unless one is passed
    /// (-1 disables it), and the result goes straight to the handler with no server confirmation.
    /// </summary>
    public void ShowInterstitial(System.Action<Result> resultHandler, InterstitialType location, float? timeout = null)
    {
        Debug.Log("CB: Show interstitial");
        InterstitialWaitTime = 0;
        InterstitialTimeOut = timeout != null ? timeout.Value : -1f;
        OnInterstitialResult = (result) =>
            {
                OnInterstitialResult = null;
                resultHandler(result);
            };

        InterstitialLocation = ChartboostSDK.CBLocation.locationFromName(location.ToString());
        if (ChartboostSDK.Chartboost.hasInterstitial(InterstitialLocation))
            InterstitialResult = Result.Ready;
        else
        {
            InterstitialResult = Result.Unloaded;
            Chartboost.cacheInterstitial(InterstitialLocation);
        }

        Debug.Log(string.Format("CB: InterstitialResult = {0}", InterstitialResult.ToString()));
    }


    /// <summary>
    /// Each SDK handler below changes state only when the event's location is the current one and
    /// the state is the one it expects. Events for other locations and late events are ignored.
    /// Here, a failed load while waiting becomes Failed.
    /// </summary>
    void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
    {
        Debug.Log("CB: didFailToLoadInterstitial");
        if ((InterstitialResult == Result.Unloaded) && (location == InterstitialLocation))
            InterstitialResult = Result.Failed;
    }
    /// <summary>
    /// Dismiss and close both count as Finished for an interstitial. Whichever arrives first wins,
    /// and the second finds the state no longer Showing.
    /// </summary>
    void didDismissInterstitial(CBLocation location)
    {
        Debug.Log("CB: didDismissInterstitial");
        if ((InterstitialResult == Result.Showing) && (location == InterstitialLocation))
            InterstitialResult = Result.Finished;
    }
    void didCloseInterstitial(CBLocation location)
    {
        Debug.Log("CB: didCloseInterstitial");
        if ((InterstitialResult == Result.Showing) && (location == InterstitialLocation))
            InterstitialResult = Result.Finished;
    }
    void didClickInterstitial(CBLocation location)
    {
        Debug.Log("CB: didClickInterstitial");
    }
    /// <summary>
    /// If the load finishes while the request is waiting, the state becomes Ready and Update shows
    /// the ad next frame.
    /// </summary>
    void didCacheInterstitial(CBLocation location)
    {
        Debug.Log("CB: didCacheInterstitial");
        if ((InterstitialResult == Result.Unloaded) && (location == InterstitialLocation))
            InterstitialResult = Result.Ready;
    }
    /// <summary>
    /// Answers true for every location, so display is never vetoed here.
    /// </summary>
    bool shouldDisplayInterstitial(CBLocation location)
    {
        return true;
    }
    void didDisplayInterstitial(CBLocation location)
    {
        Debug.Log("CB: didDisplayInterstitial");
    }
    /// <summary>
    /// The MoreApps, click-recording, in-play, confirmation and willDisplayVideo handlers only log
    /// and change no request state.
    /// </summary>
    void didFailToLoadMoreApps(CBLocation location, CBImpressionError error)
    {
        Debug.Log("CB: didFailToLoadMoreApps");
    }
    void didDismissMoreApps(CBLocation location)
    {
        Debug.Log("CB: didDismissMoreApps");
    }
    void didCloseMoreApps(CBLocation location)
    {
        Debug.Log("CB: didCloseMoreApps");
    }
    void didClickMoreApps(CBLocation location)
    {
        Debug.Log("CB: didClickMoreApps");
    }
    void didCacheMoreApps(CBLocation location)
    {
        Debug.Log("CB: didCacheMoreApps");
    }
    bool shouldDisplayMoreApps(CBLocation location)
    {
        return true;
    }
    void didDisplayMoreApps(CBLocation location)
    {
        Debug.Log("CB: didDisplayMoreApps");
    }
    void didFailToRecordClick(CBLocation location, CBClickError error)
    {
        Debug.Log("CB: didFailToRecordClick");
    }

    /// <summary>
    /// A failed load for the pending video becomes Unavailable rather than Failed. This keeps a
    /// missing ad apart from a failed reward claim, which Confirm reports as Failed.
    /// </summary>
    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
    {
        Debug.Log("CB: didFailToLoadRewardedVideo");
        if ((VideoResult == Result.Unloaded) && (location == VideoLocation))
            VideoResult = Result.Unavailable;
    }
    /// <summary>
    /// Dismissing the video before completion ends it as Skipped.
    /// </summary>
    void didDismissRewardedVideo(CBLocation location)
    {
        Debug.Log("CB: didDismissRewardedVideo");
        if ((VideoResult == Result.Showing) && (location == VideoLocation))
            VideoResult = Result.Skipped;
    }
    void didCloseRewardedVideo(CBLocation location)
    {
        Debug.Log("CB: didCloseRewardedVideo");
        // If didCompleteRewardedVideo has already set Finished, this close finds the state no
        // longer Showing and leaves it. The order of the SDK events therefore decides between
        // Finished and Skipped.
        if ((VideoResult == Result.Showing) && (location == VideoLocation))
            VideoResult = Result.Skipped; //Он в didCompleteRewardedVideo.Finished - постоянно пишет без фактического просмотра!
    }
    void didClickRewardedVideo(CBLocation location)
    {
        Debug.Log("CB: didClickRewardedVideo");
    }
    void didCacheRewardedVideo(CBLocation location)
    {
        Debug.Log("CB: didCacheRewardedVideo");
        if ((VideoResult == Result.Unloaded) && (location == VideoLocation))
            VideoResult = Result.Ready;
    }
    bool shouldDisplayRewardedVideo(CBLocation location)
    {
        return true;
    }
    /// <summary>
    /// Apart from the timeout in Update, this is the only way a video reaches Finished.
    /// </summary>
    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        Debug.Log("CB: didCompleteRewardedVideo");
        if ((VideoResult == Result.Showing) && (location == VideoLocation))
            VideoResult = Result.Finished;
    }
    void didDisplayRewardedVideo(CBLocation location)
    {
        Debug.Log("CB: didDisplayRewardedVideo");
    }
    /// <summary>
    /// Only logged; it has no effect on either request.
    /// </summary>
    void didCacheInPlay(CBLocation location)
    {
        Debug.Log("CB: didCacheInPlay");
    }
    void didFailToLoadInPlay(CBLocation location, CBImpressionError error)
    {
        Debug.Log("CB: didFailToLoadInPlay");
    }
    void didPauseClickForConfirmation()
    {
        Debug.Log("CB: didPauseClickForConfirmation");
    }
    void willDisplayVideo(CBLocation location)
    {
        Debug.Log("CB: willDisplayVideo");
    }
}
