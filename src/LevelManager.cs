/*
 * Runs one level-mode game scene through a static singleton. Awake claims the instance and caches
 * the score texts. Start sets the mode flags from LevelsManager.selectedLevelMode and calls
 * InitGame, which resets counters, builds the goal bar, sizes the board, prices boosts and then
 * calls LevelBoardManager.setupScene. The board script reports back through updateMoveCount,
 * updateScore, blockReachAnimation, GameOver and LevelSuccess. The result popups call
 * nextLevelClicked or retryLevelClicked, and both lead back into InitGame, so every new game
 * passes through the same reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using System;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using com.adjust.sdk;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the first LevelManager. Popup controllers reach the running game through
    /// this field.
    /// </summary>
    public static LevelManager instance;
    public LevelBoardManager boardScript;
    /// <summary>
    /// These popup prefabs are edited (texts, star colours, video panel) before being handed to
    /// Settings.OpenPrefab. Daily mode uses the daily variants.
    /// </summary>
    public GameObject levelPassedPrefab;
    public GameObject dailyPassedPrefab;
    public GameObject gameOverPrefab;
    public GameObject dailyGameOverPrefab;
    public GameObject levelBlockGrid;
    /// <summary>
    /// putLevelBlock reads levelBlock1 to levelBlock5 by reflection, using the name "levelBlock"
    /// plus the goal type. Renaming these fields or using a goal type outside 1 to 5 breaks the
    /// goal bar.
    /// </summary>
    public GameObject levelBlock1;
    public GameObject levelBlock2;
    public GameObject levelBlock3;
    public GameObject levelBlock4;
    public GameObject levelBlock5;
    /// <summary>
    /// Reset to 0 in InitGame. The remaining-move display and the star calculation read
    /// boardScript.moveCount instead.
    /// </summary>
    public int moveCount;
    public int bonusCount;
    public Level currentLevel;
    public int level;
    /// <summary>
    /// Static, so it keeps counting across scene reloads. It is incremented by every InitGame,
    /// retries included.
    /// </summary>
    public static int sessionCount = 0;
    public static bool tutorialMode = false;
    public static bool reachedFirstCheckpoint = true;
    private Text bestScoreTM;
    private Text scoreTM;
    private Text goldText;
    public int score;
    public int bestScore;
    /// <summary>
    /// Reset to false at each game start and set to true when a rewarded video is displayed.
    /// </summary>
    public bool videoAdClicked = false;
    public Boost boost;
    void Awake()
    {
        // The first instance is kept. A later duplicate destroys its own GameObject, but Destroy
        // is deferred, so the rest of this Awake still runs on it.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        // A missing key or a stored 0 is written as 0. Any other value is kept, so the counter
        // survives across sessions.
        if (!PlayerPrefs.HasKey("Game.levelGameCount") || PlayerPrefs.GetInt("Game.levelGameCount") == 0)
        {
            PlayerPrefs.SetInt("Game.levelGameCount", 0);
        }
        ThemeManager.instance.ApplyActiveTheme();

        boost = gameObject.GetComponent<Boost>();
        // These paths must match the scene hierarchy. If Find returns null, the GetComponent calls
        // that follow throw.
        levelBlockGrid = GameObject.Find("Canvas/CenterGroup/levelBar/blockGrid");
        bestScoreTM = GameObject.Find("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text>();
        scoreTM = GameObject.Find("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text>();
        goldText = GameObject.Find("Canvas/CenterGroup/ScoreGroup/gold").GetComponent<Text>();
    }

    /// <summary>
    /// Each resume starts a new coroutine that shows the banner after 10 seconds. Pausing hides the
    /// banner at once.
    /// </summary>
    public void OnApplicationPause(bool isPause)
	{
		if(!isPause)
		{
			StartCoroutine(StartBannerAfter(10));
		}
		else
		{
			AdSystem.instance.hideBanner();
		}
	}

	public IEnumerator StartBannerAfter(float seconds)
	{
        // WaitForSeconds runs on scaled time, so the delay stretches if Time.timeScale is lowered.
        yield return new WaitForSeconds(seconds);
        AdSystem.instance.startBanner();
	}

    // Use this for initialization
    void Start()
    {
        boardScript = GetComponent<LevelBoardManager>();
        Settings.gameMode = GameModes.Level;
        currentLevel = LevelsManager.activeLevel;
		AdSystem.instance.startBanner();
		
		// All four flags are cleared and then set from selectedLevelMode: 2 is spin, 3 is time, 4
		// is two-connection and 5 is daily. Any other value leaves all four false.
		LevelsManager.isSpinMode = false;
		LevelsManager.is2ConnectionMode = false;
		LevelsManager.isTimeMod = false;
		LevelsManager.isDailyMode = false;

		LevelsManager.isSpinMode = (LevelsManager.selectedLevelMode==2)?true:false;
		LevelsManager.isTimeMod = (LevelsManager.selectedLevelMode==3)?true:false;
		LevelsManager.is2ConnectionMode = (LevelsManager.selectedLevelMode==4)?true:false;
		LevelsManager.isDailyMode = (LevelsManager.selectedLevelMode==5)?true:false;

		// InitGame needs boardScript and currentLevel, which are both assigned above.
		InitGame();
		StartCoroutine(Settings.instance.StartParticles());
    }

    public void updateGoldText()
    {
        if (goldText != null)
        {
            goldText.text = GoldManager.count().ToString();
        }
    }

    public void InitGame()
    {
        // Each game plays on its own copy of the stored level, so bought moves and a spun board don't stay.
        currentLevel = LevelsManager.activeLevel = LevelsManager.levels[currentLevel.mod][currentLevel.group][currentLevel.level].copy();
		FacebookManager.instance.LogAchievedLevelEvent("Level");
		Adjust.trackEvent(new AdjustEvent("9e7u2l"));
        videoAdClicked = false;
        // Persisted and raised on every game start, retries included. checkInterstitialStatus
        // holds back ads while it equals 1.
        PlayerPrefs.SetInt("Game.levelGameCount", PlayerPrefs.GetInt("Game.levelGameCount") + 1);
        Settings.instance.sendAnalyticsEvent("Mod" + LevelsManager.activeLevel.mod.ToString(), "Level" + LevelsManager.activeLevel.level.ToString(), "GameStarted", 0);
        if (Settings.isMusicActive)
        {
            SoundManager.instance.PlayBackgroundMusic();
        }
        updateGoldText();
        requestInterstitials();

        // A best score that was never saved reads as 0.
        GameObject.Find("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text>().text = PlayerPrefs.GetInt("Game.bestScoreLevel").ToString();
        bestScore = PlayerPrefs.GetInt("Game.bestScoreLevel");

        GameObject.Find("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text>().text = "0";
        Settings.isGameBusy = false;
        score = 0;
        moveCount = 0;
        sessionCount = sessionCount + 1;
        Boost.activeBoost = BoostType.None;
		// When this object is the singleton, instance.boost is the same Boost component fetched in
		// Awake.
		instance.boost.SetPassiveAll();

        // A daily level counts as played as soon as it starts, even if it is never finished.
        if (LevelsManager.isDailyMode)
        {
            GameObject.Find("Canvas/CenterGroup/levelBar/levelText").GetComponent<Text>().text = Lang.instance.getKey("daily_level");
            LevelsManager.setDailyLevelPlayed();
        }
        else
        {
            GameObject.Find("Canvas/CenterGroup/levelBar/levelText").GetComponent<Text>().text = string.Format(Lang.instance.getKey("level_current_level"), currentLevel.level);
        }
        GameObject.Find("Canvas/CenterGroup/Buttons").transform.Find("RetryButton").gameObject.SetActive(false);
        // In time mode the move counter shows seconds, which is why addMove writes timeLeft into
        // the same label.
        GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/Text").GetComponent<Text>().text = (LevelsManager.isTimeMod) ? Lang.instance.getKey("level_time") : Lang.instance.getKey("level_move");

		Adjust.trackEvent(new AdjustEvent("nmyq6f"));

        // The goal bar, board placement and boost prices are set up first. The minimum connection
        // count must be set before setupScene builds the board.
        prepareLevelBar();
        prepareLevelBoard();
        prepareBoosts();

        // Two-connection mode lowers the minimum connection count from 3 to 2.
        Settings.minimumConnectionCount = (LevelsManager.is2ConnectionMode) ? 2 : 3;
        boardScript.setupScene();

        Settings.instance.sendAnalyticsScreen("mod" + LevelsManager.activeLevel.mod.ToString() + "_level" + LevelsManager.activeLevel.level.ToString());
    }

    /// <summary>
    /// Scale comes from the larger board side: 6 gives 1.13, 7 gives 1 and 8 gives 0.87. Position
    /// comes from the exact rows-by-columns pair. For example, 6 rows by 8 columns gets scale 0.87
    /// at (-630, -450). Sizes or pairs not listed keep 1.13 and (-630, -610).
    /// </summary>
    public void prepareLevelBoard()
    {
        float scale_x = 1.13f;
        float scale_y = 1.13f;
        float pos_x = -630f;
        float pos_y = -610f;

        int maxSize = Mathf.Max(currentLevel.columns, currentLevel.rows);
        // Published as static settings before InitGame calls boardScript.setupScene.
        Settings.columns = currentLevel.columns;
        Settings.rows = currentLevel.rows;

        if (maxSize == 6)
        {
            scale_x = scale_y = 1.13f;
        }

        if (maxSize == 7)
        {
            scale_x = scale_y = 1f;
        }

        if (maxSize == 8)
        {
            scale_x = scale_y = 0.87f;
        }

        if (currentLevel.rows == 6 && currentLevel.columns == 6)
        {
            pos_x = -630f;
            pos_y = -610f;
        }

        if (currentLevel.rows == 6 && currentLevel.columns == 7)
        {
            pos_x = -630f;
            pos_y = -520f;
        }

        if (currentLevel.rows == 6 && currentLevel.columns == 8)
        {
            pos_x = -630f;
            pos_y = -450f;
        }

        if (currentLevel.rows == 7 && currentLevel.columns == 6)
        {
            pos_x = -550f;
            pos_y = -610f;
        }

        if (currentLevel.rows == 7 && currentLevel.columns == 7)
        {
            pos_x = -630f;
            pos_y = -610f;
        }

        if (currentLevel.rows == 7 && currentLevel.columns == 8)
        {
            pos_x = -630f;
            pos_y = -530f;
        }

        if (currentLevel.rows == 8 && currentLevel.columns == 6)
        {
            pos_x = -500f;
            pos_y = -610f;
        }

        if (currentLevel.rows == 8 && currentLevel.columns == 7)
        {
            pos_x = -570f;
            pos_y = -610f;
        }

        if (currentLevel.rows == 8 && currentLevel.columns == 8)
        {
            pos_x = -630f;
            pos_y = -610f;
        }

        // Only color counts 2, 3 and 4 set these static percentages. Any other value keeps
        // whatever an earlier level left in Settings.
        if (currentLevel.color == 2)
        {
            Settings.type3PercentageLevelGame = -100;
            Settings.type4PercentageLevelGame = -100;
        }

        if (currentLevel.color == 3)
        {
            Settings.type3PercentageLevelGame = 0;
            Settings.type4PercentageLevelGame = -100;
        }

        if (currentLevel.color == 4)
        {
            Settings.type3PercentageLevelGame = 0;
            Settings.type4PercentageLevelGame = 0;
        }
        // Both tweens last 0.1 seconds, so the board reaches its final size and place shortly
        // after setup rather than at once.
        GameObject.Find("Canvas/CenterGroup/Board").transform.DOScale(new Vector3(scale_x, scale_y, 1f), 0.1f);
        GameObject.Find("Canvas/CenterGroup/Board").transform.DOLocalMove(new Vector3(pos_x, pos_y, 0f), 0.1f, false);
    }
	

    /// <summary>
    /// Each goalN holds a block type and a target value. Goals with a value of 0 or less add no
    /// block. The move group is switched on only for a positive move limit and is otherwise left as
    /// it was.
    /// </summary>
    public void prepareLevelBar()
    {
        clearLevelBar();

        putLevelBlock(1, currentLevel.goal1[0], currentLevel.goal1[1]);
        putLevelBlock(2, currentLevel.goal2[0], currentLevel.goal2[1]);
        putLevelBlock(3, currentLevel.goal3[0], currentLevel.goal3[1]);
        putLevelBlock(4, currentLevel.goal4[0], currentLevel.goal4[1]);
        putLevelBlock(5, currentLevel.goal5[0], currentLevel.goal5[1]);

        if (currentLevel.moveLimit > 0)
        {
            GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup").gameObject.SetActive(true);
            GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount").GetComponent<Text>().text = currentLevel.moveLimit.ToString();
        }
    }

    public void prepareBoosts()
    {
		boost.setBoostGold(BoostType.Thunderstorm, 15);
		boost.setBoostGold(BoostType.Move, 15);
		boost.setBoostGold(BoostType.Magnet, 30);
		if (LevelsManager.isTimeMod)
		{
			boost.setMoveBoostText("+5");
		}
		else
		{
			boost.setMoveBoostText("+3");
		}
    }

    /// <summary>
    /// Shows the moves left, which is moveLimit minus the board's used moves. For example, a limit
    /// of 20 with 7 used shows 13. Nothing changes when the limit is 0.
    /// </summary>
    public void updateMoveCount()
    {
        if (currentLevel.moveLimit > 0)
        {
            setMoveCount(currentLevel.moveLimit - boardScript.moveCount);
        }
    }

    /// <summary>
    /// A negative count is ignored, so the label stays at its last non-negative value.
    /// </summary>
    public void setMoveCount(int moveCount)
    {
        if (moveCount >= 0)
        {
            GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount").GetComponent<Text>().text = moveCount.ToString();
        }
    }

    /// <summary>
    /// For example, goal 2 of type 3 with value 12 clones levelBlock3, shows "12" and is named
    /// "goal2". blockReachAnimation finds the block by that name. Passing false to SetParent lets
    /// the grid lay it out.
    /// </summary>
    public void putLevelBlock(int goal, int type, int value)
    {
        if (value > 0)
        {
            GameObject levelBlock = (GameObject)this.GetType().GetField("levelBlock"+type).GetValue(this);
            GameObject newObject = Instantiate(levelBlock, new Vector3(0, 0, 0), Quaternion.identity);
            newObject.transform.FindChild("Text").GetComponent<Text>().text = value.ToString();
            newObject.name = "goal" + goal.ToString();
            newObject.transform.SetParent(levelBlockGrid.transform, false);
        }
    }

    public void clearLevelBar()
    {
        // Destroy is deferred to the end of the frame, so the old blocks are still children while
        // prepareLevelBar adds the new ones.
        foreach (Transform child in levelBlockGrid.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void blockReachAnimation(int goal)
    {

        // The goal must have a block in the bar, named "goalN" by putLevelBlock. The block spins
        // once while its text and background fade to the reached colours.
        GameObject go = levelBlockGrid.transform.FindChild("goal" + goal.ToString()).gameObject;
        SoundManager.instance.PlaySound("magicSound");
        go.transform.DORotate(new Vector3(0, 0, 360f), 0.6f, RotateMode.LocalAxisAdd);
        go.GetComponentInChildren<Text>().DOColor(new Color32(50, 50, 50, 152), 0.6f);
        go.GetComponent<Image>().DOColor(ThemeManager.theme.A1, 0.6f);
    }

    public void gridClicked(int x, int y)
    {
        // Each click starts a fresh coroutine on the board script, which does all the click
        // handling.
        StartCoroutine(boardScript.checkBoardClick(x, y));
    }

    /// <summary>
    /// The texts and the videoAds visibility are written on the prefab reference before it is
    /// opened. The video offer appears only in non-daily mode and only when a rewarded video is
    /// ready.
    /// </summary>
    public void GameOver()
    {
        SoundManager.instance.PlaySound("gameOverSound");
        if (LevelsManager.isDailyMode)
        {
            dailyGameOverPrefab.transform.FindChild("levelText").GetComponent<Text>().text = Lang.instance.getKey("daily_level");
            Settings.instance.OpenPrefab(dailyGameOverPrefab);
        }
        else
        {
            gameOverPrefab.transform.FindChild("levelText").GetComponent<Text>().text = string.Format(Lang.instance.getKey("level_current_level"), currentLevel.level);
            if(AdSystem.instance.isRewardedVideoReady()){
				gameOverPrefab.transform.FindChild("videoAds").gameObject.SetActive(true);
			}
			else
			{
				gameOverPrefab.transform.FindChild("videoAds").gameObject.SetActive(false);
			}
            Settings.instance.OpenPrefab(gameOverPrefab);
        }

        // Background music is stopped before the interstitial. checkInterstitialStatus decides
        // whether the ad is shown.
        if (checkInterstitialStatus())
        {
            SoundManager.instance.StopBackgroundMusic();
            AdSystem.instance.showInterstitial();
        }
    }

    public void LevelSuccess()
    {
        SoundManager.instance.PlaySound("bonusAnimation");
        if (LevelsManager.isDailyMode)
        {
            // isDailyLevelPassed is read before setDailyLevelPassed runs below. The first daily
            // win pays 50 gold and later wins pay 1.
            int gold = (!LevelsManager.isDailyLevelPassed()) ? 50 : 1;
            dailyPassedPrefab.transform.FindChild("gold_row/gold").GetComponent<Text>().text = gold.ToString();
            GoldManager.increment(gold);
            updateGoldText();
            Settings.instance.OpenPrefab(dailyPassedPrefab);
            LevelsManager.setDailyLevelPassed();
        }
        else
        {
            // Progress only moves forward. The stored finished level and the stored star count are
            // raised, never lowered.
            int passedLevelCount = LevelsManager.getFinishedLevel(currentLevel.mod, currentLevel.group);
            if (currentLevel.level > passedLevelCount)
            {
                LevelsManager.setFinishedLevel(currentLevel.mod, currentLevel.group, currentLevel.level);
            }
            int star = calculateLevelStar();
            int finishedStar = LevelsManager.getFinishedLevelStar(currentLevel.mod, currentLevel.group, currentLevel.level);
            if (star > finishedStar)
            {
                LevelsManager.setFinishedLevelStar(currentLevel.mod, currentLevel.group, currentLevel.level, star);
            }

            // The gold paid equals this run's stars, even when they do not beat the stored best.
            GoldManager.increment(star);
            updateGoldText();
            levelPassedPrefab.GetComponent<LevelPassedController>().SetStar(star);
            levelPassedPrefab.transform.FindChild("Text").GetComponent<Text>().text = string.Format(Lang.instance.getKey("level_current_level"), currentLevel.level);
            levelPassedPrefab.transform.FindChild("gold_row/gold").GetComponent<Text>().text = star.ToString();
            Settings.instance.OpenPrefab(levelPassedPrefab);
            if (checkInterstitialStatus())
            {
                SoundManager.instance.StopBackgroundMusic();
                AdSystem.instance.showInterstitial();
            }
            // The saved score is the moves left, which is moveLimit minus the moves used.
            Api.instance.saveScore("level", currentLevel.level.ToString(), (currentLevel.moveLimit - this.boardScript.moveCount).ToString());
        }
    }

    /// <summary>
    /// percent is the share of moves left. With a limit of 20: 17 used gives 0.15 and 2 stars, 19
    /// used gives 0.05 and 1 star, and 10 used gives 0.5 and 3 stars. If the limit is 0, float
    /// division gives -Infinity (1 star) when moves were used and NaN (3 stars) when none were.
    /// </summary>
    public int calculateLevelStar()
    {
        int usedMove = this.boardScript.moveCount;
        float percent = 1 - ((float)usedMove / (float)LevelsManager.activeLevel.moveLimit);
        int result = 0;
        if (percent <= 0.1f)
        {
            result = 1;
        }
        else if (percent <= 0.2f)
        {
            result = 2;
        }
        else
        {
            result = 3;
        }

        return result;
    }

    public void nextLevelClicked()
    {
        int currentLevelNumber = currentLevel.level + 1;
        // Going past the last level of the group shows a message and moves to the "Mods" scene
        // after 2 seconds.
        if (currentLevelNumber > LevelsManager.levels[currentLevel.mod][currentLevel.group].Count)
        {
            Message.instance.Show(Lang.instance.getKey("finished_all_level"), MessageType.Info);
            StartCoroutine(Settings.instance.TransitionAfter(2.0f, "Mods"));
        }
        else
        {
            // getLevel returns the stored level. InitGame then swaps it for a fresh copy.
            currentLevel = getLevel(currentLevel.mod, currentLevel.group, currentLevelNumber);
            LevelsManager.activeLevel = currentLevel;
            InitGame();

        }
    }

    public void retryLevelClicked()
    {
        InitGame();
    }

    /// <summary>
    /// Returns null when the level number is larger than the group's Count. nextLevelClicked checks
    /// the number before calling.
    /// </summary>
    public Level getLevel(int mod, string group, int level)
    {
        if (level <= LevelsManager.levels[mod][group].Count)
        {
            return LevelsManager.levels[mod][group][level];
        }
        return null;
    }

    /// <summary>
    /// The score is added to, and the best score follows it whenever it reaches or passes the best.
    /// For example, score 40, best 50, plus 15 makes both 55. Both labels count up from their old
    /// values, and the best score is written to PlayerPrefs on every call.
    /// </summary>
    public void updateScore(int newScore)
    {
        int oldScore = score;
        int oldBestScore = bestScore;
        score = score + newScore;
        if (score >= bestScore)
        {
            bestScore = score;
        }

        StartCoroutine(Settings.instance.incrementText(scoreTM, oldScore, score, 0));
        StartCoroutine(Settings.instance.incrementText(bestScoreTM, oldBestScore, bestScore, 0));
        PlayerPrefs.SetInt("Game.bestScoreLevel", bestScore);
    }

    public void addMove(int move)
    {
        if (!LevelsManager.isTimeMod)
        {
            // In move mode the bonus raises this game's level limit, which changes the star
            // calculation too. In time mode 5 seconds are added and the move argument is not used.
            this.currentLevel.moveLimit = this.currentLevel.moveLimit + move;
            this.updateMoveCount();
        }
        else
        {
            this.boardScript.timeLeft = this.boardScript.timeLeft + 5;
            this.setMoveCount(this.boardScript.timeLeft);
        }
        // The boost report is sent in both modes.
        Api.instance.saveBoostReport(LevelsManager.activeLevel.mod, LevelsManager.activeLevel.group, LevelsManager.activeLevel.level, "Move");
    }

    /// <summary>
    /// Same effect as the game-over popup's display callback: the ad is flagged and 15 gold is
    /// added.
    /// </summary>
    public void rewardedDisplayed(){
		videoAdClicked = true;
		GoldManager.increment(15);
    }

	/// <summary>
	/// The counter is raised in InitGame, so it equals 1 through the whole of the very first game
	/// and no interstitial is shown then. After that, Settings.checkAdSeconds decides.
	/// </summary>
	public bool checkInterstitialStatus()
    {
        bool result = false;
        if (PlayerPrefs.GetInt("Game.levelGameCount") == 1)
        {
            return false;
        }

        if (Settings.instance.checkAdSeconds())
        {
            result = true;
        }
        return result;
    }
    /// <summary>
    /// Called at each game start so an interstitial can be loaded before GameOver or LevelSuccess
    /// asks for it.
    /// </summary>
    public void requestInterstitials()
    {
        AdSystem.instance.requestInterstitial();
    }
}
