/*
 * Runs one game of the bonus fifteen level mode inside a scene. Start sets the mode's global
 * settings and calls InitGame, which copies the chosen level, resets score and moves, builds the
 * goal bar, sizes and places the board, resets boosts and then lets BonusFifteenLevelBoardManager
 * set up the scene. Board taps come in through gridClicked. Public methods such as updateScore,
 * blockReachAnimation, LevelSuccess and GameOver are left for the rest of play to call. Result
 * popups call back into nextLevelClicked and retryLevelClicked, which rerun InitGame on the same
 * scene. A static instance and several PlayerPrefs keys are shared with other code, above all the
 * game counter, which decides analytics, ads and first-game gold.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class BonusFifteenLevelManager : MonoBehaviour {

    public BonusFifteenLevelBoardManager boardScript;
    public GameObject levelPassedPrefab;
    public GameObject levelBlockGrid;
    public GameObject levelBlock;
    public GameObject gameOverPrefab;
    public GameObject rewardedVideoPopup;
    public GameObject bonusMessageObject;
    public GameObject rewardedContinuePopup;
    /// <summary>
    /// Reset to 0 in InitGame, but the move label and the star count read boardScript.moveCount
    /// instead.
    /// </summary>
    public int moveCount;
    public int bonusCount;
    public BonusFifteenLevel currentLevel;
    public int level;
    /// <summary>
    /// Static, so it survives scene reloads; it grows on every InitGame call, including retries and
    /// next levels.
    /// </summary>
    public static int sessionCount = 0;
    /// <summary>
    /// When set, the gold paid in ShowGameOverPopup is doubled; nothing in this class clears it.
    /// </summary>
    public static bool rewardedWatched = false;
    public static bool nextMoveHideMessage = false;
    /// <summary>
    /// Set by the first Awake; InitGame itself goes through instance.boost, and popups reach the
    /// live manager through it.
    /// </summary>
    public static BonusFifteenLevelManager instance = null;
    private Text bestScoreTM;
    private Text scoreTM;
    private Text goldText;
    public int score;
    public int bestScore;
    public bool videoAdClicked;
    public Boost boost;
    /// <summary>
    /// Static, so it keeps its value across scenes; hideMessage only slides the banner out while
    /// this is true.
    /// </summary>
    static bool messageShown = false;

    /// <summary>
    /// Escape, which is also the Android back key, opens the pause popup through its opener unless
    /// a settings popup clone is already open.
    /// </summary>
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            GameObject settingsPopup = GameObject.Find("SettingsPopup(Clone)");
            if (settingsPopup == null) {
                GameObject pauseButton = GameObject.Find("Canvas/CenterGroup/Buttons/PauseButton");
                pauseButton.GetComponent<PopupOpener>().OpenPopup();
            }
        }
    }

    void Awake() {
        //Check if instance already exists
        if (instance == null)
            instance = this;
        //If instance already exists and it's not this:
        else if (instance != this)
            Destroy(gameObject);
        // The counter is kept at 0 when missing, so the first Start sees 0 and InitGame's
        // increment makes the first game count 1, which checkInterstitialStatus and
        // ShowGameOverPopup treat as the first game.
        if (!PlayerPrefs.HasKey("Game.bonusFifteenLevelGameCount") ||
            PlayerPrefs.GetInt("Game.bonusFifteenLevelGameCount") == 0) {
            PlayerPrefs.SetInt("Game.bonusFifteenLevelGameCount", 0);
        }
        ThemeManager.instance.ApplyActiveTheme();
        StartCoroutine(Settings.instance.StartParticles());
        // UI references are looked up by fixed scene paths here, so they are ready before Start
        // calls InitGame.
        levelBlockGrid = GameObject.Find("Canvas/CenterGroup/levelBar/blockGrid");
        bestScoreTM = GameObject.Find("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text>();
        scoreTM = GameObject.Find("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text>();
        goldText = GameObject.Find("Canvas/CenterGroup/ScoreGroup/gold").GetComponent<Text>();
        boost = gameObject.GetComponent<Boost>();
    }

    void Start() {
        // Runs before InitGame increments the counter, so it fires only while no game of this mode
        // has been counted.
        if (PlayerPrefs.GetInt("Game.bonusFifteenLevelGameCount") == 0) {
            Settings.instance.sendAnalyticsEvent("BonusFifteenLevel", "FirstGameStarted", null);
        }
        boardScript = GetComponent<BonusFifteenLevelBoardManager>();
        Settings.gameMode = GameModes.BonusFifteenLevel;
        // This mode has no time levels; the flag may still be set by a time level played before.
        LevelsManager.isTimeMod = false;
        currentLevel = BonusFifteenLevelsManager.activeLevel;
        AdSystem.instance.startBanner();
        Settings.minimumConnectionCount = 3;
        InitGame();
        Settings.instance.sendAnalyticsScreen("BonusFifteenLevel");
    }

    /// <summary>
    /// The banner is hidden while the app is in the background and restarted 6 seconds after it
    /// resumes.
    /// </summary>
    public void OnApplicationPause(bool isPause) {
        if (isPause == false) {
            StartCoroutine(StartBannerAfter(6f));
        } else {
            AdSystem.instance.hideBanner();
        }
    }

    public IEnumerator StartBannerAfter(float seconds) {
        yield return new WaitForSeconds(seconds);
        AdSystem.instance.startBanner();
    }

    public void updateGoldText() {
        if (goldText != null) {
            goldText.text = GoldManager.count().ToString();
        }
    }

    /// <summary>
    /// Also runs for retry and next level, so every per-game value is reset here: score, moves,
    /// boosts, spawn settings, goal bar and board. The counter is incremented before any
    /// end-of-game ad check can run, and the board layout and Settings rows and columns are set
    /// before boardScript.setupScene.
    /// </summary>
    public void InitGame() {
        // Each game plays on its own copy of the stored level, so extra moves bought in one game
        // do not carry over to a retry or a later play.
        currentLevel = BonusFifteenLevelsManager.activeLevel = BonusFifteenLevelsManager.getLevel(currentLevel.level).copy();
        updateGoldText();
        PlayerPrefs.SetInt("Game.bonusFifteenLevelGameCount", PlayerPrefs.GetInt("Game.bonusFifteenLevelGameCount") + 1);
        Settings.instance.sendAnalyticsEvent("BonusFifteenLevel", "GameStarted", null);
        if (Settings.isMusicActive) {
            SoundManager.instance.PlayBackgroundMusic();
        }
        // These per-type settings are written before setupScene runs, so every game starts from
        // the same values.
        Settings.type1PercentageBonusFifteenGame = 2048;
        Settings.type2PercentageBonusFifteenGame = 1024;
        Settings.type3PercentageBonusFifteenGame = 512;
        Settings.type4PercentageBonusFifteenGame = 0;
        Settings.type5PercentageBonusFifteenGame = 0;
        Settings.type6PercentageBonusFifteenGame = 2048;
        Settings.type7PercentageBonusFifteenGame = 0;
        // No boost is active at the start of a game, and every boost is set back to passive.
        Boost.activeBoost = BoostType.None;
        instance.boost.SetPassiveAll();
        GameObject.Find("Canvas/CenterGroup/levelBar/levelText").GetComponent<Text>().text = string.Format(Lang.instance.getKey("level_current_level"), currentLevel.level);
        // The best score is read from prefs for each game, and updateScore writes it back.
        GameObject.Find("Canvas/CenterGroup/ScoreGroup/bestScore").GetComponent<Text>().text = PlayerPrefs.GetInt("Game.bestScoreBonusFifteenLevel").ToString();
        bestScore = PlayerPrefs.GetInt("Game.bestScoreBonusFifteenLevel");
        GameObject.Find("Canvas/CenterGroup/ScoreGroup/score").GetComponent<Text>().text = "0";
        Settings.isGameBusy = false;
        score = 0;
        moveCount = 0;
        sessionCount++;
        prepareLevelBar();
        prepareLevelBoard();
        prepareBoosts();
        boardScript.setupScene();
        requestInterstitials();
    }

    /// <summary>
    /// Board scale follows the larger of rows and columns, and the offset follows the exact rows ×
    /// columns pair. With 6 rows and 8 columns the scale is 0.87 and the offset is (-630, -450).
    /// Sizes outside 5 to 8 keep the defaults of 1.13 and (-630, -610).
    /// </summary>
    public void prepareLevelBoard() {
        float scale_x = 1.13f;
        float scale_y = 1.13f;
        float xDist = -630f;
        float yDist = -610f;

        int biggerEdge = Mathf.Max(currentLevel.columns, currentLevel.rows);
        // Rows and columns are copied into Settings before InitGame calls boardScript.setupScene.
        Settings.columns = currentLevel.columns;
        Settings.rows = currentLevel.rows;

        if (biggerEdge == 5) {
            scale_x = 1.35f;
            scale_y = 1.35f;
        }

        if (biggerEdge == 6) {
            scale_x = 1.13f;
            scale_y = 1.13f;
        }

        if (biggerEdge == 7) {
            scale_x = 1f;
            scale_y = 1f;
        }

        if (biggerEdge == 8) {
            scale_x = 0.87f;
            scale_y = 0.87f;
        }


        // Square sizes share (-630, -610). The more columns exceed rows, the less negative y gets
        // (5×8 uses -390); the more rows exceed columns, the less negative x gets (8×5 uses -410).
        if (currentLevel.rows == 5 && currentLevel.columns == 5) {
            xDist = -630f;
            yDist = -610f;
        }
        if (currentLevel.rows == 5 && currentLevel.columns == 6) {
            xDist = -630f;
            yDist = -500f;
        }
        if (currentLevel.rows == 5 && currentLevel.columns == 7) {
            xDist = -630f;
            yDist = -440f;
        }
        if (currentLevel.rows == 5 && currentLevel.columns == 8) {
            xDist = -615f;
            yDist = -390f;
        }
        if (currentLevel.rows == 6 && currentLevel.columns == 5) {
            xDist = -530f;
            yDist = -610f;
        }
        if (currentLevel.rows == 6 && currentLevel.columns == 6) {
            xDist = -630f;
            yDist = -610f;
        }
        if (currentLevel.rows == 6 && currentLevel.columns == 7) {
            xDist = -630f;
            yDist = -520f;
        }
        if (currentLevel.rows == 6 && currentLevel.columns == 8) {
            xDist = -630f;
            yDist = -450f;
        }
        if (currentLevel.rows == 7 && currentLevel.columns == 5) {
            xDist = -490f;
            yDist = -610f;
        }
        if (currentLevel.rows == 7 && currentLevel.columns == 6) {
            xDist = -550f;
            yDist = -610f;
        }
        if (currentLevel.rows == 7 && currentLevel.columns == 7) {
            xDist = -630f;
            yDist = -610f;
        }
        if (currentLevel.rows == 7 && currentLevel.columns == 8) {
            xDist = -630f;
            yDist = -530f;
        }
        if (currentLevel.rows == 8 && currentLevel.columns == 5) {
            xDist = -410f;
            yDist = -610f;
        }
        if (currentLevel.rows == 8 && currentLevel.columns == 6) {
            xDist = -500f;
            yDist = -610f;
        }
        if (currentLevel.rows == 8 && currentLevel.columns == 7) {
            xDist = -570f;
            yDist = -610f;
        }
        if (currentLevel.rows == 8 && currentLevel.columns == 8) {
            xDist = -630f;
            yDist = -610f;
        }

        // Both tweens take 0.1 s, so the board settles just after setup.
        GameObject.Find("Canvas/CenterGroup/Board").transform.DOScale(new Vector3(scale_x, scale_y, 1f), 0.1f);
        GameObject.Find("Canvas/CenterGroup/Board").transform.DOLocalMove(new Vector3(xDist, yDist, 0), 0.1f);
    }

    /// <summary>
    /// Goals whose type is 0 or less get no block, so the bar shows only the level's real goals,
    /// each named goal1 to goal5 by slot for blockReachAnimation. The move group is shown and
    /// filled only when the level has a move limit.
    /// </summary>
    public void prepareLevelBar() {
        clearLevelBar();
        putLevelBlock(1, currentLevel.goal1);
        putLevelBlock(2, currentLevel.goal2);
        putLevelBlock(3, currentLevel.goal3);
        putLevelBlock(4, currentLevel.goal4);
        putLevelBlock(5, currentLevel.goal5);
        if (currentLevel.moveLimit > 0) {
            GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup").gameObject.SetActive(true);
            GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount").GetComponent<Text>().text =
                currentLevel.moveLimit.ToString();
        }
    }

    public void prepareBoosts() {
        // Both boosts are given a gold value of 15, and the move boost is labelled +3.
        boost.setBoostGold(BoostType.Thunderstorm, 15);
        boost.setBoostGold(BoostType.Move, 15);
        boost.setMoveBoostText("+3");
    }

    /// <summary>
    /// In move mode the extra count raises this game's copy of the level's move limit; in time mode
    /// each call adds a flat 5 seconds, whatever move is passed.
    /// </summary>
    public void addMove(int move) {
        if (!LevelsManager.isTimeMod) {
            // Raising the copy's limit also raises the share left in calculateLevelStar, for
            // example from limit 20 to 23.
            currentLevel.moveLimit += move;
            updateMoveCount();
        } else {
            boardScript.timeLeft += 5;
            setMoveCount(boardScript.timeLeft);
        }
    }

    /// <summary>
    /// Shows moves left as the limit minus boardScript.moveCount; with limit 20 and 7 used it shows
    /// 13. Levels with no limit leave the label untouched.
    /// </summary>
    public void updateMoveCount() {
        if (currentLevel.moveLimit > 0) {
            setMoveCount(currentLevel.moveLimit - boardScript.moveCount);
        }
    }

    public void setMoveCount(int moveCount) {
        // Negative values are ignored, so the label stays at its last non-negative count.
        if (moveCount >= 0) {
            GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount").GetComponent<Text>().text =
                moveCount.ToString();
        }
    }

    /// <summary>
    /// goal is the slot number used in the block's name. type is shown as the block's text and in
    /// its tag as M plus the type, so type 3 gives tag M3. SetParent with false keeps the block's
    /// local layout values inside the grid.
    /// </summary>
    public void putLevelBlock(int goal, int type) {
        if (type > 0) {
            GameObject block = Instantiate(levelBlock, new Vector3(0f, 0f, 0f), Quaternion.identity);
            block.tag = "M" + type.ToString();
            ThemeManager.instance.ApplyTheme(block, ThemeManager.instance.GetTheme(ThemeManager.instance.getActiveTheme()), false);
            block.transform.FindChild("Text").GetComponent<Text>().text = type.ToString();
            block.name = "goal" + goal.ToString();
            block.transform.SetParent(levelBlockGrid.transform, false);
        }
    }

    public void clearLevelBar() {
        // Destroy takes effect at the end of the frame, so the old blocks still sit in the grid
        // while new ones are added in the same call.
        foreach (Transform child in levelBlockGrid.transform) {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// goal must match a block made by putLevelBlock, which means a goal with type above 0. The
    /// block spins once in 0.6 s while its text dims and its colour turns to the theme's A1.
    /// </summary>
    public void blockReachAnimation(int goal) {
        GameObject block = levelBlockGrid.transform.FindChild("goal" + goal.ToString()).gameObject;
        SoundManager.instance.PlaySound("magicSound");
        block.transform.DORotate(new Vector3(0f, 0f, 360f), 0.6f, RotateMode.FastBeyond360);
        block.GetComponentInChildren<Text>().DOColor(new Color32(50, 50, 50, 152), 0.6f);
        block.GetComponent<Image>().DOColor(ThemeManager.theme.A1, 0.6f);
    }

    /// <summary>
    /// Slides the banner in to x 0. hideMessage sends it out to the right and then snaps it to
    /// -2000 on the left, so the next showMessage slides in from the left.
    /// </summary>
    public void showMessage(string text) {
        messageShown = true;
        bonusMessageObject.transform.FindChild("Text").GetComponent<Text>().text = text;
        bonusMessageObject.transform.DOLocalMoveX(0f, 0.5f).SetEase(Ease.OutExpo);
    }

    public void hideMessage() {
        if (messageShown == false)
            return;

        // Position and flag are reset only when the slide-out tween completes, so a second call
        // during the slide starts another tween.
        bonusMessageObject.transform.DOLocalMoveX(2000f, 0.5f).SetEase(Ease.InExpo).OnComplete(() =>
        {
            bonusMessageObject.transform.localPosition = new Vector3(-2000f, bonusMessageObject.transform.localPosition.y, 0f);
            messageShown = false;
        });
    }

    /// <summary>
    /// The click check is a coroutine on the board script, started from this object so it runs
    /// under this manager.
    /// </summary>
    public void gridClicked(int x, int y) {
        StartCoroutine(boardScript.checkBoardClick(x, y));
    }

    /// <summary>
    /// Opens the game-over popup with the video button shown only when a rewarded video is ready,
    /// then shows an interstitial over it when checkInterstitialStatus allows. nextGiftDate is set
    /// five minutes from now.
    /// </summary>
    public void GameOver() {
        SoundManager.instance.PlaySound("gameOverSound");
        Settings.nextGiftDate = System.DateTime.Now.AddMinutes(5);
        gameOverPrefab.transform.FindChild("levelText").GetComponent<Text>().text = string.Format(Lang.instance.getKey("level_current_level"), currentLevel.level);
        if (AdSystem.instance.isRewardedVideoReady()) {
            gameOverPrefab.transform.FindChild("videoAds").gameObject.SetActive(true);
        }
        else {
            gameOverPrefab.transform.FindChild("videoAds").gameObject.SetActive(false);
        }
        Settings.instance.OpenPrefab(gameOverPrefab);
        if (checkInterstitialStatus()) {
            SoundManager.instance.StopBackgroundMusic();
            AdSystem.instance.showInterstitial();
        }
    }

    /// <summary>
    /// Saved progress only moves up: the finished level and the level's stars are stored only when
    /// higher than before. The gold paid equals the star count, 1 to 3, and is paid on every pass,
    /// replays included.
    /// </summary>
    public void LevelSuccess() {
        SoundManager.instance.PlaySound("bonusAnimation");
        int finishedLevel = BonusFifteenLevelsManager.getFinishedLevel();
        if (currentLevel.level > finishedLevel) {
            BonusFifteenLevelsManager.setFinishedLevel(currentLevel.level);
        }
        int star = calculateLevelStar();
        int finishedStar = BonusFifteenLevelsManager.getFinishedLevelStar(currentLevel.level);
        if (star > finishedStar) {
            BonusFifteenLevelsManager.setFinishedLevelStar(currentLevel.level, star);
        }
        GoldManager.increment(star);
        updateGoldText();
        levelPassedPrefab.GetComponent<BonusFifteenLevelPassedController>().SetStar(star);
        levelPassedPrefab.transform.FindChild("Text").GetComponent<Text>().text = string.Format(Lang.instance.getKey("level_current_level"), currentLevel.level);
        levelPassedPrefab.transform.FindChild("gold_row/gold").GetComponent<Text>().text = star.ToString();
        Settings.instance.OpenPrefab(levelPassedPrefab);

        if (checkInterstitialStatus()) {
            SoundManager.instance.StopBackgroundMusic();
            AdSystem.instance.showInterstitial();
        }
    }

    public int calculateLevelStar() {
        // Share of the move limit left. With limit 20, 17 moves used leaves 0.15 and gives 2
        // stars; more than 20% left gives 3, and 10% or less gives 1. A level with no move limit (0)
        // keeps them all.
        float rate = BonusFifteenLevelsManager.activeLevel.moveLimit > 0 ? 1 - ((float)boardScript.moveCount / (float)BonusFifteenLevelsManager.activeLevel.moveLimit) : 1;
        int star = 0;
        if (rate <= 0.1f) {
            star = 1;
        } else if (rate <= 0.2f) {
            star = 2;
        } else {
            star = 3;
        }
        return star;
    }

    /// <summary>
    /// Past the last level, a message is shown and the Mods scene loads after 2 seconds. Otherwise
    /// the next stored level becomes active, and InitGame replaces it with its own copy.
    /// </summary>
    public void nextLevelClicked() {
        int nextLevel = currentLevel.level + 1;
        if (nextLevel > BonusFifteenLevelsManager.levels.Count) {
            Message.instance.Show(Lang.instance.getKey("finished_all_level"), MessageType.Info);
            StartCoroutine(Settings.instance.TransitionAfter(2f, "Mods"));
        } else {
            currentLevel = BonusFifteenLevelsManager.getLevel(nextLevel);
            BonusFifteenLevelsManager.activeLevel = currentLevel;
            InitGame();
        }
    }

    public void retryLevelClicked() {
        InitGame();
    }

    /// <summary>
    /// When an interstitial is shown, the rewarded popup is opened 1 second later instead of at
    /// once.
    /// </summary>
    public void DisplayRewardedVideoPopup() {
        if (checkInterstitialStatus()) {
            SoundManager.instance.StopBackgroundMusic();
            AdSystem.instance.showInterstitial();
            StartCoroutine(showRewardedPopupAfter(1f));
        } else {
            Settings.instance.OpenPrefab(rewardedVideoPopup);
        }
    }

    public IEnumerator showRewardedPopupAfter(float seconds) {
        yield return new WaitForSeconds(seconds);
        Settings.instance.OpenPrefab(rewardedVideoPopup);
    }

    /// <summary>
    /// Gold is calculateGold of the score, raised to 10 when Game.gameSession and the game counter
    /// are both 1, then doubled when rewardedWatched is set or Game.noAds is 1. Score 800 gives 8,
    /// raised to 10 in that first game, and doubled to 20.
    /// </summary>
    public void ShowGameOverPopup() {
        Settings.instance.sendAnalyticsEvent("BonusFifteen", "GameOver", "score", score);
        Settings.instance.sendAnalyticsEvent("BonusFifteen", "GameOver", "moveCount", boardScript.moveCount);
        int earnedGold = calculateGold();
        if (PlayerPrefs.GetInt("Game.gameSession") == 1 &&
            PlayerPrefs.GetInt("Game.bonusFifteenLevelGameCount") == 1 && earnedGold < 10) {
            earnedGold = 10;
        }
        if (rewardedWatched || PlayerPrefs.GetInt("Game.noAds") == 1) {
            earnedGold *= 2;
        }
        GoldManager.increment(earnedGold);
        updateGoldText();
        gameOverPrefab.transform.FindChild("BoardGroup/earned/gold").GetComponent<Text>().text = earnedGold.ToString();
        gameOverPrefab.transform.FindChild("BoardGroup/score").GetComponent<Text>().text = score.ToString();
        gameOverPrefab.transform.FindChild("goldGroup/gold").GetComponent<Text>().text = GoldManager.count().ToString();

        int percentage = getBetterThanPercetage(score);

        if (Settings.settings_betterThan == 1) {
            gameOverPrefab.transform.FindChild("BetterThan").gameObject.SetActive(true);
            if (Lang.instance.getKey("better_than") != null) {
                gameOverPrefab.transform.FindChild("BetterThan/Text").GetComponent<Text>().text =
                    string.Format((Lang.instance.getKey("better_than")), percentage.ToString() + "%");
            }
        } else {
            gameOverPrefab.transform.FindChild("BetterThan").gameObject.SetActive(false);
        }

        // The ModesScene badge appears only after more than four games of this mode while
        // LevelsManager.isDailyLevelPlayed returns false.
        if (LevelsManager.isDailyLevelPlayed() == false && PlayerPrefs.GetInt("Game.bonusFifteenLevelGameCount") > 4) {
            gameOverPrefab.transform.FindChild("ModesScene/badge").gameObject.SetActive(true);
        } else {
            gameOverPrefab.transform.FindChild("ModesScene/badge").gameObject.SetActive(false);
        }

        Settings.instance.OpenPrefab(gameOverPrefab);
        SocialAPI.instance.saveScore(score, GameModes.BonusFifteenLevel);
    }

    /// <summary>
    /// A log curve of the score clamped to 1 to 99. For score 1000: 26.53 × ln 1000 − 114.7 ≈ 68.6,
    /// returned as 69. Score 0 gives negative infinity from Mathf.Log and clamps to 1.
    /// </summary>
    public int getBetterThanPercetage(int score) {
        float percentage = 26.53f * Mathf.Log(score) - 114.7f;
        if (percentage > 99) percentage = 99;
        if (percentage < 1) percentage = 1;
        return Mathf.RoundToInt(percentage);
    }

    /// <summary>
    /// Piecewise linear in score and continuous at the joins: 10 gold per 1000 up to 1000, then 1
    /// per 500 up to 5000 (18 at 5000), then 0.75 per 1000. The result is rounded up, so 3000 gives
    /// 14 and 7000 gives 19.5, returned as 20.
    /// </summary>
    public int calculateGold() {
        float gold = 0;
        if (score > 5000) {
            gold = 18 + ((score - 5000f) / 1000f * 0.75f);
        } else if (score > 1000) {
            gold = 10 + ((score - 1000f) / 500f * 1.0f);
        } else {
            gold = (float)score / 1000 * 10;
        }
        return Mathf.CeilToInt(gold);
    }

    /// <summary>
    /// Stores value under the prefs key only after the given delay.
    /// </summary>
    public IEnumerator setupBoardFromString(int value, float second) {
        yield return new WaitForSeconds(second);
        PlayerPrefs.SetInt("Game.setupBoardFromStringForBonusFifteen", value);
    }

    public IEnumerator showMessageAndHide(int bonusCount) {
        // The combo score is 500 × 1.2^(bonusCount − 3), truncated to an int: 3 gives 500 and 4
        // gives 600.
        int comboScore = (int)(500 * Mathf.Pow(1.2f, bonusCount - 3));
        GameObject scoreText = GameObject.Find("Canvas/CenterGroup/ScoreGroup/scoreAnimation");
        scoreText.GetComponent<Text>().text = "+" + comboScore.ToString();
        bonusMessageObject.transform.FindChild("Text").GetComponent<Text>().text = "Combo " + bonusCount.ToString();
        // The timed steps slide the banner in and out, then drop and fade the +score text while
        // adding it to the score, and finally put the banner back at -2000 and the text back at
        // -165. messageShown is not changed.
        yield return new WaitForSeconds(0.7f);
        bonusMessageObject.transform.DOLocalMoveX(0f, 0.5f).SetEase(Ease.OutExpo);
        yield return new WaitForSeconds(1f);
        bonusMessageObject.transform.DOLocalMoveX(2000f, 0.5f).SetEase(Ease.InExpo);
        yield return new WaitForSeconds(0.45f);
        scoreText.transform.DOLocalMoveY(-65f, 0.3f);
        scoreText.GetComponent<Text>().DOColor(new Color32(118, 173, 175, 255), 0.3f);
        yield return new WaitForSeconds(0.3f);
        updateScore(comboScore);
        scoreText.GetComponent<Text>().DOColor(new Color32(118, 173, 175, 0), 0.3f);
        yield return new WaitForSeconds(1f);
        bonusMessageObject.transform.localPosition = new Vector3(-2000f, bonusMessageObject.transform.localPosition.y, 0f);
        scoreText.transform.DOLocalMoveY(-165f, 0.3f);
    }

    /// <summary>
    /// The same drop and fade as the combo, with yellow text and no banner; only the score passed
    /// in is added.
    /// </summary>
    public IEnumerator showBonusScore(int score) {
        yield return new WaitForSeconds(0.1f);
        GameObject scoreText = GameObject.Find("Canvas/CenterGroup/ScoreGroup/scoreAnimation");
        scoreText.transform.DOLocalMoveY(-65f, 0.3f);
        scoreText.GetComponent<Text>().DOColor(new Color32(254, 206, 108, 255), 0.3f);
        yield return new WaitForSeconds(0.6f);
        updateScore(score);
        scoreText.GetComponent<Text>().DOColor(new Color32(254, 206, 108, 0), 0.6f);
        yield return new WaitForSeconds(0.6f);
        scoreText.transform.DOLocalMoveY(-165f, 0.6f);
    }

    /// <summary>
    /// The best score follows the score whenever the score reaches it and is written to prefs on
    /// every call. Both labels count up from their old values.
    /// </summary>
    public void updateScore(int newScore) {
        int oldScore = score;
        int oldBestScore = bestScore;
        score += newScore;
        if (score >= bestScore) {
            bestScore = score;
        }
        StartCoroutine(Settings.instance.incrementText(scoreTM, oldScore, score, 0));
        StartCoroutine(Settings.instance.incrementText(bestScoreTM, oldBestScore, bestScore, 0));
        PlayerPrefs.SetInt("Game.bestScoreBonusFifteenLevel", bestScore);
    }

    /// <summary>
    /// Always false in the first game of this mode (counter 1); otherwise follows
    /// Settings.instance.checkAdSeconds.
    /// </summary>
    public bool checkInterstitialStatus() {
        bool status = false;
        if (PlayerPrefs.GetInt("Game.bonusFifteenLevelGameCount") == 1) {
            return false;
        }
        if (Settings.instance.checkAdSeconds()) {
            status = true;
        }
        return status;
    }

    public void requestInterstitials() {
        // Random.Range with ints excludes the maximum, so the delay is 5 to 9 seconds.
        int seconds = Random.Range(5, 10);
        StartCoroutine(AdSystem.instance.requestInterstitial(seconds));
    }
}
