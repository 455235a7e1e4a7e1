/*
 * Keeps one persistent ad manager that serves interstitial, banner and rewarded ads from two SDKs.
 * AppLovin is tried first while its per-session show count stays below the limit in Settings, and
 * Appodeal is the fallback. Callbacks from both SDKs, and from TestAd, feed the
 * underscore-prefixed handlers. Those handlers hide the loading popup, update the static
 * timestamps, fire the public delegates and run the stored rewarded callbacks. When the noAds flag
 * is set, requests and shows return early, and a rewarded show grants its reward at once without
 * playing an ad.
 */
using UnityEngine;
using System.Collections;
using com.adjust.sdk;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System;
using UnityEngine.Analytics;

public class AdSystem : MonoBehaviour, IInterstitialAdListener, IRewardedVideoAdListener {
	/// <summary>
	/// Starts an hour in the past and is reset to now on each reported interstitial show.
	/// </summary>
	public static DateTime previousAdShownTime = DateTime.Now.AddHours (-1);
	/// <summary>
	/// Starts one minute ahead and is reset to now whenever an interstitial or rewarded show
	/// begins.
	/// </summary>
	public static DateTime previousAdShowStartTime = DateTime.Now.AddMinutes (1);
	public static DateTime rewardedCloseEventAvoid = DateTime.Now.AddMinutes (-1);

	public static AdSystem instance;
	/// <summary>
	/// Set by ShowRewardedVideo and run later by SDK events; neither field is cleared after it
	/// runs, so later events reuse the same callbacks.
	/// </summary>
	RewardedCallback rewardedCallback;
	RewardedCloseCallback rewardedCloseCallback;

	public delegate void AdUnitReady(bool isInterReady, bool isRewardedReady);
	public AdUnitReady onAdUnitReady;

	public delegate void AdRequested();
	public AdRequested onAdRequested;

	public delegate void AdShown();
	public AdShown onAdShown;

	public delegate void AdFailed();
	public AdFailed onAdFailed;

	public delegate void AdLoaded();
	public AdLoaded onAdLoaded;
	public static bool preparedAdSystem = false;

	bool isRewardedReady = false;
	bool isRewardedCompleted = false;

	bool noAds = false;

	public bool showWhenInterstitialLoaded = false;

	bool debug = false;
	bool debug_fake_ad = false;

	/// <summary>
	/// The first instance becomes the singleton and any later duplicate destroys its GameObject;
	/// noAds is read from PlayerPrefs only here, so a change to the pref is not seen by this
	/// instance.
	/// </summary>
	void Awake() {
		if (instance == null) {
			instance = this;
		} else if(instance != this) {
			Destroy (this.gameObject);
		}
		DontDestroyOnLoad (this.gameObject);

		if(PlayerPrefs.GetInt("Game.noAds") == 1){
			noAds = true;
		}
	}
	// Use this for initialization
	void Start () {
		Init ();
	}
	/// <summary>
	/// AppLovin is disabled inside Appodeal's mediation because this class drives the AppLovin SDK
	/// directly, then a rewarded load is started right away.
	/// </summary>
	void Init(){
		string appKey = "YOUR_APPODEAL_APP_KEY";
		Appodeal.disableNetwork("applovin");
		Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.BANNER | Appodeal.REWARDED_VIDEO);	
		Appodeal.disableLocationPermissionCheck();
		Appodeal.setInterstitialCallbacks(this);
		Appodeal.setRewardedVideoCallbacks(this);

