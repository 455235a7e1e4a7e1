/*
 * Runs the MakeFifteen scene as a singleton: Awake caches the score and gold labels, and Start
 * sets a 5x5 grid with a minimum connection count of 2, turns on tutorial mode for a first game,
 * then calls InitGame. InitGame (also used by the popup's restart) resets the type weights,
 * boosts, score and move count, increments the saved game count and sets up the board. Clicks
 * reach the board through gridClicked, and the score only rises through updateScore. At the end,
 * the continue methods and GameOver pick between a paid continue, a rewarded-video popup and the
 * game-over popup, which awards gold from the score. Static flags hold state across scene
 * instances.
 */
using System.Collections;

using System;

using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using DG.Tweening;



public class MakeFifteenManager : MonoBehaviour {
	/// <summary>
	/// Awake keeps the first instance and destroys the GameObject of any later one.
	/// </summary>
	public static MakeFifteenManager instance;
	public MakeFifteenBoardManager boardScript;

	public GameObject gameOverPrefab;
	public GameObject rewardedVideoPopup;
	public GameObject bonusMessageObject;
	public GameObject makeFifteenCompletedPopup;
	public GameObject rewardedContinuePopup;
	public int moveCount;
	public int bonusCount;
	public static int sessionCount;
	public static int limit = 13;
	public static bool tutorialMode = false;
	public static bool thunderstormMode = false;
	public static bool rewardedWatched = false;
	public static bool nextMoveHideMessage = false;
	public static bool isGameContinued = false;
	private Text bestScoreTM;
	private Text scoreTM;
	private Text goldText;

	public int score = 0;
	public int bestScore = 0;
	public Boost boost;
	/// <summary>
	/// Lets hideMessage skip its slide-out unless showMessage has shown the panel.
	/// </summary>
	private static bool messageShown = false;

