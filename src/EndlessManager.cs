/*
 * Runs one endless-mode game on a 6x6 board. Start reads saved PlayerPrefs counters to set the
 * tutorial, thunderstorm and 150-goal flags, configures Settings, then calls InitGame. InitGame
 * resets score, boosts and goals and calls the board's setupScene. During play, grid clicks go to
 * EndlessBoardManager, and points arrive through updateScore, usually at the end of the combo or
 * bonus animations. At the end, GameOver opens either a rewarded-video popup or the game-over
 * popup, which awards gold based on the score. The static instance and static flags are shared
 * with other scripts and keep their values when the scene reloads.
 */
using com.adjust.sdk;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;
using UnityEngine.UI;

public class EndlessManager : MonoBehaviour {
	/// <summary>
	/// Singleton reference assigned in Awake; InitGame and the continue logic read boost through it
	/// rather than through this.
	/// </summary>
	public static EndlessManager instance = null;
	public EndlessBoardManager boardScript;
	public GoalManager goalManager;
	public GameObject gameOverPrefab;
	public GameObject rewardedVideoPopup;
	public GameObject rewardedContinuePopup;
	public GameObject bonusMessageObject;
	public int moveCount;
	public int bonusCount;
	/// <summary>
	/// Incremented once per InitGame call; static, so it counts games across scene reloads for as
	/// long as the process runs.
	/// </summary>
	public static int sessionCount;
	public static bool tutorialMode;
	public static bool thunderstormMode;
	public static bool learn150Mode;
	public static bool rewardedWatched;
	/// <summary>
	/// Set true by ContinueGame once the continue instruction is on screen.
	/// </summary>
	public static bool nextMoveHideMessage = false;
	public static bool isGameContinued = false;

