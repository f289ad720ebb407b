// Stand-in for the Appodeal ad service (AppodealAds.Unity.*): no ad is ever loaded unless a test says so
// (Appodeal.SetLoadedForTest). Showing a loaded ad calls the registered listener at once and uses the ad up.
using System;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
        void onInterstitialExpired();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool precache);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoExpired();
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;
    using UnityEngine;

    public static class Appodeal
    {
        public const int INTERSTITIAL = 3;
        public const int REWARDED_VIDEO = 128;

        static IInterstitialAdListener interstitialListener;
        static IRewardedVideoAdListener rewardedListener;
        static bool testing;
        static bool interstitialLoaded;
        static bool rewardedLoaded;
        static double rewardAmount;
        static string rewardName;

        static bool Has(int adTypes, int type) { return (adTypes & type) == type; }

        public static void setTesting(bool test) { testing = test; }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { interstitialListener = listener; }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { rewardedListener = listener; }

        public static void disableLocationPermissionCheck() { }

        public static void initialize(string appKey, int adTypes, bool hasConsent)
        {
            Debug.Log("Appodeal: initialize key=" + appKey + " types=" + adTypes + " consent=" + hasConsent + " testing=" + testing);
        }

        public static bool isLoaded(int adType)
        {
            return (Has(adType, INTERSTITIAL) && interstitialLoaded) || (Has(adType, REWARDED_VIDEO) && rewardedLoaded);
        }

        public static bool show(int adType)
        {
            return show(adType, "default");
        }

        /// <summary>
        /// Shows a loaded ad of the type: an interstitial calls shown then closed; a rewarded video calls
        /// shown, finished (with the reward the test set) and closed(true). The ad is then no longer loaded.
        /// Returns false, calling nothing, when no such ad is loaded.
        /// </summary>
        public static bool show(int adType, string placement)
        {
            if (Has(adType, INTERSTITIAL) && interstitialLoaded)
            {
                interstitialLoaded = false;
                Debug.Log("Appodeal: show interstitial at " + placement);
                if (interstitialListener != null)
                {
                    interstitialListener.onInterstitialShown();
                    interstitialListener.onInterstitialClosed();
                }
                return true;
            }
            if (Has(adType, REWARDED_VIDEO) && rewardedLoaded)
            {
                rewardedLoaded = false;
                Debug.Log("Appodeal: show rewarded video at " + placement);
                if (rewardedListener != null)
                {
                    rewardedListener.onRewardedVideoShown();
                    rewardedListener.onRewardedVideoFinished(rewardAmount, rewardName);
                    rewardedListener.onRewardedVideoClosed(true);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Test hook (nothing in the game or the host calls it): marks an ad of the type(s) as loaded or not,
        /// and for a rewarded video sets the reward that onRewardedVideoFinished passes. Loading an ad
        /// tells the registered listener (onInterstitialLoaded / onRewardedVideoLoaded), as the service does.
        /// </summary>
        public static void SetLoadedForTest(int adType, bool loaded, double rewardAmount = 0, string rewardName = null)
        {
            if (Has(adType, INTERSTITIAL))
            {
                interstitialLoaded = loaded;
                if (loaded && interstitialListener != null)
                    interstitialListener.onInterstitialLoaded(false);
            }
            if (Has(adType, REWARDED_VIDEO))
            {
                rewardedLoaded = loaded;
                Appodeal.rewardAmount = rewardAmount;
                Appodeal.rewardName = rewardName;
                if (loaded && rewardedListener != null)
                    rewardedListener.onRewardedVideoLoaded(false);
            }
        }
    }
}
