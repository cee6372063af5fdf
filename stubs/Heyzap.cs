// Stand-in for the Heyzap ad network's SDK, not its code: it prints what it was asked, and an ad is
// available once fetched.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int options) => Debug.Log("[Heyzap] start " + publisherId);

        public static void ShowMediationTestSuite() => Debug.Log("[Heyzap] mediation test suite");
    }

    public static class HZInterstitialAd
    {
        static bool fetched;

        public static void Fetch()
        {
            fetched = true;
            Debug.Log("[Heyzap] interstitial fetched");
        }

        public static void Show() => Debug.Log(fetched ? "[Heyzap] interstitial shown" : "[Heyzap] interstitial not available");

        internal static void Forget() => fetched = HZIncentivizedAd.fetched = false;
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        static AdDisplayListener listener;
        internal static bool fetched;

        public static void SetDisplayListener(AdDisplayListener value) => listener = value;

        /// <summary>
        /// Marks the ad available and calls the listener with "available" inside this call, whereas
        /// the Heyzap SDK fetches over the network and reports availability later.
        /// </summary>
        public static void Fetch()
        {
            fetched = true;
            Debug.Log("[Heyzap] rewarded video fetched");
            listener?.Invoke("available", "");
        }

        public static bool IsAvailable() => fetched;

        public static void Show()
        {
            Debug.Log("[Heyzap] rewarded video shown");
            listener?.Invoke("show", "");
        }
    }

    public class HZBannerShowOptions
    {
        public string Position;
    }

    public static class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions options) => Debug.Log("[Heyzap] banner shown at " + options.Position);

        public static void Hide() => Debug.Log("[Heyzap] banner hidden");
    }
}
