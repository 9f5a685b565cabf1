// Stand-in for the AdColony SDK (not available here): configure, request and show do nothing, and no ad fills unless a test's own call fills one.
using System;

namespace AdColony
{
    public enum AdOrientationType { AdColonyOrientationAll }

    public class AppOptions
    {
        public AdOrientationType AdOrientation;
    }

    public class AdOptions
    {
        public bool ShowPrePopup;
        public bool ShowPostPopup;
    }

    public class InterstitialAd
    {
        public string ZoneId;
    }

    public static class Ads
    {
        public static event Action<InterstitialAd> OnRequestInterstitial;

        /// <summary>
        /// Handlers are dropped and never called; the SDK raises this when an ad expires.
        /// </summary>
        public static event Action<InterstitialAd> OnExpiring { add { } remove { } }

        public static event Action<string, bool, string, int> OnRewardGranted;

        public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds)
        {
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
        {
        }

        public static void ShowAd(InterstitialAd ad)
        {
        }

        // A test's own calls: an interstitial fills, or the shown ad grants its reward.
        public static void Fill() => OnRequestInterstitial?.Invoke(new InterstitialAd());
        public static void GrantReward() => OnRewardGranted?.Invoke("", true, "", 1);

        internal static void Clear()
        {
            OnRequestInterstitial = null;
            OnRewardGranted = null;
        }
    }
}
