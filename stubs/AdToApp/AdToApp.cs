// Stand-in for the AdToApp ad SDK (AdToAppBinding, AdToAppLogLevel, AdToAppSDKDelegate).
// A plain ad service, online unless the device has no network (Application.internetReachability): a moment after
// start it has an ad of each type the modes name (Image, Video, Rewarded) loaded, raising OnFirstInterstitialLoad
// for the first, and it loads the next ad of a type a moment after one is shown. A shown ad plays for a few seconds
// of game time, a rewarded one then raises OnRewardedCompleted, and it closes (OnInterstitialClosed). The banner
// calls are logged and a shown banner raises OnBannerLoad. Calls are logged; hasInterstitial, which the game polls
// every frame, only when its answer for a type changes.
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace AdToApp
{
    [Flags]
    public enum AdToAppLogLevel
    {
        Error = 1,
        Warning = 2,
        Info = 4,
        Debug = 8,
        Verbose = 16
    }

    public static class AdToAppBinding
    {
        const string Provider = "AdToApp";
        /// <summary>Seconds of game time until an ad is loaded, and that a shown ad plays.</summary>
        const double LoadTime = 1, PlayTime = 5;

        static readonly HashSet<string> loaded = new HashSet<string>();
        /// <summary>The delegate the game registered with setCallbacks.</summary>
        static AdToAppSDKDelegate callbacks;
        static bool displayed, anyLoaded;
        /// <summary>The last answer of hasInterstitial per type, so only a change is logged.</summary>
        static readonly Dictionary<string, bool> answered = new Dictionary<string, bool>();

        static bool Online => Application.internetReachability != NetworkReachability.NotReachable;

        public static void setCallbacks(AdToAppSDKDelegate sdkDelegate)
        {
            callbacks = sdkDelegate;
            Debug.Log("AdToApp: setCallbacks");
        }

        public static void setLogLevel(AdToAppLogLevel level) => Debug.Log("AdToApp: setLogLevel " + level);

        /// <summary>Starts the service: every ad type that <paramref name="adModes"/> names is loaded a moment later.</summary>
        public static void start(string adModes, string appId)
        {
            Debug.Log("AdToApp: start " + adModes + " " + appId);
            foreach (var type in new[] { "Image", "Video", "Rewarded" })
                if (adModes.Contains(type))
                    LoadLater(type);
        }

        public static bool hasInterstitial(string type)
        {
            bool has = Online && loaded.Contains(type);
            if (!answered.TryGetValue(type, out var last) || last != has)
                Debug.Log("AdToApp: hasInterstitial " + type + " = " + has);
            answered[type] = has;
            return has;
        }

        public static bool isInterstitialDisplayed() => displayed;

        /// <summary>Shows a loaded ad of this type while online: it plays, then closes; false when none can be shown.</summary>
        public static bool showInterstitial(string type)
        {
            bool shown = !displayed && hasInterstitial(type);
            Debug.Log("AdToApp: showInterstitial " + type + " = " + shown);
            if (!shown) return false;
            loaded.Remove(type);
            displayed = true;
            callbacks?.Raise("OnInterstitialStarted", d => d.OnInterstitialStarted?.Invoke(type, Provider));
            Observable.Timer(TimeSpan.FromSeconds(PlayTime)).Subscribe(_ =>
            {
                if (type == "Rewarded")
                    callbacks?.Raise("OnRewardedCompleted", d => d.OnRewardedCompleted?.Invoke(Provider, "coins", "1"));
                displayed = false;
                callbacks?.Raise("OnInterstitialClosed", d => d.OnInterstitialClosed?.Invoke(type, Provider));
            });
            LoadLater(type);
            return true;
        }

        public static void showBanner(string position, string size)
        {
            Debug.Log("AdToApp: showBanner " + position + " " + size);
            callbacks?.Raise("OnBannerLoad", d => d.OnBannerLoad?.Invoke());
        }

        public static void removeAllBanners() => Debug.Log("AdToApp: removeAllBanners");

        /// <summary>The app has quit (Engine.Reset): no ad is loaded or displayed.</summary>
        internal static void Reset()
        {
            loaded.Clear();
            answered.Clear();
            displayed = anyLoaded = false;
        }

        static void LoadLater(string type) =>
            Observable.Timer(TimeSpan.FromSeconds(LoadTime)).Subscribe(_ =>
            {
                loaded.Add(type);
                Debug.Log("AdToApp: loaded " + type);
                if (anyLoaded) return;
                anyLoaded = true;
                callbacks?.Raise("OnFirstInterstitialLoad", d => d.OnFirstInterstitialLoad?.Invoke(type, Provider));
            });
    }

    public class AdToAppSDKDelegate
    {
        public Action OnBannerLoad;
        public Action<string> OnBannerFailedToLoad;
        public Action OnBannerClicked;
        public Action<string, string> OnFirstInterstitialLoad;
        public Action<string, string> OnInterstitialStarted;
        public Action<string, string> OnInterstitialClosed;
        public Action<string, string> OnInterstitialClicked;
        public Action<string, string> OnInterstitialFailedToAppear;
        public Action<string, string, string> OnRewardedCompleted;

        public static AdToAppSDKDelegate CreateInstance(MonoBehaviour owner)
        {
            Debug.Log("AdToApp: CreateInstance on " + (owner ? owner.name : "null"));
            return new AdToAppSDKDelegate();
        }

        /// <summary>Delivers one of the SDK's callbacks to the game, logged.</summary>
        internal void Raise(string what, Action<AdToAppSDKDelegate> raise)
        {
            Debug.Log("AdToApp: " + what);
            raise(this);
        }
    }
}
