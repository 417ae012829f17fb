using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;

/// <summary>
/// Singleton that shows a rewarded video and routes the outcome. Only a finished view calls the
/// callback given to ShowAd. Skips and failures raise the UnityEvents instead.
/// </summary>
public class RewardedAdsScript : MonoBehaviour, IUnityAdsListener
{
    string gameId = "YOUR_UNITY_ADS_GAME_ID";
    bool testMode = false;
    // Placement ID matches ad unit set up in Unity Ads Admin Console
    public string myPlacementId = "rewardedVideo";
    public Action adsFinished;
    public UnityEvent adsSkipped, adsFailed;

    public static RewardedAdsScript instance;

    private void Awake()
    {
        // A second copy destroys itself before registering, so the listener is added and the SDK
        // initialised only once.
        if (instance != null)
        {
            Destroy(gameObject); return;
        }

        instance = this;
        // Start Unity Ads with specific game ID
        Advertisement.AddListener(this);
        Advertisement.Initialize(gameId, testMode);

        DontDestroyOnLoad(this);
    }

    // Implement IUnityAdsListener interface methods:
    public void OnUnityAdsDidFinish(string placementId, ShowResult showResult)
    {
        switch (showResult)
        {
            case ShowResult.Finished:
                // Reward the user for watching the ad to completion.
                adsFinished?.Invoke();
                // Cleared after use so a later finish cannot pay out the same reward twice.
                adsFinished = null;
                break;
            case ShowResult.Skipped:
                // Do not reward the user for skipping the ad.
                adsSkipped?.Invoke();
                break;
            case ShowResult.Failed:
                adsFailed?.Invoke();
                Debug.LogWarning("The ad did not finish due to an error.");
                break;
        }
    }

    public void OnUnityAdsReady(string placementId)
    {

    }

    public void OnUnityAdsDidError(string message)
    {

    }

    public void OnUnityAdsDidStart(string placementId)
    {
    }

    /// <summary>
    /// Replaces any callback still pending, so only the most recent ShowAd is rewarded.
    /// </summary>
    public void ShowAd(Action adFinished)
    {
        adsFinished = adFinished;
        Advertisement.Show(myPlacementId);
    }
}
