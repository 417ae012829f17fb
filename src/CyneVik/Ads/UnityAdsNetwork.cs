/*
 * Adapts the Unity Ads SDK to the manager's network interface. A show request checks readiness,
 * stores the caller's callbacks in shared fields and starts a coroutine on AdManager.Instance,
 * since this class has no MonoBehaviour of its own. The coroutine waits for the placement and then
 * shows it. The SDK's result callback maps Finished, Skipped and Failed to the stored callbacks
 * and then clears them, so only one pending set exists at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

namespace CyneVik.Ads
{
    public class UnityAdsNetwork : AdNetworkInterface
    {
        private AdManager.MyCallbackDeligate rewardedVideoFinishedCallback;
        private AdManager.MyCallbackDeligate rewardedVideoFailedCallback;
        private AdManager.MyCallbackDeligate rewardedVideoSkippedCallback;

        public UnityAdsNetwork(string gameId)
        {
            // The readiness checks below also require isInitialized, so nothing reports ready if
            // Initialize was not called.
            if (Advertisement.isSupported)
            {
                Advertisement.Initialize(gameId);
            }
            else
            {
                Debug.Log("Unity ad is not Initialized");
            }
        }

        public bool ShowRewarded(AdManager.MyCallbackDeligate _rewardedFinishedCallback, AdManager.MyCallbackDeligate _rewardedSkippedCallback, AdManager.MyCallbackDeligate _rewardedCanceledCallback)
        {
            if (HasUnityRewardedVideo())
            {
                // These assignments overwrite any callbacks still pending from an earlier show.
                this.rewardedVideoFinishedCallback = _rewardedFinishedCallback;
                this.rewardedVideoFailedCallback = _rewardedCanceledCallback;
                this.rewardedVideoSkippedCallback = _rewardedSkippedCallback;

                // Requires AdManager.Instance to exist. Returning true means the request was
                // queued, not that the ad has played.
                AdManager.Instance.StartChildCoroutine(ShowUnityAdCoroutine("rewardedVideo"));

                return true;
            }

           return false;
        }

        public bool ShowFull(AdManager.MyCallbackDeligate _rewardedFinishedCallback, AdManager.MyCallbackDeligate _rewardedCanceledCallback)
        {
            if (HasUnityVideo())
            {
                this.rewardedVideoFinishedCallback = _rewardedFinishedCallback;
                this.rewardedVideoFailedCallback = _rewardedCanceledCallback;
                // Interstitials treat a skip the same as a cancel, so one callback covers both
                // results.
                this.rewardedVideoSkippedCallback = _rewardedCanceledCallback;

                AdManager.Instance.StartChildCoroutine(ShowUnityAdCoroutine("video"));

                return true;
            }

            return false;
        }

        public bool ShowBanner()
        {
            return false;
        }

        public void HideBanner()
        {

        }

        public string GetName()
        {
            return "UnityAds";
        }

        public bool IsReadyNetwork()
        {
            // Either one being ready counts: the default placement checked by IsReady() or the
            // rewardedVideo placement.
            return HasUnityVideo() || HasUnityRewardedVideo();
        }

        #region private methods

        private bool HasUnityVideo()
        {
            return Advertisement.isInitialized && Advertisement.IsReady();
        }

        public bool HasUnityRewardedVideo()
        {
            return Advertisement.isInitialized && Advertisement.IsReady("rewardedVideo");
        }

        IEnumerator ShowUnityAdCoroutine(string adTypeId)
        {
            // Polls every half second until the adTypeId placement is ready.
            while (!(Advertisement.isInitialized && Advertisement.IsReady(adTypeId)))
            {
                yield return new WaitForSeconds(0.5f);
            }

            ShowOptions options = new ShowOptions();
            // The result arrives later, asynchronously, through UnityAdCallback.
            options.resultCallback = UnityAdCallback;

            Advertisement.Show(adTypeId, options);
        }

        void UnityAdCallback(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    {
                        if (rewardedVideoFinishedCallback != null) rewardedVideoFinishedCallback();
                    }
                    break;

                case ShowResult.Skipped:
                    {
                        if (rewardedVideoSkippedCallback != null) rewardedVideoSkippedCallback();
                    }
                    break;

                case ShowResult.Failed:
                    {
                        if (rewardedVideoFailedCallback != null) rewardedVideoFailedCallback();
                    }
                    break;
            }

            // Cleared after any result, so a stored callback cannot fire again for a later ad.
            ClearUnityCallbacks();
        }

        public void ClearUnityCallbacks()
        {
            rewardedVideoFinishedCallback = null;
            rewardedVideoFailedCallback = null;
            rewardedVideoSkippedCallback = null;
        }

        #endregion
    }
}