	private Text bestScoreTM;
	private Text scoreTM;
	private Text goldText;
	public int score;
	public int bestScore;
	public Boost boost;
	/// <summary>
	/// Lets hideMessage skip the slide-out unless showMessage put the message on screen; cleared
	/// only when the slide-out tween completes.
	/// </summary>
	private static bool messageShown = false;
	/// <summary>
	/// The back key opens the pause popup through the pause button's PopupOpener, but only when no
	/// settings popup clone exists, so repeated presses don't stack popups.
	/// </summary>
	void Update() {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			GameObject popup = GameObject.Find("SettingsPopup(Clone)");
			if (popup == null) {
				GameObject.Find("Canvas/CenterGroup/Buttons/PauseButton").GetComponent<PopupOpener> ().OpenPopup ();
			}
		}
	}

	/// <summary>
	/// A duplicate destroys its own GameObject, but the rest of Awake still runs for it, because
	/// Destroy takes effect only at the end of the frame.
	/// </summary>
	void Awake() {
		//Check if instance already exists
		if (instance == null)
			//if not, set instance to this
			instance = this;     
		//If instance already exists and it's not this:
		else if (instance != this)
			//Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of an EndlessManager.
			Destroy(gameObject);  
		//this is required to detect new player.
		if (!PlayerPrefs.HasKey ("Game.endlessGameCount") || PlayerPrefs.GetInt ("Game.endlessGameCount") == 0) {
			PlayerPrefs.SetInt ("Game.endlessGameCount", 0);
		}
		// GameObject.Find returns only active objects, so these four animations must be active in
		// the scene when it loads, and are hidden here.
		ThemeManager.instance.ApplyActiveTheme ();
		GameObject.Find ("Canvas/BottomGroup/endlessTutorialText/Animation1").SetActive (false);
		GameObject.Find ("Canvas/BottomGroup/endlessTutorialText/Animation2").SetActive (false);
		GameObject.Find ("Canvas/BottomGroup/endlessTutorialText/Animation3").SetActive (false);
		GameObject.Find ("Canvas/BottomGroup/endlessTutorialText/Animation4").SetActive (false);

		// Cached for updateScore's counting animation; InitGame writes the same texts by looking
		// them up again.
		bestScoreTM = GameObject.Find ("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text> ();
		scoreTM = GameObject.Find ("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text> ();
		goldText = GameObject.Find ("Canvas/CenterGroup/ScoreGroup/gold").GetComponent<Text> ();
		boost = gameObject.GetComponent<Boost> ();
	}

	/// <summary>
	/// Later checks override earlier ones. The first game sets TutorialMode to 1, any stored
	/// TutorialMode from 1 to 3 keeps the tutorial on, and a thunderstorm status above 2 forces
	/// TutorialMode 4 and turns it off. Example: game count 0 with status 3 ends with tutorialMode
	/// false.
	/// </summary>
	void Start() {
		if (PlayerPrefs.GetInt ("Game.endlessGameCount") == 0) {
			tutorialMode = true;
			PlayerPrefs.SetInt ("TutorialMode", 1);
			Settings.instance.sendAnalyticsEvent ("Classic", "FirstGameStarted", null, 0);
		}
		if (PlayerPrefs.GetInt ("TutorialMode") > 0 && PlayerPrefs.GetInt ("TutorialMode") <= 3) {
			tutorialMode = true;
		}
		if (PlayerPrefs.GetInt ("Game.thunderstormModeStatus") > 2) {
			PlayerPrefs.SetInt ("TutorialMode", 4);
			tutorialMode = false;
		}
			
		// Board size and minimum match length must be set before InitGame calls
		// boardScript.setupScene.
		boardScript = GetComponent<EndlessBoardManager> ();
		Settings.gameMode = GameModes.Endless;
		AdSystem.instance.startBanner ();

		Settings.columns = 6;
		Settings.rows = 6; 
		Settings.minimumConnectionCount = 3;

		InitGame ();
		Settings.instance.sendAnalyticsScreen ("Classic");
		StartCoroutine (Settings.instance.StartParticles());
	}

	/// <summary>
	/// On resume the banner restarts after a 6-second delay; on pause it is hidden at once.
	/// </summary>
	public void OnApplicationPause(bool isPause)
	{
		if (!isPause) {
			StartCoroutine (StartBannerAfter(6));
			
		} else {
			AdSystem.instance.hideBanner ();
		}
	}
	public IEnumerator StartBannerAfter(float seconds){
		yield return new WaitForSeconds(seconds);
		AdSystem.instance.startBanner();
	}
	public void updateGoldText(){
		if (goldText != null) {
			goldText.text = GoldManager.count ().ToString ();
		}
	}
	/// <summary>
	/// Increments endlessGameCount, so the first game ever is stored as 1. GameOver,
	/// ShowGameOverPopup and checkInterstitialStatus all test for that value.
	/// </summary>
	public void InitGame(){
		hideMessage ();
		updateGoldText ();
		PlayerPrefs.SetInt ("Game.endlessGameCount", PlayerPrefs.GetInt ("Game.endlessGameCount") + 1);
		Settings.instance.sendAnalyticsEvent ("Classic", "GameStarted", null, 0);
		if (Settings.isMusicActive) {
			SoundManager.instance.PlayBackgroundMusic ();
		}
		// thunderstormMode is set true only when the status is exactly 1; InitGame never sets it
		// back to false.
		if (PlayerPrefs.GetInt ("Game.thunderstormModeStatus") == 1) {
			thunderstormMode = true;
		}
		if (PlayerPrefs.GetInt ("Game.thunderstormModeStatus") >= 1) {
			GameObject.Find ("Canvas/BottomGroup/BoostGroup").SetActive (true);
		} else {
			GameObject.Find ("Canvas/BottomGroup/BoostGroup").SetActive (false);
		}
		// The 150 lesson runs only on the fourth game, counted after the increment above, and only
		// when neither Game.150done nor Game.learned150Mode is 1.
		if (PlayerPrefs.GetInt ("Game.150done") != 1 && PlayerPrefs.GetInt ("Game.learned150Mode") != 1 && PlayerPrefs.GetInt ("Game.endlessGameCount") == 4) {
			learn150Mode = true;
		} else {
			learn150Mode = false;
		}

		if (PlayerPrefs.GetInt ("Game.learned150Mode") == 1 || PlayerPrefs.GetInt ("Game.150done") == 1 ||PlayerPrefs.GetInt ("Game.150doneSpecial") == 1 ) {
			goalManager.StartGoal ();
		}
		Settings.type1PercentageEndlessGame = 0;
		Settings.type2PercentageEndlessGame = 0;
		Settings.type3PercentageEndlessGame = 0;
		Settings.type4PercentageEndlessGame = -100;
		Settings.type5PercentageEndlessGame = -100;
		Boost.activeBoost = BoostType.None;
		// Goes through instance, so the singleton's Boost is the one reset.
		instance.boost.SetPassiveAll ();
		isGameContinued = false;
		// The best score is loaded from PlayerPrefs here, and updateScore writes it back on every
		// score change.
		GameObject.Find ("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text> ().text = PlayerPrefs.GetInt ("Game.bestScoreEndless").ToString ();
		bestScore = PlayerPrefs.GetInt ("Game.bestScoreEndless");
		GameObject.Find ("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text> ().text = "0";
		Settings.isGameBusy = false;
		score = 0;
		moveCount = 0;
		sessionCount ++;
		// Goals are cleared before the board is set up, so updateGoal calls start from an empty
		// state.
		goalManager.Clear();
		boardScript.setupScene();
		requestInterstitials();
		Adjust.trackEvent (new AdjustEvent("ADJUST_EVENT_TOKEN_GAME_STARTED"));

	}
	public void gridClicked(int x, int y){
		StartCoroutine(boardScript.checkBoardClick (x, y));
	}
	/// <summary>
	/// Fires the thunderstorm boost as if its button had been pressed, then shows the tap
	/// instruction.
	/// </summary>
	public void ContinueGame(){
		boost.getBoostButton(BoostType.Thunderstorm).OnMouseDown();
		showMessage (Lang.instance.getKey("click_to_remove"));
		nextMoveHideMessage = true;
	}

	public void ContinueCanceled(){
		StartCoroutine (GameOver ());
	}

	/// <summary>
	/// True only when gold covers the thunderstorm cost, a nonzero continue-question game count is
	/// stored, and the current game count is above it. Example: stored 5 and current 6 gives true;
	/// current 5 gives false.
	/// </summary>
	public bool CheckContinueQuestion(){
		if (GoldManager.count () >= instance.boost.getBoostGold (BoostType.Thunderstorm) && PlayerPrefs.GetInt ("Game.endlessContinueQuestionGameCount") != 0 && (PlayerPrefs.GetInt ("Game.endlessGameCount") > PlayerPrefs.GetInt ("Game.endlessContinueQuestionGameCount"))) {
			return true;
		}
		return false;
	}
	public void ContinueQuestion(){
		SoundManager.instance.PlaySound ("gameOverSound");
		rewardedContinuePopup.GetComponent<EndlessRewardedContinuePopup> ().StarText.text = instance.boost.getBoostGold (BoostType.Thunderstorm).ToString();
		Settings.instance.OpenPrefab (rewardedContinuePopup);
	}
	/// <summary>
	/// Shakes the board and waits 1.5 s, then sets the next gift time five minutes ahead. The first
	/// game of the first session always goes to the game-over popup; later games get the rewarded
	/// popup only if a video is ready. The saved endless board state is then cleared.
	/// </summary>
	public IEnumerator GameOver(){
		SoundManager.instance.PlaySound ("congratulationSound");
		boardScript.shakeBoard ();
		yield return new WaitForSeconds (1.5f);
		Settings.nextGiftDate = DateTime.Now.AddMinutes (5);
		if (PlayerPrefs.GetInt ("Game.gameSession") == 1 && PlayerPrefs.GetInt ("Game.endlessGameCount") == 1) {
			ShowGameOverPopup ();
		} else {
			if (AdSystem.instance.isRewardedVideoReady ()) {
				DisplayRewardedVideoPopup ();
			} else {
				ShowGameOverPopup ();
			}
		}
		PlayerPrefs.SetInt ("Game.setupBoardFromStringForEndless", 00);
		PlayerPrefs.SetInt ("Game.LastThunderstormGold", 0);
		PlayerPrefs.SetInt ("Game.endless_score", 0);
		PlayerPrefs.SetInt ("Game.type4PercentageEndlessGame", -100);
		// Writes the board-setup key a second time, 0.6 s later, through the coroutine below.
		StartCoroutine (setupBoardFromString (00, 0.6f));

	}
	/// <summary>
	/// When an interstitial is allowed, it stops the music, shows the interstitial and opens the
	/// rewarded popup 0.5 s later; otherwise it opens the popup at once.
	/// </summary>
	public void DisplayRewardedVideoPopup(){
		if (checkInterstitialStatus()) {
			SoundManager.instance.StopBackgroundMusic ();
			StartCoroutine (showRewardedPopupAfter (0.5f));
			AdSystem.instance.showInterstitial ();
		} else {
			Settings.instance.OpenPrefab (this.rewardedVideoPopup);
		}
	}
	public IEnumerator showRewardedPopupAfter(float seconds){
		yield return new WaitForSeconds (seconds);
		Settings.instance.OpenPrefab (this.rewardedVideoPopup);
	}
	public void ShowGameOverPopup(){
		Settings.instance.sendAnalyticsEvent ("Classic", "GameOver", "score", score);
		Settings.instance.sendAnalyticsEvent ("Classic", "GameOver", "moveCount", boardScript.moveCount);
		// Gold is computed, raised to 10 on the very first game, then doubled for a watched reward
		// or no-ads. Example: score 800 gives 8, the floor gives 10, and doubling gives 20.
		int earnedGold = calculateGold ();
		if (PlayerPrefs.GetInt ("Game.gameSession") == 1 && PlayerPrefs.GetInt ("Game.endlessGameCount") == 1 && earnedGold < 10) {
			earnedGold = 10;
		} 
		Api.instance.saveScore ("endless", score.ToString (), null);
		Adjust.trackEvent (new AdjustEvent("ADJUST_EVENT_TOKEN_GAME_OVER"));
		if (rewardedWatched || PlayerPrefs.GetInt ("Game.noAds") == 1) {
			earnedGold = earnedGold * 2;
		}
		GoldManager.increment (earnedGold);
		updateGoldText ();

		// The prefab's texts are filled before OpenPrefab shows it.
		gameOverPrefab.transform.FindChild ("BoardGroup/earned/gold").GetComponent<Text> ().text = earnedGold.ToString ();
		gameOverPrefab.transform.FindChild ("BoardGroup/score").GetComponent<Text> ().text = score.ToString ();
		gameOverPrefab.transform.FindChild ("goldGroup/gold").GetComponent<Text> ().text = GoldManager.count ().ToString ();

		// Computed even when the better-than panel ends up hidden.
		int percentage = getBetterThanPercetage (score);
		if (Settings.settings_betterThan == 1) {
			gameOverPrefab.transform.FindChild ("BetterThan").gameObject.SetActive (true);
			if (Lang.instance.getKey ("better_than") != null) {
				gameOverPrefab.transform.FindChild ("BetterThan/Text").GetComponent<Text> ().text = string.Format (Lang.instance.getKey ("better_than"), percentage.ToString () + "%");
			}
		} else {
			gameOverPrefab.transform.FindChild ("BetterThan").gameObject.SetActive (false);

		}
		// The modes badge shows only when the daily level is unplayed and more than four endless
		// games have been started.
		if (!LevelsManager.isDailyLevelPlayed () && PlayerPrefs.GetInt ("Game.endlessGameCount") > 4) {
			gameOverPrefab.transform.FindChild ("ModesScene/badge").gameObject.SetActive (true);
		} else {
			gameOverPrefab.transform.FindChild ("ModesScene/badge").gameObject.SetActive (false);
		}
		Settings.instance.OpenPrefab (gameOverPrefab);
		SocialAPI.instance.saveScore(score, GameModes.Endless);		

	}
	/// <summary>
	/// Uses 15.32 times ln(score) minus 58.932, clamped to 1 to 99. Example: 1000 gives 46.9,
	/// rounded to 47; 100000 gives 117, clamped to 99; 0 gives negative infinity, clamped to 1.
	/// </summary>
	public int getBetterThanPercetage(int score){
		float percentage = (15.32f * Mathf.Log (score)) - 58.932f;
		if (percentage > 99) {
			percentage = 99;

		} else if(percentage < 1){
			percentage = 1;
		}
		return Mathf.RoundToInt(percentage);
	}
	/// <summary>
	/// Three linear bands, rounded up. Examples: 500 gives 5; 3000 gives 10 + 4 = 14; 9000 gives 18
	/// + 4 × 0.75 = 21. The bands meet at 1000 (10) and 5000 (18).
	/// </summary>
	public int calculateGold(){
		float earnedGold = 0;
		if (score > 5000) {
			earnedGold = 18+ ((score - 5000f) / 1000f)* 0.75f;
		} else if (score > 1000) {
			earnedGold = 10+ ((score - 1000f) / 500f)* 1;
		} else {
			earnedGold = (score / 1000f)* 10;
		}
		return (int)Mathf.Ceil(earnedGold);
	}
	/// <summary>
	/// Delays the PlayerPrefs write by the given number of seconds.
	/// </summary>
	public IEnumerator setupBoardFromString(int value, float second){
		yield return new WaitForSeconds (second);
		PlayerPrefs.SetInt ("Game.setupBoardFromStringForEndless", value);
	}
	/// <summary>
	/// Awards calculateGold again only while a rewarded popup clone exists; the popup then handles
	/// its own display.
	/// </summary>
	public void rewardedDisplayed(){
		GameObject popup = GameObject.Find ("RewardedVideoPopup(Clone)");
		if (popup != null) {
			GoldManager.increment (calculateGold ());
			popup.GetComponent<rewardedVideoPopup> ().rewardedDisplayed ();
		}
		
	}

	/// <summary>
	/// Both images cycle through four block colours after a 0.5 s pause, taking 1.7 s in total. The
	/// panel rises to y 30, stays for the given time, then drops to -530.
	/// </summary>
	public IEnumerator showMessageAndHide2(string text, float time){
		Image comboImage = bonusMessageObject.transform.FindChild ("combo_text/text").GetComponent<Image> ();
		Image blockImage = bonusMessageObject.transform.FindChild ("block/background").GetComponent<Image> ();
		Sequence comboSequence = DOTween.Sequence ();
		comboSequence.PrependInterval (0.5f);
		comboSequence.Append (comboImage.DOColor (Settings.block1Color, 0.3f));
		comboSequence.Append (comboImage.DOColor (Settings.block2Color, 0.3f));
		comboSequence.Append (comboImage.DOColor (Settings.block3Color, 0.3f));
		comboSequence.Append (comboImage.DOColor (Settings.block5Color, 0.3f));
		Sequence blockSequence = DOTween.Sequence ();
		blockSequence.PrependInterval (0.5f);
		blockSequence.Append (blockImage.DOColor (Settings.block1Color, 0.3f));
		blockSequence.Append (blockImage.DOColor (Settings.block2Color, 0.3f));
		blockSequence.Append (blockImage.DOColor (Settings.block3Color, 0.3f));
		blockSequence.Append (blockImage.DOColor (Settings.block5Color, 0.3f));
		bonusMessageObject.transform.FindChild ("block/text").GetComponent<Text> ().text = text;
		bonusMessageObject.transform.DOLocalMoveY (30, 0.5f).SetEase(Ease.OutQuint);
		yield return new WaitForSeconds (time);
		bonusMessageObject.transform.DOLocalMoveY (-530, 0.5f).SetEase(Ease.InQuint);
		yield return new WaitForSeconds (0.5f);
	}

	/// <summary>
	/// Slides the panel in to x 0. hideMessage moves it out to x 2000, then snaps it to -2000 so
	/// the next slide-in comes from the left.
	/// </summary>
	public void showMessage(string text){
		messageShown = true;
		bonusMessageObject.transform.FindChild ("Text").GetComponent<Text> ().text = text;
		bonusMessageObject.transform.DOLocalMoveX ( 0, 0.5f).SetEase(Ease.OutCubic);
	}

	public void hideMessage(){
		if (!messageShown) {
			return;
		}
		bonusMessageObject.transform.DOLocalMoveX ( 2000, 0.5f).SetEase(Ease.InCubic).OnComplete (()=>{
			bonusMessageObject.transform.localPosition = new Vector3(-2000, bonusMessageObject.transform.localPosition.y, 0);
			messageShown = false;
		});
	}
	/// <summary>
	/// Combo points are 500 × 1.2^(bonusCount − 3), truncated to int. Example: 3 gives 500, 5 gives
	/// 720, 2 gives 416. The points are added about 2.95 s in, after the banner has slid in, stayed
	/// 1.5 s and slid out.
	/// </summary>
	public IEnumerator showMessageAndHide(int bonusCount){
		int comboScore = (int)(500 * Mathf.Pow (1.2f, bonusCount - 3));
		GameObject scoreText = GameObject.Find ("Canvas/CenterGroup/ScoreGroup/scoreAnimation");
		scoreText.GetComponent<Text> ().text = "+" + comboScore.ToString ();
		bonusMessageObject.transform.FindChild ("Text").GetComponent<Text> ().text = "Combo " + bonusCount;
		yield return new WaitForSeconds (0.7f);
		bonusMessageObject.transform.DOLocalMoveX (0, 0.5f).SetEase(Ease.OutCubic);
		yield return new WaitForSeconds (1.5f);
		bonusMessageObject.transform.DOLocalMoveX ( 2000, 0.5f).SetEase(Ease.InCubic);
		yield return new WaitForSeconds (0.45f);
		scoreText.transform.DOLocalMoveY (-65, 0.3f);
		scoreText.GetComponent<Text> ().DOColor (new Color32 (118, 173, 175, 255), 0.3f);
		yield return new WaitForSeconds (0.3f);
		updateScore (comboScore);
		scoreText.GetComponent<Text> ().DOColor (new Color32 (118, 173, 175, 0), 0.3f);
		yield return new WaitForSeconds (1f);
		// Snaps the panel back to the left and lowers the score label to its resting y of -165.
		bonusMessageObject.transform.localPosition = new Vector3 ( -2000, bonusMessageObject.transform.localPosition.y, 0);
		scoreText.transform.DOLocalMoveY (-165, 0.3f);
	}
	/// <summary>
	/// Same rise-and-fade pattern as the combo, in the gold colour; the score is added 0.7 s after
	/// the call.
	/// </summary>
	public IEnumerator showBonusScore(int score){
		yield return new WaitForSeconds (0.1f);
		GameObject scoreText = GameObject.Find ("Canvas/CenterGroup/ScoreGroup/scoreAnimation");
		scoreText.transform.DOLocalMoveY (-65, 0.3f);
		scoreText.GetComponent<Text> ().DOColor (new Color32 (254, 206, 108, 255), 0.3f);
		yield return new WaitForSeconds (0.6f);
		updateScore (score);
		scoreText.GetComponent<Text> ().DOColor (new Color32 (254, 206, 108, 0), 0.6f);
		yield return new WaitForSeconds (0.6f);
		scoreText.transform.DOLocalMoveY (-165, 0.6f);
	}
	/// <summary>
	/// Adds a delta, not a total. The best score only rises, and both counters animate from their
	/// old values. Every call saves the best score and re-requests each achievement whose threshold
	/// the score has reached.
	/// </summary>
	public void updateScore(int newScore){
		int oldScore = score;
		int oldBestScore = bestScore;
		score += newScore;
		if (score >= bestScore) {
			bestScore = score;
		}
		StartCoroutine (Settings.instance.incrementText (scoreTM, oldScore, score, 0));
		StartCoroutine (Settings.instance.incrementText (bestScoreTM, oldBestScore, bestScore, 0));
		goalManager.updateGoal(score);
		PlayerPrefs.SetInt ("Game.bestScoreEndless", bestScore);
		if (score >= 10000) {
			SocialAPI.instance.unlockAchievement (Achievement.score10000);
		}
		if (score >= 50000) {
			SocialAPI.instance.unlockAchievement (Achievement.score50000);
		}
		if (score >= 100000) {
			SocialAPI.instance.unlockAchievement (Achievement.score100000);
		}
	}
	/// <summary>
	/// Always false on the first game; after that Settings.checkAdSeconds decides.
	/// </summary>
	public bool checkInterstitialStatus(){
		bool isValid = false;
		if (PlayerPrefs.GetInt ("Game.endlessGameCount") == 1) {
			return false;
		}
		if (Settings.instance.checkAdSeconds()) {
			isValid = true;
		}
		return isValid;
	}
	public void requestInterstitials(){
		// Random.Range with ints excludes the maximum, so the delay is 5 to 9.
		int time = UnityEngine.Random.Range (5, 10);
		StartCoroutine (AdSystem.instance.requestInterstitial (time));
	}
	/// <summary>
	/// Fades all four logo letters back to light grey over 0.6 s.
	/// </summary>
	public void resetLogoColor(){
		Color32 color = new Color32 (230, 230, 230, 255);
		GameObject.Find ("Canvas/CenterGroup/Logo/letters/l1").GetComponent<Image> ().DOColor (color, 0.6f);
		GameObject.Find ("Canvas/CenterGroup/Logo/letters/l2").GetComponent<Image> ().DOColor (color, 0.6f);
		GameObject.Find ("Canvas/CenterGroup/Logo/letters/l3").GetComponent<Image> ().DOColor (color, 0.6f);
		GameObject.Find ("Canvas/CenterGroup/Logo/letters/l4").GetComponent<Image> ().DOColor (color, 0.6f);
	}
}
