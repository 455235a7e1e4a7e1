using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Bonus fifteen from the Mods screen: the endless game (a 7 clears its 3x3 area) and its levels.
public class BonusFifteenTests : GameTest
{
	const string ToList = "click Canvas OpenMods\nwait 1.5\nclick Canvas/CenterGroup/Mods/BonusFifteenMode PlayBonusFifteenMode\nwait 1.5";
	const string Sixes = "231234\n312341\n126123\n236612\n111234\n234123";
	const string Edges = "434143\n343134\n212121\n121312\n343234\n434243";

	// Leaves a board (rows top first) as the game saves it, "x;y;number;type" joined by "|": the next game takes it back.
	static void Save(string rows)
	{
		PlayerPrefs.SetString("Game.boardTextForBonusFifteen", SavedBoard(rows, t => t));
		PlayerPrefs.SetInt("Game.setupBoardFromStringForBonusFifteen", 1);
	}

	static string Column(BoardManager b, int x, int rows = 6) { return string.Concat(Enumerable.Range(1, rows).Select(y => b.boardMatrix[x, y])); }
	static string Row(int[,] m, int y) { return string.Concat(Enumerable.Range(1, 6).Select(x => m[x, y])); }

	// Taps the first group (of the given type, if any) that the board takes.
	static bool TapGroup(BoardManager b, int type = 0)
	{
		for (int x = 1; x <= Settings.columns; x++)
			for (int y = 1; y <= Settings.rows; y++)
				if ((type == 0 || b.boardMatrix[x, y] == type) && b.getConnectionMatrix(x, y).Count >= 2)
				{
					Run("tap " + x + " " + y + "\nwait 2.5");
					return true;
				}
		return false;
	}

	static BonusFifteenBoardManager Endless(string rows)
	{
		Boot();
		Run("wait 6");
		Save(rows);
		Run("scene BonusFifteen\nwait 1");
		return BonusFifteenManager.instance.boardScript;
	}

	[Fact]
	public async Task TheEndlessGameMergesClearsAroundASevenEndsWithGoldAndUnlocksTheLevels()
	{
		string prefs = Path.GetTempFileName();
		Boot(prefs);
		Assert.DoesNotContain("(inactive)", Run("wait 6\n" + ToList + "\nshow Canvas/LockedGroup"));
		Save(Sixes);
		Assert.Contains("Text: \"Tap three or more same blocks to merge them\"", Run("click LevelsManager PlayEndlessMode\nwait 2\nshow Canvas"));
		BonusFifteenBoardManager board = BonusFifteenManager.instance.boardScript;

		Run("tap 5 3\nwait 1.5");
		Assert.Equal(1, board.boardMatrix[5, 3]);
		Assert.Contains("score: \"0\"", Run("show Canvas/CenterGroup/ScoreGroup"));
		// The three 1s become one 2 on the tapped cell, and the column beside it falls in.
		Run("tap 3 2\nwait 2");
		Assert.Equal(2, board.boardMatrix[3, 2]);
		Assert.Equal("221", Column(board, 1, 3));
		Assert.Contains("score: \"5\"", Run("show Canvas/CenterGroup/ScoreGroup"));
		// The 6s make a 7, which clears columns 2-4 of rows 2-4 (and ends the tutorial); row 1 and column 5 stay.
		Run("tap 3 3\nwait 3");
		Assert.Contains("score: \"105\"", Run("show Canvas/CenterGroup/ScoreGroup"));
		Assert.Equal("234123", Row(board.boardMatrix, 1));
		Assert.Equal("231243", Column(board, 5));
		Assert.All(Enumerable.Range(1, 6), x => Assert.Matches("^[1-4]{6}$", Column(board, x)));
		Assert.Equal(2, PlayerPrefs.GetInt("BonusFifteenTutorialMode"));

		// Saved after each move, the game comes back after a restart.
		int[,] saved = (int[,])board.boardMatrix.Clone();
		Restart(prefs);
		Run("wait 6\n" + ToList + "\nclick LevelsManager PlayEndlessMode\nwait 3");
		board = BonusFifteenManager.instance.boardScript;
		Assert.Contains("score: \"105\"", Run("show Canvas/CenterGroup/ScoreGroup"));
		Assert.All(Enumerable.Range(1, 6), y => Assert.Equal(Row(saved, y), Row(board.boardMatrix, y)));

		// Played to the end: 10 gold buys no continue, so after the video offer the game is over with its gold.
		int gold = GoldManager.count();
		for (int i = 0; i < 300 && GameObject.Find("Canvas/RewardedVideoPopup(Clone)") == null; i++)
			if (!TapGroup(board)) Run("wait 1");
		string over = Run("click Canvas/RewardedVideoPopup(Clone) clickedNo\nwait 1\nshow Canvas/GameOverPopup(Clone)");
		// Not the first session: a 100 points a gold up to 1000, then 10 and one a 500 more (up to 5000), rounded up.
		int score = BonusFifteenManager.instance.score, earned = score > 1000 ? 10 + (score + 499 - 1000) / 500 : (score + 99) / 100;
		Assert.Equal(gold + earned, GoldManager.count());
		Assert.Contains("earned\n      gold: \"" + earned + "\"\n    score: \"" + score + "\"", over);
		// The game over, and a retry, drop this mode's saved strike price.
		Assert.Equal(0, PlayerPrefs.GetInt("Game.BonusFifteenLastThunderstormGold"));
		await AssertSharedBoardIs(board, 36);
		Assert.Contains("score: \"0\"", Run("click Canvas/GameOverPopup(Clone) retryGame+Close\nwait 2\nshow Canvas/CenterGroup/ScoreGroup"));
		Assert.Equal("event BonusFifteen/Restart/score/" + score, GoogleAnalyticsV4.hits.FindLast(h => h.Contains("/Restart/")));
		TapGroup(board);
		Run("click Canvas/CenterGroup/Buttons/RetryButton OnMouseDown\nwait 2");
		Assert.Equal(0, PlayerPrefs.GetInt("Game.BonusFifteenLastThunderstormGold"));

		string list = Run("click Canvas/CenterGroup/Buttons/PauseButton OpenPopup\nclick Canvas/SettingsPopup(Clone)/HomeButton PerformTransition\nwait 1.5\n" + ToList + "\nshow Canvas");
		Assert.Contains("LockedGroup (inactive)", list);
		Assert.Contains("bestText: \"Best : " + score + "\"", list);
	}

