using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Make-fifteen: the endless game (merge two or more to one number up, up to 13) and its levels, from the level list.
public class MakeFifteenTests : GameTest
{
	const string ToList = "click Canvas OpenMods\nwait 1.5\nclick Canvas/CenterGroup/Mods/MakeFifteenMode PlayMakeFifteenMode\nwait 1.5";

	static BoardManager B { get { return Settings.gameMode == GameModes.MakeFifteen ? (BoardManager)MakeFifteenManager.instance.boardScript : MakeFifteenLevelManager.instance.boardScript; } }

	// The lowest cell of the first group of two or more (or of a lone block) of number n (any when 0), as "X Y".
	static string Cell(bool group, int n = 0)
	{
		for (int y = 1; y <= Settings.rows; y++)
			for (int x = 1; x <= Settings.columns; x++)
			{
				int t = B.boardMatrix[x, y];
				if (t > 0 && t < 70 && (n == 0 || t == n) && B.getConnectionMatrix(x, y).Count > 0 == group) return x + " " + y;
			}
		return null;
	}

	static int At(string cell) { return B.boardMatrix[cell[0] - '0', cell[2] - '0']; }

	static string Number(string cell) { return B.getBlockObject(cell[0] - '0', cell[2] - '0').GetComponentInChildren<Text>().text; }

	// The endless game resumed from a saved board (rows top first), score, thunderstorm price and gold.
	static void Endless(string rows, int score, int price, int gold)
	{
		Boot();
		Run("wait 6");
		PlayerPrefs.SetString("Game.boardTextForMakeFifteen", SavedBoard(rows, t => t));
		PlayerPrefs.SetInt("Game.setupBoardFromStringForMakeFifteen", 1);
		PlayerPrefs.SetInt("Game.makeFifteen_score", score);
		PlayerPrefs.SetInt("Game.MakeFifteenLastThunderstormGold", price);
		PlayerPrefs.SetInt("Game.makeFifteenGameCount", 5);
		PlayerPrefs.SetInt("Game.gold", gold);
		Run("scene MakeFifteen\nwait 1");
	}

	[Fact]
	public async Task ANewPlayerPlaysTheEndlessGameToItsEndWhichUnlocksTheLevels()
	{
		Boot();
		string list = Run("wait 6\n" + ToList + "\nshow Canvas");
		Assert.Contains("LockedGroup\n    Text: \"Finish more levels to unlock\"", list);
		// The list opens at the first level's page, counted from 0.
		Assert.Equal(0, GameObject.Find("Canvas/CenterGroup/Mask/Scroll").GetComponent<ScrollSnapRect>().page);
		Run("click LevelsManager PlayEndlessMode\nwait 2");
		Assert.Equal("MakeFifteen", SceneManager.GetActiveScene().name);
		Assert.Contains("Tap two same blocks to merge them", Run("show Canvas/BottomGroup/makeFifteenTutorialText"));

		int[,] before = (int[,])B.boardMatrix.Clone();
		Run("tap " + Cell(false) + "\nwait 1");
		Assert.Equal(before, B.boardMatrix);
		string cell = Cell(true);
		int n = At(cell);
		Run("tap " + cell + "\nwait 2");
		Assert.Equal((n + 1).ToString(), Number(cell));
		Assert.Contains("score: \"" + (n + 1) + "\"", Run("show Canvas/CenterGroup/ScoreGroup"));
		// Ten gold doesn't pay the thunderstorm.
		Assert.Contains("Not enough gold", Run("click Canvas/BottomGroup/BoostGroup/Thunderstorm OnMouseDown\nwait 1\ntap 1 1\nwait 1\nshow Canvas/InAppPopup(Clone)"));
		Run("click Canvas/InAppPopup(Clone) Close");

		for (int i = 0; i < 300 && GameObject.Find("Canvas/GameOverPopup(Clone)") == null; i++)
		{
			string c = Cell(true);
			Run(c == null ? "wait 1" : "tap " + c + "\nwait 2");
		}
		Assert.Equal(2, PlayerPrefs.GetInt("MakeFifteenTutorialMode"));
		// Gold by the number reached (5 pays 1 ... 13 pays 50); the first game pays at least 10.
		int score = MakeFifteenManager.instance.score, earned = Math.Max(10, new[] { 0, 0, 0, 0, 0, 1, 3, 6, 10, 15, 21, 28, 36, 50 }[score]);
		string over = Run("show Canvas/GameOverPopup(Clone)");
		Assert.Contains("gold: \"" + earned + "\"\n    score: \"" + score + "\"", over);
		Assert.Equal(10 + earned, GoldManager.count());
		await AssertSharedBoardIs(B, 25);

		Run("click Canvas/GameOverPopup(Clone) retryGame+Close\nwait 2");
		Assert.Contains("score: \"0\"", Run("show Canvas/CenterGroup/ScoreGroup"));
		Assert.Equal("event MakeFifteen/Restart/score/" + score, GoogleAnalyticsV4.hits.FindLast(h => h.Contains("/Restart/")));
		Run("click Canvas/BottomGroup/BoostGroup/Thunderstorm OnMouseDown\nwait 1\ntap 3 3\nwait 2");
		Assert.Equal(earned - 5, GoldManager.count());
		Assert.Contains("goldText: \"30\"", Run("show Canvas/BottomGroup/BoostGroup"));
		// A retry after a merge drops this mode's saved strike price.
		Run("tap " + Cell(true) + "\nwait 2\nclick Canvas/CenterGroup/Buttons/RetryButton OnMouseDown\nwait 2");
		Assert.Equal(0, PlayerPrefs.GetInt("Game.MakeFifteenLastThunderstormGold"));

		list = Run("click Canvas/CenterGroup/Buttons/PauseButton OpenPopup\nclick Canvas/SettingsPopup(Clone)/HomeButton PerformTransition\nwait 1.5\n" + ToList + "\nshow Canvas");
		Assert.Contains("LockedGroup (inactive)", list);
		Assert.Contains("bestText: \"Best : " + score + "\"", list);
	}

