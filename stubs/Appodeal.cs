// Stand-in for the Appodeal ad SDK (AppodealAds.Unity): an ad service, not rebuilt. initialize makes
// the ad types it names loaded, show and hide print what they would show or hide, and the listeners
// hear back on later frames, as from the SDK.
using System;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialShown();
        void onInterstitialClosed();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
    }

    public interface IBannerAdListener { }

    public interface IPermissionGrantedListener { }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int BANNER = 2;
        public const int BANNER_BOTTOM = 4;
        public const int BANNER_TOP = 8;
        public const int REWARDED_VIDEO = 16;

        internal static int _loaded;
        private static IInterstitialAdListener _interstitialListener;
        private static IRewardedVideoAdListener _rewardedVideoListener;

        /// <summary>
        /// Does nothing in this stub; in the SDK it switches smart banners on or off.
        /// </summary>
        public static void setSmartBanners(bool enabled) { }
        public static void disableNetwork(string network) => Debug.Log("Appodeal: network " + network + " disabled");
        public static void disableWriteExternalStoragePermissionCheck() { }
        public static void disableLocationPermissionCheck() { }

        public static void initialize(string appKey, int adTypes, bool hasConsent)
        {
            _loaded = adTypes;
            Debug.Log("Appodeal initialized: key " + appKey + ", ad types " + adTypes + ", consent " + hasConsent);
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener) => _interstitialListener = listener;
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) => _rewardedVideoListener = listener;
        /// <summary>
        /// The listener is dropped, so no banner callback ever comes in this stub, unlike the SDK,
        /// which reports banner events to it.
        /// </summary>
        public static void setBannerCallbacks(IBannerAdListener listener) { }

        // A banner at either position is loaded as BANNER.
        public static bool isLoaded(int adType) => (_loaded & ((adType & (BANNER_BOTTOM | BANNER_TOP)) != 0 ? BANNER : adType)) != 0;

        /// <summary>
        /// Shows and calls back even when the ad type was never initialized.
        /// </summary>
        public static void show(int adType, string placement = null)
        {
            Debug.Log("Appodeal shows ad type " + adType + (placement == null ? "" : " at " + placement));
            if (adType == INTERSTITIAL)
                Later(() => _interstitialListener.onInterstitialShown(), () => _interstitialListener.onInterstitialClosed());
            else if (adType == REWARDED_VIDEO)
                Later(() => _rewardedVideoListener.onRewardedVideoShown(), () => _rewardedVideoListener.onRewardedVideoFinished(1, "reward"),
                    () => _rewardedVideoListener.onRewardedVideoClosed(true));
        }

        public static void hide(int adType) => Debug.Log("Appodeal hides ad type " + adType);

        // Each callback on the frame after the one before.
        private static void Later(params Action[] callbacks) => Engine.NextFrame(() =>
        {
            callbacks[0]();
            if (callbacks.Length > 1) Later(callbacks[1..]);
        });
    }
}
