// Part of the plug-in stand-ins (Unity Ads, Google Mobile Ads, Unity IAP, Facebook SDK, Google Analytics): the
// test-only switches of the host-only API. Plain, no ad is ready, no purchase is paid, Facebook is logged out
// and the analytics hits are only recorded; a test's own call here says otherwise. The example host does not
// call these.
using System.Collections.Generic;
using Facebook.Unity;
using GoogleMobileAds.Api;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal static bool adsReady;
        internal static bool payNextPurchase;
        internal static readonly List<string> analyticsHits = new List<string>();

        // Unity Ads: Advertisement.IsReady answers this at once. Google Mobile Ads: the next LoadAd of an
        // interstitial or rewarded video fills (the game asks again 5 s after a failed load).
        public static void MakeAdsReady(bool ready) { adsReady = ready; }

        // The next store purchase is paid: it reaches the listener's ProcessPurchase instead of OnPurchaseFailed.
        public static void PayNextPurchase() { payNextPurchase = true; }

        // Logs the player in to Facebook as this user, with the "public_profile" permission; later login
        // dialogs grant what they ask. Graph calls still fail (no network).
        public static void LogInFacebook(string userId)
        {
            AccessToken.CurrentAccessToken = new AccessToken(userId, new[] { "public_profile" });
        }

        // Every analytics hit given to a GoogleAnalyticsV3 tracker since the last reset, in order, as
        // "<Kind>: <value> | <value> ...", e.g. "Event: Market | Bought:1 Car | Price:3 | 1".
        public static IReadOnlyList<string> AnalyticsHits { get { return analyticsHits; } }

        // Back to plain: no ad ready, purchases unpaid, Facebook not initialised and logged out, no hits.
        internal static void ResetPlugins()
        {
            adsReady = false;
            payNextPurchase = false;
            analyticsHits.Clear();
            RewardBasedVideoAd.Reset();
            FB.Reset();
        }
    }
}