	[Fact]
	public void ALevelIsPassedWithStarsThenTheNextIsFailedHelpedByAVideoAndRetried()
	{
		Boot();
		Run("wait 6");
		PlayerPrefs.SetInt("Game.makeFifteenGameCount", 1);
		// As a time level of the level game played before leaves it: this mode has no time levels.
		LevelsManager.isTimeMod = true;
		Run(ToList + "\nclick Canvas/CenterGroup/Mask/Scroll/Content/level_1 loadLevel\nwait 2\nclick Canvas/GiftPopup(Clone) Close");
		Assert.Equal("MakeFifteenLevel", SceneManager.GetActiveScene().name);
		Assert.Contains("goal1\n      Text: \"3\"\n  levelText: \"Level 1\"\n  moveGroup\n    moveCount: \"20\"", Run("show Canvas/CenterGroup/levelBar"));
		int gold = GoldManager.count();
		// Ones merge to twos, twos to the goal three.
		string cell = null;
		int n = 0;
		for (int i = 0; i < 10 && GameObject.Find("Canvas/LevelPassedPrefab(Clone)") == null; i++)
		{
			n = At(cell = Cell(true, 2) ?? Cell(true, 1));
			Run("tap " + cell + "\nwait 2");
		}
		Assert.Equal((n + 1).ToString(), Number(cell));
		Assert.Contains("Text: \"Level 1\"\n  gold_row\n    gold: \"3\"", Run("show Canvas/LevelPassedPrefab(Clone)"));
		Assert.Equal((Color)ThemeManager.theme.C6, GameObject.Find("Canvas/LevelPassedPrefab(Clone)/Stars/star3").GetComponent<Image>().color);
		Assert.Equal(gold + 3, GoldManager.count());
		Assert.Equal(1, MakeFifteenLevelsManager.getFinishedLevel());
		Assert.Equal(3, MakeFifteenLevelsManager.getFinishedLevelStar(1));
		// The level's best score is its own, apart from the endless game's.
		Assert.Equal(MakeFifteenLevelManager.instance.score, PlayerPrefs.GetInt("Game.bestScoreMakeFifteenLevel"));
		Assert.Equal(0, PlayerPrefs.GetInt("Game.bestScoreMakeFifteen"));

		// Level 2 (goals 3 and 4) with a single move: merging ones fails it.
		MakeFifteenLevelsManager.levels[2].moveLimit = 1;
		Assert.Contains("goal2\n      Text: \"4\"\n  levelText: \"Level 2\"", Run("click Canvas/LevelPassedPrefab(Clone) nextLevelClicked+Close\nwait 2\nshow Canvas/CenterGroup/levelBar"));
		Run("tap " + Cell(true, 1) + "\nwait 2");
		Assert.Contains("levelText: \"Level 2\"\n  videoAds\n", Run("show Canvas/MakeFifteenLevelGameOverPrefab(Clone)"));
		gold = GoldManager.count();
		Run("click Canvas/MakeFifteenLevelGameOverPrefab(Clone) videoYesClicked\nwait 1\nclick Canvas/MakeFifteenLevelGameOverPrefab(Clone) Close");
		Assert.Equal(gold + 15, GoldManager.count());
		// The video's gold buys three moves.
		Assert.Contains("moveCount: \"3\"", Run("click Canvas/BottomGroup/BoostGroup/Move OnMouseDown\nwait 1\nshow Canvas/CenterGroup/levelBar"));
		Assert.Equal(gold, GoldManager.count());

		// The retry starts from the level's own single move.
		Run("click Canvas/CenterGroup/Buttons/RetryButton OnMouseDown\nwait 2");
		Assert.Equal(0, B.moveCount);
		Assert.Contains("score: \"0\"", Run("show Canvas/CenterGroup/ScoreGroup"));
		Assert.Contains("moveCount: \"1\"", Run("show Canvas/CenterGroup/levelBar"));
		Assert.Equal(1, MakeFifteenLevelsManager.getFinishedLevel());
	}

