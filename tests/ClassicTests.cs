using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The classic mode: an 8x8 board of groups of three, reached from Mods.
public class ClassicTests : GameTest
{
	const string Open = "click Canvas OpenMods\nwait 1\nclick Canvas/CenterGroup/Mods/ClassicMode PlayClassicMode\nwait 2";
	const string Home = "click Canvas/CenterGroup/Buttons/PauseButton OpenPopup\nclick Canvas/SettingsPopup(Clone)/HomeButton PerformTransition\nwait 1.5\n";
	const string Popup = "Canvas/GameOverPopup(Clone)";
	// One group (the three 1s at the top), no pair of 4s near it: once new blocks are all 4s, its merge leaves no move.
	static readonly string[] lastMove = { "21113243", "12434124", "31243431", "14134123", "41313434", "24232121", "31424343", "43241431" };

	static ClasicBoardManager B { get { return ClasicManager.instance.boardScript; } }

	// A saved board in the form the board writes: rows top first, every number 1 unless given as x, y, number.
	static void Save(string[] rows, params int[] numbers)
	{
		PlayerPrefs.SetString("Game.boardTextForClasic", SavedBoard(string.Join("\n", rows), t => "1", numbers));
		PlayerPrefs.SetInt("Game.setupBoardFromStringForClasic", 1);
		PlayerPrefs.SetInt("Game.clasic_score", 0);
	}

	static string Matrix()
	{
		string s = "";
		for (int y = 8; y >= 1; y--, s += "\n") for (int x = 1; x <= 8; x++) s += B.boardMatrix[x, y];
		return s;
	}

	// The first cell that is (or is not) in a group of three.
	static int[] Cell(bool group)
	{
		for (int x = 1; x <= 8; x++)
			for (int y = 1; y <= 8; y++)
				if (B.getConnectionMatrix(x, y).Count >= 2 == group) return new[] { x, y };
		throw new Exception("no such cell");
	}

	static int Number(int x, int y) { return B.getBlockObject(x, y).GetComponent<BlockManager>().connectionCount; }
	static void Tap(int[] c) { Run("tap " + c[0] + " " + c[1] + "\nwait 2"); }
	static string Buttons() { return Run("show Canvas/CenterGroup/Buttons"); }
	static void NewBlocksAllFours() { Settings.type1PercentageClasicGame = Settings.type2PercentageClasicGame = Settings.type3PercentageClasicGame = -100; }

