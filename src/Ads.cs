/*
 * Keeps one AdMob banner and one interstitial for the game. Start picks the Android unit IDs, then
 * loads a bottom banner and hides it at once so that ShowBanner can reveal it later. The
 * interstitial is loaded on demand through RequestInter0 and shown through ShowInter0.
 */
using UnityEngine;

using GoogleMobileAds.Api;

public class Ads : MonoBehaviour
{
    string androidAdmobId0 = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
    string iosAdmobId = "";

    string androidBannerAds = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
    string iosBannerAds = "";

    string gameId;

    string admobAdsId0;
    string admobAdsId1;

    string admobBannerAdsId;



    InterstitialAd interstitial0;
    InterstitialAd interstitial1;

    BannerView bannerView;

    public static Ads Inst;

    /// <summary>
    /// The first instance survives scene loads and becomes Inst; any later copy destroys its own
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        if (Inst == null)
        { 
            Inst = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (Inst != this)
            Destroy(this.gameObject);
    }

    // Use this for initialization
    void Start()
    {
        admobAdsId0 = androidAdmobId0;

        admobBannerAdsId = androidBannerAds;

        RequestBanner(false);
        HideBanner();
    }

    void RequestBanner(bool isTop)
    {
        if(isTop)
            this.bannerView = new BannerView(admobBannerAdsId, AdSize.SmartBanner, AdPosition.Top);
        else
            this.bannerView = new BannerView(admobBannerAdsId, AdSize.SmartBanner, AdPosition.Bottom);

        AdRequest request = new AdRequest.Builder().Build();
        this.bannerView.LoadAd(request);
    }

    public void HideBanner()
    {
        // Hide the banner
        this.bannerView.Hide();
    }

    public void ShowBanner()
    {
        // Show the banner
        this.bannerView.Show();
    }

    /// <summary>
    /// Each call replaces interstitial0 with a new ad and a fresh request; ShowInter0 and
    /// IsInterAds0_Available read whichever one is current.
    /// </summary>
    public void RequestInter0()
	{
        interstitial0 = new InterstitialAd(admobAdsId0);
		AdRequest request = new AdRequest.Builder ().Build ();
		interstitial0.LoadAd (request);
	}

    /// <summary>
    /// Shows nothing when the ad hasn't loaded and asks for no new one; interstitial0 stays null
    /// until RequestInter0 has run.
    /// </summary>
    public void ShowInter0()
	{
		if (interstitial0.IsLoaded ()) {
			interstitial0.Show ();
		}
	}

    public bool IsInterAds0_Available()
    {
        if (interstitial0 == null)
            return false;
        else
            return interstitial0.IsLoaded();
    }
}