	[Fact]
	public void ALevelIsPassedWithStarsThenFailedRetriedAndGivenMoreMoves()
	{
		Boot();
		PlayerPrefs.SetInt("Game.bonusFifteenGameCount", 1);
		string list = Run("wait 6\n" + ToList + "\nshow Canvas/CenterGroup/Mask/Scroll/Content");
		Assert.Contains("level_1\n    active\n      Text: \"1\"", list);
		Assert.Contains("level_2\n    active (inactive)", list);
		string bar = Run("click Canvas/CenterGroup/Mask/Scroll/Content/level_1 loadLevel\nwait 2\nshow Canvas/CenterGroup/levelBar");
		Assert.Contains("goal1\n      Text: \"2\"\n  levelText: \"Level 1\"\n  moveGroup\n    moveCount: \"25\"", bar);
		BonusFifteenLevelBoardManager board = BonusFifteenLevelManager.instance.boardScript;

		// One merge of 1s makes the 2 the level asks for: passed in 1 of 25 moves, 3 stars and 3 gold.
		int gold = GoldManager.count();
		Assert.True(TapGroup(board, 1));
		Assert.Contains("Text: \"Level 1\"\n  gold_row\n    gold: \"3\"", Run("show Canvas/LevelPassedPrefab(Clone)"));
		Assert.Equal(gold + 3, GoldManager.count());
		Assert.Equal(1, BonusFifteenLevelsManager.getFinishedLevel());
		Assert.Equal(3, BonusFifteenLevelsManager.getFinishedLevelStar(1));
		bar = Run("click Canvas/LevelPassedPrefab(Clone) nextLevelClicked+Close\nwait 2\nshow Canvas/CenterGroup/levelBar");
		Assert.Contains("goal2\n      Text: \"3\"\n  levelText: \"Level 2\"", bar);

		// The last move makes the 2 but not the 3: failed, then retried from the start.
		board.moveCount = 24;
		Assert.True(TapGroup(board, 1));
		Assert.Contains("levelText: \"Level 2\"\n  videoAds\n", Run("show Canvas/BonusFifteenLevelGameOverPrefab(Clone)"));
		Assert.Null(GameObject.Find("Canvas/LevelPassedPrefab(Clone)"));
		string retried = Run("click Canvas/BonusFifteenLevelGameOverPrefab(Clone) retryClicked+Close\nwait 2\nshow Canvas/CenterGroup");
		Assert.Contains("moveCount: \"25\"", retried);
		Assert.Contains("score: \"0\"", retried);

		// Failed again: the video gives 15 gold, which buys the Move boost's 3 more moves.
		board.moveCount = 24;
		Assert.True(TapGroup(board, 1));
		gold = GoldManager.count();
		Run("click Canvas/BonusFifteenLevelGameOverPrefab(Clone) videoYesClicked+Close\nwait 1");
		Assert.Equal(gold + 15, GoldManager.count());
		Assert.Contains("moveCount: \"3\"", Run("click Canvas/BottomGroup/BoostGroup/Move OnMouseDown\nwait 1\nshow Canvas/CenterGroup/levelBar"));
		Assert.Equal(gold, GoldManager.count());

		// Failed on the last bought move: the retry starts from the level's own 25 moves.
		board.moveCount = 27;
		Assert.True(TapGroup(board, 1));
		Assert.Contains("moveCount: \"25\"", Run("click Canvas/BonusFifteenLevelGameOverPrefab(Clone) retryClicked+Close\nwait 2\nshow Canvas/CenterGroup/levelBar"));
	}

