// Stand-in for the EasyMobile plug-in's interstitial ads (an ad service, not rebuilt): an ad is
// ready until ads are removed, and showing one ends at once by raising InterstitialAdCompleted.
using System;

namespace EasyMobile
{
    public enum InterstitialAdNetwork
    {
        None
    }

    public class AdLocation
    {
        public static AdLocation Default = new AdLocation();
    }

    public static class Advertising
    {
        public static event Action<InterstitialAdNetwork, AdLocation> InterstitialAdCompleted;

        /// <summary>How many interstitials were shown.</summary>
        public static int shown;
        private static bool adsRemoved;

        public static bool IsInterstitialAdReady()
        {
            return !adsRemoved;
        }

        public static void ShowInterstitialAd()
        {
            if (adsRemoved) return;
            shown++;
            InterstitialAdCompleted?.Invoke(InterstitialAdNetwork.None, AdLocation.Default);
        }

        public static void RemoveAds()
        {
            adsRemoved = true;
        }
    }
}
