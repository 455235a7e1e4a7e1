/*
 * Runs a bonus fifteen session: it sets up the mode, starts each game, tracks the score and best
 * score, and drives the end of a game through the continue, rewarded video and game over popups.
 * Awake keeps one static instance and caches the score and gold labels that updateScore and
 * updateGoldText write to. Start fixes a 6 by 6 board with a minimum connection of 3 and calls
 * InitGame, which resets the counters and has the board script set up the scene. The PlayerPrefs
 * game count, raised by each InitGame, turns on the tutorial for the first game and changes ad and
 * reward behaviour when it equals 1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class BonusFifteenManager : MonoBehaviour {

	/// <summary>
	/// Set by the first Awake. Later copies destroy their game object. Other scripts reach the
	/// manager through this field.
	/// </summary>
	public static BonusFifteenManager instance = null;


	public BonusFifteenBoardManager boardScript;
	public GameObject gameOverPrefab;
	public GameObject rewardedVideoPopup;
	public GameObject bonusMessageObject;
	public GameObject rewardedContinuePopup;
    public int moveCount=0; //total move of game
	private Text bestScoreTM;
	private Text scoreTM;
	private Text goldText;

	public int score =0;
	public int bestScore =0;
	public int bonusCount=0;
	/// <summary>
	/// Static, so it keeps counting across InitGame calls and scene loads for the life of the app.
	/// InitGame adds one per game.
	/// </summary>
	public static int sessionCount =0; //sum of played game in this session
	public static bool tutorialMode =false; //for tutorial mode
	public static bool thunderstormMode =false;
	/// <summary>
	/// When true, ShowGameOverPopup doubles the gold it pays.
	/// </summary>
	public static bool rewardedWatched=false; //is rewarded watched this session
	public static bool nextMoveHideMessage =false; // for animation
	public static bool isGameContinued=false; 
	public Boost boost;

    /// <summary>
    /// Lets hideMessage animate only a message that showMessage put on screen.
    /// </summary>
    private static bool messageShown =false;
    void Awake () 
	{
		//Singleton = selfie
		if(instance == null)
		{ 
			instance = this; 
		}
		else if(instance != this)
		{ 
			Destroy(gameObject); 
		}

		// Turns a missing key into an explicit 0, which Start reads as the first game ever.
		if (!PlayerPrefs.HasKey("Game.bonusFifteenGameCount") || PlayerPrefs.GetInt("Game.bonusFifteenGameCount") == 0)
		{
			PlayerPrefs.SetInt("Game.bonusFifteenGameCount",0);
		}
		ThemeManager.instance.ApplyActiveTheme();

		
		StartCoroutine(Settings.instance.StartParticles());

		bestScoreTM = GameObject.Find("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text>();
		scoreTM = GameObject.Find("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text>();
		goldText = GameObject.Find("Canvas/CenterGroup/ScoreGroup/gold").GetComponent<Text>();

		boost = this.gameObject.GetComponent<Boost>();


	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Escape opens the pause popup unless a settings popup instance is already in the
			// scene.
			GameObject settingsPopup = GameObject.Find("SettingsPopup(Clone)");
			if(settingsPopup == null)
				GameObject.Find("Canvas/CenterGroup/Buttons/PauseButton").GetComponent<PopupOpener>().OpenPopup();
		}
	}

	// Use this for initialization
	void Start () {		
		
		///*** IF FIRST GAME 1***///

		if (PlayerPrefs.GetInt("Game.bonusFifteenGameCount") == 0)
		{
			// A count of 0 means no game was ever started. The pref set here keeps tutorial mode
			// on in later launches until ContinueGame writes 2.
			tutorialMode =true ;			
			PlayerPrefs.SetInt("BonusFifteenTutorialMode",1);
			Settings.instance.sendAnalyticsEvent("BonusFifteen","FirstGameStarted");
		}

		if(PlayerPrefs.GetInt("BonusFifteenTutorialMode") ==1)
		{
			tutorialMode =true ;
		}
		
		///// *** //////
		
		
		boardScript =this.GetComponent<BonusFifteenBoardManager>();
		Settings.gameMode = GameModes.BonusFifteen;
		AdSystem.instance.startBanner();

		// These Settings values are shared, so this mode overwrites whatever the previous mode
		// left there.
		Settings.columns = 6;
		Settings.rows = 6;
		Settings.minimumConnectionCount =3;

		InitGame();
		Settings.instance.sendAnalyticsScreen("BonusFifteen");

	}

	public void OnApplicationPause(bool isPause)
	{
		// On resume the banner returns only after 6 seconds. On pause it is hidden at once.
		if (!isPause)
			StartCoroutine(StartBannerAfter(6));
		else
			AdSystem.instance.hideBanner();
			
	}

	public IEnumerator StartBannerAfter(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		AdSystem.instance.startBanner();
	}

	public void updateGoldText()
	{
		if (goldText !=null) {
			goldText.text =GoldManager.count().ToString();
		}
	}

	public void InitGame()
	{
		updateGoldText();
		// The count becomes 1 on the first game. GameOver, ShowGameOverPopup and
		// checkInterstitialStatus all test for exactly 1.
		PlayerPrefs.SetInt("Game.bonusFifteenGameCount", PlayerPrefs.GetInt("Game.bonusFifteenGameCount") + 1);

		Settings.instance.sendAnalyticsEvent("BonusFifteen", "GameStarted");
		
		FacebookManager.instance.LogAchievedLevelEvent("Lucky7");
		com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN"));

		if(Settings.isMusicActive)
		{
			SoundManager.instance.PlayBackgroundMusic();

		}
		// Resets the seven type settings for this mode, leaving the last three at 0.
		Settings.type1PercentageBonusFifteenGame = 2048;
		Settings.type2PercentageBonusFifteenGame = 1024;
		Settings.type3PercentageBonusFifteenGame = 512;
		Settings.type4PercentageBonusFifteenGame = 256;
		Settings.type5PercentageBonusFifteenGame = 0;
		Settings.type6PercentageBonusFifteenGame = 0;
		Settings.type7PercentageBonusFifteenGame = 0;
		Boost.activeBoost = BoostType.None;

		instance.boost.SetPassiveAll();

		GameObject.Find("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text>().text = PlayerPrefs.GetInt("Game.bestScoreBonusFifteen").ToString();
		// The best score is reloaded from PlayerPrefs, where updateScore saves it after every
		// increment.
		bestScore = PlayerPrefs.GetInt("Game.bestScoreBonusFifteen");
		GameObject.Find("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text>().text = "0";
		Settings.isGameBusy = false;
		score =0;
		moveCount=0;
		sessionCount++;
		isGameContinued=false;
		// Score and counters are reset before the board is built, so setupScene starts from zero.
		boardScript.setupScene();

		requestInterstitials();
	}




	public void showMessage(string text)
	{
		messageShown =true;
		bonusMessageObject.transform.FindChild("Text").GetComponent<Text>().text=text;
		bonusMessageObject.transform.DOLocalMoveX(0,0.5f).SetEase(Ease.OutCubic);

	}

	public void hideMessage()
	{
		if(!messageShown)
			return;

		// Slides the message out to the right, then jumps it to x -2000 so the next showMessage
		// slides it in from the left. messageShown clears only after the tween ends.
		bonusMessageObject.transform.DOLocalMoveX(2000,0.5f).SetEase(Ease.InCubic).OnComplete(()=>{
			bonusMessageObject.transform.localPosition = new Vector3(-2000,bonusMessageObject.transform.localPosition.y,0);
			messageShown =false;
		});;


	}

	public void gridClicked(int x,int y)
	{
		StartCoroutine(boardScript.checkBoardClick(x,y));
	}

	#region Early Continue

	public void ContinueGame()
	{
		
        if(tutorialMode)//  *** Added for first playing of tutorial mode  *** ////
        {
			//FLAG *tutorial mode finished
            tutorialMode =false ;
            
			//SAVE PLAYER PREF
            PlayerPrefs.SetInt("BonusFifteenTutorialMode",2);
			
			//Hide tutorial text
            GameObject.Find("Canvas/BottomGroup/bonusFifteenTutorialText").transform.DOLocalMoveX(-2000.0f, 1.0f,false);

		}





		// Opens the thunderstorm boost as if its button were pressed, so play continues from
		// there.
		boost.getBoostButton(BoostType.Thunderstorm).OnMouseDown();//open thunderstorm automatic


        ///*** TALK TO PLAYER FOR THUNDERSTORM INFO ***///

		showMessage(Lang.instance.getKey("click_to_remove")); //show thunderstorm message
        
		//next move hide message after popup click
		BonusFifteenManager.nextMoveHideMessage =true;
		
	}

	public void ContinueCanceled()
	{
		StartCoroutine(GameOver());;
	}

	public bool CheckContinueQuestion()
	{		
		// True when the player holds at least the thunderstorm boost's gold cost, which is the
		// price of continuing.
		return GoldManager.count() >=instance.boost.getBoostGold(BoostType.Thunderstorm);				
	}
	
	public void ContinueQuestion()
	{
		
		SoundManager.instance.PlaySound("gameOverSound");
		// Writes the thunderstorm cost into the continue popup before opening it.
		rewardedContinuePopup.GetComponent<BonusFifteenRewardedContinuePopup>().StarText.text = instance.boost.getBoostGold(BoostType.Thunderstorm).ToString();
		Settings.instance.OpenPrefab(rewardedContinuePopup);

		

	}

	#endregion

	public IEnumerator GameOver()
	{
		
		SoundManager.instance.PlaySound("congratulationSound");
		boardScript.shakeBoard();
		yield return new WaitForSeconds(1.5f);		
		Settings.nextGiftDate = DateTime.Now.AddMinutes(5);
		// Only the first game of the first session goes straight to the game over popup. Otherwise
		// the rewarded video popup appears when a video is ready.
		if(PlayerPrefs.GetInt("Game.gameSession") == 1 && PlayerPrefs.GetInt("Game.bonusFifteenGameCount") == 1)
		{			
			ShowGameOverPopup();
		}
		else 
		{//Show rewarded video popup on 2. game of session			
			if(AdSystem.instance.isRewardedVideoReady())
				DisplayRewardedVideoPopup();
			else
				ShowGameOverPopup();
		}
		// Clears the board flag, thunderstorm gold and score kept for an interrupted game.
		// setupBoardFromString writes the board flag as 0 once more after 0.6 seconds.
		PlayerPrefs.SetInt("Game.setupBoardFromStringForBonusFifteen",0);
        PlayerPrefs.SetInt("Game.BonusFifteenLastThunderstormGold",0);
		PlayerPrefs.SetInt("Game.bonusFifteen_score",0);// clear the score for check intrruption;	
		StartCoroutine(setupBoardFromString(0,0.6f));
	}

	#region Rewarded Video Popup
	public void DisplayRewardedVideoPopup()
	{		
		// When an interstitial is allowed, music stops, the ad plays first and the rewarded popup
		// opens one second later.
		if(checkInterstitialStatus())
		{
			SoundManager.instance.StopBackgroundMusic();
			AdSystem.instance.showInterstitial();
			StartCoroutine(showRewardedPopupAfter(1));
		}
		else
		{
			Settings.instance.OpenPrefab(rewardedVideoPopup);
		}			
	}	

	public IEnumerator showRewardedPopupAfter(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		Settings.instance.OpenPrefab(rewardedVideoPopup);
	}

	#endregion


	#region Game Over Popup
	public void ShowGameOverPopup()
	{		
		Settings.instance.sendAnalyticsEvent("BonusFifteen","GameOver","score",score);
		Settings.instance.sendAnalyticsEvent("BonusFifteen","GameOver","moveCount",boardScript.moveCount);

		int gold = calculateGold();

		// The first game of the first session pays at least 10 gold.
		if(PlayerPrefs.GetInt("Game.gameSession") == 1 && PlayerPrefs.GetInt("Game.bonusFifteenGameCount") == 1 && gold<10)//at first game if gold is lower then 10, gold become 10 
			gold =10;

		Api.instance.saveScore("bonusFifteen",score.ToString(),null);

		// Doubling comes after the minimum, so a first game with rewardedWatched set pays at least
		// 20.
		if(rewardedWatched ||PlayerPrefs.GetInt("Game.noAds") == 1)
			gold*=2;
		//increment
		GoldManager.increment(gold);
		updateGoldText();

		// The labels are written on gameOverPrefab before it is opened. rewardedDisplayed later
		// adds to the earned label.
		gameOverPrefab.transform.FindChild("BoardGroup/earned/gold").GetComponent<Text>().text = gold.ToString();
		gameOverPrefab.transform.FindChild("BoardGroup/score").GetComponent<Text>().text = score.ToString();
		gameOverPrefab.transform.FindChild("goldGroup/gold").GetComponent<Text>().text = GoldManager.count().ToString();

		int betterThan =getBetterThanPercetage(score);

		if(Settings.settings_betterThan == 1)
		{
			gameOverPrefab.transform.FindChild("BetterThan").gameObject.SetActive(true);
			if(Lang.instance.getKey("better_than") != null)
				gameOverPrefab.transform.FindChild("BetterThan/Text").GetComponent<Text>().text = string.Format(Lang.instance.getKey("better_than"),betterThan.ToString()+"%");
		}
		else
		{
			gameOverPrefab.transform.FindChild("BetterThan").gameObject.SetActive(false);
		}

		// The badge shows after more than four games in this mode while the daily level is
		// unplayed.
		if(!LevelsManager.isDailyLevelPlayed() && PlayerPrefs.GetInt("Game.bonusFifteenGameCount") >4)
			gameOverPrefab.transform.FindChild("ModesScene/badge").gameObject.SetActive(true);//bonus
				else
			gameOverPrefab.transform.FindChild("ModesScene/badge").gameObject.SetActive(false);//bonus

		Settings.instance.OpenPrefab(gameOverPrefab);

		SocialAPI.instance.saveScore(score,GameModes.BonusFifteen);
	}




	public int getBetterThanPercetage(int score)
	{	
		// Natural log curve clamped to 1..99. Score 1000 gives 26.53 × 6.908 − 114.7 ≈ 68.6,
		// returned as 69. Score 0 gives negative infinity, which clamps to 1.
		float percentage =(26.53f * Mathf.Log(score)) - 114.7f;
		if(percentage > 99)
			percentage = 99;
		if(percentage < 1)
			percentage = 1;
		return Mathf.RoundToInt(percentage);
	}
	public int calculateGold()
	{
		float gold=0;

		// Three linear bands that meet at their edges: 1000 gives 10 and 5000 gives 18. For
		// example, 500 gives 5, 3000 gives 10 + 4 = 14 and 9000 gives 18 + 3 = 21. CeilToInt
		// rounds any fraction up, so a score of 1 pays 1.
		if(score >5000)
		{//for 5000
			gold = 18 +(((float)score-5000)/1000f) * 0.75f;
		}
		else if(score >1000)
		{//for 1000
			gold = 10 +(((float)score-1000)/500f) * 1f;
		}
		else
		{//for 0
			gold = (score/1000f)*10;
		}

		return Mathf.CeilToInt(gold);

	}	
	#endregion

	//animate bg color and bgSliders
	public IEnumerator setupBoardFromString(int value,float second)
	{
		// Waits, then writes the flag. GameOver passes 0, so the flag is cleared again 0.6 seconds
		// later.
		yield return new WaitForSeconds(second);
		//board is set now. Don't setup again
		PlayerPrefs.SetInt("Game.setupBoardFromStringForBonusFifteen",value);
	}
	//for show animation and message timing
	public IEnumerator showMessageAndHide(int bonusCount)
	{	
		
		// This local hides the score field, which changes only through updateScore below. Combo 3
		// gives 500, and each further combo multiplies by 1.2, so combo 4 gives 600.
		int score =(int)(500 * Mathf.Pow(1.2f,(bonusCount-3)));

		GameObject scoreText = GameObject.Find("Canvas/CenterGroup/ScoreGroup/scoreAnimation");

		scoreText.GetComponent<Text>().text="+" +score.ToString() ;


		bonusMessageObject.transform.FindChild("Text").GetComponent<Text>().text="Combo " +bonusCount.ToString();

		// Timing: the message slides in after 0.7 s and stays for 1 s. Then the floating score
		// text rises and fades while updateScore counts the real score up.
		yield return new WaitForSeconds(0.7f);

		bonusMessageObject.transform.DOLocalMoveX(0,0.5f).SetEase(Ease.OutCubic);

		// hide bottom message
		yield return new WaitForSeconds(1f);

		bonusMessageObject.transform.DOLocalMoveX(2000,0.5f).SetEase(Ease.InCubic);

		yield return new WaitForSeconds(0.45f);

		// SHOW scoreAnimation
		scoreText.transform.DOLocalMoveY(-65,0.3f);
		scoreText.GetComponent<Text>().DOColor(new Color32(118,173,175,255), 0.3f);
		yield return new WaitForSeconds(0.3f);

		// INCREMENT SCORE
		updateScore(score);
		scoreText.GetComponent<Text>().DOColor(new Color32(118,173,175,0), 0.3f);
		yield return new WaitForSeconds(1f);

		//hide scoreAnimation
		bonusMessageObject.transform.localPosition = new Vector3(-2000,bonusMessageObject.transform.localPosition.y,0);
		scoreText.transform.DOLocalMoveY(-165,0.3f);






	}
	/// <summary>
	/// Same rise and fade as the combo path, in a different colour and with no message. The given
	/// score is added through updateScore.
	/// </summary>
	public IEnumerator showBonusScore(int score)
	{
		yield return new WaitForSeconds(0.1f);
		GameObject scoreText = GameObject.Find("Canvas/CenterGroup/ScoreGroup/scoreAnimation");
		scoreText.transform.DOLocalMoveY(-65,0.3f);
		scoreText.GetComponent<Text>().DOColor(new Color32(254,206,108,255), 0.3f);
		yield return new WaitForSeconds(0.6f);
		updateScore(score);
		scoreText.GetComponent<Text>().DOColor(new Color32(254,206,108,0), 0.6f);
		yield return new WaitForSeconds(0.6f);
		scoreText.transform.DOLocalMoveY(-165,0.6f);
	}

	//increment score bestScore indicators
	public void updateScore(int newScore)
	{
		int oldScore =score;
		int oldBestScore =bestScore;
		score +=newScore;
		// A tie also updates bestScore, so the best label counts up with the score once the record
		// is reached. The best score is saved to PlayerPrefs on every call, not only at game over.
		if(score >=bestScore)
		{
			bestScore=score;
		}
		StartCoroutine(Settings.instance.incrementText(scoreTM,oldScore,score));
		StartCoroutine(Settings.instance.incrementText(bestScoreTM,oldBestScore,bestScore));
		PlayerPrefs.SetInt("Game.bestScoreBonusFifteen",bestScore);
	}

	#region Admob actions

	//compalining need more first game and  first 3 play condition for more moment 
	public bool checkInterstitialStatus()
	{
		bool result =false;
		// No interstitial on the very first game in this mode. Otherwise the shared ad timing
		// check decides.
		if(PlayerPrefs.GetInt("Game.bonusFifteenGameCount") == 1)
			return false;

		if(Settings.instance.checkAdSeconds())
		{
			result =true;
		}
		return result;
	}

	public void requestInterstitials()
	{

        // Random.Range with ints excludes its maximum, so the wait is 5 to 9.
        int wait = UnityEngine.Random.Range (5, 10);
        
		StartCoroutine(AdSystem.instance.requestInterstitial(wait));
		
	}
	#endregion
}