	[Fact]
	public void AMoveThatLeavesNoGroupKeepsTheBoardUntilTheShuffleMakesOne()
	{
		Boot();
		Run("wait 6");
		BonusFifteenLevelsManager.levels[9] = BonusFifteenLevelsManager.activeLevel = new BonusFifteenLevel { level = 9, goal1 = 7, moveLimit = 20 };
		Run("scene BonusFifteenLevel\nwait 1");
		BonusFifteenLevelBoardManager board = BonusFifteenLevelManager.instance.boardScript;
		// 5s and 6s, which a shuffle leaves in place, part the few low blocks; only 7s fall in.
		Place(board, (x, y, type) => board.createBlock(x, y, type), "656165", "565656", "656525", "165656", "156565", "121656");
		Settings.type1PercentageBonusFifteenGame = Settings.type2PercentageBonusFifteenGame = Settings.type3PercentageBonusFifteenGame = Settings.type6PercentageBonusFifteenGame = 0;
		Settings.type7PercentageBonusFifteenGame = 1;
		Run("wait 1");

		// The 1s make a 2 beside a 2 and a 1, with a 2 and a 1 apart: no group, so the low blocks are
		// shuffled until the three 2s meet, and the board takes taps again only then (at 25 frames a second).
		Run("tap 1 1");
		AssertTheShuffleHoldsTheBoardUntilPlayable(board, board.checkGameOver, 500);
	}

	[Fact]
	public void AVideoWatchedAtTheEndDoublesTheGoldAlsoWhenTheBackKeyClosesIt()
	{
		BonusFifteenBoardManager board = Endless(Edges);
		PlayerPrefs.SetInt("Game.bonusFifteenGameCount", 2);
		BonusFifteenManager.instance.updateScore(250);
		int gold = GoldManager.count(), offered = BonusFifteenManager.instance.calculateGold();
		board.boardMatrix = Checkerboard(6);
		board.checkGameOverAndFinishGame();
		for (int i = 0; i < 100 && GameObject.Find("Canvas/RewardedVideoPopup(Clone)") == null; i++) Run("wait 0.05");

		// Watched as soon as it is offered, before the offer has counted up; then the back key.
		Assert.Contains("goldText: \"" + offered * 2 + "\"", Run("click Canvas/RewardedVideoPopup(Clone) clickedYes\nwait 1.5\nshow Canvas/RewardedVideoPopup(Clone)"));
		Assert.Contains("gold: \"" + offered * 2 + "\"", Run("key Escape\nwait 1\nshow Canvas/GameOverPopup(Clone)/BoardGroup/earned"));
		Assert.Equal(gold + offered * 2, GoldManager.count());
	}

	[Fact]
	public void MergesScoreByTypeAndNewNumbersRaiseTheSpawnWeights()
	{
		BonusFifteenBoardManager endless = Board<BonusFifteenBoardManager>("1");
		BonusFifteenLevelBoardManager level = Board<BonusFifteenLevelBoardManager>("1");
		int[] points = { 0, 5, 10, 20, 30, 50, 100, 500, 0 };
		Assert.Equal(points, Enumerable.Range(0, 9).Select(endless.scoreMap));
		Assert.Equal(points, Enumerable.Range(0, 9).Select(level.scoreMap));
		Settings.type5PercentageBonusFifteenGame = 0;
		endless.updateProbability(5);
		Assert.Equal(0, endless.newBlockWeights()[5]);
		// The first 6 lets 5s fall in from then on.
		endless.updateProbability(6);
		Assert.Equal(128, endless.newBlockWeights()[5]);
		Settings.type5PercentageBonusFifteenGame = 0;
	}

	[Fact]
	public void ASevenClearsOnlyTheSquareAroundItCutAtTheBoardEdges()
	{
		BonusFifteenBoardManager board = Endless(Edges);
		// At the corner only 2x2 cells go: what stood above falls two rows; column 3 keeps all.
		board.StartCoroutine(board.type4Bonus(7, 1, 1));
		Run("wait 2");
		Assert.Equal("1234", Column(board, 1, 4));
		Assert.Equal("2143", Column(board, 2, 4));
		Assert.Equal("431234", Column(board, 3));
		// On the right edge 2x3 cells go, rows 2-4 of columns 5-6; row 1 and column 4 stay.
		board.StartCoroutine(board.type4Bonus(7, 6, 3));
		Run("wait 2");
		Assert.Equal("434", Column(board, 5, 3));
		Assert.Equal("343", Column(board, 6, 3));
		Assert.Equal("223111", Column(board, 4));
	}

