using UnityEngine;

// Include the UnityEngine.Advertisement namespace so we can reference the Advertisement API.
using UnityEngine.Advertisements;
using UnityEngine.UI;

using GoogleMobileAds.Api;

/// <summary>
/// Singleton that loads and shows AdMob rewarded video and reports the result to Common; it
/// survives scene loads so one set of event handlers stays attached.
/// </summary>
public class AdmobRewardedAds : MonoBehaviour
{
   
    private RewardBasedVideoAd rewardBasedVideo;

    public static AdmobRewardedAds Inst;

    string androidAppId = "YOUR_ADMOB_APP_ID";

    string androidAdmobRewardId = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";

    private void Awake()
    {
        // The first instance wins; any later copy, such as one from reloading the scene, destroys
        // itself so handlers are never attached twice.
        if (Inst == null)
        {
            Inst = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (Inst != this)
            Destroy(this.gameObject);
    }
    void Start()
    {
        // The SDK is initialised before the rewarded instance is fetched and the first request is
        // made.
        MobileAds.Initialize(androidAppId);

        // RewardBasedVideoAd is a shared SDK instance, so handlers attach once here and stay for
        // the app's lifetime.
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

        // The first ad is requested at startup so it is likely loaded by the time the player asks
        // for one.
        RequestRewardBasedVideo();
    }

    void RequestRewardBasedVideo()
	{
		AdRequest request = new AdRequest.Builder().Build();
		rewardBasedVideo.LoadAd (request, androidAdmobRewardId);
	}


    /// <summary>
    /// Shows nothing when no ad is loaded yet, and the caller gets no callback in that case; a new
    /// ad is requested then, for the next call.
    /// </summary>
    public void CallAdmobReward()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
        else
            RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {

        MonoBehaviour.print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);

        // A load failure is passed on to Common but is not re-requested here, so a lost network
        // does not set off a loop of requests; CallAdmobReward asks again when the player next
        // wants a video.
        Common.RewardFail();
    }

    public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoClosed event received");
        // Each shown ad is used up, so a fresh one is requested as soon as it closes.
        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        MonoBehaviour.print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);

        // Coins are granted through Common only when the SDK fires the reward event, not on close.
        Common.RewardSuccess();
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");
    }
}
