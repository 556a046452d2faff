// Stand-in for the EasyMobile plug-in's interstitial ads (an ad service, not rebuilt): an ad is
// ready until ads are removed; a shown ad closes in the next frame by raising InterstitialAdCompleted,
// from a hidden object kept across scenes as the plug-in's own.
using System;
using UnityEngine;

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
        private static int playing;
        private static bool adsRemoved;
        private static GameObject player;

        public static bool IsInterstitialAdReady()
        {
            return !adsRemoved;
        }

        public static void ShowInterstitialAd()
        {
            if (adsRemoved) return;
            if (player == null)
            {
                player = new GameObject("[Advertising]");
                UnityEngine.Object.DontDestroyOnLoad(player);
                player.AddComponent<AdPlayer>();
            }
            shown++;
            playing++;
        }

        public static void RemoveAds()
        {
            adsRemoved = true;
        }

        internal static void CloseAds()
        {
            for (; playing > 0; playing--)
            {
                InterstitialAdCompleted?.Invoke(InterstitialAdNetwork.None, AdLocation.Default);
            }
        }
    }

    public class AdPlayer : MonoBehaviour
    {
        private void Update()
        {
            Advertising.CloseAds();
        }
    }
}
