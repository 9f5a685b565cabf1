// Stand-in for the AdColony SDK (not available here): configure, request and show do nothing, and no ad ever fills.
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
        public static event Action<InterstitialAd> OnRequestInterstitial { add { } remove { } }

        public static event Action<InterstitialAd> OnExpiring { add { } remove { } }

        public static event Action<string, bool, string, int> OnRewardGranted { add { } remove { } }

        public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds)
        {
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
        {
        }

        public static void ShowAd(InterstitialAd ad)
        {
        }
    }
}