		//setup applovin
		AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
		AppLovin.InitializeSdk();
		// Registers this GameObject by name as the receiver of AppLovin events, which arrive in
		// onAppLovinEventReceived.
		AppLovin.SetUnityAdListener(this.gameObject.name);
		RequestRewardedVideo ();

	}
	public void startBanner(){
		if (noAds) {
			return;
		}
		if(Helper.isInternetAvailable()){
			Appodeal.show(Appodeal.BANNER_TOP);
		}
	}
	public void hideBanner(){
		Appodeal.hide(Appodeal.BANNER);
	}
	/// <summary>
	/// Delayed overload; it does nothing unless the caller runs it with StartCoroutine.
	/// </summary>
	public IEnumerator requestInterstitial(float seconds){
		yield return new WaitForSeconds (seconds);
		instance.requestInterstitial ();
	}
	public void requestInterstitial(){
		if (noAds) {
			return;
		}
		if (debug) {
			Debug.Log ("Request Interstitial");
		}

        // Only AppLovin is asked to preload here, and onAdRequested fires even when AppLovin has
        // reached its limit.
        if (isApplovinActiveForInterstitial()) {
            AppLovin.PreloadInterstitial();
        }
		if (onAdRequested != null) {
			onAdRequested ();
		}
	}
	public void requestAndShowInterstitial() {
		if (noAds) {
			return;
		}
		// The flag is consumed only in _onInterstitialLoaded, which only Appodeal's load callback
		// reaches, so the show happens once Appodeal reports a load.
		showWhenInterstitialLoaded = true;
		requestInterstitial ();
	}
	public void showInterstitial(){
		if (noAds) {
			return;
		}

		Settings.instance.LoadingPopup (true);
		if (debug) {
			Debug.Log ("Showing Interstitial");
		}

		previousAdShowStartTime = DateTime.Now;
        // For example, with settings_applovin_inter at 3, AppLovin serves until three HIDDENINTER
        // events raise the count to 3; after that Appodeal serves, and the popup closes
        // immediately if it has nothing loaded.
        if (isApplovinActiveForInterstitial() && AppLovin.HasPreloadedInterstitial()) {
            if (debug) {
                Debug.Log("Applovin: Showing Count :" + applovinInterstitialCount);
            }
            AppLovin.ShowInterstitial();
			if (debug_fake_ad) {
				StartCoroutine (Settings.instance.showTestAd (1, "Applovin"));
			}
        } else {
            if (debug) {
                Debug.Log("Applovin skipped: Showing Applovin");
            }
            if (Appodeal.isLoaded(Appodeal.INTERSTITIAL)) {
                Appodeal.show(Appodeal.INTERSTITIAL);
            } else {
				Settings.instance.LoadingPopup (false);
                if (debug) {
                    Debug.Log("Appodeal: Inter is not ready");
                }
            }
			if (debug_fake_ad) {
				StartCoroutine (Settings.instance.showTestAd (1, "Appodeal"));
			}
        }
	}
	public void _onInterstitialLoaded(){
		if (debug) {
			Debug.Log ("On Interstitial Loaded");
		}
		
		if (onAdLoaded != null)
			onAdLoaded ();

		// The flag is cleared before showing, so a later load does not trigger a second automatic
		// show.
		if (showWhenInterstitialLoaded) {
			showWhenInterstitialLoaded = false;
			showInterstitial ();
		}
	}
	public void _onInterstitialFailed(){
		if (debug) {			
			Debug.Log ("On Interstitial Failed");			
		}
		Settings.instance.LoadingPopup (false);

		if (onAdFailed != null)
			onAdFailed ();
	}
	/// <summary>
	/// Shared by Appodeal's shown event, AppLovin's HIDDENINTER event and TestAd's simulated close.
	/// </summary>
	public void _onInterstitialShown(){
		if (debug) {
			Debug.Log ("On Interstitial Shown");
		}
		previousAdShownTime = DateTime.Now;
		Settings.instance.LoadingPopup (false);
		if (onAdShown != null) {
			onAdShown ();
		}
	}
	public void _onRewardedVideoLoaded(){
		if (debug) {
			Debug.Log ("On Rewarded Loaded");
		}
	}
	public void _onRewardedVideoFailed(){
		if (debug) {
			Debug.Log ("On Rewarded Failed");
		}
		Settings.instance.LoadingPopup (false);
	}
	public void _onRewardedVideoShown(){
		if (debug) {
			Debug.Log ("On Rewarded Shown");
		}

		// The reward is granted only when ShowRewardedVideo has stored a callback, and another
		// rewarded ad is then requested.
		if (rewardedCallback != null) {
			Settings.instance.LoadingPopup (false);
			rewardedCallback ();
			RequestRewardedVideo ();
		}
	}
	/// <summary>
	/// Reached only when Appodeal reports a close without a finished video.
	/// </summary>
	public void _onRewardedVideoClose(){
		if (debug) {
			Debug.Log ("On Rewarded Close");
		}

		if (rewardedCloseCallback != null) {
			rewardedCloseCallback ();
			Settings.instance.LoadingPopup (false);
			RequestRewardedVideo ();
		}
	}
	public void RequestRewardedVideo(){
		if (noAds) {
			return;
		}
		if (debug) {
			Debug.Log ("Request Rewarded Video");
		}

        if (isApplovinActiveForRewarded()) {
            AppLovin.LoadRewardedInterstitial();
        }
	}
	public void ShowRewardedVideo(RewardedCallback rewardedCallback, RewardedCloseCallback rewardedCloseCallback){
		if (noAds) {
			// With ads removed, the reward is granted immediately and no callbacks are stored.
			Settings.instance.LoadingPopup (false);
			if (rewardedCallback != null) {
				rewardedCallback ();
			}
			return;
		}
		if (debug) {
			Debug.Log ("Showing Rewarded");
		}

		previousAdShowStartTime = DateTime.Now;

		Settings.instance.LoadingPopup (true);
		this.rewardedCallback = rewardedCallback;
		this.rewardedCloseCallback = rewardedCloseCallback;

        // Same order as interstitials: AppLovin while under settings_applovin_rewarded and ready,
        // otherwise Appodeal; if neither has an ad, the popup is hidden.
        if (isApplovinActiveForRewarded() && AppLovin.IsIncentInterstitialReady()) {
            if (debug) {
                Debug.Log("Applovin: Rewarded Showing Count :" + applovinRewardedCount);
            }
            AppLovin.ShowRewardedInterstitial();
			if (debug_fake_ad) {
				StartCoroutine (Settings.instance.showTestAd (2, "Applovin"));
			}
        } else { 
            if (debug) {
                Debug.Log("Applovin:No rewarded showing appodeal");
            }
			if (debug_fake_ad) {
				StartCoroutine (Settings.instance.showTestAd (2, "Appodeal"));
			}
            if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO)) {
                Appodeal.show(Appodeal.REWARDED_VIDEO);
            } else {
				Settings.instance.LoadingPopup (false);
                if (debug) {
                    Debug.Log("Appodeal: Rewarded is not ready");
                }
            }
        }
	}

	/// <summary>
	/// Checks only the provider currently preferred: while AppLovin is under its limit, Appodeal's
	/// cached video is not considered.
	/// </summary>
	public bool isRewardedVideoReady(){
        if (isApplovinActiveForRewarded()) {
            return AppLovin.IsIncentInterstitialReady();
        } else {
		    return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
        }
	}

	public void onInterstitialLoaded(bool isPrecache) {
		if (debug) {
			Debug.Log ("Appodeal: onInterstitialLoaded");
		}
		_onInterstitialLoaded ();
	}
	public void onInterstitialShown() {
		if (debug) {
			Debug.Log ("Appodeal: onInterstitialShown");
		}
		Adjust.trackEvent(new AdjustEvent("gt9mov"));
		_onInterstitialShown ();
	}
	public void onInterstitialFailedToLoad(){
		if (debug) {
			Debug.Log ("Appodeal: onInterstitialFailedToLoad");
		}
		_onInterstitialFailed ();
	}
	public void onInterstitialClosed(){
		if (debug) {
			Debug.Log ("Appodeal: onInterstitialClosed");
		}
	}
	public void onInterstitialClicked(){
		if (debug) {
			Debug.Log ("Appodeal: onInterstitialClicked");
		}
	}
	public void onRewardedVideoLoaded() {
		if (debug) {
			Debug.Log ("Appodeal: onRewardedVideoLoaded");
		}
		isRewardedCompleted = false;
		_onRewardedVideoLoaded ();
	}
	public void onRewardedVideoFailedToLoad(){
		if (debug) {
			Debug.Log ("Appodeal: onRewardedVideoFailedToLoad");
		}
		isRewardedCompleted = false;
		_onRewardedVideoFailed ();
	}
	public void onRewardedVideoShown() {
		if (debug) {
			Debug.Log ("Appodeal onRewardedVideoShown");
		}
	}
	/// <summary>
	/// Finished videos are rewarded through onRewardedVideoFinished; only unfinished closes run the
	/// close callback.
	/// </summary>
	public void onRewardedVideoClosed(bool isFinished) {
		if (debug) {
			Debug.Log ("Appodeal: onRewardedVideoClosed :"+isFinished);
		}

			if (isFinished) {
				Adjust.trackEvent (new AdjustEvent ("v3onht"));
				onRewardedVideoShown ();
				isRewardedCompleted = false;
			} else {
				_onRewardedVideoClose ();
			}	
	}
	public void onRewardedVideoFinished(int amount, string name) {
		if (debug) {
			Debug.Log ("Appodeal: onRewardedVideoFinished");
		}
		isRewardedCompleted = true;
		_onRewardedVideoShown();
	}

	#region  AppLovin
    /// <summary>
    /// The counts rise when AppLovin reports an ad hidden, so once a count reaches its Settings
    /// limit, that ad type goes to Appodeal for the rest of the session.
    /// </summary>
    private bool isApplovinActiveForInterstitial() {
		return applovinInterstitialCount < Settings.settings_applovin_inter;
	}

	private bool isApplovinActiveForRewarded() {
		return applovinRewardedCount < Settings.settings_applovin_rewarded;
	}
	int applovinInterstitialCount = 0;
	int applovinRewardedCount = 0;
	/// <summary>
	/// Events other than the two hidden events are only logged.
	/// </summary>
	public void onAppLovinEventReceived(string eventName) {
		if (debug) {
			Debug.Log ("Applovin: "+eventName );
		}
        //close
		if (string.Equals (eventName, "HIDDENINTER")) {
			// The count is incremented before the shared handler runs, so any request made from it
			// already sees the new count.
			applovinInterstitialCount++;
			Adjust.trackEvent(new AdjustEvent("ergcyb"));
			_onInterstitialShown ();
		}
		if (string.Equals (eventName, "HIDDENREWARDED")) {
			applovinRewardedCount++;
			Adjust.trackEvent(new AdjustEvent("9zloa1"));
			_onRewardedVideoShown ();
            // A reload is requested only while AppLovin is still under its rewarded limit.
            if (isApplovinActiveForRewarded())
            {
                RequestRewardedVideo();
            }
        }
	}
	#endregion AppLovin
}