	void Update () {
		// Escape opens the pause popup only when no SettingsPopup(Clone) exists in the scene.
		if (Input.GetKeyDown ( KeyCode.Escape )) {
			GameObject settingsPopup = GameObject.Find ("SettingsPopup(Clone)");
			if (settingsPopup == null) {
				GameObject.Find ("Canvas/CenterGroup/Buttons/PauseButton").GetComponent<PopupOpener> ().OpenPopup ();
			}
		}
	}

	
	void Awake () {
		if (instance == null) { instance = this; } else if (instance != this) { Destroy(gameObject); }
		// The key exists at 0 before Start, which treats 0 as a first game; InitGame then raises
		// it to 1.
		if (!PlayerPrefs.HasKey("Game.makeFifteenGameCount") || PlayerPrefs.GetInt("Game.makeFifteenGameCount") == 0) {
			PlayerPrefs.SetInt("Game.makeFifteenGameCount",0);
		}
		ThemeManager.instance.ApplyActiveTheme ();
		StartCoroutine (Settings.instance.StartParticles());
		bestScoreTM = GameObject.Find ("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text> ();
		scoreTM = GameObject.Find ("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text> ();
		goldText = GameObject.Find ("Canvas/CenterGroup/ScoreGroup/gold").GetComponent<Text> ();
		boost = gameObject.GetComponent<Boost> ();
	}
	
	void Start () {
		if (PlayerPrefs.GetInt("Game.makeFifteenGameCount") == 0) {
			tutorialMode = true;
			// The flag is saved, so a later launch that still finds it at 1 also turns on tutorial
			// mode.
			PlayerPrefs.SetInt("MakeFifteenTutorialMode",1);
			Settings.instance.sendAnalyticsEvent ("MakeFifteen","FirstGameStarted");
		}
		if (PlayerPrefs.GetInt("MakeFifteenTutorialMode") == 1) {
			tutorialMode = true;	
		}
		boardScript = gameObject.GetComponent<MakeFifteenBoardManager> ();
		Settings.gameMode = GameModes.MakeFifteen;
		AdSystem.instance.startBanner();
		// These values are set before InitGame, so the board it sets up is 5x5 with a minimum
		// connection count of 2.
		Settings.columns = 5;
		Settings.rows = 5;
		Settings.minimumConnectionCount = 2;
		InitGame ();
		Settings.instance.sendAnalyticsScreen ("MakeFifteen");
		StartCoroutine (Settings.instance.StartParticles());
	}
	
	
	
	public void OnApplicationPause (bool isPause) {
		if (!isPause) {
			// On resume the banner returns only after 6 seconds; on pause it is hidden at once.
			StartCoroutine(StartBannerAfter(6));
		} else {
			AdSystem.instance.hideBanner ();
		}
		
	}
	
	public IEnumerator StartBannerAfter (float seconds) {
		yield return new WaitForSeconds (seconds);
		AdSystem.instance.startBanner();
	}

	public void updateGoldText () {
		if (goldText != null) {
			goldText.text = GoldManager.count().ToString();
		}
	}
	
	public void InitGame () {
		FacebookManager.instance.LogAchievedLevelEvent("Make13");
		com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN"));
		updateGoldText ();
		// After the first game starts the count is 1, which GameOver, ShowGameOverPopup and
		// checkInterstitialStatus use to spot the first game.
		PlayerPrefs.SetInt("Game.makeFifteenGameCount",PlayerPrefs.GetInt("Game.makeFifteenGameCount")+1);
		Settings.instance.sendAnalyticsEvent ("MakeFifteen","GameStarted");
		if (Settings.isMusicActive) {
			SoundManager.instance.PlayBackgroundMusic();
		}
		// Weights for types 1 to 4 halve at each step from 2048; types 5 to 12 are set to 0.
		Settings.type1PercentageMakeFifteenGame = 2048;
		Settings.type2PercentageMakeFifteenGame = 1024;
		Settings.type3PercentageMakeFifteenGame = 512;
		Settings.type4PercentageMakeFifteenGame = 256;
		Settings.type5PercentageMakeFifteenGame = 0;
		Settings.type6PercentageMakeFifteenGame = 0;
		Settings.type7PercentageMakeFifteenGame = 0;
		Settings.type8PercentageMakeFifteenGame = 0;
		Settings.type9PercentageMakeFifteenGame = 0;
		Settings.type10PercentageMakeFifteenGame = 0;
		Settings.type11PercentageMakeFifteenGame = 0;
		Settings.type12PercentageMakeFifteenGame = 0;

		Boost.activeBoost = BoostType.None;
		instance.boost.SetPassiveAll ();
		GameObject.Find ("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text> ().text = PlayerPrefs.GetInt("Game.bestScoreMakeFifteen").ToString();
		bestScore = PlayerPrefs.GetInt ("Game.bestScoreMakeFifteen");
		GameObject.Find ("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text> ().text = "0";
		Settings.isGameBusy = false;
		score = 0;
		moveCount = 0;
		// Unlike score and moveCount, the static sessionCount is never reset here and counts every
		// InitGame call.
		sessionCount++;
		isGameContinued = false;
		boardScript.setupScene ();
		requestInterstitials ();
	}
	

	
	public void showMessage (string text) {
		messageShown = true;
		bonusMessageObject.transform.FindChild ("Text").GetComponent<Text> ().text = text;
		bonusMessageObject.transform.DOLocalMoveX (0, 0.5f).SetEase(Ease.OutCubic);
	}
	
	public void hideMessage () {
		if (!messageShown) {
			return;
		}
		// The panel leaves to the right and then snaps to x = -2000, so the next showMessage
		// slides in from the left.
		bonusMessageObject.transform.DOLocalMoveX (2000, 0.5f).SetEase(Ease.InCubic).OnComplete(() => { 
			bonusMessageObject.transform.localPosition = new Vector3(-2000,bonusMessageObject.transform.localPosition.y,0); 
			messageShown = false;
		});
	}
	
	public void gridClicked (int x, int y) {
		StartCoroutine (boardScript.checkBoardClick(x,y));
	}
	
	public void ContinueGame () {
		// The Thunderstorm boost button is triggered as if pressed, and nextMoveHideMessage is set
		// alongside the prompt.
		boost.getBoostButton (BoostType.Thunderstorm).OnMouseDown ();
		showMessage(Lang.instance.getKey("click_to_remove"));
		nextMoveHideMessage = true;
	}

	public void ContinueCanceled () {
		StartCoroutine (GameOver ());
	}

	public bool CheckContinueQuestion () {
		// A continue is offered only when the gold total covers the Thunderstorm boost's cost.
		return GoldManager.count () >= instance.boost.getBoostGold (BoostType.Thunderstorm);
	}

	public void ContinueQuestion () {
		SoundManager.instance.PlaySound("gameOverSound");
		rewardedContinuePopup.GetComponent<MakeFifteenRewardedContinuePopup> ().StarText.text = instance.boost.getBoostGold (BoostType.Thunderstorm).ToString ();
		Settings.instance.OpenPrefab (rewardedContinuePopup);
	}
	
	public IEnumerator GameOver () {

		SoundManager.instance.PlaySound("congratulationSound");
		boardScript.shakeBoard();
		yield return new WaitForSeconds(1.5f);
		Settings.nextGiftDate = DateTime.Now.AddMinutes(5);
		// The first game of session 1 always gets the game-over popup; later games get the
		// rewarded-video popup when a video is ready.
		if (PlayerPrefs.GetInt("Game.gameSession") == 1 && PlayerPrefs.GetInt("Game.makeFifteenGameCount") == 1) {
			ShowGameOverPopup ();
		}
		else if (AdSystem.instance.isRewardedVideoReady ()) {
			DisplayRewardedVideoPopup ();
		} else {
			ShowGameOverPopup();
		}
		// The saved board flag, thunderstorm gold and saved score are cleared, and the board flag
		// is written 0 again after 0.6 seconds.
		PlayerPrefs.SetInt ("Game.setupBoardFromStringForMakeFifteen",0);
		PlayerPrefs.SetInt ("Game.MakeFifteenLastThunderstormGold",0);
		PlayerPrefs.SetInt ("Game.makeFifteen_score",0);
		StartCoroutine(setupBoardFromString (0, 0.6f));

		
	}

	public void DisplayRewardedVideoPopup () {
		// When an interstitial is allowed, music stops and the interstitial plays, and the
		// rewarded popup opens one second later; otherwise it opens at once.
		if (checkInterstitialStatus ()) {
			SoundManager.instance.StopBackgroundMusic ();
			AdSystem.instance.showInterstitial ();
			StartCoroutine (showRewardedPopupAfter (1));
		}
		else {
			Settings.instance.OpenPrefab (rewardedVideoPopup);
			
		}
	}
	
	public IEnumerator showRewardedPopupAfter (float seconds) {
		yield return new WaitForSeconds (seconds);
		Settings.instance.OpenPrefab (rewardedVideoPopup);
	}
	
	public void ShowGameOverPopup () {
		Settings.instance.sendAnalyticsEvent ("MakeFifteen","GameOver","score",score);
		Settings.instance.sendAnalyticsEvent ("MakeFifteen","GameOver","moveCount",boardScript.moveCount);
		
		int gold = calculateGold ();
		// The minimum of 10 applies before doubling, so a first game scoring 5 gets 1, then 10,
		// then 20 if doubled.
		if (PlayerPrefs.GetInt ("Game.gameSession") == 1 && PlayerPrefs.GetInt ("Game.makeFifteenGameCount") == 1 && gold < 10) {
			gold = 10;
		}
		Api.instance.saveScore("makeFifteen",score.ToString());
		if (rewardedWatched || PlayerPrefs.GetInt("Game.noAds") == 1) {
			gold *=2;
		}
		GoldManager.increment (gold);
		updateGoldText ();
		gameOverPrefab.transform.FindChild ("BoardGroup/earned/gold").GetComponent<Text> ().text = gold.ToString ();
		gameOverPrefab.transform.FindChild ("BoardGroup/score").GetComponent<Text> ().text = score.ToString ();
		gameOverPrefab.transform.FindChild ("goldGroup/gold").GetComponent<Text> ().text = GoldManager.count ().ToString ();
		int betterThan = getBetterThanPercetage (score);
		if (Settings.settings_betterThan == 1) {
			gameOverPrefab.transform.FindChild ("BetterThan").gameObject.SetActive (true);
			if (Lang.instance.getKey ("better_than") != null) {
				gameOverPrefab.transform.FindChild ("BetterThan/Text").GetComponent<Text> ().text = string.Format(Lang.instance.getKey ("better_than"),(betterThan.ToString()+"%"));
			}
		} else {
			gameOverPrefab.transform.FindChild ("BetterThan").gameObject.SetActive (false);
		}
		// The badge shows only when the daily level is unplayed and more than 4 games have been
		// played.
		if (!LevelsManager.isDailyLevelPlayed () && PlayerPrefs.GetInt ("Game.makeFifteenGameCount") > 4) {
			gameOverPrefab.transform.FindChild ("ModesScene/badge").gameObject.SetActive (true);
		}
		else {
			gameOverPrefab.transform.FindChild ("ModesScene/badge").gameObject.SetActive (false);
		}
		Settings.instance.OpenPrefab (gameOverPrefab);
		SocialAPI.instance.saveScore (score, GameModes.MakeFifteen);
	}
	
	/// <summary>
	/// Maps the final score to a shown percentage: 10 gives 70, 12 and 13 give 99, and any score of
	/// 5 or below, or above 13, gives 1.
	/// </summary>
	public int getBetterThanPercetage (int score) {
		if (score == 13) {
			return 99;
		}  else if (score == 12) {
			return 99;
		} else if (score == 11) {
			return 90;
		} else if (score == 10) {
			return 70;
		} else if (score == 9) {
			return 50;
		} else if (score == 8) {
			return 40;
		} else if (score == 7) {
			return 30;
		} else if (score == 6) {
			return 20;
		} else if (score == 5) {
			return 1;
		}  else {
			return 1;
		}
	}


	/// <summary>
	/// Scores 5 to 12 give 1, 3, 6, 10, 15, 21, 28 and 36 gold, each step one larger than the last;
	/// 13 gives 50 and any other score 0.
	/// </summary>
	public int calculateGold () {
		if (score == 5) {
			return 1;
		} if (score == 6) {
			return 3;
		} if (score == 7) {
			return 6;
		}  if (score == 8) {
			return 10;
		} if (score == 9) {
			return 15;
		} if (score == 10) {
			return 21;
		} if (score == 11) {
			return 28;
		} if (score == 12) {
			return 36;
		} if (score == 13) {
			return 50;
		}
		return 0;
	}
	
	public IEnumerator setupBoardFromString (int value, float second) {
		yield return new WaitForSeconds(second);
		PlayerPrefs.SetInt ("Game.setupBoardFromStringForMakeFifteen",value);
		
	}
	public IEnumerator showMessageAndHide (int bonusCount) {
		// Grows by 1.2x per combo step above 3, truncated: bonusCount 3 gives 500 and 4 gives 600.
		int comboScore = (int)(500f * Mathf.Pow(1.2f, bonusCount-3));
		GameObject scoreText = GameObject.Find("Canvas/CenterGroup/ScoreGroup/scoreAnimation");
		scoreText.GetComponent<Text>().text = "+"+comboScore.ToString();
		bonusMessageObject.transform.FindChild ("Text").GetComponent<Text> ().text = "Combo "+bonusCount.ToString();
		yield return new WaitForSeconds (0.7f);
		bonusMessageObject.transform.DOLocalMoveX (0, 0.5f).SetEase(Ease.OutCubic);
		yield return new WaitForSeconds (1f);
		bonusMessageObject.transform.DOLocalMoveX (2000, 0.5f).SetEase(Ease.InCubic);
		yield return new WaitForSeconds (0.45f);
		scoreText.transform.DOLocalMoveY(-65,0.3f);
		scoreText.GetComponent<Text>().DOColor(new Color32(118,173,175,255),0.3f);
		yield return new WaitForSeconds (0.3f);
		// comboScore is passed as the new total, which updateScore applies only if it beats the
		// current score.
		updateScore (comboScore);
		scoreText.GetComponent<Text>().DOColor(new Color32(118,173,175,0),0.3f);
		yield return new WaitForSeconds (1f);
		bonusMessageObject.transform.localPosition = new Vector3(-2000,bonusMessageObject.transform.localPosition.y,0);
		scoreText.transform.DOLocalMoveY(-165,0.3f);
		
	}

	/// <summary>
	/// Same float, colour fade and score update as the combo animation, with a yellow colour, a
	/// shorter timing and no message panel.
	/// </summary>
	public IEnumerator showBonusScore (int score) {
		yield return new WaitForSeconds (0.1f);
		GameObject scoreText = GameObject.Find ("Canvas/CenterGroup/ScoreGroup/scoreAnimation");
		scoreText.transform.DOLocalMoveY (-65, 0.3f);
		scoreText.GetComponent<Text> ().DOColor (new Color32 (254,206,108,255), 0.3f);
		yield return new WaitForSeconds (0.6f);
		updateScore (score);
		scoreText.GetComponent<Text> ().DOColor (new Color32 (254,206,108,0), 0.6f);
		yield return new WaitForSeconds (0.6f);
		scoreText.transform.DOLocalMoveY (-165, 0.6f);
	}
	
	public void updateScore (int newScore) {
		// Scores never go down: equal or lower values are ignored, and the best score follows and
		// is saved whenever it is reached.
		if (newScore <= score) {
			return;
		}
		int oldScore = score;
		int oldBestScore = bestScore;
		score = newScore;
		if (score >= bestScore) { bestScore = score; }
		StartCoroutine(Settings.instance.incrementText(scoreTM,oldScore,score));
		StartCoroutine(Settings.instance.incrementText(bestScoreTM,oldBestScore,bestScore));
		PlayerPrefs.SetInt("Game.bestScoreMakeFifteen",bestScore);
	}
	
	
	
	public bool checkInterstitialStatus () {
		bool status = false;
		// The first game never gets an interstitial; after that, Settings.checkAdSeconds decides.
		if (PlayerPrefs.GetInt("Game.makeFifteenGameCount") == 1) {
			return false;
		}
		if (Settings.instance.checkAdSeconds()) {
			status = true;
		}
		return status;
	}
	
	
	public void requestInterstitials () {
		// Range with ints excludes the maximum, so the request delay is 5 to 9 seconds.
		int seconds = UnityEngine.Random.Range(5,10);
		StartCoroutine(AdSystem.instance.requestInterstitial(seconds));
	}
}
