using UnityEngine;

using UnityEngine.Advertisements;

/// <summary>
/// Singleton that shows Unity Ads rewarded video and reports the result to Common; like
/// AdmobRewardedAds it survives scene loads.
/// </summary>
public class RewardAds : MonoBehaviour
{
    public static RewardAds instance;

    string unityGameId = "YOUR_UNITY_GAME_ID";

    string rewardedPlacementId = "rewardedVideo";

    private void Awake()
    {
        // The first instance wins; a later copy, such as one from reloading the scene, destroys
        // itself.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != this)
            Destroy(this.gameObject);
    }

    void Start()
    {
        Advertisement.Initialize(unityGameId);
    }

    /// <summary>
    /// Does nothing when the placement is not ready; the caller gets no callback in that case.
    /// </summary>
    public void CallRewarded()
    {
        if (Advertisement.IsReady(rewardedPlacementId))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show(rewardedPlacementId, options);
        }
    }

    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
            Common.RewardSuccess();
        else
            Common.RewardFail();
    }
}
