/*
 * Wraps the Google Mobile Ads rewarded video singleton. Awake initializes the SDK, subscribes to
 * its events and requests the first ad on the next frame. PlayRewardedVideoAd stores a callback
 * and shows the ad if one is loaded, and the reward event runs that callback on the main thread. A
 * new ad is requested after each close, and after a failed load the request is retried after
 * cooldownTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobAdManager : MonoBehaviour
{
    RewardBasedVideoAd rewardBasedVideo;

    /// <summary>
    /// Holds the reward action for the ad being shown. It is cleared after running, so a later
    /// reward event cannot repeat it.
    /// </summary>
    System.Action completedCallback;

    [SerializeField] private int maxAdBank = 4;
    [SerializeField] private float cooldownTime = 90f;

    string appId = "YOUR_ADMOB_APP_ID";
    string adUnitId = "YOUR_ADMOB_AD_UNIT_ID";

    public static AdMobAdManager Instance { get; private set; }

    public void Awake()
    {
        Instance = this;
        
        MobileAds.Initialize(appId);
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        // Called when the ad starts to play.
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        // Called when the user should be rewarded for watching a video.
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        // Called when the ad click caused the user to leave the application.
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;


        StartCoroutine(RequestRewardBasedVideoNextFrame());
    }

    void Start()
    {
    }

    IEnumerator RequestRewardBasedVideoNextFrame()
    {
        yield return null;
        RequestRewardBasedVideo();
    }

    public bool CanPlayVideoAd()
    {
        return rewardBasedVideo.IsLoaded();
    }

    public bool PlayRewardedVideoAd(System.Action callback, bool overrideAdBank = false)
    {
        // Stored even when no ad is loaded, so it replaces any earlier pending callback.
        completedCallback = callback;
        if (rewardBasedVideo.IsLoaded())
        {
            Debug.Log("ADS -- Showing Ad..");
            Lorlara.GameManager.Instance.watchingAd = true;
            rewardBasedVideo.Show();

            return true;
        }
        Debug.Log("ADS -- Ad not loaded.");
        // Returns false without calling the callback, so the caller gets no reward.
        return false;
    }

    private void RequestRewardBasedVideo()
    {
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, adUnitId);
    }

    public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("ADS -- Ad Loaded.");
    }
    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("ADS -- Ad failed to load: " + args.Message);
        // Ad SDK events can arrive off the Unity main thread, so Invoke is queued onto it through
        // the dispatcher. The retry then waits cooldownTime seconds.
        UnityMainThreadDispatcher.Instance().Enqueue(() => { Invoke("RequestRewardBasedVideo", cooldownTime); });
    }

    public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
    }

    public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
    }

    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        // Preloads the next ad so one is ready for the following call.
        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // The reward is passed to the main thread because the callback changes Unity objects.
        UnityMainThreadDispatcher.Instance().Enqueue(() => { CompleteAd(); });
    }
    /// <summary>
    /// Runs the stored callback at most once and does nothing when none is set.
    /// </summary>
    void CompleteAd()
    {
        Debug.Log("ADS -- Ad completed.");
        if (completedCallback != null)
        {
            completedCallback.Invoke();
        }
        completedCallback = null;
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
    }
}
