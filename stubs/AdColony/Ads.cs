// Stand-in for the AdColony Unity SDK (the ad service is not here): it configures its zones, and
// every ad request fails as unfilled, so the game never has an ad to show.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AdColony
{
    /// <summary>Options of the SDK.</summary>
    public class AppOptions
    {
        public string UserId { get; set; }

        public AdOrientationType AdOrientation { get; set; }
    }

    /// <summary>Options of one ad request.</summary>
    public class AdOptions
    {
    }

    /// <summary>An ad zone.</summary>
    public class Zone
    {
        public string Identifier { get; set; }
    }

    /// <summary>A filled interstitial ad; the stand-in never fills one.</summary>
    public class InterstitialAd
    {
        public string Id { get; set; }

        public string ZoneId { get; set; }

        public bool Expired { get; set; }
    }

    /// <summary>The SDK's entry points and events. Its events are raised at once.</summary>
    public static class Ads
    {
        public static event Action<List<Zone>> OnConfigurationCompleted;

        public static event Action<InterstitialAd> OnRequestInterstitial;

        public static event Action<string> OnRequestInterstitialFailedWithZone;

        public static event Action<InterstitialAd> OnOpened;

        public static event Action<InterstitialAd> OnClosed;

        public static event Action<InterstitialAd> OnExpiring;

        public static event Action<InterstitialAd> OnAudioStarted;

        public static event Action<InterstitialAd> OnAudioStopped;

        public static event Action<InterstitialAd, string, AdsIAPEngagementType> OnIAPOpportunity;

        public static event Action<string, bool, string, int> OnRewardGranted;

        public static event Action<string, string> OnCustomMessageReceived;

        public static void Configure(string appId, AppOptions appOptions, string[] zoneIds)
        {
            Debug.Log("AdColony configured for " + appId);
            OnConfigurationCompleted?.Invoke(zoneIds.Select(id => new Zone { Identifier = id }).ToList());
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
        {
            Debug.Log("AdColony has no ad for zone " + zoneId);
            OnRequestInterstitialFailedWithZone?.Invoke(zoneId);
        }

        public static void ShowAd(InterstitialAd ad)
        {
        }
    }
}
