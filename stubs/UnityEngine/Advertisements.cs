// Stand-in for Unity Ads (UnityEngine.Advertisements). There is no ad network: Initialize only
// marks it initialized, and no placement is ever ready unless a test readies one with
// SetReadyForTest. Showing a ready ad reports the result it was readied with and uses it up;
// showing one that is not ready reports Failed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public interface IUnityAdsListener
    {
        void OnUnityAdsReady(string placementId);
        void OnUnityAdsDidError(string message);
        void OnUnityAdsDidStart(string placementId);
        void OnUnityAdsDidFinish(string placementId, ShowResult showResult);
    }

    public static class Advertisement
    {
        /// <summary>The placement that IsReady() and Show() without an id use.</summary>
        public const string DefaultPlacement = "video";

        static readonly List<IUnityAdsListener> listeners = new List<IUnityAdsListener>();
        static readonly Dictionary<string, ShowResult> ready = new Dictionary<string, ShowResult>();

        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode = false) => isInitialized = true;
        public static void AddListener(IUnityAdsListener listener) => listeners.Add(listener);

        public static bool IsReady(string placementId = DefaultPlacement) => isInitialized && ready.ContainsKey(placementId);

        public static void Show(string placementId = DefaultPlacement, ShowOptions options = null)
        {
            var result = ShowResult.Failed;
            if (IsReady(placementId))
            {
                result = ready[placementId];
                ready.Remove(placementId);
                foreach (var l in listeners.ToArray()) l.OnUnityAdsDidStart(placementId);
            }
            foreach (var l in listeners.ToArray()) l.OnUnityAdsDidFinish(placementId, result);
            options?.resultCallback?.Invoke(result);
        }

        /// <summary>Test hook: readies one ad on the placement that, when shown, reports result.</summary>
        public static void SetReadyForTest(string placementId, ShowResult result)
        {
            ready[placementId] = result;
            if (isInitialized)
                foreach (var l in listeners.ToArray()) l.OnUnityAdsReady(placementId);
        }

        /// <summary>Test hook: forgets initialization, listeners and readied ads.</summary>
        public static void ResetForTest()
        {
            isInitialized = false;
            listeners.Clear();
            ready.Clear();
        }
    }
}
