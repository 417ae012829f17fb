/*
 * Routes ad requests from the game to a priority-ordered list of ad networks, held as one
 * persistent instance reached through Instance. Start builds the list from a comma-separated
 * priority string. Each show method then walks the list in order and stops at the first network
 * that accepts. Interstitials are rate-limited by a next-allowed time, while rewarded ads report
 * skips and failures through the two UnityEvents. It also hosts coroutines for networks that are
 * not MonoBehaviours and runs a timed ping to judge connectivity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CyneVik.Ads
{
    public class AdManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; any later copy destroys itself in Awake, so this
        /// keeps pointing at the survivor.
        /// </summary>
        public static AdManager Instance;

        public UnityEvent adsSkipped;
        public UnityEvent adsFailed;

        /// <summary>
        /// Time.time after which ShowFull may try again; it is pushed forward each time a network
        /// accepts an interstitial.
        /// </summary>
        private float nextAdTime;
        private bool adBeforeExitShowed = false;
        private float delayFromLastAd;
        private float delayBeforeFirstAd;
        private string[] adNetworkPriority;
        private bool showAdOnExit;
        [SerializeField]
        private string pingAddress = "8.8.8.8"; // google DNS

        private List<AdNetworkInterface> adNetworks;

        public delegate void MyCallbackDeligate();

        #region init methods

        void Awake()
        {
            // A second AdManager, for example one from a reloaded scene, is removed at once so
            // only one object keeps running.
            if (Instance != null)
            {
                DestroyImmediate(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
            
            Instance = this;
        }
        
        private void Start()
        {
            // InitVars must run first because InitAdNetworks reads adNetworkPriority, which
            // InitVars fills.
            InitVars();
            InitAdNetworks();
        }

        private void InitVars()
        {
            // delayBeforeFirstAd is left at zero, so the first interstitial may come at once. Later
            // ones wait delayFromLastAd seconds.
            nextAdTime = Time.time + delayBeforeFirstAd;

            delayFromLastAd = 40f;
            showAdOnExit = true;

            var adNetworkPriorityStr = "unityads";
            // This string splits into a single entry, "unityads"; a string like "a,b" would give
            // two entries, tried in that order.
            adNetworkPriority = adNetworkPriorityStr.Split(',');
        }

        private void InitAdNetworks()
        {
            adNetworks = new List<AdNetworkInterface>();

            // Only the name unityads is recognised here; any other name adds no network to the
            // list.
            foreach (var network in adNetworkPriority)
            {
                if (network.Equals("unityads"))
                {
                    var unityGameId = "YOUR_UNITY_GAME_ID";

                    adNetworks.Add(new UnityAdsNetwork(unityGameId));
                }
            }
        }

        #endregion

        #region show ads methods

        /// <summary>
        /// True if some network has either an interstitial or a rewarded ad ready.
        /// </summary>
        public bool IsReadyAnyNetwork()
        {
            foreach (var network in adNetworks)
            {
                if (network != null && network.IsReadyNetwork())
                {
                    return true;
                }
            }

            return false;
        }

        public void ShowBanner()
        {
            foreach (var network in adNetworks)
            {
                // The first network that accepts wins, and later ones are not asked.
                if (network.ShowBanner()) { return; }
            }
        }

        public void HideBanner()
        {
            foreach (var network in adNetworks)
            {
                network.HideBanner();
            }
        }

        public void ShowRewarded()
        {
            ShowRewarded(null, null);
        }

        public bool ShowFull(MyCallbackDeligate _finishedCallback = null, MyCallbackDeligate _canceledCallback = null)
        {
            // Example: an ad accepted at t=10 sets nextAdTime to 50, so a call at t=30 returns
            // false without asking any network.
            if (nextAdTime > Time.time) return false;

            foreach (var network in adNetworks)
            {
                if (network.ShowFull(_finishedCallback, _canceledCallback))
                {
                    // The cooldown starts when a network accepts the request, not when the ad
                    // ends, because the network shows the ad later.
                    nextAdTime = Time.time + delayFromLastAd;
                    return true;
                }
            }
            return false;
        }

        public void ShowRewarded(MyCallbackDeligate _rewardedFinishedCallback = null, MyCallbackDeligate _rewardedCanceledCallback = null)
        {
            foreach (var network in adNetworks)
            {
                // Skipped results raise adsSkipped and failed results raise adsFailed, while
                // finished results go straight to the caller's callback.
                if (network.ShowRewarded(_rewardedFinishedCallback, () =>
                {
                    adsSkipped?.Invoke();
                }, () =>
                {
                    adsFailed?.Invoke();
                }))
                {
                    return;
                }
                else
                {
                    // Raised for each network that declines before the next one is tried, so it
                    // can fire even when a later network accepts.
                    adsFailed?.Invoke();
                }
            }
        }

        public void ShowBeforeExit()
        {
            // The flag makes this one-shot: if a network accepts, the app keeps running, and a
            // second call falls through to Quit.
            if (adBeforeExitShowed == false && showAdOnExit)
            {
                foreach (var network in adNetworks)
                {
                    if (network.ShowFull(null, null))
                    {
                        adBeforeExitShowed = true;
                        return;
                    }
                }
            }

            Application.Quit();
        }

        #endregion

        public void StartChildCoroutine(IEnumerator coroutineMethod)
        {
            StartCoroutine(coroutineMethod);
        }

        public void CheckInternetConnection(MyCallbackDeligate _finishedCallback = null, MyCallbackDeligate _noInternetCallback = null)
        {
            // This also stops any ad coroutine started through StartChildCoroutine, such as one
            // still waiting for a placement to become ready.
            StopAllCoroutines();

            StartCoroutine(CheckConnection(_finishedCallback, _noInternetCallback));
        }

        private IEnumerator CheckConnection(MyCallbackDeligate _finishedCallback = null, MyCallbackDeligate _noInternetCallback = null)
        {
            float startTime = Time.time;

            Ping someServer = new Ping(pingAddress);

            while (true)
            {
                // A finished ping counts as connected; its round-trip time is not looked at.
                if (someServer.isDone)
                {
                    _finishedCallback?.Invoke();
                    break;
                }
                // Gives up once more than 3 seconds of Time.time have passed, checking once per
                // frame.
                if (Time.time - startTime > 3)
                {
                    _noInternetCallback?.Invoke();
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
