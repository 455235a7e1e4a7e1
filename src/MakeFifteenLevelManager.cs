/*
 * Runs one round of the goal-based levels mode on a 5–8 by 5–8 board, as a singleton that other
 * scripts reach through instance. Awake claims the singleton and caches the score, best and gold
 * texts; Start sets the mode flags and calls InitGame, which copies the active level, resets score
 * and moves, and builds the goal bar, board placement and boosts before boardScript.setupScene.
 * Retry and next level both go back through InitGame. The public end-of-round, scoring and message
 * methods update the shared gold, the PlayerPrefs records and the popups, and
 * checkInterstitialStatus decides when an interstitial is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MakeFifteenLevelManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake by the first manager; other scripts call through it.
	/// </summary>
	public static MakeFifteenLevelManager instance;
	public MakeFifteenLevelBoardManager boardScript;
	public GameObject levelPassedPrefab;
	public GameObject levelBlockGrid;
	public GameObject levelBlock;
	public GameObject gameOverPrefab;
	public GameObject rewardedVideoPopup;
	public GameObject bonusMessageObject;
	public GameObject rewardedContinuePopup;
	public int score;
	public int moveCount;
	public int bonusCount;
	public int bestScore;
	public MakeFifteenLevel currentLevel;
	public int level;
	/// <summary>
	/// Static, so it survives scene reloads; InitGame adds one per game, retries included.
	/// </summary>
	public static int sessionCount = 0;
	/// <summary>
	/// When set, ShowGameOverPopup doubles the gold earned.
	/// </summary>
	public static bool rewardedWatched = false;
	public bool videoAdClicked = false;
	public static bool nextMoveHideMessage = false;
	public static int limit = 13;
	public Boost boost;

	private Text bestScoreTM;
	private Text scoreTM;
	private Text goldText;

	/// <summary>
	/// Static guard so hideMessage only slides out a message that showMessage slid in.
	/// </summary>
	static bool messageShown = false;

	void Update()
	{
		// Escape opens the pause popup unless a settings popup clone is already open.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GameObject settingsPopup = GameObject.Find("SettingsPopup(Clone)");
			if (settingsPopup == null)
			{
				GameObject.Find("Canvas/CenterGroup/Buttons/PauseButton").GetComponent<PopupOpener>().OpenPopup(); 	
			}
		}
	}

	void Awake()
	{
		//Check if instance already exists
		if (instance == null) {
			//if not, set instance to this
			instance = this;
		} 
		else if (instance != this) {
			// A second manager removes its own GameObject and leaves instance pointing at the
			// first.
			Destroy (gameObject);
		}

		// Creates the game counter at 0 if absent; an existing 0 is just rewritten.
		if(!PlayerPrefs.HasKey("Game.makeFifteenLevelGameCount") || PlayerPrefs.GetInt("Game.makeFifteenLevelGameCount") == 0)
		{
			PlayerPrefs.SetInt("Game.makeFifteenLevelGameCount", 0);
		}

		ThemeManager.instance.ApplyActiveTheme ();
		StartCoroutine (Settings.instance.StartParticles ());
		// These cached texts are used by updateScore and updateGoldText, so they must be found
		// before any scoring happens.
		levelBlockGrid = GameObject.Find ("Canvas/CenterGroup/levelBar/blockGrid");
		bestScoreTM = GameObject.Find("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text>();
		scoreTM = GameObject.Find("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text>();
		goldText = GameObject.Find("Canvas/CenterGroup/ScoreGroup/gold").GetComponent<Text>();
		boost = this.gameObject.GetComponent<Boost> ();
	}

	// Use this for initialization
	void Start()
	{
		// InitGame increments the counter, so 0 here means no game of this mode has started yet.
		if(PlayerPrefs.GetInt("Game.makeFifteenLevelGameCount") == 0)
		{
			Settings.instance.sendAnalyticsEvent("MakeFifteenLevel", "FirstGameStarted", null, 0);
		}
		boardScript = GetComponent<MakeFifteenLevelBoardManager> ();
		Settings.gameMode = GameModes.MakeFifteenLevel;
		// This mode has no time levels; the flag may still be set by a time level played before.
		LevelsManager.isTimeMod = false;
		currentLevel = MakeFifteenLevelsManager.activeLevel;

		AdSystem.instance.startBanner();

		// Defaults only; prepareLevelBoard overwrites columns and rows with the level's own size.
		Settings.columns = 5;
		Settings.rows = 5;
		Settings.minimumConnectionCount = 2;
		InitGame ();
		Settings.instance.sendAnalyticsScreen ("MakeFifteenLevel");

	}

	public void OnApplicationPause(bool isPause)
	{
		// On pause the banner is hidden; on resume it comes back after a 6-second wait.
		if(isPause == false)
		{
			StartCoroutine(StartBannerAfter(6.0f));
		}
		else
		{
			AdSystem.instance.hideBanner();
		}
	}

	public IEnumerator StartBannerAfter(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		AdSystem.instance.startBanner();
	}

	public void updateGoldText(){
		if (goldText != null) {
			goldText.text = GoldManager.count ().ToString ();
		}
	}


	public void InitGame()
	{
		// Each game plays on its own copy of the stored level, so extra moves bought in one game
		// do not carry over to a retry or a later play.
		currentLevel = MakeFifteenLevelsManager.activeLevel = MakeFifteenLevelsManager.getLevel(currentLevel.level).copy();
		updateGoldText ();

		// Counted on every InitGame, so checkInterstitialStatus and ShowGameOverPopup can treat a
		// value of 1 as the very first game.
		PlayerPrefs.SetInt("Game.makeFifteenLevelGameCount", PlayerPrefs.GetInt("Game.makeFifteenLevelGameCount") + 1);
		Settings.instance.sendAnalyticsEvent("MakeFifteenLevel", "GameStarted", null, 0);
		if(Settings.isMusicActive)
		{
			SoundManager.instance.PlayBackgroundMusic();
		}
			
		// Only types 1 to 3 get non-zero values; every other type is zeroed each game.
		Settings.type1PercentageMakeFifteenGame = 2048;
		Settings.type2PercentageMakeFifteenGame = 1024;
		Settings.type3PercentageMakeFifteenGame = 512;
		Settings.type4PercentageMakeFifteenGame = 0;
		Settings.type5PercentageMakeFifteenGame = 0;
		Settings.type6PercentageMakeFifteenGame = 0;
		Settings.type7PercentageMakeFifteenGame = 0;
		Settings.type8PercentageMakeFifteenGame = 0;
		Settings.type9PercentageMakeFifteenGame = 0;
		Settings.type10PercentageMakeFifteenGame = 0;
		Settings.type11PercentageMakeFifteenGame = 0;
		Settings.type12PercentageMakeFifteenGame = 0;

		// Clears any boost chosen in the previous game before the boost buttons are set passive.
		Boost.activeBoost = BoostType.None;
		instance.boost.SetPassiveAll ();

		GameObject.Find("Canvas/CenterGroup/levelBar/levelText").GetComponent<Text>().text =
			string.Format(Lang.instance.getKey("level_current_level"),currentLevel.level);
		GameObject.Find("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text>().text = PlayerPrefs.GetInt("Game.bestScoreMakeFifteenLevel").ToString();
		// Loaded so updateScore compares new scores against the stored best.
		bestScore = PlayerPrefs.GetInt("Game.bestScoreMakeFifteenLevel");

		GameObject.Find("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text>().text = "0";

		Settings.isGameBusy = false;
		score = 0;
		moveCount = 0;
		MakeFifteenLevelManager.sessionCount += 1;
		// prepareLevelBoard copies the level's size into Settings.columns and Settings.rows before
		// setupScene runs.
		prepareLevelBar ();
		prepareLevelBoard ();
		prepareBoosts ();
		boardScript.setupScene();
		requestInterstitials ();

	}

	public void prepareLevelBoard ()
	{
		// Board scale follows the larger side: 5 → 1.35, 6 → 1.13, 7 → 1.0, 8 → 0.87; any other
		// size keeps 1.13 and the -630, -610 offset.
		float scale_x = 1.13f;
		float scale_y = 1.13f;
		float positionX = -630;
		float positionY = -610;

		int greater = Mathf.Max(currentLevel.columns, currentLevel.rows);
		Settings.columns = currentLevel.columns;
		Settings.rows = currentLevel.rows;

		if (greater == 5)
			scale_x = scale_y = 1.35f;
		if (greater == 6)
			scale_x = scale_y = 1.13f;
		if (greater == 7)
			scale_x = scale_y = 1.0f;
		if (greater == 8)
			scale_x = scale_y = 0.87f;

		// Offsets are chosen by the exact rows × columns pair; for example 6 rows by 8 columns
		// scales by 0.87 and moves to -630, -450.
		if (currentLevel.rows == 5 && currentLevel.columns == 5) {
			positionX = -630;
			positionY = -610;
		}
		if (currentLevel.rows == 5 && currentLevel.columns == 6) {
			positionX = -630;
			positionY = -500;
		}
		if (currentLevel.rows == 5 && currentLevel.columns == 7) {
			positionX = -630;
			positionY = -440;
		}
		if (currentLevel.rows == 5 && currentLevel.columns == 8) {
			positionX = -615;
			positionY = -390;
		}
		if (currentLevel.rows == 6 && currentLevel.columns == 5) {
			positionX = -530;
			positionY = -610;
		}
		if (currentLevel.rows == 6 && currentLevel.columns == 6) {
			positionX = -630;
			positionY = -610;
		}
		if (currentLevel.rows == 6 && currentLevel.columns == 7) {
			positionX = -630;
			positionY = -520;
		}
		if (currentLevel.rows == 6 && currentLevel.columns == 8) {
			positionX = -630;
			positionY = -450;
		}
		if (currentLevel.rows == 7 && currentLevel.columns == 5) {
			positionX = -490;
			positionY = -610;
		}
		if (currentLevel.rows == 7 && currentLevel.columns == 6) {
			positionX = -550;
			positionY = -610;
		}

		if (currentLevel.rows == 7 && currentLevel.columns == 7) {
			positionX = -630;
			positionY = -610;
		}
		if (currentLevel.rows == 7 && currentLevel.columns == 8) {
			positionX = -630;
			positionY = -530;
		}
		if (currentLevel.rows == 8 && currentLevel.columns == 5) {
			positionX = -410;
			positionY = -610;
		}
		if (currentLevel.rows == 8 && currentLevel.columns == 6) {
			positionX = -500;
			positionY = -610;
		}
		if (currentLevel.rows == 8 && currentLevel.columns == 7) {
			positionX = -570;
			positionY = -610;
		}
		if (currentLevel.rows == 8 && currentLevel.columns == 8) {
			positionX = -630;
			positionY = -610;
		}

		// Both changes tween over 0.1 s instead of jumping.
		GameObject.Find("Canvas/CenterGroup/Board").transform.DOScale (new Vector3 (scale_x, scale_y, 1), 0.1f);
		GameObject.Find ("Canvas/CenterGroup/Board").transform.DOLocalMove (new Vector3 (positionX, positionY, 0), 0.1f);
	}

	public void prepareLevelBar()
	{
		// Old goal blocks are destroyed first so a retry or next level does not stack them.
		clearLevelBar ();
		putLevelBlock (1, currentLevel.goal1);
		putLevelBlock (2, currentLevel.goal2);
		putLevelBlock (3, currentLevel.goal3);
		putLevelBlock (4, currentLevel.goal4);
		putLevelBlock (5, currentLevel.goal5);
		// The move counter is shown only for levels with a move limit above 0.
		if (currentLevel.moveLimit > 0) {
			GameObject.Find ("Canvas/CenterGroup/levelBar/moveGroup").gameObject.SetActive (true);
			GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount").GetComponent<Text>().text = currentLevel.moveLimit.ToString();
		}
	}

	public void prepareBoosts()
	{
		boost.setBoostGold (BoostType.Thunderstorm,15);
		boost.setBoostGold (BoostType.Move,15);

		boost.setMoveBoostText("+3");
	}

	/// <summary>
	/// Outside time mode the bought moves raise the level copy's limit; in time mode it adds a flat
	/// 5 seconds to boardScript.timeLeft whatever move is.
	/// </summary>
	public void addMove(int move)
	{
		if (!LevelsManager.isTimeMod) {
			currentLevel.moveLimit += move;
			updateMoveCount ();
		} else {
			boardScript.timeLeft += 5;
			setMoveCount (boardScript.timeLeft);
		}
	}

	public void updateMoveCount()
	{
		if (currentLevel.moveLimit > 0) {
			// Shows moves left, e.g. limit 20 after 7 moves shows 13.
			setMoveCount (currentLevel.moveLimit - boardScript.moveCount);
		}
	}

	public void setMoveCount(int moveCount)
	{
		// Negative counts are not written, so the text stops at its last value.
		if (moveCount >= 0) {
			GameObject.Find ("Canvas/CenterGroup/levelBar/moveGroup/moveCount").GetComponent<Text> ().text = moveCount.ToString ();
		}
	}

	public void putLevelBlock (int goal, int type)
	{
		// A goal type of 0 or less means the slot has no goal and no block is made.
		if (type > 0) {
			var levelBlockClone = Instantiate (levelBlock, new Vector3 (0, 0, 0), Quaternion.identity);
			levelBlockClone.transform.FindChild ("Text").GetComponent<Text> ().text = type.ToString ();
			levelBlockClone.tag = "M" + type;
			ThemeManager.instance.ApplyTheme (levelBlockClone, ThemeManager.instance.GetTheme (ThemeManager.instance.getActiveTheme ()), false);
			// Named by slot so blockReachAnimation can find it; tagged "M" plus its type.
			levelBlockClone.name = "goal" + goal;
			levelBlockClone.transform.SetParent (levelBlockGrid.transform, false);	
		}
	}

	public void clearLevelBar()
	{
		foreach (Transform child in levelBlockGrid.transform) 
		{
			GameObject.Destroy (child.gameObject); 
		}
	}


	public void blockReachAnimation(int goal)
	{
		// Finds the block by the "goal" + slot name from putLevelBlock, then spins it once and
		// fades its text and colour over 0.6 s.
		var target = levelBlockGrid.transform.FindChild ("goal" + goal).gameObject;
		SoundManager.instance.PlaySound ("magicSound");
		target.transform.DORotate (new Vector3 (0, 0, 360), 0.6f, RotateMode.FastBeyond360);
		target.GetComponentInChildren<Text>().DOColor(new Color32(50,50,50,152), 0.6f);
		target.GetComponent<Image>().DOColor(ThemeManager.theme.A1, 0.6f);
	}

	public void showMessage(string text)
	{
		messageShown = true;
		bonusMessageObject.transform.FindChild ("Text").GetComponent<Text> ().text = text;
		// Slides the message to x 0 from wherever it waits.
		bonusMessageObject.transform.DOLocalMoveX (0, 0.5f).SetEase(Ease.OutCubic);
	}

	public void hideMessage()
	{
		if (!messageShown)
			return;
		// Slides out to x 2000, then snaps to x -2000 so the next showMessage slides in from the
		// left; the flag clears only when the tween completes.
		bonusMessageObject.transform.DOLocalMoveX(2000, 0.5f).SetEase(Ease.InCubic).OnComplete(delegate{
			bonusMessageObject.transform.localPosition = new Vector3(-2000 , bonusMessageObject.transform.localPosition.y, 0);
			messageShown = false;
		});
	}

	public void gridClicked(int x, int y)
    {
      	// Runs the board's click handling as a coroutine on this manager.
      	StartCoroutine(boardScript.checkBoardClick(x, y));
    }

    public void GameOver()
    {     
		SoundManager.instance.PlaySound ("gameOverSound");
		// Pushes the next gift time 5 minutes past now.
		Settings.nextGiftDate = System.DateTime.Now.AddMinutes (5);
		gameOverPrefab.transform.FindChild ("levelText").GetComponent<Text> ().text = string.Format (Lang.instance.getKey ("level_current_level"), currentLevel.level);

		// The video offer on the popup is shown only when a rewarded video is ready.
		if(AdSystem.instance.isRewardedVideoReady())
		{
			gameOverPrefab.transform.FindChild ("videoAds").gameObject.SetActive (true);
		}
		else
		{
			gameOverPrefab.transform.FindChild ("videoAds").gameObject.SetActive (false);
		}


		Settings.instance.OpenPrefab (gameOverPrefab);
		//Ad System
		if (checkInterstitialStatus())
		{
			SoundManager.instance.StopBackgroundMusic();
			AdSystem.instance.showInterstitial();
		}
    }

	public void LevelSuccess()
	{
		SoundManager.instance.PlaySound ("bonusAnimation");

		int finishedLevel = MakeFifteenLevelsManager.getFinishedLevel ();
		// Progress and stars are stored only when they improve on the saved values, so replaying a
		// level never lowers them.
		if (currentLevel.level > finishedLevel) {
			MakeFifteenLevelsManager.setFinishedLevel (currentLevel.level);
		}

		int star = calculateLevelStar();
		int finishedLevelStar = MakeFifteenLevelsManager.getFinishedLevelStar(currentLevel.level);
		if (star > finishedLevelStar) {
			MakeFifteenLevelsManager.setFinishedLevelStar (currentLevel.level, star);
		}

		// Gold for a passed level equals its star count, 1 to 3.
		GoldManager.increment (star);
		updateGoldText ();

		levelPassedPrefab.GetComponent<MakeFifteenLevelPassedController> ().SetStar (star);
		levelPassedPrefab.transform.FindChild ("Text").GetComponent<Text> ().text = string.Format (Lang.instance.getKey ("level_current_level"), currentLevel.level);
		levelPassedPrefab.transform.FindChild ("gold_row/gold").GetComponent<Text> ().text = star.ToString ();
		Settings.instance.OpenPrefab (levelPassedPrefab);
		if (checkInterstitialStatus())
		{
			SoundManager.instance.StopBackgroundMusic();
			AdSystem.instance.showInterstitial();
		}

       
	}
		

	public int calculateLevelStar()
	{
		// Rate is the share of the move limit left. With limit 20: 19 moves gives 0.05 → 1 star,
		// 17 gives 0.15 → 2, and 10 gives 0.5 → 3. A level with no move limit (0) keeps them all.
		float rate = MakeFifteenLevelsManager.activeLevel.moveLimit > 0 ? 1 - (float) boardScript.moveCount / (float) MakeFifteenLevelsManager.activeLevel.moveLimit : 1;

		int star = 0;

		// Using more moves than the limit makes rate negative, which still gives 1 star.
		if (rate <= 0.1f)
			star = 1;
		else if (rate <= 0.2f)
			star = 2;
		else
			star = 3;

		return star;
	}
		

	public void nextLevelClicked()
	{
		int nextLevel = currentLevel.level + 1;
		// After the last level a message shows and the scene changes to "Mods" after 2 s.
		if (nextLevel > MakeFifteenLevelsManager.levels.Count) {
			Message.instance.Show (Lang.instance.getKey ("finished_all_level"), MessageType.Info);
			StartCoroutine (Settings.instance.TransitionAfter (2f, "Mods"));
		} else {
			currentLevel = MakeFifteenLevelsManager.getLevel (nextLevel);
			MakeFifteenLevelsManager.activeLevel = currentLevel;
			// InitGame fetches this level again by number and plays on a copy of it.
			InitGame ();	
		}
	}

	public void retryLevelClicked()
	{
		InitGame ();
	}
		
	public void DisplayRewardedVideoPopup()
	{
		// When an interstitial is due, the rewarded popup opens 1 s after it starts instead of at
		// once.
		if (checkInterstitialStatus()) {
			SoundManager.instance.StopBackgroundMusic();
			AdSystem.instance.showInterstitial();
			StartCoroutine(showRewardedPopupAfter(1));
		} else {
			Settings.instance.OpenPrefab (rewardedVideoPopup);
		}
	}

	public IEnumerator showRewardedPopupAfter(float seconds)
	{
		yield return new WaitForSeconds (seconds);
		Settings.instance.OpenPrefab (rewardedVideoPopup);
	}

	public void ShowGameOverPopup()
	{
		Settings.instance.sendAnalyticsEvent ("MakeFifteen", "GameOver" , "score", score);
		Settings.instance.sendAnalyticsEvent ("MakeFifteen", "GameOver" , "moveCount" , boardScript.moveCount);

		int gold = calculateGold ();
		// On the first game of the first session the gold is raised to at least 10.
		if (PlayerPrefs.GetInt ("Game.gameSession") == 1 && PlayerPrefs.GetInt ("Game.makeFifteenLevelGameCount") == 1 && gold < 10) {
			gold = 10;
		}

		// E.g. score 3000 gives 14 gold, doubled to 28 after a rewarded video or with ads removed.
		if(rewardedWatched || PlayerPrefs.GetInt("Game.noAds") == 1)
		{
			gold *= 2;
		}

		GoldManager.increment (gold);
		updateGoldText ();
		gameOverPrefab.transform.FindChild ("BoardGroup/earned/gold").GetComponent<Text> ().text = gold.ToString ();
		gameOverPrefab.transform.FindChild ("BoardGroup/score").GetComponent<Text> ().text = score.ToString ();
		gameOverPrefab.transform.FindChild ("goldGroup/gold").GetComponent<Text> ().text = GoldManager.count().ToString ();

		int percentage = getBetterThanPercetage (score);
		if (Settings.settings_betterThan == 1) {
			gameOverPrefab.transform.FindChild ("BetterThan").gameObject.SetActive (true);
			if (Lang.instance.getKey ("better_than") != null) {
				gameOverPrefab.transform.FindChild ("BetterThan/Text").GetComponent<Text> ().text = string.Format (Lang.instance.getKey ("better_than"), percentage.ToString () + "%");
			}
		} else {
			gameOverPrefab.transform.FindChild ("BetterThan").gameObject.SetActive (false);
		}
        
        // The badge is shown only when the daily level is unplayed and more than 4 games of this
        // mode have started.
        if (!LevelsManager.isDailyLevelPlayed() && PlayerPrefs.GetInt("Game.makeFifteenLevelGameCount") > 4)
        {
            gameOverPrefab.transform.FindChild("ModesScene/badge").gameObject.SetActive(true);
        }
        else
        {
            gameOverPrefab.transform.FindChild("ModesScene/badge").gameObject.SetActive(false);
        }

		Settings.instance.OpenPrefab (gameOverPrefab);
		SocialAPI.instance.saveScore(score, GameModes.MakeFifteenLevel);
	}

	public int getBetterThanPercetage(int score){
		// For score 1000: 26.53 × ln 1000 (6.908) − 114.7 ≈ 68.6 → 69; a score of 0 gives minus
		// infinity and is held at 1.
		float percentage = 26.53f * Mathf.Log(score) - 114.7f;
		if(percentage>99) percentage = 99;
		if(percentage<1) percentage = 1;
		return Mathf.RoundToInt(percentage);
	}

	/// <summary>
	/// Gold rises in three linear pieces that meet at 1000 (10 gold) and 5000 (18 gold); e.g. 500 →
	/// 5, 1250 → 10.5 → 11, 9000 → 18 + 4 × 0.75 = 21. The result is rounded up.
	/// </summary>
	public int calculateGold()
	{
		float gold = 0f;
		if(score > 5000){
		    gold = 18f + (score - 5000f)/1000f * 0.75f;
		}
		else if(score > 1000){
			gold = 10f + (score - 1000f)/500f * 1f;
		}
		else
		{
			gold = (score/1000f) * 10;
		}
		return Mathf.CeilToInt (gold);
	}

	public IEnumerator setupBoardFromString(int value, float second)
	{
		yield return new WaitForSeconds (second);
		// Writes the value to this PlayerPrefs key only after the delay has passed.
		PlayerPrefs.SetInt ("Game.setupBoardFromStringForMakeFifteen", value);
	}

    public IEnumerator showMessageAndHide(int bonusCount)
    {
		// Combo bonus grows by 1.2 per step from 500 at combo 3; combo 4 gives 600.
		int comboScore =  (int)(500 * Mathf.Pow(1.2f, bonusCount- 3));
        {
			GameObject scoreText = GameObject.Find ("Canvas/CenterGroup/ScoreGroup/scoreAnimation");
			scoreText.GetComponent<Text> ().text = "+" + comboScore;

			bonusMessageObject.transform.FindChild ("Text").GetComponent<Text> ().text = "Combo " +bonusCount;
			// Timing: wait 0.7 s, slide the combo message in, hold 1 s, slide it out, then float
			// the score text up, add the bonus and fade it out.
			yield return new WaitForSeconds(0.7f);
			bonusMessageObject.transform.DOLocalMoveX (0, 0.5f).SetEase(Ease.OutCubic);
			yield return new WaitForSeconds(1.0f);
			bonusMessageObject.transform.DOLocalMoveX(2000, 0.5f).SetEase(Ease.InCubic);
			yield return new WaitForSeconds(0.45f);

			//show score
			scoreText.transform.DOLocalMoveY (-65, 0.3f);
			scoreText.GetComponent<Text>().DOColor(new Color32(118, 173, 175, 255), 0.3f);
			yield return new WaitForSeconds(0.3f);
			updateScore(comboScore);
			scoreText.GetComponent<Text>().DOColor(new Color32(118, 173, 175, 0), 0.3f);
			yield return new WaitForSeconds(1.0f);
			// Puts the message back at x -2000 for the next slide-in.
			bonusMessageObject.transform.localPosition = new Vector3(-2000, bonusMessageObject.transform.localPosition.y, 0);
			scoreText.transform.DOLocalMoveY (-165, 0.3f);
		}
    }


	/// <summary>
	/// The score parameter shadows the field; it is only the amount passed to updateScore.
	/// </summary>
	public IEnumerator showBonusScore(int score)
	{
		yield return new WaitForSeconds (0.1f);
		GameObject scoreText = GameObject.Find ("Canvas/CenterGroup/ScoreGroup/scoreAnimation");
		scoreText.transform.DOLocalMoveY (-65, 0.3f);
		scoreText.GetComponent<Text>().DOColor(new Color32(254, 206, 108, 255), 0.3f);

		yield return new WaitForSeconds(0.6f);
		updateScore(score);
		scoreText.GetComponent<Text>().DOColor(new Color32(254,206,108, 0), 0.6f);
		yield return new WaitForSeconds(0.6f);
		//score close
		scoreText.transform.DOLocalMoveY (-165, 0.6f);
	}

	public void updateScore(int newScore)
	{
		int oldScore = score;
		int oldBestScore = bestScore;
		score += newScore;
		// Best follows the score as soon as it is reached, so both texts animate from their old
		// values.
		if(score >= bestScore){
			bestScore = score;
		}
		StartCoroutine(Settings.instance.incrementText(scoreTM, oldScore, score, 0));
		StartCoroutine(Settings.instance.incrementText(bestScoreTM, oldBestScore, bestScore, 0));

		// The best score is saved on every call, whether it changed or not.
		PlayerPrefs.SetInt("Game.bestScoreMakeFifteenLevel", bestScore);
	}

	public bool checkInterstitialStatus()
    {
        bool ad = false;
		// No interstitial during the very first game of this mode; later ones depend on
		// Settings.checkAdSeconds.
		if(PlayerPrefs.GetInt("Game.makeFifteenLevelGameCount") == 1)
		{
			return false;
		}
        if (Settings.instance.checkAdSeconds())
        {
            ad = true;
        }
        return ad;
    }

	public void requestInterstitials()
	{
		// The integer Range excludes its max, so the delay is 5 to 9 seconds.
		int seconds = UnityEngine.Random.Range (5, 10);
        StartCoroutine (AdSystem.instance.requestInterstitial(seconds));
	}
}
