/*
 * Declares what each ad network provides: rewarded, full-screen and banner ads, a name and a
 * readiness check.
 */
namespace CyneVik.Ads
{
    public interface AdNetworkInterface
    {
        /// <summary>
        /// Every callback defaults to null, so callers may pass only the ones they need.
        /// </summary>
        bool ShowRewarded(AdManager.MyCallbackDeligate _finishedCallback = null, AdManager.MyCallbackDeligate _rewardedSkippedCallback = null, AdManager.MyCallbackDeligate _canceledCallback = null);
        bool ShowFull(AdManager.MyCallbackDeligate _finishedCallback = null, AdManager.MyCallbackDeligate _canceledCallback = null);
        bool ShowBanner();
        void HideBanner();
        string GetName();
        bool IsReadyNetwork();
   
    }
}
