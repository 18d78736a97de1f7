/*
 * Drives interstitial and rewarded ads through the AdToApp SDK and decides when an interstitial
 * may appear. Start wires the SDK callbacks into the handler methods, starts the SDK and launches
 * a coroutine. Once the tutorial is over, that coroutine waits on several gates and then calls
 * ShowAd. The gates are needShowAdsTime, which shown or closed ads push forward by the configured
 * interval, the static forceBlockAds flag held while an interstitial is up, the TimeWait cooldown
 * counted down in Update, the video-playing flag and the tutorial state. A completed rewarded
 * video grants timed double earnings.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class AdsManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake so the static TryWakeUp can reach a live instance; it holds the most recently
	/// awakened AdsManager.
	/// </summary>
	public static AdsManager instance;
	[NonSerialized]
	[Inject]
	public GlobalStat GlobalStat;
	[Inject]
	public GameController GameController;
	[Inject]
	public Message Message;

	/// <summary>
	/// Earliest moment an interstitial may show; ShowAd, TryShowAd and the coroutine all compare it
	/// with DateTime.Now.
	/// </summary>
	private DateTime needShowAdsTime;

	[NonSerialized]
	bool _videoPlaying;

	/// <summary>
	/// The wrapper exists only to log each change; Start and onVideoFinished write the backing
	/// field directly, so those changes are not logged.
	/// </summary>
	bool videoPlaying
	{
		get { return _videoPlaying; }
		set
		{
			_videoPlaying = value;
			Debug.Log("VIDEO PLAYING STATUS = " + _videoPlaying);
		}
	}

	[Inject]
	public TutorialPlayer TutorialPlayer;

	/// <summary>
	/// Cleared for 300 seconds after a rewarded ad fails to appear, and while it is false every
	/// failure callback, of any ad type, reports nothing.
	/// </summary>
	private bool AdsStat = true;

	private void Awake()
	{
		instance = this;
	}

	void Start()
	{
		_videoPlaying = false;

		AdToApp.AdToAppSDKDelegate callbacks = AdToApp.AdToAppSDKDelegate.CreateInstance(this);

		callbacks.OnBannerLoad += onBannerShown;
		// The SDK passes (adType, provider) but the handlers take (source, type), so these lambdas
		// swap the argument order.
		callbacks.OnInterstitialFailedToAppear += (adType, provider) => onInterstitialFailedToLoad(provider, adType);
		callbacks.OnInterstitialClosed += (adType, provider) => onInterstitialClosed(provider, adType);
		// OnInterstitialStarted has two subscribers, so each started ad runs both
		// onInterstitialLoaded and onInterstitialShown, and the latter counts it in adsShown.
		callbacks.OnInterstitialStarted += (adType, provider) => onInterstitialLoaded();
		callbacks.OnInterstitialClicked += (adType, provider) => onInterstitialClicked(provider, adType);
		callbacks.OnInterstitialStarted += (adType, provider) => onInterstitialShown(provider, adType);
		callbacks.OnRewardedCompleted += (adProvider, currencyName, currencyValue) => onVideoFinished(adProvider);


		callbacks.OnInterstitialStarted += (adType, provider) => Debug.Log(string.Format("OnInterstitialStarted: type {0}, provider: {1}", adType, provider));
		callbacks.OnInterstitialClosed += (adType, provider) => Debug.Log(string.Format("OnInterstitialClosed: type {0}, provider: {1}", adType, provider));
		callbacks.OnInterstitialFailedToAppear += (adType, provider) => Debug.Log(string.Format("OnInterstitialFailedToAppear: type {0}, provider: {1}", adType, provider));
		callbacks.OnInterstitialClicked += (adType, provider) => Debug.Log(string.Format("OnInterstitialClicked: type {0}, provider: {1}", adType, provider));
		callbacks.OnFirstInterstitialLoad += (adType, provider) => Debug.Log(string.Format("onFirstInterstitialLoad: type {0}, provider: {1}", adType, provider));
		callbacks.OnRewardedCompleted += (adProvider, currencyName, currencyValue) => Debug.Log(string.Format("OnRewardedCompleted: adProvider {0}, currencyName: {1}, currencyValue: {2}", adProvider, currencyName, currencyValue));
		callbacks.OnBannerLoad += () => onBannerLoaded();
		callbacks.OnBannerFailedToLoad += (error) => onBannerFailedToLoad(error);
		callbacks.OnBannerClicked += () => onBannerClicked();

		AdToApp.AdToAppBinding.setCallbacks(callbacks);

		AdToApp.AdToAppBinding.setLogLevel(AdToApp.AdToAppLogLevel.Error |
												AdToApp.AdToAppLogLevel.Warning |
												AdToApp.AdToAppLogLevel.Info |
												AdToApp.AdToAppLogLevel.Debug |
												AdToApp.AdToAppLogLevel.Verbose);

		var modes = "InterstitialRewardedImageVideo";
		AdToApp.AdToAppBinding.start(modes, Params.ResolveForPlatform("adtoapp"));
		StartCoroutine(InterstitialAdsCoroutine());
		
	}

	public void onBannerLoaded()
	{
	}

	public void onBannerFailedToLoad(string error)
	{
		Debug.Log("onBannerFailedToLoad" + error);
	}


	public void onBannerShown()
	{
	}

	public void onBannerClicked()
	{
		AnalyticsController.Instance.SendBannerEvent("Unknown", AnalyticsController.AdvertState.Clicked);
	}

	public void onInterstitialLoaded()
	{
	}

	public void onInterstitialFailedToLoad(string source, string type)
	{
		if (AdsStat)
		{
			// Rewarded ads arrive as "Rewarded" or "reward"; every other type is treated as an
			// interstitial here and in the click and close handlers.
			if (type != "Rewarded" && type != "reward")
			{
				AnalyticsController.Instance.SendInterstitialEvent(source, type, AnalyticsController.AdvertState.Failed);
			}
			else
			{
				AnalyticsController.Instance.SendVideoEvent(source, AnalyticsController.AdvertState.Failed);
				AdsStat = false;
				// The UniRx timer turns failure reporting back on after five minutes.
				Observable.Timer(TimeSpan.FromSeconds(300))
					.Subscribe(l => AdsStat = true);
			}
		}
	}

	public void onInterstitialShown(string source, string type)
	{
		Debug.Log("onInterstitialShown");
		GlobalStat.adsShown++;
	}

	public void onInterstitialClicked(string source, string type)
	{
		Debug.Log("onInterstitialClicked");
		if(type != "Rewarded" && type != "reward")
		{
			AnalyticsController.Instance.SendInterstitialEvent(source, type, AnalyticsController.AdvertState.Clicked);
		}
	}

	public void onInterstitialClosed(string source, string type)
	{
		if (type != "Rewarded" && type != "reward")
		{
			AnalyticsController.Instance.SendInterstitialEvent(source, type, AnalyticsController.AdvertState.Closed);
			// Closing a non-rewarded ad lifts the block that ShowAd set and restarts the interval,
			// so the next interstitial is due TimeInterval seconds later; the null checks protect
			// StartAdInterval's read of adsData.
			forceBlockAds = false;
			if (GlobalStat != null && GlobalStat.UpgradesData != null && GlobalStat.UpgradesData.adsData != null)
			{
				StartAdInterval();
			}
		}

		videoPlaying = false;
	}

	public void ShowVideo()
	{
		// The SDK call returns whether the ad started; that result both holds off interstitials
		// through videoPlaying and decides whether the failure path runs.
		videoPlaying = AdToApp.AdToAppBinding.showInterstitial("Rewarded");

		Debug.Log("ShowVideo " + videoPlaying);

		if (!videoPlaying)
		{
			// On failure the player sees the localized connection message, and onVideoFailedToLoad
			// clears the playing flag again.
			Message.Show(Utils.FormatString(LocalizationManager.GetString("message_check_internet"), 5));
			onVideoFailedToLoad();
		}
	}



	public void ShowBanner()
	{
		if (GlobalStat.inappPurchased)
		{
			return;
		}
		AdToApp.AdToAppBinding.showBanner("bottom", "320x50");
	}

	public void HideBanner()
	{
		AdToApp.AdToAppBinding.removeAllBanners();
	}

	public void onVideoLoaded()
	{
		Debug.Log("Video loaded");
	}

	public void onVideoFailedToLoad()
	{
		videoPlaying = false;
		Debug.Log("Video failed to load");
	}

	public void onVideoShown()
	{
		Debug.Log("Video show");
		Debug.Log("#LOG ANALYTICS VIDEO SHOW");
	}

	public void onVideoFinished(string source)
	{
		Debug.Log("Video completed");

		// A finished video grants double earnings for 300 seconds, and the interval then restarts
		// so an interstitial does not follow straight away.
		GlobalStat.StartDoubleEarning(300);

		AnalyticsController.Instance.SendVideoEvent(source, AnalyticsController.AdvertState.Finished);

		StartAdInterval();
		_videoPlaying = false;
	}

	public void onVideoClosed()
	{
		Debug.Log("Video hide");
		videoPlaying = false;

	}

	public void onVideoClicked()
	{
		Debug.Log("Video clicked");
	}


	public void SetStartWaitingTime()
	{
		// A fixed 15-second grace that does not depend on the configured interval; the coroutine
		// sets it once the tutorial ends.
		needShowAdsTime = DateTime.Now.AddSeconds(15);
	}

	public void TryShowAd()
	{
		// Applies the same gates as the coroutine except TimeWait; ShowAd then checks the block,
		// the due time and the purchase again.
		if (forceBlockAds) return;
		if (GlobalStat.inappPurchased)
		{
			Debug.Log("interstitial not showed becouse in app purchased");
			return;
		}
		if (needShowAdsTime > DateTime.Now || TutorialPlayer.Playing.Value || videoPlaying)
		{
			Debug.Log("Interstitial attempt" + TutorialPlayer.Playing + ", " + videoPlaying);
			return;
		}

		ShowAd();
	}

	public void ShowAd()
	{
		if (forceBlockAds) return;
		if (needShowAdsTime > DateTime.Now) return;
		if (GlobalStat.inappPurchased) return;
		// interstitial_index modulo ChoseADSType picks the format. With ChoseADSType 3, indices 1,
		// 4 and 7 try a video and the others an image. With ChoseADSType 1 the remainder is always
		// 0, so only images are tried.
		bool result = GlobalStat.interstitial_index % GlobalStat.UpgradesData.adsData.ChoseADSType == 1
			? ShowVideoInterstitial()
			: ShowImageInterstitial();

		// If no ad of the chosen kind appeared, nothing changes and the index stays, so the
		// coroutine retries on the next frame.
		if (!result) return;

		StartAdInterval();
		forceBlockAds = true;
		// Every fourth index (1, 5, 9 and so on) also plays the tutorial prompt; the check runs
		// before the increment, so it uses the index of the ad just shown.
		if (GlobalStat.interstitial_index % 4 == 1)
		{
			TutorialPlayer.startShowADSTramp(LocalizationManager.GetString("hate_ads"));
		}
		GlobalStat.interstitial_index++;
	}

	private void StartAdInterval()
	{
		needShowAdsTime = DateTime.Now.AddSeconds(GlobalStat.UpgradesData.adsData.TimeInterval);
	}

	public bool ShowImageInterstitial()
	{
		if (AdToApp.AdToAppBinding.hasInterstitial("Image") && !AdToApp.AdToAppBinding.isInterstitialDisplayed())
		{
			return AdToApp.AdToAppBinding.showInterstitial("Image");
		}
		return false;
	}

	public bool ShowVideoInterstitial()
	{
		Debug.Log("Trying ShowVideoInterstitial video: " + AdToApp.AdToAppBinding.hasInterstitial("Video") + ", " + !AdToApp.AdToAppBinding.isInterstitialDisplayed());

		if (AdToApp.AdToAppBinding.hasInterstitial("Video") && !AdToApp.AdToAppBinding.isInterstitialDisplayed())
		{
			return AdToApp.AdToAppBinding.showInterstitial("Video");
		}
		return false;
	}

	IEnumerator<WaitForSeconds> InterstitialAdsCoroutine()
	{
		yield return new WaitForSeconds(1f);
		while (TutorialPlayer.Playing.Value)
		{
			yield return new WaitForSeconds(1f);
		}
		SetStartWaitingTime();
		while (true)
		{
			while (videoPlaying || (TimeWait > 0) || TutorialPlayer.Playing.Value || DateTime.Now < needShowAdsTime || forceBlockAds)
			{
				var interval = needShowAdsTime - DateTime.Now;

				// A due time more than twice TimeInterval away in either direction is reset to now
				// so the wait cannot stall; with TimeInterval 60, a gap of 121 seconds is reset
				// and a gap of 119 is kept.
				if (Mathf.Abs((float)interval.TotalSeconds) > (GlobalStat.UpgradesData.adsData.TimeInterval * 2))
				{
					needShowAdsTime = DateTime.Now;
				}
				yield return null;
			}
			// A purchase ends the loop for good, but this check runs only after all the gates have
			// opened.
			if (GlobalStat.inappPurchased)
			{
				yield break;
			}

			ShowAd();

			yield return null;
		}
	}

	/// <summary>
	/// Static so that TryWakeUp can clear it; ShowAd sets it after each shown interstitial, and it
	/// is cleared when that ad closes or on wake-up.
	/// </summary>
	public static bool forceBlockAds = false;  //    do not show ad until this flag is unchecked

	/// <summary>
	/// Seconds left in the wake-up cooldown; Update lowers it by frame time, and the coroutine
	/// waits while it is above zero.
	/// </summary>
	public static float TimeWait = 0;

	void Update()
	{

		if (TimeWait > 0)
		{
			TimeWait -= Time.deltaTime;
		}
	}


	/// <summary>
	/// Starts a 3-second cooldown; if an interstitial block was still set, it clears the block and
	/// restarts the interval, so the next ad waits a full TimeInterval.
	/// </summary>
	public static void TryWakeUp()
	{

		TimeWait = 3;

		if (forceBlockAds)
		{

			forceBlockAds = false;
			if (instance != null && instance.GlobalStat != null && instance.GlobalStat.UpgradesData != null && instance.GlobalStat.UpgradesData.adsData != null)
			{
				instance.StartAdInterval();
			}
		}
	}

	public static bool TableOpened = false;

}
