/*
 * Decides whether an ad may be shown for a given trigger and shows it through the AdColony SDK,
 * returning the outcome as a Task<BoolClass>. Init loads the remote rules for each trigger and the
 * stored show history, then configures the SDK on Android and iOS. The SDK's configuration
 * callback then requests one interstitial ad and one video ad. AdTask checks IsAdAvailable, shows
 * the cached ad and records the show. Its task completes when the SDK reports close, reward or
 * expiry, and the zone is then reloaded. Two TaskCompletionSource fields carry state between calls
 * and SDK callbacks: adTCS for the show in progress and getAdTCS for the ad load in progress.
 */
using AdColony;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using TeldaRen;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class AdvertisementManager: DeltaDNA.Singleton<AdvertisementManager> {
	/// <summary>
	/// Set by ShowAdTask and read by AdShown to know which trigger's history to update.
	/// </summary>
	AdvertisementTrigger currentTrigger;
	/// <summary>
	/// Result of the show in progress. ShowAdTask completes it, or the close, reward or expiry
	/// callbacks complete it later, and OnDestroy cancels it.
	/// </summary>
	TaskCompletionSource<BoolClass> adTCS = null;
	/// <summary>
	/// Result of the ad load in progress. Only one is held at a time; each GetAdFromZoneTask call
	/// replaces it and the request callbacks complete it.
	/// </summary>
	TaskCompletionSource<BoolClass> getAdTCS = null;
	List<AdvertisingItemData> advertisingData = null;
	/// <summary>
	/// Show history keyed by the trigger's int value; it is null until the storage callback in
	/// LoadLocalAdData assigns it.
	/// </summary>
	Dictionary<int, AdvertisingItemLocalData> advertisingLocalData = null;
	bool isDataInit = false;
	bool isAdInit = false;
	InterstitialAd interstialAd;
	InterstitialAd videoAd;
	/// <summary>
	/// These stay empty on platforms other than Android and iOS, because InitAdvertising returns
	/// before setting them there.
	/// </summary>
	string interstialZoneId = "";
	string videoZoneId = "";
	bool isStartBlocking = false;

	#region TIME
	static string LastCheckAdvertInterstial = "LastCheckAdvertInterstial";
	static string LastCheckAdvertRewarded = "LastCheckAdvertRewarded";
	#endregion

	public void Init() {
		InitData();
		InitAdvertising();
	}

	public bool IsAdAvailable(AdvertisementTrigger trigger) {
		// Repeated calls do little, because InitData and InitAdvertising each return early once
		// their flag is set.
		Init();
		int trig = (int)trigger;
		if (advertisingData == null) {
			return false;
		}

		var data = advertisingData.Find(x => x.Trigger == trig);
		if (data == null) {
			return false;
		}

		// On other platforms no cached ad is required, so availability rests only on the rules
		// below.
		var isMobile = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
		var ad = GetAdByTrigger(trigger);
		if (isMobile) {
			if (ad == null || ad.Expired) {
				return false;
			}
		}

		if (advertisingLocalData == null) {
			return false;
		}

		// A trigger with no history has never been shown, so the spacing rule does not apply to it.
		if (!advertisingLocalData.ContainsKey(trig)) {
			if (GameLogic.Instance.PlayerStorage.Level < data.MinimumLevel) {
				return false;
			}
			if (data.AdsDayCount <= 0) {
				return false;
			}
			// Counts whole days since registration, truncated: 129600 seconds (36 hours) / 86400
			// gives 1, so a DaysSinceInstall of 2 still blocks.
			int newTriggerDays = (int)((GameApp.TimeSyncer.SecondsTimeStamp() - GameApp.Auther.PlayerAuthData.RegistrateSecondsTimeStamp) / (24 * 60 * 60f));
			if (newTriggerDays < data.DaysSinceInstall) {
				return false;
			}
			return true;
		}

		var localData = advertisingLocalData[trig];
		var currentTimeStamp = GameApp.TimeSyncer.SecondsTimeStamp();
		var timeSinceLastShow = currentTimeStamp - localData.LastShowSecondTimeStamp;

		if (GameLogic.Instance.PlayerStorage.Level < data.MinimumLevel) {
			return false;
		}

		if (timeSinceLastShow < data.TimeBetweenAds) {
			return false;
		}

		// A full day since the last show starts a new daily window, measured from that show rather
		// than from a calendar day. Example: with AdsDayCount 3, ShowCounter 3 and the last show
		// 25 hours ago, the counter drops to 0 and the ad is allowed. The reset lives in memory
		// until the next save.
		if (timeSinceLastShow >= 24 * 60 * 60) {
			localData.ShowCounter = 0;
		}

		if (localData.ShowCounter >= data.AdsDayCount) {
			return false;
		}

		var registrationTimeStamp = GameApp.Auther.PlayerAuthData.RegistrateSecondsTimeStamp;
		var timeSinceRegistration = currentTimeStamp - registrationTimeStamp;
		int currentDaysSinceRegistration = (int)(timeSinceRegistration / (24 * 60 * 60f));

		if (currentDaysSinceRegistration < data.DaysSinceInstall) {
			return false;
		}

		return true;
	}

	public Task<BoolClass> AdTask(AdvertisementTrigger trigger) {
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"AdTask For Watch Advert");

		// Only one show is tracked. A pending one is resolved false before ShowAdTask replaces
		// adTCS, so its caller is not left waiting.
		if (adTCS != null && !adTCS.Task.IsCompleted) {
			LLogger.Current.DebugTag(nameof(AdvertisementManager),$"AdTask ENDED - Another task in progress");
			adTCS.TrySetResult(false);
		}

		return ShowAdTask(trigger)
			.SThen(task => {
				// Runs after every show attempt, whether the ad was available or not.
				Screen.orientation = ScreenOrientation.Portrait;
				LLogger.Current.DebugTag(nameof(AdvertisementManager),$"AdTask ENDED");
				var zone = GetZoneByTrigger(trigger);
				// The zone is empty off mobile, so no reload is requested there. On mobile a new
				// ad is requested unless a load is already pending.
				if (!string.IsNullOrEmpty(zone)) {
					if (getAdTCS == null || getAdTCS.Task.IsCompleted) {
						GetAdFromZoneTask(zone);
					}
				}
				// Faults and cancellation, such as the cancel from OnDestroy, reach the caller as
				// false rather than as an exception.
				if (task.IsFaulted || task.IsCanceled) {
					return Task.FromResult((BoolClass)false);
				}
				return task;
			});
	}

	Task<BoolClass> GetAdFromZoneTask(string zone) {
		if (string.IsNullOrEmpty(zone)) {
			return Task.FromResult((BoolClass)false);
		}
		// Replaces any earlier pending load. Its result comes from Ads_OnRequestInterstitial or
		// Ads_OnRequestInterstitialFailedWithZone.
		getAdTCS = new TaskCompletionSource<BoolClass>();
		RequestZoneAd(zone);
		return getAdTCS.Task;
	}

	Task<BoolClass> ShowAdTask(AdvertisementTrigger trigger) {
		Init();
		// Stored before IsAdAvailable and ShowAd run, so AdShown credits the right trigger.
		currentTrigger = trigger;
		adTCS = new TaskCompletionSource<BoolClass>();
		if (IsAdAvailable(trigger)) {
			LLogger.Current.DebugTag(nameof(AdvertisementManager),$"TRIGGER ADS {trigger}; IS AVAILABLE");
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				var ad = GetAdByTrigger(trigger);
				ShowAd(ad);
			}else {
				// Off mobile nothing is displayed, but the show is still recorded so the spacing
				// and daily limits still apply.
				AdShown();
				adTCS.TrySetResult(true);
			}
		}
		else {
			LLogger.Current.DebugTag(nameof(AdvertisementManager),$"TRIGGER ADS {trigger}; IS NOT AVAILABLE");
			adTCS.TrySetResult(false);
		}

		return adTCS.Task;
	}

	/// <summary>
	/// Login and BackToLobby use the interstitial slot and the six shop and bonus triggers use the
	/// video slot. Any other trigger gets null, which IsAdAvailable treats as unavailable on
	/// mobile. GetZoneByTrigger has to keep the same mapping.
	/// </summary>
	InterstitialAd GetAdByTrigger(AdvertisementTrigger trigger) {
		switch (trigger) {
			case AdvertisementTrigger.Login:
			case AdvertisementTrigger.BackToLobby:
				return interstialAd;
			case AdvertisementTrigger.FreeChestButton:
			case AdvertisementTrigger.HourlyBonus:
			case AdvertisementTrigger.CoinShop:
			case AdvertisementTrigger.BingoCreditShop:
			case AdvertisementTrigger.BoosterShop:
			case AdvertisementTrigger.DaubAlertShop:
				return videoAd;
			default:
				return null;
		}
	}

	/// <summary>
	/// Returns null for unmapped triggers, which AdTask treats like an empty zone and requests
	/// nothing.
	/// </summary>
	string GetZoneByTrigger(AdvertisementTrigger trigger) {
		switch (trigger) {
			case AdvertisementTrigger.Login:
			case AdvertisementTrigger.BackToLobby:
				return interstialZoneId;
			case AdvertisementTrigger.FreeChestButton:
			case AdvertisementTrigger.HourlyBonus:
			case AdvertisementTrigger.CoinShop:
			case AdvertisementTrigger.BingoCreditShop:
			case AdvertisementTrigger.BoosterShop:
			case AdvertisementTrigger.DaubAlertShop:
				return videoZoneId;
			default:
				return null;
		}
	}

	void InitData() {
		if (isDataInit) {
			return;
		}

		advertisingData = GameLogic.Instance.AppFetcher.GameConfiguration.AdvertisingData;

		// A missing config list becomes empty so that Find works; with an empty list every trigger
		// is unavailable.
		if (advertisingData == null) {
			advertisingData = new List<AdvertisingItemData>();
		}

		LoadLocalAdData();

		isDataInit = true;
	}

	void LoadLocalAdData() {
		// advertisingLocalData is assigned only inside this callback, and IsAdAvailable returns
		// false while it is still null.
		GameStorage.GetData<Dictionary<int, AdvertisingItemLocalData>>("AdvertisingLocalData").OkVoid(
			task => {
				if (task != null) {
					advertisingLocalData = task;
				}else {
					advertisingLocalData = new Dictionary<int, AdvertisingItemLocalData>();
				}
			});
	}

	void SaveLocalAdData() {
		GameStorage.SaveData(advertisingLocalData, "AdvertisingLocalData");
	}

	void AdShown() {
		int trigger = (int)currentTrigger;
		AdvertisingItemLocalData localData;
		if (!advertisingLocalData.ContainsKey(trigger)) {
			// The first show of a trigger starts its counter at 1. Later shows increase the
			// counter and move the timestamp, which IsAdAvailable uses for spacing.
			localData = new AdvertisingItemLocalData {
				LastShowSecondTimeStamp = GameApp.TimeSyncer.SecondsTimeStamp(),
				ShowCounter = 1
			};
			advertisingLocalData.Add(trigger, localData);
		}else {
			localData = advertisingLocalData[trigger];
			localData.LastShowSecondTimeStamp = GameApp.TimeSyncer.SecondsTimeStamp();
			localData.ShowCounter++;
		}

		int trig = trigger;

		// This config lookup only feeds the log line below.
		var data = advertisingData.Find(x => x.Trigger == trig);
		int adsDayCount = 0;
		if (data != null) {
			adsDayCount = data.AdsDayCount;
		}

		// The whole dictionary is saved after every show.
		SaveLocalAdData();
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"adLocalData  ({trigger}) {localData.ShowCounter}; adsDayCount: {adsDayCount}");
	}

	public override void OnDestroy(){
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"OnDestroy");
		// Saves the history and clears both flags, so a later Init reloads the data and
		// reconfigures the SDK. Pending tasks are cancelled so that awaiting callers finish.
		SaveLocalAdData();
		isAdInit = false;
		isDataInit = false;
		interstialAd = null;
		videoAd = null;
		if (getAdTCS != null && !getAdTCS.Task.IsCompleted) {
			getAdTCS.TrySetCanceled();
		}
		if (adTCS != null && !adTCS.Task.IsCompleted) {
			adTCS.TrySetCanceled();
		}
		base.OnDestroy();
	}

	#region EventListener
	/// <summary>
	/// Subscriptions follow the component's enabled state. The subscribe and unsubscribe lists must
	/// name the same handlers, or some stay attached.
	/// </summary>
	void OnEnable() {
		AdColonySubscribe();
	}

	void OnDisable() {
		AdColonyUnSubscribe();
	}
	#endregion

	#region AdColony
	void InitAdvertising() {
		// isAdInit is set only in Ads_OnConfigurationCompleted, so each Init on a device calls
		// Ads.Configure again until that callback arrives.
		if (isAdInit) {
			return;
		}

		var authData = GameApp.Auther.PlayerAuthData;
		string adColonyUserId;

		// Without auth data or a user id, the SDK gets an empty user id.
		if (authData == null || string.IsNullOrEmpty(authData.UserId)) {
			adColonyUserId = string.Empty;
		}else {
			adColonyUserId = authData.UserId;
		}

		string appId = string.Empty;

		if (Application.platform == RuntimePlatform.Android) {
			appId = GameApp.AdColonyAndroidAppID;
			interstialZoneId = GameApp.AdColonyAndroidInterstitialZoneID;
			videoZoneId = GameApp.AdColonyAndroidVideoZoneID;
		}else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			appId = GameApp.AdColonyIosAppID;
			interstialZoneId = GameApp.AdColonyIosInterstitialZoneID;
			videoZoneId = GameApp.AdColonyIosVideoZoneID;
		}else {
			// Other platforms skip SDK setup and leave isAdInit false.
			return;
		}

		var options = new AppOptions {
			UserId = adColonyUserId,
			AdOrientation = AdOrientationType.AdColonyOrientationAll
		};

		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"InitAdColony usedID - {adColonyUserId}, appId - {appId}, interstialZone - {interstialZoneId}, videoZone - {videoZoneId}");
		Ads.Configure(appId, options, new[] {
			interstialZoneId,
			videoZoneId
		});
	}

	void RequestZoneAd(string zone) {
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"AdColony RequestInterstitialAd zone : {zone}");
		Ads.RequestInterstitialAd(zone, null);
	}

	void ShowAd(InterstitialAd ad) {
		Ads.ShowAd(ad);
		// The show is counted as soon as the SDK is asked to display it, not when the ad closes.
		AdShown();
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"ShowAd Started id : {ad.Id} zone : {ad.ZoneId} isExpired : {ad.Expired}");
	}

	#region Listeners
	void AdColonySubscribe() {
		Ads.OnAudioStarted += Ads_OnAudioStarted;
		Ads.OnAudioStopped += Ads_OnAudioStopped;
		Ads.OnClosed += Ads_OnClosed;
		Ads.OnConfigurationCompleted += Ads_OnConfigurationCompleted;
		Ads.OnCustomMessageReceived += Ads_OnCustomMessageReceived;
		Ads.OnExpiring += Ads_OnExpiring;
		Ads.OnIAPOpportunity += Ads_OnIAPOpportunity;
		Ads.OnOpened += Ads_OnOpened;
		Ads.OnRequestInterstitial += Ads_OnRequestInterstitial;
		Ads.OnRequestInterstitialFailedWithZone += Ads_OnRequestInterstitialFailedWithZone;
		Ads.OnRewardGranted += Ads_OnRewardGranted;
	}

	void AdColonyUnSubscribe() {
		Ads.OnAudioStarted -= Ads_OnAudioStarted;
		Ads.OnAudioStopped -= Ads_OnAudioStopped;
		Ads.OnClosed -= Ads_OnClosed;
		Ads.OnConfigurationCompleted -= Ads_OnConfigurationCompleted;
		Ads.OnCustomMessageReceived -= Ads_OnCustomMessageReceived;
		Ads.OnExpiring -= Ads_OnExpiring;
		Ads.OnIAPOpportunity -= Ads_OnIAPOpportunity;
		Ads.OnOpened -= Ads_OnOpened;
		Ads.OnRequestInterstitial -= Ads_OnRequestInterstitial;
		Ads.OnRequestInterstitialFailedWithZone -= Ads_OnRequestInterstitialFailedWithZone;
		Ads.OnRewardGranted -= Ads_OnRewardGranted;
	}

	void Ads_OnConfigurationCompleted(List<Zone> obj) {
		if (obj != null && obj.Count > 0) {
			foreach (var item in obj) {
				LLogger.Current.DebugTag(nameof(AdvertisementManager),$"Ads_OnConfigurationCompleted zone {item.Identifier}");
			}
		}else {
			LLogger.Current.DebugTag(nameof(AdvertisementManager),$"Ads_OnConfigurationCompleted zones is null or empty");
		}
		isAdInit = true;
		// Loads are chained, interstitial first and then video, because getAdTCS tracks one
		// request at a time and a second call would replace it.
		GetAdFromZoneTask(interstialZoneId).OkVoid((Task<BoolClass> task) =>{
			var t = task;
			GetAdFromZoneTask(videoZoneId);
		});
	}

	void Ads_OnRequestInterstitial(InterstitialAd ad) {
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"Ads_OnRequestInterstitial id : {ad.Id} zoneId: {ad.ZoneId} isExpired : {ad.Expired}");
		// An ad for any other zone is not kept, but the pending load still completes true.
		if (ad.ZoneId == interstialZoneId) {
			interstialAd = ad;
		}else if (ad.ZoneId == videoZoneId) {
			videoAd = ad;
		}
		getAdTCS.TrySetResult(true);
	}

	void Ads_OnRequestInterstitialFailedWithZone(string zone) {
		LLogger.Current.ErrorTag(nameof(AdvertisementManager),$"Ads_OnRequestInterstitialFailedWithZone zone : {zone}");
		// An empty zone clears both cached ads.
		if (string.IsNullOrEmpty(zone)) {
			videoAd = null;
			interstialAd = null;
		}else if (zone == interstialZoneId) {
			interstialAd = null;
		}else if (zone == videoZoneId) {
			videoAd = null;
		}
		getAdTCS.TrySetResult(false);
	}

	void Ads_OnOpened(InterstitialAd obj) {
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"Ads_OnOpened {obj}");
	}

	void Ads_OnClosed(InterstitialAd obj) {
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"Ads_OnClosed {obj}");
		// Close and reward both resolve the show as true. Whichever arrives first wins, and the
		// other finds the task already done.
		if (adTCS != null && !adTCS.Task.IsCompleted) {
			adTCS.TrySetResult(true);
		}
	}

	void Ads_OnRewardGranted(string arg1, bool arg2, string arg3, int arg4) {
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"Ads_OnRewardGranted args : {arg1} {arg2} {arg3} {arg4}");
		if (adTCS != null && !adTCS.Task.IsCompleted) {
			adTCS.TrySetResult(true);
		}
	}

	void Ads_OnExpiring(InterstitialAd obj) {
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"Ads_OnExpiring {obj}");
		var zone = obj.ZoneId;
		if (string.IsNullOrEmpty(zone)) {
			videoAd = null;
			interstialAd = null;
		}else if (zone == interstialZoneId) {
			interstialAd = null;
		}else if (zone == videoZoneId) {
			videoAd = null;
		}
		// Any pending show resolves false, whichever zone's ad expired.
		if (adTCS != null && !adTCS.Task.IsCompleted) {
			adTCS.TrySetResult(false);
		}
	}

	void Ads_OnIAPOpportunity(InterstitialAd arg1, string arg2, AdsIAPEngagementType arg3) {
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"Ads_OnIAPOpportunity");
	}

	void Ads_OnCustomMessageReceived(string arg1, string arg2) {
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"Ads_OnCustomMessageReceived args {arg1} {arg2}");
	}

	/// <summary>
	/// Background music is muted while ad audio plays and set back to full volume when it stops.
	/// </summary>
	void Ads_OnAudioStopped(InterstitialAd obj) {
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"Ads_OnAudioStopped");
		AudioGlobalManager.Instance.SetLocalVolumeValue(TalreBex.AssetsManagment.AudioType.Background, 1);
	}

	void Ads_OnAudioStarted(InterstitialAd obj) {
		LLogger.Current.DebugTag(nameof(AdvertisementManager),$"Ads_OnAudioStarted");
		AudioGlobalManager.Instance.SetLocalVolumeValue(TalreBex.AssetsManagment.AudioType.Background, 0);
	}
	#endregion
	#endregion

}

/// <summary>
/// Show history for one trigger, saved under the key AdvertisingLocalData. The timestamp is in
/// seconds from GameApp.TimeSyncer, and ShowCounter counts shows since the daily window last reset.
/// </summary>
public class AdvertisingItemLocalData {
	public int LastShowSecondTimeStamp { get; set; }
	public int ShowCounter { get; set; }
}
