/*
 * Holds the game's process-wide configuration in static fields and runs startup through one
 * MonoBehaviour kept in `instance`. `Awake` restores the toggles from PlayerPrefs, counts
 * sessions, handles a stored version change, subscribes to AdSystem events and schedules hiding of
 * the splash. `Start` initializes analytics, attribution and push SDKs and builds empty level
 * tables. It then requests remote settings, levels and mode levels; their callbacks overwrite the
 * static defaults and fill the tables, falling back to the last cached JSON when the server
 * reports failure. Ad gating shares `AdSystem.previousAdShownTime`, `lastFocusAdDate` and the
 * `settings_` intervals, which the remote settings may replace after startup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Static fields are shared by every script without a reference. Public instance fields are
/// serialized by Unity, so they can be assigned on the component.
/// </summary>
public class Settings : MonoBehaviour
{
	public static int columns = 6;
	public static int rows = 6;
	public static int hideLimit = 50;
	public static int bonusLimit = 10000;
	public static int minimumConnectionCount = 3;
	public static GameModes gameMode;
	public static int level = 3;
	public static int minus = 1;
	public static bool type4 = false;

	/// <summary>
	/// Set by the first Settings to run `Awake`; any later copy destroys its own GameObject.
	/// </summary>
	public static Settings instance = null;
	//SETTINGS
	public static bool isSoundActive = true;
	public static bool isMusicActive = false;
	public static bool isDarkThemeActive = false;
	/// <summary>
	/// Cleared by `activateGame` after its delay.
	/// </summary>
	public static bool isGameBusy = false;
	public static int sessionCount = 0;

	//APP BILGILERI

	public static string app_version = "4.07";
	public static string app_name = "m50";

	//KANAL RENKLERI
	public static Color32 block1Color = new Color32(241, 115, 124, 255);
	public static Color32 block2Color = new Color32(120, 174, 204, 255);
	public static Color32 block3Color = new Color32(254, 206, 108, 255);
	public static Color32 block4Color = new Color32(120, 204, 200, 255);
	public static Color32 block5Color = new Color32(57, 113, 142, 255);


	public GameObject rateUsPrefab;
	public GameObject block_blank;
	public GameObject messagePopup;
	public GameObject inAppPopup;
	public GameObject giftPopup;
	public GameObject giftOnlyStarPopup;
	public GameObject onQuitPopup;
	public GameObject loadingPopup;
	public GameObject Splash;
	public GameObject notificationPopup;
	public GameObject testAd;
	public GoogleAnalyticsV4 googleAnalytics;
	public GameObject particle;
	public static Color32 gameColor1 = new Color32(118, 173, 175, 255);

	/// <summary>
	/// These defaults hold until the remote settings callback in `Start` succeeds. After that, a
	/// key missing from the response reads as 0 through `AsInt`.
	/// </summary>
	public static int settings_mod1Count = 300;
	public static int settings_tear1Star = 60;
	public static int settings_tear2Star = 400;
	public static int settings_tear3Star = 1000;
	public static int settings_freeGold = 10;
	/// <summary>
	/// This is the minimum number of seconds since the last ad, used by `checkAdSeconds` and by the
	/// resume check in `OnApplicationPause`.
	/// </summary>
	public static int settings_adFrequencySeconds = 150;
	/// <summary>
	/// This is the minimum number of seconds between two focus ads, measured from
	/// `lastFocusAdDate`.
	/// </summary>
	public static int settings_focusAdFrequencySeconds = 250;
	/// <summary>
	/// A value of 0 turns off the interstitial shown on resume.
	/// </summary>
	public static int settings_focusAd = 1;
	public static int settings_betterThan = 1;
	/// <summary>
	/// 60 * 24 * 2 = 2880 minutes; `checkNewUser` treats players whose first session is at most
	/// this old as new.
	/// </summary>
	public static int settings_newUserMinutes = 60 * 24 * 2;
	public static int settings_applovin = 2;
	public static int settings_applovin_rewarded = 2;
	public static int settings_applovin_inter = 2;
	/// <summary>
	/// Set after the remote settings callback runs, whether or not the response reported success.
	/// </summary>
	public static bool apiLoaded = false;
	/// <summary>
	/// Set only when a levels array was found, either in the response or in the cached copy.
	/// </summary>
	public static bool levelsLoaded = false;
	public static int type1PercentageEndlessGame = 0;
	public static int type2PercentageEndlessGame = 0;
	public static int type3PercentageEndlessGame = 0;
	public static int type4PercentageEndlessGame = -100;
	public static int type5PercentageEndlessGame = -100;
	public static int type1PercentageClasicGame = 0;
	public static int type2PercentageClasicGame = 0;
	public static int type3PercentageClasicGame = 0;
	public static int type4PercentageClasicGame = -100;
	public static int type1PercentageLevelGame = 0;
	public static int type2PercentageLevelGame = 0;
	public static int type3PercentageLevelGame = -100;
	public static int type4PercentageLevelGame = -100;
	public static int type5PercentageLevelGame = -100;
	public static int type1PercentageMakeFifteenGame = 2048;
	public static int type2PercentageMakeFifteenGame = 1024;
	public static int type3PercentageMakeFifteenGame = 512;
	public static int type4PercentageMakeFifteenGame = 256;
	public static int type5PercentageMakeFifteenGame = 0;
	public static int type6PercentageMakeFifteenGame = 0;
	public static int type7PercentageMakeFifteenGame = 0;
	public static int type8PercentageMakeFifteenGame = 0;
	public static int type9PercentageMakeFifteenGame = 0;
	public static int type10PercentageMakeFifteenGame = 0;
	public static int type11PercentageMakeFifteenGame = 0;
	public static int type12PercentageMakeFifteenGame = 0;
	public static int type1PercentageBonusFifteenGame = 2048;
	public static int type2PercentageBonusFifteenGame = 1024;
	public static int type3PercentageBonusFifteenGame = 512;
	public static int type4PercentageBonusFifteenGame = 256;
	public static int type5PercentageBonusFifteenGame = 0;
	public static int type6PercentageBonusFifteenGame = 0;
	public static int type7PercentageBonusFifteenGame = 0;
	public static int type8PercentageBonusFifteenGame = 0;


	/// <summary>
	/// A gift after an ad is given only once this time has passed; `onAdShown` moves it 15 minutes
	/// ahead.
	/// </summary>
	public static DateTime nextGiftDate = DateTime.Now;
	/// <summary>
	/// Starts at launch time, so the first resume ad must also wait
	/// `settings_focusAdFrequencySeconds` from startup.
	/// </summary>
	public static DateTime lastFocusAdDate = DateTime.Now;

	public static bool debug = false;

	/// <summary>
	/// `Destroy` is deferred in Unity, so a duplicate copy still runs the rest of this method
	/// before it is removed.
	/// </summary>
	public void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
		else if(instance != this)
		{
			Destroy(gameObject);
		}

		// A stored 1 means on and any other stored number means off. When the key is missing, the
		// field keeps its static default and the matching value (1 for sound, 0 for music and
		// theme) is written so later reads find the key.
		if (PlayerPrefs.HasKey ("Game.isSoundActive")) 
		{
			isSoundActive = PlayerPrefs.GetInt ("Game.isSoundActive") == 1 ? true : false;
		}
		else
		{
			//ilk kez araliyorsa ilk degerleri kaydet
			PlayerPrefs.SetInt ("Game.isSoundActive", 1);
		}

		if (PlayerPrefs.HasKey ("Game.isMusicActive")) 
		{
			isMusicActive = PlayerPrefs.GetInt ("Game.isMusicActive") == 1 ? true : false;
		}
		else
		{
			//ilk kez araliyorsa ilk degerleri kaydet
			PlayerPrefs.SetInt ("Game.isMusicActive", 0);
		}

		if (PlayerPrefs.HasKey ("Game.isDarkThemeActive")) 
		{
			isDarkThemeActive = PlayerPrefs.GetInt ("Game.isDarkThemeActive") == 1 ? true : false;
		}
		else
		{
			//ilk kez araliyorsa ilk degerleri kaydet
			PlayerPrefs.SetInt ("Game.isDarkThemeActive", 0);
		}

		//sayac calistir her seferinde 
		if(!PlayerPrefs.HasKey("Game.gameSession") || PlayerPrefs.GetInt("Game.gameSession") == 0)
		{
			PlayerPrefs.SetInt("Game.gameSession", 0);
		}

		// Incremented once per `Awake`, so the first launch stores 1. Only then is the language
		// taken from the system language.
		PlayerPrefs.SetInt("Game.gameSession", PlayerPrefs.GetInt("Game.gameSession") + 1);
		if (PlayerPrefs.GetInt ("Game.gameSession") == 1)
		{
			Lang.instance.changeLang (Helper.Get2LetterISOCodeFromSystemLanguage ());
		}

		// The key is absent on first launch, so this step applies only to a stored version such as
		// 4.0 that is below 4.01.
		if (PlayerPrefs.HasKey ("Game.version") && PlayerPrefs.GetFloat ("Game.version") < 4.01f) 
		{
			PlayerPrefs.SetInt ("Game.learned150Mode", 1);
		}

		// Runs on first launch too, because GetFloat returns 0 for a missing key. The version is
		// parsed with the invariant culture, so "4.07" reads as 4.07 in every locale.
		if(PlayerPrefs.GetFloat("Game.version") != float.Parse(app_version, System.Globalization.CultureInfo.InvariantCulture))
		{
			// On first launch this step and the session check above both call `changeLang`.
			PlayerPrefs.SetFloat("Game.version", float.Parse(app_version, System.Globalization.CultureInfo.InvariantCulture));
			Lang.instance.changeLang (Helper.Get2LetterISOCodeFromSystemLanguage ());
		}

		// A 0 here also covers a missing key. For example, with `thunderstormModeStatus` 3 and 8
		// endless games played, the count is seeded to 7.
		if (PlayerPrefs.GetInt ("Game.endlessContinueQuestionGameCount") == 0
			&& PlayerPrefs.GetInt("Game.thunderstormModeStatus") >= 3 ) 
		{
			PlayerPrefs.SetInt("Game.endlessContinueQuestionGameCount", PlayerPrefs.GetInt("Game.endlessGameCount") - 1);	
		}

		// Both shown and failed ads close the loading popup, and a loaded ad hides the splash
		// early. The interstitial request is started at once.
		AdSystem.instance.onAdShown += onAdShown;
		AdSystem.instance.onAdFailed += onAdFailed;
		AdSystem.instance.onAdLoaded += onAdLoaded;
		AdSystem.instance.requestInterstitial ();

		// The splash is hidden right away in the macOS editor and after 5 seconds elsewhere;
		// `onAdLoaded` can hide it sooner.
		if (Application.platform == RuntimePlatform.OSXEditor) 
		{
			InvokeRepeating("HideSplash",0,0);
		}
		else
		{
			InvokeRepeating("HideSplash",5,0);
		}

		// Modes 1 and 4 are marked active once a level above 1 is recorded as finished in them.
		if (LevelsManager.getFinishedLevel (1) > 1) 
		{
			LevelsManager.setModActive (1);
		}

		if (LevelsManager.getFinishedLevel (4) > 1) 
		{
			LevelsManager.setModActive (4);
		}
	}

	/// <summary>
	/// Raycast blocking is turned off before the 0.3 s fade, so input reaches the scene while the
	/// splash is still fading. The method does nothing when `Canvas/Splash` is not found.
	/// </summary>
	public void HideSplash()
	{
		if (GameObject.Find ("Canvas/Splash") != null) 
		{
			GameObject.Find ("Canvas/Splash").GetComponent<CanvasGroup>().blocksRaycasts = false;
			GameObject.Find ("Canvas/Splash").GetComponent<CanvasGroup>().DOFade(0,0.3f);
		}
	}

	/// <summary>
	/// For example, if an ad at minute 0 gives a gift, an ad at minute 10 gives none and an ad at
	/// minute 16 gives the next one.
	/// </summary>
	public void onAdShown()
	{
		LoadingPopup (false);
		if (nextGiftDate <= DateTime.Now) 
		{
			nextGiftDate = DateTime.Now.AddMinutes (15);
			StartCoroutine (showGiftPopupAfter ());
		}
	}

	public void onAdLoaded()
	{
		HideSplash ();
	}

	public void onAdFailed()
	{
		LoadingPopup (false);
	}

	/// <summary>
	/// Waits 0.75 s, shows the thank-you text with 3 filled in, adds 3 gold and refreshes whichever
	/// scene shows the gold count.
	/// </summary>
	public IEnumerator showGiftPopupAfter()
	{
		yield return new WaitForSeconds (0.75f);
		showGiftPopup (string.Format (Lang.instance.getKey("thank_you_offer_ad"), 3));
		GoldManager.increment (3);
		updateGoldText ();
	}

	/// <summary>
	/// Handle of the pending 6-second close, so that a later opening can cancel it.
	/// </summary>
	Coroutine loadingPopupCloser;

	/// <summary>
	/// An open popup is found by its clone name under Canvas, so opening twice leaves a single
	/// popup. A close request with no popup open does nothing.
	/// </summary>
	public void LoadingPopup(bool status)
	{
		if (status) 
		{
			//alreday opened
			if (GameObject.Find ("Canvas/LoadingPopup(Clone)") != null) 
			{
				return;	
			}

			OpenPrefab (loadingPopup);
			// Each opening schedules its own 6-second close and stops the timer of an earlier one.
			if (loadingPopupCloser != null) StopCoroutine (loadingPopupCloser);
			loadingPopupCloser = StartCoroutine (CloseLoadingPopupAfter (6.0f));
		}
		else
		{
			if (GameObject.Find ("Canvas/LoadingPopup(Clone)") != null) 
			{
				GameObject.Find ("Canvas/LoadingPopup(Clone)").GetComponent<Popup> ().Close ();
			}
		}
	}

	/// <summary>
	/// After the wait it clears `AdSystem.showWhenInterstitialLoaded` and closes the popup, which
	/// caps the wait started by `OnFocus` at the given seconds.
	/// </summary>
	public IEnumerator CloseLoadingPopupAfter(float seconds)
	{
		yield return new WaitForSeconds (seconds);
		AdSystem.instance.showWhenInterstitialLoaded = false;

		LoadingPopup (false);
	}

	/// <summary>
	/// Unity calls this with false when the app resumes. For example, with a focus interval of 250,
	/// a resume 200 s after the last focus ad returns at once. A resume at 300 s goes on only if
	/// both ad timestamps are at least `settings_adFrequencySeconds` old, the best endless score is
	/// above 1000, the player is not new and focus ads are on.
	/// </summary>
	public void OnApplicationPause (bool isPause)
	{
		if (!isPause)
		{
			// Checks are ordered from cheapest to most expensive. Each return leaves lastFocusAdDate
			// unchanged, so the window is measured from the last time a focus ad actually started.
			if ((int)DateTime.Now.Subtract (lastFocusAdDate).TotalSeconds < settings_focusAdFrequencySeconds) 
			{
				return;
			}

			if ((int)DateTime.Now.Subtract (AdSystem.previousAdShownTime).TotalSeconds < settings_adFrequencySeconds) 
			{
				return;
			}

			if ((int)DateTime.Now.Subtract (AdSystem.previousAdShowStartTime).TotalSeconds < settings_adFrequencySeconds) 
			{
				return;
			}

			if (PlayerPrefs.GetInt ("Game.bestScoreEndless") <= 1000) 
			{
				return;	
			}

			if (checkNewUser ()) 
			{
				return;	
			}
			if (settings_focusAd == 0) 
			{
				return;	
			}
			OnFocus();
		}
	}

	/// <summary>
	/// The timestamp is taken before the ad is requested, so a failed attempt still starts a new
	/// focus interval. The loading popup is closed by `onAdShown`, `onAdFailed` or the 6-second
	/// timer.
	/// </summary>
	public void OnFocus(){
		lastFocusAdDate = DateTime.Now;
		LoadingPopup (true);
		AdSystem.instance.showInterstitial ();
	}

	/// <summary>
	/// Literal backslash-n sequences become line breaks. The text is written into the `giftPopup`
	/// object's Text child before PopupOpener opens it; nothing happens while a copy is already
	/// open.
	/// </summary>
	public void showGiftPopup(string text = null)
	{
		if (GameObject.Find ("Canvas/GiftPopup(Clone)") != null) 
		{
			return;	
		}

		text = text.Replace ("\\n","\n");
		giftPopup.transform.FindChild("Text").GetComponent<Text>().text = text;
		gameObject.GetComponent<PopupOpener>().OpenPrefab (giftPopup);
	}

	/// <summary>
	/// Writes the star count into the object's Text child before opening it, and returns early
	/// while a copy is open.
	/// </summary>
	public void showGiftOnlyStarPopup(int star)
	{
		if (GameObject.Find ("Canvas/GiftOnlyStarPopup(Clone)") != null) 
		{
			return;	
		}

		giftOnlyStarPopup.transform.FindChild("Text").GetComponent<Text>().text = star.ToString ();
		gameObject.GetComponent<PopupOpener>().OpenPrefab (giftOnlyStarPopup);

	}

	// Use this for initialization
	public void Start ()
	{
		// Sets up the splash, frame rate and language, sends user details with an empty callback
		// and logs the home screen with the stored user ID as dimension 1. It then starts Adjust
		// before issuing the three server requests.
		Splash.SetActive (true);
		Application.targetFrameRate = 100;
		Lang.instance.checkLanguage ();

		Api.instance.sendUserDetail (delegate (int userID, JSONNode data){});
		googleAnalytics.LogScreen(new AppViewHitBuilder()
			.SetScreenName("home")
			.SetCustomDimension(1, SecurePlayerPrefs.GetString ("Game.userID")));

		com.adjust.sdk.AdjustConfig adjustConfig = new com.adjust.sdk.AdjustConfig("YOUR_ADJUST_APP_TOKEN", com.adjust.sdk.AdjustEnvironment.Production);
		adjustConfig.setLogLevel(com.adjust.sdk.AdjustLogLevel.Info);
		com.adjust.sdk.Adjust.start(adjustConfig);
		// `Dictionary.Add` throws on an existing key, so these lines expect `LevelsManager.levels`
		// to be empty. The tables must exist before the levels callback adds to them.
		LevelsManager.levels.Add (1, new Dictionary<string, Dictionary<int, Level>> ());
		LevelsManager.levels.Add (2, new Dictionary<string, Dictionary<int, Level>> ());
		LevelsManager.levels.Add (3, new Dictionary<string, Dictionary<int, Level>> ());
		LevelsManager.levels.Add (4, new Dictionary<string, Dictionary<int, Level>> ());
		LevelsManager.levels.Add (5, new Dictionary<string, Dictionary<int, Level>> ());

		// Modes 1 to 4 get groups E, M, H and I, while mode 5 gets only E. A level with mode 5 and
		// group M, or mode 6 or 7, fails the lookup and is skipped by the catch.
		LevelsManager.levels[1].Add("E", new Dictionary<int, Level>());
		LevelsManager.levels[1].Add("M", new Dictionary<int, Level>());
		LevelsManager.levels[1].Add("H", new Dictionary<int, Level>());
		LevelsManager.levels[1].Add("I", new Dictionary<int, Level>());

		LevelsManager.levels[2].Add("E", new Dictionary<int, Level>());
		LevelsManager.levels[2].Add("M", new Dictionary<int, Level>());
		LevelsManager.levels[2].Add("H", new Dictionary<int, Level>());
		LevelsManager.levels[2].Add("I", new Dictionary<int, Level>());

		LevelsManager.levels[3].Add("E", new Dictionary<int, Level>());
		LevelsManager.levels[3].Add("M", new Dictionary<int, Level>());
		LevelsManager.levels[3].Add("H", new Dictionary<int, Level>());
		LevelsManager.levels[3].Add("I", new Dictionary<int, Level>());

		LevelsManager.levels[4].Add("E", new Dictionary<int, Level>());
		LevelsManager.levels[4].Add("M", new Dictionary<int, Level>());
		LevelsManager.levels[4].Add("H", new Dictionary<int, Level>());
		LevelsManager.levels[4].Add("I", new Dictionary<int, Level>());


		LevelsManager.levels[5].Add("E", new Dictionary<int, Level>());

		// On success every listed setting is replaced; on failure the defaults stay. Either way
		// `apiLoaded` is set and the daily reward check runs 3.5 s later.
		Api.instance.getRemoteSettings(delegate (string result)
		{
			var jsonNode = JSON.Parse (result);
			if (jsonNode["success"].AsInt != 0)
			{
				var infoData = jsonNode ["data"];

				settings_tear1Star = infoData["tear1Star"].AsInt;
				settings_tear2Star = infoData["tear2Star"].AsInt;
				settings_tear3Star = infoData["tear3Star"].AsInt;
				settings_freeGold = infoData["freeGold"].AsInt;

				settings_adFrequencySeconds = infoData["adFrequencySeconds"].AsInt;
				settings_focusAdFrequencySeconds = infoData["focusAdFrequencySeconds"].AsInt;
				settings_focusAd = infoData["focusAd"].AsInt;
				settings_mod1Count = infoData["modGoldCount"].AsInt; 
				settings_betterThan = infoData["betterThan"].AsInt; 
				settings_newUserMinutes = infoData["newUserMinutes"].AsInt; 
				settings_applovin = infoData["applovin"].AsInt; 
				settings_applovin_rewarded = infoData["applovin_rewarded"].AsInt; 
				settings_applovin_inter = infoData["applovin_inter"].AsInt; 

				// `checkNewUser` here uses the `newUserMinutes` value just loaded, so new players
				// get the separate ad interval.
				if (checkNewUser ()) 
				{
					settings_adFrequencySeconds = infoData["newUserAdFrequencySeconds"].AsInt;
				}
			}

			apiLoaded = true;
			StartCoroutine (startDailyReward (3.5f));
		});

		Api.instance.getLevels(delegate (string result)
		{
			var jsonNode = JSON.Parse (result);

			// When the server reports failure and no cache exists, the failed node is kept and
			// parsing runs only if it still has a levels array.
			if (jsonNode["success"].AsInt == 0)
			{
				// guvenlik kontrolu disaridan gelecek verilerde icindeki degeleri export ederken hatá var mý kontrol eder
				// hata varsa eski verileri tekrar kullanýr
				if (PlayerPrefs.HasKey("Game.lastLevelsData"))
				{
					jsonNode = JSON.Parse (PlayerPrefs.GetString ("Game.lastLevelsData"));
				}

			}

			if (jsonNode["levels"] != null)
			{
				// Any node with a levels array is cached before parsing, including one that was
				// itself read from the cache.
				PlayerPrefs.SetString ("Game.lastLevelsData", jsonNode.ToString ());

				foreach(JSONNode level in jsonNode["levels"].AsArray)
				{
					try
					{
						Level _newLevel = new Level();
						// Keys "1" to "5" are goals stored as [t, g] pairs. The other keys are l
						// for level, g for group, t for mode, m for move limit, co for color, r
						// and c for rows and columns, e and w for empty and wall cells, and i for
						// iced cells with a t value. For example, {"l":"3","g":"E","t":"1"} ends
						// up in levels[1]["E"][3].
						foreach (KeyValuePair<string, JSONNode> _property in level.AsObject) 
						{
							string key = _property.Key;

							if (key == "1") 
							{
								_newLevel.goal1 = new int[]{_property.Value.AsObject ["t"].AsInt, _property.Value.AsObject ["g"].AsInt};
							} 

							if (key == "2") 
							{
								_newLevel.goal2 = new int[] {_property.Value.AsObject ["t"].AsInt, _property.Value.AsObject ["g"].AsInt};
							} 

							if (key == "3") 
							{
								_newLevel.goal3 = new int[] {_property.Value.AsObject ["t"].AsInt, _property.Value.AsObject ["g"].AsInt};
							} 
							if (key == "4") 
							{
								_newLevel.goal4 = new int[] {_property.Value.AsObject ["t"].AsInt, _property.Value.AsObject ["g"].AsInt};
							} 
							if (key == "5") 
							{
								_newLevel.goal5 = new int[] {_property.Value.AsObject ["t"].AsInt, _property.Value.AsObject ["g"].AsInt};
							} 

							if (key == "l") 
							{
								// `int.Parse` throws on a non-numeric value; the catch below then
								// drops the whole level.
								_newLevel.level = int.Parse(_property.Value.Value);
							} 
							if (key == "g") 
							{
								_newLevel.group = _property.Value.Value;
							} 
							if (key == "t") 
							{
								_newLevel.mod = int.Parse(_property.Value.Value);
							}
							if (key == "m") 
							{
								_newLevel.moveLimit = int.Parse(_property.Value.Value);
							}
							if (key == "co") 
							{
								_newLevel.color = int.Parse(_property.Value.Value);
							}
							if (key == "r") 
							{
								_newLevel.rows = int.Parse(_property.Value.Value);
							}
							if (key == "c") 
							{
								_newLevel.columns = int.Parse(_property.Value.Value);
							}
							if (key == "e") 
							{
								foreach (JSONNode e in _property.Value.AsArray) 
								{
									_newLevel.empty.Add (new int[] { e ["x"].AsInt, e ["y"].AsInt });
								}
							}
							if (key == "w") 
							{
								foreach (JSONNode e in _property.Value.AsArray) 
								{
									_newLevel.wall.Add (new int[] { e ["x"].AsInt, e ["y"].AsInt });
								}
							}

							if (key == "i") 
							{
								foreach (JSONNode e in _property.Value.AsArray) 
								{
									_newLevel.iced.Add (new int[] { e ["x"].AsInt, e ["y"].AsInt },e["t"].AsInt);
								}
							}

						}

						// A duplicate level number in the same mode and group makes `Add` throw,
						// so the first copy is kept and the later one is dropped.
						if (_newLevel.mod > 0 && _newLevel.mod <= 7)
							LevelsManager.levels [_newLevel.mod] [_newLevel.group].Add (_newLevel.level, _newLevel);

					}
					catch(Exception)
					{
					}

				}

				levelsLoaded = true;
			}
		});

		// Array "b" fills the bonus table and "m" fills the make-fifteen table. Goals here are
		// plain integers, not pairs.
		Api.instance.getModeLevels (delegate (string result) {
			
			var jsonNode = JSON.Parse(result);

			//data could not be read
			if (jsonNode["success"].AsInt == 0)
			{
				// guvenlik kontrolu disaridan gelecek verilerde icindeki degeleri export ederken hatá var mý kontrol eder
				// hata varsa eski verileri tekrar kullanýr
				if (PlayerPrefs.HasKey("Game.lastModeLevelsData"))
				{
					jsonNode = JSON.Parse(PlayerPrefs.GetString("Game.lastModeLevelsData"));
				}

			}

			// The cache is written only when a "b" array is present, and it stores the whole node,
			// including "m".
			if(jsonNode ["b"] != null)
			{
				//Bonus modu verileri guvenli ise cihaza kaydet
				PlayerPrefs.SetString("Game.lastModeLevelsData", jsonNode.ToString());

				foreach (JSONNode level in jsonNode["b"].AsArray)
				{
					try
					{
						BonusFifteenLevel _newLevel = new BonusFifteenLevel();
						foreach (KeyValuePair<string, JSONNode> _property in level.AsObject) 
						{
							string key = _property.Key;
							if (key == "1") 
							{
								_newLevel.goal1 = int.Parse(_property.Value.Value);
							} 
							if (key == "2") 
							{
								_newLevel.goal2 = int.Parse(_property.Value.Value);
							} 
							if (key == "3") 
							{
								_newLevel.goal3 = int.Parse(_property.Value.Value);
							} 
							if (key == "4") 
							{
								_newLevel.goal4 = int.Parse(_property.Value.Value);
							} 
							if (key == "5") 
							{
								_newLevel.goal5 = int.Parse(_property.Value.Value);
							} 
							if (key == "l") 
							{
								_newLevel.level = int.Parse(_property.Value.Value);
							} 
							if (key == "m") 
							{
								_newLevel.moveLimit = int.Parse(_property.Value.Value);
							} 
							if (key == "r") 
							{
								_newLevel.rows = int.Parse(_property.Value.Value);
							}
							if (key == "c") 
							{
								_newLevel.columns = int.Parse(_property.Value.Value);
							}
							if (key == "e") 
							{
								foreach (JSONNode e in _property.Value.AsArray) 
								{
									_newLevel.empty.Add (new int[] { e ["x"].AsInt, e ["y"].AsInt });
								}
							}
							if (key == "w") 
							{
								foreach (JSONNode e in _property.Value.AsArray) 
								{
									_newLevel.wall.Add (new int[] { e ["x"].AsInt, e ["y"].AsInt });
								}
							}
						}

						// A repeated level number throws here, and the catch keeps the level that
						// was added first.
						BonusFifteenLevelsManager.levels.Add(_newLevel.level, _newLevel);
					}
					catch(Exception)
					{
					}
				}
			}

			// Parsed even when "b" is missing, using the same keys as the bonus levels.
			if(jsonNode ["m"] != null)
			{
				foreach (JSONNode level in jsonNode["m"].AsArray)
				{
					try
					{
						MakeFifteenLevel _newLevel = new MakeFifteenLevel();
						foreach (KeyValuePair<string, JSONNode> _property in level.AsObject) 
						{

							string key = _property.Key;
							if (key == "1") 
							{
								_newLevel.goal1 = int.Parse(_property.Value.Value);
							} 
							if (key == "2") 
							{
								_newLevel.goal2 = int.Parse(_property.Value.Value);
							} 
							if (key == "3") 
							{
								_newLevel.goal3 = int.Parse(_property.Value.Value);
							} 
							if (key == "4") 
							{
								_newLevel.goal4 = int.Parse(_property.Value.Value);
							} 
							if (key == "5") 
							{
								_newLevel.goal5 = int.Parse(_property.Value.Value);
							} 
							if (key == "l") 
							{
								_newLevel.level = int.Parse(_property.Value.Value);
							} 
							if (key == "m") 
							{
								_newLevel.moveLimit = int.Parse(_property.Value.Value);
							} 
							if (key == "r") 
							{
								_newLevel.rows = int.Parse(_property.Value.Value);
							}
							if (key == "c") 
							{
								_newLevel.columns = int.Parse(_property.Value.Value);
							}
							if (key == "e") 
							{
								foreach (JSONNode e in _property.Value.AsArray) 
								{
									_newLevel.empty.Add (new int[] { e ["x"].AsInt, e ["y"].AsInt });
								}
							}
							if (key == "w") 
							{
								foreach (JSONNode e in _property.Value.AsArray) 
								{
									_newLevel.wall.Add (new int[] { e ["x"].AsInt, e ["y"].AsInt });
								}
							}

						}

						MakeFifteenLevelsManager.levels.Add(_newLevel.level, _newLevel);
					}
					catch(Exception)
					{
					}

				}
			}
		});

		// Reads the stored flag, which `Awake` has already copied into `isMusicActive`.
		if(PlayerPrefs.GetInt("Game.isMusicActive") == 1)
		{
			SoundManager.instance.PlayBackgroundMusic();
		}

		// The rate-us prompt opens only on the 10th session, after 1 s. The flag is stored at once
		// so the prompt is not scheduled again.
		if(PlayerPrefs.GetInt("Game.gameSession") == 10 && !PlayerPrefs.HasKey("Game.rateUsShown")) 
		{
			StartCoroutine(rateUsAfter(1.0f));
			PlayerPrefs.SetInt("Game.rateUsShown", 1);
		}

		// Push notifications that arrive while the app is in the foreground are shown as
		// notifications.
		OneSignal.StartInit ("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER").EndInit ();
		OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

		// Sent only when the session counter equals 3.
		if(PlayerPrefs.GetInt("Game.gameSession") == 3)
		{
			com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN"));
		}
	}

	/// <summary>
	/// Numbers the arguments from 1; for example, `LOG("a","b")` prints "LOG:1:a, 2:b, ".
	/// </summary>
	public static void LOG(params string[] list)
	{
		string params_string = string.Empty;
		for (int i = 0; i < list.Length; i++)
			params_string += (i + 1) + ":" + list[i] + ", ";

		Debug.Log("LOG:" + params_string);
	}

	/// <summary>
	/// Any exception from the analytics call is swallowed, so logging never interrupts the caller.
	/// </summary>
	public void sendAnalyticsEvent(string category, string action, string label = null, long value = 0  )
	{
		try 
		{
			googleAnalytics.LogEvent(category,action,label,value);
		}
		catch (Exception){}

	}

	public void sendAnalyticsScreen(string screen)
	{
		try 
		{
			googleAnalytics.LogScreen(new AppViewHitBuilder().SetScreenName(screen));
		}
		catch (Exception){}
	}

	/// <summary>
	/// Skips the opening when an object named after the prefab with Unity's "(Clone)" suffix is a
	/// direct child of Canvas.
	/// </summary>
	public void OpenPrefab(GameObject prefab)
	{
		if (GameObject.Find ("Canvas/"+prefab.name+"(Clone)") != null) 
		{
			return;	
		}
		gameObject.GetComponent<PopupOpener>().OpenPrefab (prefab);
	}

	/// <summary>
	/// Draws the group on top, slides it to (0,-700) in 0.7 s, holds until 2 s have passed and
	/// slides it out to x 3000. On completion it jumps to x -3000, so the next message enters from
	/// the left. `sprite` indexes `GameManager.instance.sprites`.
	/// </summary>
	public IEnumerator showCenterMessage(string line1, int sprite)
	{
		GameObject messageGroup = GameObject.Find ("Canvas/centerMessageGroup");
		GameObject.Find ("Canvas/centerMessageGroup/line1").GetComponent<Text> ().text = line1;
		GameObject.Find ("Canvas/centerMessageGroup/Image").GetComponent<Image> ().sprite = GameManager.instance.sprites [sprite];

		messageGroup.transform.SetAsLastSibling ();
		messageGroup.transform.DOLocalMove(new Vector3(0,-700,0),0.7f);

		yield return new WaitForSeconds (2f);

		GameObject.Find ("Canvas/centerMessageGroup").transform.DOLocalMove(new Vector3(3000,-700,0),0.7f)
			.OnComplete(() => 
			{
				messageGroup.GetComponent<RectTransform>().anchoredPosition = new Vector3(-3000,-700,0);
			});
	}


	/// <summary>
	/// Runs the daily reward check on this GameObject after the given delay.
	/// </summary>
	public IEnumerator startDailyReward(float second)
	{
		yield return new WaitForSeconds (second);
		gameObject.GetComponent<DailyRewardCheck> ().Check ();
	}

	public IEnumerator rateUsAfter(float second)
	{
		yield return new WaitForSeconds (second);
		gameObject.GetComponent<PopupOpener> ().OpenPrefab (rateUsPrefab);
	}

	/// <summary>
	/// The text is set on the `inAppPopup` object before opening, so it has no effect on a copy
	/// that is already open.
	/// </summary>
	public void showInAppPopup(string text = "")
	{
		inAppPopup.transform.FindChild("infoText").GetComponent<Text> ().text = text;
		instance.OpenPrefab (inAppPopup);
	}

	public IEnumerator activateGame(float second)
	{
		yield return new WaitForSeconds (second);
		isGameBusy= false;
	}

	/// <summary>
	/// Refreshes the gold display of the Home, "EndslessGame" or GameLevel scene; in any other
	/// scene it does nothing.
	/// </summary>
	public void updateGoldText()
	{
		Scene currentScene = SceneManager.GetActiveScene();
		if(currentScene.name == "Home")
		{    
			GameObject.Find ("Canvas").GetComponent<HomeScene> ().updateGoldText ();
		}
		else if(currentScene.name == "EndslessGame")
		{    
			EndlessManager.instance.updateGoldText ();
		}
		else if(currentScene.name == "GameLevel")
		{    
			LevelManager.instance.updateGoldText ();
		}
	}


	/// <summary>
	/// Returns false during the first endless game and for new users; otherwise it is true only
	/// when `checkAdSeconds` passes.
	/// </summary>
	public bool checkPlayAdStatus()
	{
		bool status = false;
		if (PlayerPrefs.GetInt ("Game.endlessGameCount") == 1) 
		{
			return status;
		}

		if (checkNewUser ()) 
		{
			return status;
		}

		if (instance.checkAdSeconds ()) 
		{
			status = true;
		}

		return status;
	}

	/// <summary>
	/// With no step given, the step is (target - start) / 10 + 1. For example, 0 to 95 uses step 10
	/// and shows 0, 10, … 90, then 95. When start equals target the step is 1 and the value shows
	/// once.
	/// </summary>
	public IEnumerator incrementText(Text text, int startScore, int targetScore, int _step = 0)
	{
		int step = 0;
		if (_step == 0) 
		{
			step  = ((targetScore - startScore) / 10)  + 1;
		}
		else 
		{
			step = _step;
		}
		for (int i = startScore ; i <= targetScore ; i+= step ) 
		{
			text.text = i.ToString ();
			yield return new WaitForSeconds (0.01f);
		}

		text.text = targetScore.ToString ();

	}

	/// <summary>
	/// Loads the scene after the delay using a 1 s transition in the theme's A1 color.
	/// </summary>
	public System.Collections.IEnumerator TransitionAfter(float time,string scene)
	{
		yield return new WaitForSeconds (time);
		Transition.LoadLevel (scene, 1.0f, ThemeManager.theme.A1);
	}

	/// <summary>
	/// Whole minutes are truncated. With 2880 allowed minutes, a first session 2880 minutes ago is
	/// still new and one 2881 minutes ago is not.
	/// </summary>
	public bool checkNewUser(){
		DateTime firstSession = Helper.getFirstSession ();

		int totalMinutes = (int) DateTime.Now.Subtract (firstSession).TotalMinutes;
		if (totalMinutes <= settings_newUserMinutes) 
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Unlike the resume check, this compares fractional seconds and looks only at the time of the
	/// last shown ad.
	/// </summary>
	public bool checkAdSeconds()
	{
		if (DateTime.Now.Subtract (AdSystem.previousAdShownTime).TotalSeconds >= settings_adFrequencySeconds) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears the current particles and starts spawning again; if `Canvas/Particles` is missing,
	/// nothing happens.
	/// </summary>
	public void RestartParticles()
	{
		GameObject particles = GameObject.Find ("Canvas/Particles");
		if (particles != null)
		{
			foreach (Transform child in particles.transform) 
			{
				Destroy (child.gameObject);
			}

			StartCoroutine (StartParticles ());
		}
	}

	public IEnumerator showTestAd(int type, string text)
	{
		yield return new WaitForSeconds (1.5f);
		TestAd.type = type;
		testAd.transform.FindChild("text").GetComponent<Text>().text = text;
		instance.OpenPrefab (testAd);
	}

	/// <summary>
	/// Creates the container as Canvas's first child, so it draws behind the other UI, or reuses
	/// the existing one. It then adds one particle per second, 40 in total.
	/// </summary>
	public IEnumerator StartParticles()
	{
		GameObject particles = null;
		if(GameObject.Find("Canvas/Particles") == null)
		{
			particles = new GameObject ("Particles");
			particles.transform.SetParent(GameObject.Find("Canvas").transform, false);
			particles.transform.localPosition = new Vector3(-676,1050,0);
			particles.transform.SetAsFirstSibling ();
		}
		else
		{
			particles = GameObject.Find ("Canvas/Particles");
		}

		for(int i = 0; i < 40; i++)
		{
			yield return new WaitForSeconds (1);
			GameObject _particle = Instantiate (particle, new Vector3 (0, 0, 0), Quaternion.identity);
			_particle.transform.SetParent (particles.transform,false);

		}

	}

}
