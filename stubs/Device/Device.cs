// Stand-ins for the device and ad services (plain stand-ins): the ad network (a rewarded video is
// loaded and, shown, finishes; interstitials, banners and house ads print what was shown), the
// share sheet and the store's rate prompt, which print.
using System;
using UnityEngine;

namespace DeviceServices
{
    public static class Ads
    {
        /// <summary>Whether a shown rewarded video plays to its end; only a test sets it false.</summary>
        public static bool rewardedVideoFinishes = true;

        public static bool IsRewardedVideoLoaded() { return true; }

        public static void ShowRewardedVideo(Action<bool> closed)
        {
            Debug.Log("[ads] rewarded video " + (rewardedVideoFinishes ? "watched to the end" : "closed early"));
            closed(rewardedVideoFinishes);
        }

        public static void ShowInterstitial() { Debug.Log("[ads] interstitial"); }
        public static void ShowBanner(string align) { Debug.Log("[ads] banner at the " + align); }
        public static void ShowHouseAd(string app) { Debug.Log("[ads] house ad for " + app); }
    }

    public static class ShareSheet
    {
        public static void Share(string text, string imagePath) { Debug.Log("[share] " + text + " | image: " + imagePath); }
    }

    public static class StoreReview
    {
        public static void RequestReview(string appId) { Debug.Log("[store] rate prompt for " + appId); }
    }
}