	[Fact]
	public void NoMoveLeftAsksToContinueWhileTheGoldBuysAThunderstorm()
	{
		BonusFifteenBoardManager board = Endless(Edges);
		int[,] playable = (int[,])board.boardMatrix.Clone();
		int[,] stuck = Checkerboard(6);
		GoldManager.increment(20 - GoldManager.count());
		board.boardMatrix = stuck;
		board.checkGameOverAndFinishGame();
		Assert.Contains("ContinueWithStar\n      Text: \"15\"\n    ContinueWithRewarded\n", Run("wait 0.5\nshow Canvas/RewardedContinuePopup(Clone)"));

		// Continued with gold: the thunderstorm is armed, takes the tapped block and doubles its price.
		board.boardMatrix = playable;
		Run("click Canvas/RewardedContinuePopup(Clone) ContinueWithStar+Close\nwait 0.5");
		Assert.Equal(BoostType.Thunderstorm, Boost.activeBoost);
		Assert.Contains("Tap a block to remove it", Run("show Canvas/BonusMessage"));
		Run("tap 1 1\nwait 1.5");
		Assert.Equal("3123", Column(board, 1, 4));
		Assert.Equal(5, GoldManager.count());
		Assert.Contains("goldText: \"30\"", Run("show Canvas/BottomGroup/BoostGroup"));
		Assert.Equal(BoostType.None, Boost.activeBoost);

		// Asked again, only the gold button is offered; when its bar runs out the game is over.
		GoldManager.increment(25);
		board.boardMatrix = stuck;
		board.checkGameOverAndFinishGame();
		Assert.Contains("Text: \"30\"\n    ContinueWithRewarded (inactive)", Run("wait 0.5\nshow Canvas/RewardedContinuePopup(Clone)"));
		string over = Run("wait 13\nshow Canvas");
		Assert.DoesNotContain("RewardedContinuePopup", over);
		Assert.Contains("GameOverPopup(Clone)", over);
	}

	[Fact]
	public void GoalsAreTakenOnePerMergeAndStarsFollowTheMovesLeft()
	{
		Boot();
		Run("wait 6");
		BonusFifteenLevelsManager.levels[2] = BonusFifteenLevelsManager.activeLevel = new BonusFifteenLevel { level = 2, goal1 = 2, goal2 = 2, goal3 = 3, moveLimit = 20 };
		Run("scene BonusFifteenLevel\nwait 1");
		BonusFifteenLevelBoardManager board = BonusFifteenLevelManager.instance.boardScript;
		// Each merge takes the first open goal of its number; goals 4 and 5 (0) count as met.
		Assert.Equal(new[] { 1, 2, 0, 0 }, new[] { board.checkGoalCompleted(2), board.checkGoalCompleted(2), board.checkGoalCompleted(2), board.checkGoalCompleted(4) });
		Assert.False(board.checkLevelPassed());
		Assert.Equal(3, board.checkGoalCompleted(3));
		Assert.True(board.checkLevelPassed());

		// Stars by the share of moves left: over 20% 3, over 10% 2, else 1; the limit ends the level.
		foreach (int[] movesStars in new[] { new[] { 10, 3 }, new[] { 17, 2 }, new[] { 19, 1 } })
		{
			board.moveCount = movesStars[0];
			Assert.Equal(movesStars[1], BonusFifteenLevelManager.instance.calculateLevelStar());
		}
		Assert.False(board.checkMoveCountReached());
		board.moveCount = 20;
		Assert.True(board.checkMoveCountReached());

		// A later pass with fewer stars keeps the best ones saved.
		BonusFifteenLevelsManager.setFinishedLevelStar(2, 3);
		board.moveCount = 19;
		BonusFifteenLevelManager.instance.LevelSuccess();
		Assert.Contains("gold: \"1\"", Run("show Canvas/LevelPassedPrefab(Clone)"));
		Assert.Equal(3, BonusFifteenLevelsManager.getFinishedLevelStar(2));
		Assert.Equal(2, BonusFifteenLevelsManager.getFinishedLevel());
		// A level with no move limit (0) keeps all its stars.
		BonusFifteenLevelsManager.activeLevel.moveLimit = 0;
		Assert.Equal(3, BonusFifteenLevelManager.instance.calculateLevelStar());
	}
}