	[Fact]
	public void APlayerMergesLosesContinuesAndFindsTheBoardAgain()
	{
		string prefs = Path.GetTempFileName();
		Boot(prefs);
		Run("wait 6\n" + Open);
		Assert.Equal(64, GameObject.Find("Canvas/CenterGroup/Board").transform.childCount);
		string before = Matrix();
		Tap(Cell(false));
		Assert.Equal(before, Matrix());
		Assert.Equal(0, B.moveCount);
		int best = 0;
		for (int i = 0; i < 2; i++)
		{
			int[] c = Cell(true);
			BlockManager tapped = B.getBlockObject(c[0], c[1]).GetComponent<BlockManager>();
			int value = tapped.connectionCount + B.getConnectionMatrix(c[0], c[1]).Sum(p => Number((int)p.x, (int)p.y));
			Tap(c);
			Assert.Equal(value, tapped.connectionCount);
			best = Math.Max(best, value);
			Assert.Contains("Text: \"" + value + "\"", Run("show Canvas/CenterGroup/Board"));
			Assert.Contains("score: \"" + best + "\"", Run("show Canvas/CenterGroup/ScoreGroup"));
		}
		Assert.Equal(64, GameObject.Find("Canvas/CenterGroup/Board").transform.childCount);
		Assert.DoesNotContain("0", Matrix());
		Assert.Equal(best, PlayerPrefs.GetInt("Game.bestScoreClassic"));

		// Quit and come back: Mods shows the best score, the board and score are as left.
		string left = Matrix();
		Restart(prefs);
		Assert.Contains("Text: \"" + best + "\"", Run("wait 6\nclick Canvas OpenMods\nwait 1\nshow Canvas/CenterGroup/Mods/ClassicMode/scoreGroup"));
		Run("click Canvas/CenterGroup/Mods/ClassicMode PlayClassicMode\nwait 2");
		Assert.Equal(left, Matrix());
		Assert.Contains("score: \"" + best + "\"", Run("show Canvas/CenterGroup/ScoreGroup"));

		// The last move: 5 merged with 2 and 3 makes 10, and no group is left.
		Save(lastMove, 2, 8, 2, 3, 8, 5, 4, 8, 3);
		Run(Home + Open);
		NewBlocksAllFours();
		Tap(new[] { 3, 8 });
		Assert.Contains("PauseButton (inactive)\n  RetryButton\n", Buttons());
		string popup = Run("show " + Popup);
		Assert.Contains("score: \"10\"", popup);
		Assert.Contains("\n  videoAds\n", popup);

		string shot = Application.persistentDataPath + "/screenshot.png";
		File.Delete(shot);
		Run("click " + Popup + " shareImage\nwait 2");
		Assert.Equal(shot, NativeShare.files.Last());
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shot).Take(4));

		// The rewarded video turns a 3x3 area into 4s: the game goes on.
		Run("click " + Popup + " clickedYes+Close\nwait 2");
		Assert.Contains("PauseButton\n  RetryButton (inactive)\n", Buttons());
		Assert.False(B.checkGameOver());
		Assert.Contains("no object", Run("show " + Popup));
		// Left and opened again, the continued game comes back as it was.
		string continued = Matrix();
		Run(Home + Open);
		Assert.Equal(continued, Matrix());
		Assert.Equal(10, ClasicManager.instance.score);
		File.Delete(prefs);
	}

	[Fact]
	public void AMergeBelowTheScoreLeavesItWhereItWas()
	{
		Boot();
		Save(new[] { "12121222", "21212121", "12121212", "21212121", "12121212", "21212121", "12121212", "21212121" });
		PlayerPrefs.SetInt("Game.clasic_score", 14);
		Run("scene ClasicGame\nwait 2");
		// Four 1s make 4, below the score of 14 the game came back with.
		Tap(new[] { 6, 8 });
		Assert.Equal(4, Number(6, 8));
		Assert.Equal(14, ClasicManager.instance.score);
		Assert.Equal(14, PlayerPrefs.GetInt("Game.bestScoreClassic"));
	}

	[Fact]
	public void TheVideoBonusAreaStaysInsideTheBoard()
	{
		Boot();
		string[] rows = { "12121212", "21212125", "12121212", "21212121", "12111212", "21212121", "12121212", "21212121" };
		Save(rows, 8, 8, 7);
		Run("scene ClasicGame\nwait 2");
		foreach (int[] corner in new[] { new[] { 8, 8 }, new[] { 1, 1 } })
		{
			ClasicManager.instance.StartCoroutine(B.type4Bonus(corner[0], corner[1]));
			Run("wait 2");
		}
		for (int x = 1; x <= 8; x++)
			for (int y = 1; y <= 8; y++)
			{
				int expected = x == 8 && y == 7 ? 5 : (x >= 6 && y >= 6) || (x <= 3 && y <= 3) ? 4 : rows[8 - y][x - 1] - '0';
				Assert.Equal(expected, B.boardMatrix[x, y]);
			}
		// The block the bonus starts from begins again at 1.
		Assert.Equal(1, Number(8, 8));
	}

	[Fact]
	public void ASavedBoardComesBackAsItWasUnlessItHasNoMove()
	{
		Boot();
		Save(lastMove, 3, 8, 5, 1, 1, 12);
		string saved = PlayerPrefs.GetString("Game.boardTextForClasic");
		PlayerPrefs.SetInt("Game.clasic_score", 12);
		Run("scene ClasicGame\nwait 2");
		Assert.Equal(12, ClasicManager.instance.score);
		ClasicManager.instance.StartCoroutine(B.saveBoardState());
		Run("wait 1");
		Assert.Equal(saved, PlayerPrefs.GetString("Game.boardTextForClasic"));

		string[] noMove = (string[])lastMove.Clone();
		noMove[0] = "21213243";
		Save(noMove);
		Run("scene ClasicGame\nwait 2");
		Assert.False(B.checkGameOver());
		Assert.NotEqual(string.Join("\n", noMove) + "\n", Matrix());
	}

	[Fact]
	public void TheVideoIsOfferedOnceARoundAndEveryRetryStartsANewBoard()
	{
		Boot();
		Save(lastMove);
		PlayerPrefs.SetInt("Game.clasic_score", 12);
		Run("scene ClasicGame\nwait 2");
		ClasicManager.instance.GameOver();
		Run("wait 1\nclick " + Popup + " clickedYes+Close\nwait 2");
		ClasicManager.instance.GameOver();
		Assert.Contains("videoAds (inactive)", Run("wait 1\nshow " + Popup));

		string old = Matrix();
		Run("click " + Popup + " retryGame+Close\nwait 2");
		Assert.Equal("event Endless/Restart/score/12", GoogleAnalyticsV4.hits.FindLast(h => h.Contains("/Restart/")));
		Assert.NotEqual(old, Matrix());
		Assert.Contains("score: \"0\"", Run("show Canvas/CenterGroup/ScoreGroup"));
		Assert.Contains("PauseButton\n  RetryButton (inactive)\n", Buttons());

		ClasicManager.instance.GameOver();
		Assert.Contains("\n  videoAds\n", Run("wait 1\nshow " + Popup));
		old = Matrix();
		Run("click " + Popup + " Close\nclick Canvas/CenterGroup/Buttons/RetryButton OnMouseDown\nwait 2");
		Assert.NotEqual(old, Matrix());
		Assert.Equal(0, PlayerPrefs.GetInt("Game.setupBoardFromStringForClasic"));

		// A video closed before its end starts a new round too.
		old = Matrix();
		ClasicManager.instance.rewardedClosed();
		Run("wait 2");
		Assert.NotEqual(old, Matrix());
	}
}
