/*
 * Drives the endless game through scripted UI commands sent with Run, then checks the board
 * through EndlessBoardManager and the values saved in PlayerPrefs. Each test boots the app and
 * sets its PlayerPrefs before the endless scene opens, because the game reads them when the scene
 * loads. Open builds a saved board and score, and then expects to start from Home. Matrix and Cell
 * read the 6x6 board with 1-based x and y, so the tests can compare snapshots or find a cell of a
 * given kind.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The endless game (EndslessGame): merges, the 50 bonus, the stuck board, continue, game over, saving.
public class EndlessTests : GameTest
{
	/// <summary>
	/// Opens the pause popup, takes its Home button and waits 2 seconds for the scene change; tests
	/// append more commands after it.
	/// </summary>
	const string Home = "click Canvas/CenterGroup/Buttons/PauseButton OpenPopup\nclick Canvas/SettingsPopup(Clone)/HomeButton PerformTransition\nwait 2";
	// No two same blocks touch but the 1s of column 1 (20+20+10 make 50); after that merge no move is left,
	// whatever drops in (types 1-3 beside a 5 and a 4).
	const string StuckAfterOneMove = "145454\n154545\n145454\n454545\n545454\n454545";

	/// <summary>
	/// Read on every use, so it follows the board of whichever endless scene is loaded now; a
	/// reference kept across a scene change would point at the old board.
	/// </summary>
	static EndlessBoardManager B { get { return EndlessManager.instance.boardScript; } }
	/// <summary>
	/// The number drawn on a block is the first Text among the children of its object.
	/// </summary>
	static string Shown(int x, int y) { return B.getBlockObject(x, y).GetComponentInChildren<Text>().text; }

	// A saved board whose numbers are 1 (50 for a 5) unless given as x, y, number triples.
	static string Saved(string rows, params int[] xyn) { return SavedBoard(rows, t => t == "5" ? "50" : "1", xyn); }

	// From Home: the endless game opened on a saved board and score.
	static void Open(string board, int score)
	{
		// The board string, the setup flag and the score are all written before the click, because
		// the scene reads them as it loads.
		PlayerPrefs.SetString("Game.boardTextForEndless", board);
		PlayerPrefs.SetInt("Game.setupBoardFromStringForEndless", 1);
		PlayerPrefs.SetInt("Game.endless_score", score);
		PlayerPrefs.SetInt("Game.type4PercentageEndlessGame", -100);
		// The 2-second wait lets the scene finish loading before any assertion reads the board.
		Run("click Canvas PlayEndlessGame\nwait 2");
	}

	/// <summary>
	/// A snapshot of type and shown number for all 36 cells, x by x, such as "1:20 2:1 …". Two
	/// equal snapshots mean no block changed its type or its number.
	/// </summary>
	static string Matrix()
	{
		string s = "";
		for (int x = 1; x <= 6; x++)
			for (int y = 1; y <= 6; y++) s += B.boardMatrix[x, y] + ":" + Shown(x, y) + " ";
		return s;
	}

	/// <summary>
	/// Returns the first (x, y) that the test accepts, scanning x then y, as a two-element array.
	/// It returns null when no cell matches, and the tests use that to assert that no such cell
	/// exists.
	/// </summary>
	static int[] Cell(System.Func<int, int, bool> f)
	{
		for (int x = 1; x <= 6; x++)
			for (int y = 1; y <= 6; y++)
				if (f(x, y)) return new[] { x, y };
		return null;
	}

	[Fact]
	public void APlayerMergesIsRefusedLosesWithGoldRetriesAndComesBack()
	{
		Boot();
		Run("wait 6\nclick Canvas PlayEndlessGame\nwait 2");
		Assert.Equal("EndslessGame", SceneManager.GetActiveScene().name);
		Assert.Equal(36, GameObject.Find("Canvas/CenterGroup/Board").transform.childCount);
		Assert.Contains("Animation1\n", Run("show Canvas/BottomGroup/endlessTutorialText"));

		// Picks a group on the fresh board. Its connection list leaves out the tapped block, so a
		// group of three gives Count 2 and sum 3, the number the tapped block, the score and the
		// best score must all then show.
		int[] g = Cell((x, y) => B.getConnectionMatrix(x, y).Count >= 2);
		int sum = B.getConnectionMatrix(g[0], g[1]).Count + 1;
		GameObject tapped = B.getBlockObject(g[0], g[1]);
		string score = Run("tap " + g[0] + " " + g[1] + "\nwait 2\nshow Canvas/CenterGroup/ScoreGroup");
		Assert.Equal(sum.ToString(), tapped.GetComponentInChildren<Text>().text);
		Assert.Contains("bestScore: \"" + sum + "\"", score);
		Assert.Contains("score: \"" + sum + "\"", score);
		// After the merge the board is refilled: still 36 blocks and no empty (0) cell.
		Assert.Equal(36, GameObject.Find("Canvas/CenterGroup/Board").transform.childCount);
		Assert.Null(Cell((x, y) => B.boardMatrix[x, y] == 0));

		// Tapping a block with no like neighbour is refused: it plays the disable sound and leaves
		// every cell as it was.
		int[] single = Cell((x, y) => B.getConnectionMatrix(x, y).Count == 0);
		string before = Matrix();
		Run("tap " + single[0] + " " + single[1] + "\nwait 1");
		Assert.Equal("disableBlockSound", SoundManager.instance.lastSound);
		Assert.Equal(before, Matrix());

		// Leaving for Home and coming back restores the same board and score.
		Run(Home + "\nclick Canvas PlayEndlessGame\nwait 2");
		Assert.Equal(before, Matrix());
		Assert.Contains("score: \"" + sum + "\"", Run("show Canvas/CenterGroup/ScoreGroup"));

		Run(Home);
		PlayerPrefs.SetInt("Game.thunderstormModeStatus", 3);
		// Column 1 holds 10, 20 and 20 at y 6, 5 and 4, which make 50. The score goes from 100 to
		// 150.
		Open(Saved(StuckAfterOneMove, 1, 6, 10, 1, 5, 20, 1, 4, 20), 100);
		Run("tap 1 4\nwait 4");
		Assert.True(B.checkGameOver());
		int gold = GoldManager.count();
		// Declining the video leads to the game over popup, which adds 2 gold for a score of 150.
		string over = Run("click Canvas/RewardedVideoPopup(Clone) clickedNo\nwait 1\nshow Canvas/GameOverPopup(Clone)");
		Assert.Equal(2, EndlessManager.instance.calculateGold());
		Assert.Contains("score: \"150\"", over);
		Assert.Contains("earned\n      gold: \"2\"", over);
		Assert.Equal(gold + 2, GoldManager.count());

		// Retrying logs a Restart hit that carries the final score. It then starts a new board at
		// score 0 that has a move left and no type above 3.
		string retried = Run("click Canvas/GameOverPopup(Clone) retryGame+Close\nwait 2\nshow Canvas");
		Assert.Equal("event Classic/Restart/score/150", GoogleAnalyticsV4.hits.FindLast(h => h.Contains("/Restart/")));
		Assert.DoesNotContain("GameOverPopup", retried);
		Assert.Contains("score: \"0\"", retried);
		Assert.False(B.checkGameOver());
		Assert.Null(Cell((x, y) => B.boardMatrix[x, y] > 3));
	}

	[Fact]
	public void AVideoWatchedToItsEndDoublesTheGoldAlsoWhenItsPopupIsLeftWithTheBackKey()
	{
		Boot();
		Run("wait 6");
		PlayerPrefs.SetInt("Game.thunderstormModeStatus", 3);
		PlayerPrefs.SetInt("Game.endlessGameCount", 1);
		Open(Saved(StuckAfterOneMove, 1, 6, 10, 1, 5, 20, 1, 4, 20), 100);
		Run("tap 1 4");
		// Polls up to 100 times, 0.05 s apart, until the video offer appears.
		for (int i = 0; i < 100 && GameObject.Find("Canvas/RewardedVideoPopup(Clone)") == null; i++) Run("wait 0.05");
		// Watched as soon as it is offered, before the offer has counted up.
		string watched = Run("click Canvas/RewardedVideoPopup(Clone) clickedYes\nwait 2\nshow Canvas/RewardedVideoPopup(Clone)");
		// Watching the video doubles the 2 gold to 4. The game over popup keeps that 4 after the
		// back key closes the video popup.
		Assert.Contains("ButtonsOkey\n", watched);
		Assert.Contains("goldText: \"4\"", watched);
		Assert.Contains("earned\n      gold: \"4\"", Run("key Escape\nwait 1\nshow Canvas/GameOverPopup(Clone)"));
	}

	[Fact]
	public void MergesAddUpStopAtFiftyAndThreeFiftiesMakeACombo()
	{
		Boot();
		Run("wait 6");
		PlayerPrefs.SetInt("Game.thunderstormModeStatus", 3);
		// Rows are listed top first, so "111312" is y = 1: 20s at x 1 to 3 and a 3 at x 4. The 5s
		// of "555231" sit right above them at y = 2.
		Open(Saved("444123\n231231\n312312\n123123\n555231\n111312", 1, 1, 20, 2, 1, 20, 3, 1, 20), 0);
		// The 1s worth 60 blink; the 3 beside them does not.
		Run("wait 0.5");
		// Half a second in, the blinking group's left block has a colour unlike the 3's;
		// unblinkColor puts back the theme colour B1.
		Color lit = B.getBlockObject(1, 1).GetComponent<BlockManager>().leftBlock.GetComponent<Image>().color;
		Assert.NotEqual(B.getBlockObject(4, 1).GetComponent<BlockManager>().leftBlock.GetComponent<Image>().color, lit);
		BlockManager unlit = B.getBlockObject(1, 1).GetComponent<BlockManager>();
		unlit.unblinkColor();
		Assert.Equal((Color)ThemeManager.theme.B1, unlit.leftBlock.GetComponent<Image>().color);

		// 20+20+20 turn the tapped block into a 50 block for a bonus of 50; the 50s above fall beside it.
		Run("tap 2 1\nwait 2");
		// The merge removes (1,1) and (3,1), so the 5s above them fall in. That leaves 5s at
		// (1,1), (2,1), (3,1) and (2,2).
		Assert.Equal(new[] { 5, 5, 5, 5 }, new[] { B.boardMatrix[1, 1], B.boardMatrix[2, 1], B.boardMatrix[3, 1], B.boardMatrix[2, 2] });
		Assert.Equal("50", Shown(2, 1));
		Assert.Equal(50, EndlessManager.instance.score);

		// Four 50s: taken off the board, combo 4 gives 500 * 1.2 and starts the score goals.
		string combo = Run("tap 2 1\nwait 6\nshow Canvas/BonusMessage\nshow Canvas/CenterGroup/GoalGroup");
		Assert.Null(Cell((x, y) => B.boardMatrix[x, y] == 5));
		// The first merge scored 50, and the combo adds 500 × 1.2 = 600, for 650.
		Assert.Equal(650, EndlessManager.instance.score);
		Assert.Contains("Text: \"Combo 4\"", combo);
		Assert.Contains("GoalGroup\n  Text: \"1000\"", combo);
		Assert.Equal(1, PlayerPrefs.GetInt("Game.150doneSpecial"));
	}

	[Fact]
	public void TheFirstStuckBoardAfterTheFiftyLessonTeachesAFreeStrike()
	{
		Boot();
		Run("wait 6");
		PlayerPrefs.SetInt("Game.endlessGameCount", 1);
		PlayerPrefs.SetInt("TutorialMode", 2);
		Open(Saved(StuckAfterOneMove, 1, 6, 10, 1, 5, 20, 1, 4, 20), 0);
		// With TutorialMode 2, the stuck board opens no popup and shows the lesson instead,
		// setting the thunderstorm status to 1.
		string lesson = Run("tap 1 4\nwait 3\nshow Canvas");
		Assert.DoesNotContain("Popup(Clone)", lesson);
		Assert.Contains("BoostGroup\n", lesson);
		Assert.Contains("Animation3\n", lesson);
		Assert.Equal(1, PlayerPrefs.GetInt("Game.thunderstormModeStatus"));

		int gold = GoldManager.count();
		Assert.Contains("Animation3 (inactive)", Run("click Canvas/BottomGroup/BoostGroup/Thunderstorm OnMouseDown\nwait 1\nshow Canvas"));
		GameObject struck = B.getBlockObject(2, 2);
		Run("tap 2 2\nwait 3");
		// A destroyed Unity object compares as false, so this proves the strike removed the block.
		// The gold is unchanged because the lesson's strike is free.
		Assert.False(struck);
		Assert.Equal(gold, GoldManager.count());
		Assert.Equal(3, PlayerPrefs.GetInt("Game.thunderstormModeStatus"));
		Assert.Equal(4, PlayerPrefs.GetInt("TutorialMode"));
	}

	[Fact]
	public void AContinueIsOfferedOnlyWhenItCanBePaidAndKeepsTheGameGoing()
	{
		Boot();
		Run("wait 6");
		PlayerPrefs.SetInt("Game.thunderstormModeStatus", 3);
		PlayerPrefs.SetInt("Game.endlessGameCount", 1);
		PlayerPrefs.SetInt("Game.endlessContinueQuestionGameCount", 1);
		GoldManager.increment(20 - GoldManager.count());
		Open(Saved(StuckAfterOneMove, 1, 6, 10, 1, 5, 20, 1, 4, 20), 0);
		EndlessManager m = EndlessManager.instance;
		// The continue question is asked only with a question count of 1 and enough gold: 20
		// passes, 14 does not, against a price of 15.
		Assert.True(m.CheckContinueQuestion());
		PlayerPrefs.SetInt("Game.endlessContinueQuestionGameCount", 2);
		Assert.False(m.CheckContinueQuestion());
		PlayerPrefs.SetInt("Game.endlessContinueQuestionGameCount", 0);
		Assert.False(m.CheckContinueQuestion());
		PlayerPrefs.SetInt("Game.endlessContinueQuestionGameCount", 1);
		GoldManager.spend(6);
		Assert.False(m.CheckContinueQuestion());
		GoldManager.increment(6);

		Assert.Contains("ContinueWithStar\n        Text: \"15\"", Run("tap 1 4\nwait 3\nshow Canvas"));
		// Past the countdown the game goes on, the strike armed; it takes the block and the price, which doubles.
		string cont = Run("click Canvas/RewardedContinuePopup(Clone) ContinueWithStar+Close\nwait 12\nshow Canvas");
		Assert.DoesNotContain("Popup(Clone)", cont);
		Assert.Contains("Text: \"Tap a block to remove it\"", cont);
		GameObject struck = B.getBlockObject(3, 3);
		string paid = Run("tap 3 3\nwait 3\nshow Canvas/BottomGroup/BoostGroup");
		Assert.False(struck);
		// The strike took the 15 from 20 gold, leaving 5, and the next price shown is 30.
		Assert.Equal(5, GoldManager.count());
		Assert.Contains("goldText: \"30\"", paid);
	}

	[Fact]
	public void EachMoveSavesTheBoardAndAStuckSavedBoardIsNotRestored()
	{
		Boot();
		Run("wait 6");
		PlayerPrefs.SetInt("Game.LastThunderstormGold", 60);
		// The last row, "111444", is y = 1, with (3,1) worth 7. Tapping (1,1) merges 1 + 1 + 7
		// into a 9, and the score goes from 30 to 39.
		Open(Saved("232323\n323232\n232323\n323232\n232323\n111444", 3, 1, 7), 30);
		Assert.Contains("goldText: \"60\"", Run("show Canvas/BottomGroup/BoostGroup"));
		Assert.Equal(30, EndlessManager.instance.score);

		Run("tap 1 1\nwait 2");
		string[] cells = PlayerPrefs.GetString("Game.boardTextForEndless").Split('|');
		Assert.Equal(36, cells.Length);
		// Each saved cell is x;y;connection count;type. The loop checks every one of the 36 cells
		// against the live board and its BlockManager.
		Assert.Contains("1;1;9;1", cells);
		foreach (string c in cells)
		{
			string[] p = c.Split(';');
			int x = int.Parse(p[0]), y = int.Parse(p[1]);
			Assert.Equal(B.boardMatrix[x, y] + ":" + B.getBlockObject(x, y).GetComponent<BlockManager>().connectionCount, p[3] + ":" + p[2]);
		}
		Assert.Equal(39, PlayerPrefs.GetInt("Game.endless_score"));
		Assert.Equal(60, PlayerPrefs.GetInt("Game.LastThunderstormGold"));

		Run(Home);
		// A saved board of alternating 4s and 5s has no move, so it is not restored. A new board
		// starts at score 0, and the strike price is back to 15.
		Open(Saved("454545\n545454\n454545\n545454\n454545\n545454"), 500);
		Assert.False(B.checkGameOver());
		Assert.Equal(0, EndlessManager.instance.score);
		Assert.Contains("goldText: \"15\"", Run("show Canvas/BottomGroup/BoostGroup"));
	}
}