	[Fact]
	public void AMergeRaisesTheTappedBlockByOneAndTheSaveKeepsBoardScoreAndPrice()
	{
		Endless(@"
			1 2 1 2 1
			2 1 2 1 2
			1 2 1 2 1
			2 1 3 3 2
			1 2 3 4 5", 6, 60, 0);
		Assert.Contains("score: \"6\"", Run("show Canvas/CenterGroup/ScoreGroup"));
		Assert.Contains("goldText: \"60\"", Run("show Canvas/BottomGroup/BoostGroup"));
		Assert.Equal(1, B.boardMatrix[1, 5]);
		Run("tap 3 1\nwait 2");
		// The three 3s: the tapped one is a 4, the others went, the column fell and was refilled.
		Assert.Equal(4, B.boardMatrix[3, 1]);
		Assert.Equal("4", Number("3 1"));
		Assert.Equal(new[] { 1, 2, 2 }, new[] { B.boardMatrix[3, 2], B.boardMatrix[3, 3], B.boardMatrix[4, 2] });
		Assert.Equal(1, B.moveCount);
		Run("wait 1");
		Assert.StartsWith("1;1;1;1|1;2;2;2|", PlayerPrefs.GetString("Game.boardTextForMakeFifteen"));
		Assert.Contains("3;1;4;4", PlayerPrefs.GetString("Game.boardTextForMakeFifteen"));
		Assert.Equal(60, PlayerPrefs.GetInt("Game.MakeFifteenLastThunderstormGold"));
	}

	[Fact]
	public void ReachingThirteenCompletesTheGameAndRanksIt()
	{
		Endless(@"
			12 12 8 1 2
			1 9 2 3 4
			2 3 4 5 1
			3 4 5 1 2
			4 5 1 2 3", 12, 15, 0);
		Run("tap 1 5\nwait 3");
		Assert.NotNull(GameObject.Find("Canvas/MakeFifteenCompletedPopup(Clone)"));
		Assert.Equal("12", Number("4 2"));
		Assert.Equal(13, PlayerPrefs.GetInt("Game.bestScoreMakeFifteen"));
		Assert.Equal(0, PlayerPrefs.GetInt("Game.setupBoardFromStringForMakeFifteen"));
		JSONNode reply = null;
		Api.instance.makeFifteenLeaderBoard("0", result => reply = JSON.Parse(result));
		Run("wait 0.5");
		Assert.Equal("13", reply["data"]["own"]["score"].Value);
	}

	[Fact]
	public void NoMoveLeftOffersTheThunderstormWhileTheGoldPaysItThenEndsTheGame()
	{
		// After the 6s merge nothing touches its like: new blocks (1-4) fall among numbers of 7 and more.
		Endless(@"
			6 6 8 7 9
			11 9 10 8 10
			2 3 4 5 1
			3 4 5 1 2
			4 5 1 2 3", 6, 15, 15);
		PlayerPrefs.SetInt("Game.LastThunderstormGold", 45);
		Run("tap 1 5\nwait 3");
		string ask = Run("show Canvas/RewardedContinuePopup(Clone)");
		Assert.Contains("ContinueWithStar\n      Text: \"15\"\n    ContinueWithRewarded\n", ask);
		Run("click Canvas/RewardedContinuePopup(Clone) ContinueWithStar+Close\nwait 1");
		Assert.Equal(BoostType.Thunderstorm, Boost.activeBoost);
		Assert.Contains("Tap a block to remove it", Run("show Canvas/BonusMessage"));
		// The thunderstorm takes the top 7.
		Run("tap 4 5\nwait 1");
		Assert.Equal(0, GoldManager.count());
		Assert.InRange(B.boardMatrix[4, 5], 1, 4);
		Assert.Contains("goldText: \"30\"", Run("show Canvas/BottomGroup/BoostGroup"));
		// Saved with the board.
		Assert.Matches("\\|4;5;\\d+;" + B.boardMatrix[4, 5] + "\\|", Run("wait 0.5") + PlayerPrefs.GetString("Game.boardTextForMakeFifteen"));
		// Still stuck, and 0 gold can't pay 30: no question, the game ends with the video offer.
		Run("wait 3.5");
		Assert.Null(GameObject.Find("Canvas/RewardedContinuePopup(Clone)"));
		Assert.Contains("Watch a video to get 6 gold", Run("show Canvas/RewardedVideoPopup(Clone)"));
		string over = Run("click Canvas/RewardedVideoPopup(Clone) clickedNo\nwait 1\nshow Canvas/GameOverPopup(Clone)");
		Assert.Contains("gold: \"6\"\n    score: \"7\"", over);
		// The game over resets this mode's strike price and leaves the endless game's saved one.
		Assert.Equal(0, PlayerPrefs.GetInt("Game.MakeFifteenLastThunderstormGold"));
		Assert.Equal(45, PlayerPrefs.GetInt("Game.LastThunderstormGold"));
	}

	[Fact]
	public void LevelGoalsPassOnceEachAndStarsFollowTheMovesLeft()
	{
		MakeFifteenLevelsManager.activeLevel = new MakeFifteenLevel { goal1 = 3, goal2 = 4, moveLimit = 20 };
		MakeFifteenLevelBoardManager board = Board<MakeFifteenLevelBoardManager>("12\n21");
		Assert.Equal(0, board.checkGoalCompleted(2));
		Assert.Equal(1, board.checkGoalCompleted(3));
		Assert.Equal(0, board.checkGoalCompleted(3));
		Assert.False(board.checkLevelPassed());
		Assert.Equal(2, board.checkGoalCompleted(4));
		Assert.True(board.checkLevelPassed());

		var g = new GameObject("Game");
		g.SetActive(false);
		MakeFifteenLevelManager manager = g.AddComponent<MakeFifteenLevelManager>();
		manager.boardScript = board;
		var stars = new List<int>();
		foreach (int moves in new[] { 10, 17, 19, 20 })
		{
			board.moveCount = moves;
			stars.Add(manager.calculateLevelStar());
		}
		Assert.Equal(new[] { 3, 2, 1, 1 }, stars);
		Assert.True(board.checkMoveCountReached());
		board.moveCount = 19;
		Assert.False(board.checkMoveCountReached());
		// A level with no move limit (0) never runs out, and keeps all its stars.
		MakeFifteenLevelsManager.activeLevel.moveLimit = 0;
		Assert.False(board.checkMoveCountReached());
		Assert.Equal(3, manager.calculateLevelStar());
	}

	[Fact]
	public void AMoveThatLeavesNoGroupKeepsTheBoardUntilTheShuffleMakesOne()
	{
		Boot();
		Run("wait 6");
		MakeFifteenLevelsManager.levels[9] = MakeFifteenLevelsManager.activeLevel = new MakeFifteenLevel { level = 9, goal1 = 12, moveLimit = 20 };
		Run("scene MakeFifteenLevel\nwait 1");
		MakeFifteenLevelBoardManager board = MakeFifteenLevelManager.instance.boardScript;
		// 5s to 8s, which a shuffle leaves in place, part the few low blocks; only 8s fall in.
		Place(board, (x, y, type) => board.createBlock(x, y, type), "675675", "554756", "765167", "556575", "165636", "156727");
		Settings.type1PercentageMakeFifteenGame = Settings.type2PercentageMakeFifteenGame = Settings.type3PercentageMakeFifteenGame = 0;
		Settings.type8PercentageMakeFifteenGame = 1;
		Run("wait 1");

		// The 1s make a 2 and no two like blocks touch: the low blocks are shuffled until the two 2s
		// meet, and the board takes taps again only then (at 25 frames a second).
		Run("tap 1 1");
		AssertTheShuffleHoldsTheBoardUntilPlayable(board, board.checkGameOver, 2000);
	}

	[Fact]
	public void AVideoWatchedAtTheEndDoublesTheGoldAlsoWhenTheBackKeyClosesIt()
	{
		Endless("12121\n21212\n12121\n21212\n12122", 7, 15, 0);
		B.boardMatrix = Checkerboard(5);
		MakeFifteenManager.instance.boardScript.checkGameOverAndFinishGame();
		for (int i = 0; i < 100 && GameObject.Find("Canvas/RewardedVideoPopup(Clone)") == null; i++) Run("wait 0.05");

		// Watched as soon as it is offered (6 gold for 7), before the offer has counted up; then the back key.
		Assert.Contains("goldText: \"12\"", Run("click Canvas/RewardedVideoPopup(Clone) clickedYes\nwait 1.5\nshow Canvas/RewardedVideoPopup(Clone)"));
		Assert.Contains("gold: \"12\"\n    score: \"7\"", Run("key Escape\nwait 1\nshow Canvas/GameOverPopup(Clone)"));
		Assert.Equal(12, GoldManager.count());
	}
}
