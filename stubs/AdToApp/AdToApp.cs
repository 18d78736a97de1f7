// Stand-in for the AdToApp ad SDK (AdToAppBinding, AdToAppLogLevel, AdToAppSDKDelegate).
// An ad service with no network: no ad is ever loaded by itself. A test loads one with Load(type);
// showInterstitial shows and consumes a loaded ad and raises OnInterstitialStarted; the other events
// (closed, clicked, rewarded, failed, banner) are raised only by a test's own Raise* calls on
// AdToAppBinding.callbacks. Calls are logged; hasInterstitial, which the game polls every frame, only
// when its answer for a type changes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdToApp
{
    [Flags]
    public enum AdToAppLogLevel
    {
        None = 0,
        Error = 1,
        Warning = 2,
        Info = 4,
        Debug = 8,
        Verbose = 16
    }

    public static class AdToAppBinding
    {
        /// <summary>Loaded ads: type → provider that served it.</summary>
        static readonly Dictionary<string, string> loaded = new Dictionary<string, string>();
        /// <summary>The delegate the game registered with setCallbacks (tests raise the SDK's events on it).</summary>
        public static AdToAppSDKDelegate callbacks { get; private set; }
        static bool displayed;
        /// <summary>The last answer of hasInterstitial per type, so only a change is logged.</summary>
        static readonly Dictionary<string, bool> answered = new Dictionary<string, bool>();

        public static void setCallbacks(AdToAppSDKDelegate sdkDelegate)
        {
            callbacks = sdkDelegate;
            Debug.Log("AdToApp: setCallbacks");
        }

        public static void setLogLevel(AdToAppLogLevel level) => Debug.Log("AdToApp: setLogLevel " + level);

        public static void start(string adModes, string appId) => Debug.Log("AdToApp: start " + adModes + " " + appId);

        public static bool hasInterstitial(string type)
        {
            bool has = loaded.ContainsKey(type);
            if (!answered.TryGetValue(type, out var last) || last != has)
                Debug.Log("AdToApp: hasInterstitial " + type + " = " + has);
            answered[type] = has;
            return has;
        }

        public static bool isInterstitialDisplayed() => displayed;

        /// <summary>Shows a loaded ad of this type (and consumes it); false when none is loaded.</summary>
        public static bool showInterstitial(string type)
        {
            if (!loaded.TryGetValue(type, out var provider))
            {
                Debug.Log("AdToApp: showInterstitial " + type + " = False (no ad loaded)");
                return false;
            }
            loaded.Remove(type);
            displayed = true;
            Debug.Log("AdToApp: showInterstitial " + type + " = True (" + provider + ")");
            callbacks?.RaiseInterstitialStarted(type, provider);
            return true;
        }

        /// <summary>Test API: the ad network delivers an ad of this type (e.g. "Image", "Video", "Rewarded").</summary>
        public static void Load(string type, string provider = "AdToApp")
        {
            loaded[type] = provider;
            Debug.Log("AdToApp: loaded " + type + " from " + provider);
        }

        internal static void Closed() => displayed = false;
    }

    public class AdToAppSDKDelegate
    {
        public event Action OnBannerLoad;
        public event Action<string> OnBannerFailedToLoad;
        public event Action OnBannerClicked;
        public event Action<string, string> OnFirstInterstitialLoad;
        public event Action<string, string> OnInterstitialStarted;
        public event Action<string, string> OnInterstitialClosed;
        public event Action<string, string> OnInterstitialClicked;
        public event Action<string, string> OnInterstitialFailedToAppear;
        public event Action<string, string, string> OnRewardedCompleted;

        public static AdToAppSDKDelegate CreateInstance(MonoBehaviour owner)
        {
            Debug.Log("AdToApp: CreateInstance on " + (owner ? owner.name : "null"));
            return new AdToAppSDKDelegate();
        }

        // Test API: the ad network's callbacks, as the SDK would deliver them.

        public void RaiseBannerLoad() => Raise("OnBannerLoad", () => OnBannerLoad?.Invoke());

        public void RaiseBannerFailedToLoad(string error) => Raise("OnBannerFailedToLoad " + error, () => OnBannerFailedToLoad?.Invoke(error));

        public void RaiseBannerClicked() => Raise("OnBannerClicked", () => OnBannerClicked?.Invoke());

        public void RaiseFirstInterstitialLoad(string type, string provider) =>
            Raise("OnFirstInterstitialLoad " + type + " " + provider, () => OnFirstInterstitialLoad?.Invoke(type, provider));

        public void RaiseInterstitialStarted(string type, string provider) =>
            Raise("OnInterstitialStarted " + type + " " + provider, () => OnInterstitialStarted?.Invoke(type, provider));

        /// <summary>The displayed ad is closed: no ad is displayed any more.</summary>
        public void RaiseInterstitialClosed(string type, string provider)
        {
            AdToAppBinding.Closed();
            Raise("OnInterstitialClosed " + type + " " + provider, () => OnInterstitialClosed?.Invoke(type, provider));
        }

        public void RaiseInterstitialClicked(string type, string provider) =>
            Raise("OnInterstitialClicked " + type + " " + provider, () => OnInterstitialClicked?.Invoke(type, provider));

        public void RaiseInterstitialFailedToAppear(string type, string provider) =>
            Raise("OnInterstitialFailedToAppear " + type + " " + provider, () => OnInterstitialFailedToAppear?.Invoke(type, provider));

        public void RaiseRewardedCompleted(string provider, string currencyName, string currencyValue) =>
            Raise("OnRewardedCompleted " + provider + " " + currencyName + " " + currencyValue,
                () => OnRewardedCompleted?.Invoke(provider, currencyName, currencyValue));

        static void Raise(string what, Action raise)
        {
            Debug.Log("AdToApp: " + what);
            raise();
        }
    }
}
