/*
 * Singleton controller for classic mode. Start fixes an 8x8 board with a minimum group of 3 in
 * static Settings, then InitGame resets the UI, counters and per-type percentages and has
 * ClasicBoardManager set up the scene. Board clicks are forwarded to the board script as
 * coroutines. updateScore and GameOver are the public entry points for score changes and the end
 * of a game. After GameOver, a rewarded video either grants a bonus and resumes play or, once
 * closed, starts a fresh game.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class ClasicManager : MonoBehaviour
{
	public static bool reachedFirstCheckpoint = true;
	public static ClasicManager instance;
	public ClasicBoardManager boardScript;
	public GameObject gameOverPrefab;
	public int moveCount;
	public int bonusCount;
	public static int sessionCount;
	public static bool tutorialMode = false;
	private bool videoAdClicked = false;

	private Text bestScoreTM;
	private Text scoreTM;
	public int score;
	public int bestScore;

	void Awake()
	{
		if (instance == null)
			instance = this;
		else if (instance != this)
			Destroy(gameObject);
		
		// This guarantees that the game counter key exists and starts at 0.
		if (!PlayerPrefs.HasKey("Game.clasicGameCount") || PlayerPrefs.GetInt("Game.clasicGameCount") == 0) {
			PlayerPrefs.SetInt("Game.clasicGameCount", 0);
		}
		
		ThemeManager.instance.ApplyActiveTheme();
		bestScoreTM = GameObject.Find("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text>();
		scoreTM = GameObject.Find("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text>();
		GameObject.Find("Canvas/focusGroup/classicTutorialText/Text").GetComponent<Text>().text = Lang.instance.getKey("classic_game_message");
	}

	void Start()
	{
		boardScript = GetComponent<ClasicBoardManager>();
		Settings.gameMode = GameModes.Clasic;
		AdSystem.instance.startBanner();
		// These values are static and shared. ClasicGameOverPopup sizes its matrix and connection
		// threshold from them, so they are set before InitGame.
		Settings.columns = 8;
		Settings.rows = 8;
		Settings.minimumConnectionCount = 3;
		InitGame();
	}
	
	public void InitGame()
	{
		videoAdClicked = false;
		
		// The counter rises on every InitGame, including retries and rewardedClosed.
		// checkInterstitialStatus suppresses ads only while it equals 1.
		PlayerPrefs.SetInt("Game.clasicGameCount", PlayerPrefs.GetInt("Game.clasicGameCount") + 1);
		Settings.instance.sendAnalyticsEvent("Endless", "GameStarted");
		if (Settings.isMusicActive) {
			SoundManager.instance.PlayBackgroundMusic();
		}
		requestInterstitials();
		GameObject.Find("Canvas/CenterGroup/Buttons/RetryButton").SetActive(false);
		GameObject.Find("Canvas/CenterGroup/Buttons/PauseButton").SetActive(true);
		Settings.type1PercentageClasicGame = 0;
		Settings.type2PercentageClasicGame = 0;
		Settings.type3PercentageClasicGame = 0;
		Settings.type4PercentageClasicGame = 0;
		// A missing best-score key reads as 0.
		GameObject.Find("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text>().text = PlayerPrefs.GetInt("Game.bestScoreClassic")+"";
		bestScore = PlayerPrefs.GetInt("Game.bestScoreClassic");
		GameObject.Find("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text>().text = "0";
		Settings.isGameBusy = false;
		score = 0;
		moveCount = 0;
		// sessionCount is static, so it keeps counting across games in the same run.
		sessionCount += 1;
		boardScript.setupScene();
	}

	public void gridClicked (int x, int y) {
		StartCoroutine(boardScript.checkBoardClick(x, y));
	}

	public void GameOver () {
		
		GameObject.Find("Canvas/CenterGroup/Buttons/RetryButton").SetActive(true);
		GameObject.Find("Canvas/CenterGroup/Buttons/PauseButton").SetActive(false);

		//Unset board from string, for vidit to continue
		PlayerPrefs.SetInt("Game.setupBoardFromStringForClasic", 0);

		// This writes 0 to the same flag again 0.6 seconds later, overwriting anything stored in
		// between.
		StartCoroutine(setupBoardFromString(0, 0.6f));
		Settings.nextGiftDate = System.DateTime.Now.AddMinutes(5);
		//Show gameover popup
		if (score >= bestScore) {
			SoundManager.instance.PlaySound("congratulationSound");
		} else {
			SoundManager.instance.PlaySound("gameOverSound");
		}

		Api.instance.saveScore("classic", ""+score);

		// The video offer is hidden once a rewarded video has been watched in this game. InitGame
		// clears videoAdClicked, so the offer is available once per game.
		if (!videoAdClicked) {
			gameOverPrefab.transform.FindChild("videoAds").gameObject.SetActive(true);
		} else {
			gameOverPrefab.transform.FindChild("videoAds").gameObject.SetActive(false);
		}
		gameOverPrefab.transform.FindChild("score").GetComponent<Text>().text = "" + score;
		Settings.instance.OpenPrefab(gameOverPrefab);

		if (checkInterstitialStatus()) {
			SoundManager.instance.StopBackgroundMusic();
			AdSystem.instance.showInterstitial();
		}

		SocialAPI.instance.saveScore(score, GameModes.Clasic);

	}

	public IEnumerator setupBoardFromString(int value, float second) {
		yield return new WaitForSeconds(second);
		PlayerPrefs.SetInt("Game.setupBoardFromStringForClasic", value);
	}


	public void rewardedDisplayed () {
		GameObject.Find("Canvas/CenterGroup/Buttons/RetryButton").SetActive(false);
		GameObject.Find("Canvas/CenterGroup/Buttons/PauseButton").SetActive(true);
		if (Settings.isMusicActive) {
			SoundManager.instance.PlayBackgroundMusic();
		}
		videoAdClicked = true;
		// Random.Range for ints excludes the upper bound, so the first argument is 1 to 5 and the
		// second is 4 or 5.
		StartCoroutine(boardScript.type4Bonus(UnityEngine.Random.Range(1, 6), UnityEngine.Random.Range(4, 6)));
	}

	public void rewardedClosed () {
		InitGame();
	}

	public void updateScore (int newScore) {
		// Only increases are accepted. With score 40, a newScore of 30 is ignored. A newScore of
		// 50 sets score to 50, lifts a best of 45 to 50, animates both labels from their old
		// values, and saves the best.
		if (newScore <= score) {
			return;
		}

		int old_score = score;
		int old_bestScore = bestScore;
		
		score = newScore;
		if (score >= bestScore) {
			bestScore = score;
		}
		
		StartCoroutine(Settings.instance.incrementText(scoreTM, old_score, score));
		StartCoroutine(Settings.instance.incrementText(bestScoreTM, old_bestScore, bestScore));
		
		PlayerPrefs.SetInt("Game.bestScoreClassic", bestScore);
	}

	public bool checkInterstitialStatus () {
		bool res = false;
		
		// No interstitial is shown while the counter is 1. After that, the decision rests on
		// Settings.checkAdSeconds.
		if (PlayerPrefs.GetInt("Game.clasicGameCount") == 1) {
			return false;
		}

		if (Settings.instance.checkAdSeconds()) {
			res = true;
		}
		return res;
	}

	public void requestInterstitials () {
		AdSystem.instance.requestInterstitial();
	}
}
