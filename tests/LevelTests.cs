/*
 * Plays the level modes through script strings passed to Run, checking the scene text it returns,
 * gold, saved progress and the board matrix. Most tests boot the game and travel menus with
 * ToGroups and Level, then find a tap target on the live board with Group. B and Group always read
 * LevelManager.instance, so they follow whichever level scene is loaded. The last tests build a
 * bare board with Board and set LevelsManager.activeLevel by hand, testing goals, stars and
 * falling without menus.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The level game of mods 1 and 4 (Mods, group scenes, level list, GameLevel) and the daily level.
public class LevelTests : GameTest
{
	/// <summary>
	/// Starts with the wait after boot, so each use, directly or through Level, comes right after
	/// Boot.
	/// </summary>
	const string ToGroups = "wait 6\nclick Canvas OpenMods\nwait 1.5\nclick Canvas/CenterGroup/Mods/Mod1 goToLevelList\nwait 1.5";
	/// <summary>
	/// Has no trailing newline: callers join it to later steps with "\n".
	/// </summary>
	const string Home = "click Canvas/CenterGroup/Buttons/PauseButton OpenPopup\nclick Canvas/SettingsPopup(Clone)/HomeButton PerformTransition\nwait 1.5";

	/// <summary>
	/// Evaluated on each access, so after a scene change it returns the new scene's board.
	/// </summary>
	static LevelBoardManager B { get { return LevelManager.instance.boardScript; } }

	// A cell of a group of at least min blocks of that type (the colour a player looks for), as "X Y".
	static string Group(int type, int min = 3, int max = 36)
	{
		// Scans column by column from the bottom left, so the first match is the lowest cell of
		// the leftmost column that qualifies. The connection list holds the other blocks of the
		// group, hence the added one: a pair has Count 1, so Group(0, 2, 2) finds pairs only. Type
		// 0 matches any type, and min 1 matches any single block.
		for (int x = 1; x <= Settings.columns; x++)
			for (int y = 1; y <= Settings.rows; y++)
				if ((type == 0 || B.boardMatrix[x, y] == type) && B.getConnectionMatrix(x, y).Count + 1 >= min && B.getConnectionMatrix(x, y).Count + 1 <= max) return x + " " + y;
		return null;
	}

	static string Level(string group)
	{
		// Always opens level 1 of the named group. The returned level bar text is unused by every
		// caller.
		return Run(ToGroups + "\nclick Canvas/CenterGroup/Groups/" + group + " goToLevelList\nwait 1.5\nclick Canvas/CenterGroup/Mask/Scroll/Content/level_1 loadLevel\nwait 1.5\nshow Canvas/CenterGroup/levelBar");
	}

	[Fact]
	public void ALevelIsPlayedToAPassAndTheNextOneBecomesCurrent()
	{
		Boot();
		string list = Run(ToGroups + "\nclick Canvas/CenterGroup/Groups/Mod1_Easy goToLevelList\nwait 1.5\nshow Canvas/CenterGroup/Mask/Scroll/Content");
		// At the start only level 1 is open: its lock is hidden and level 2's active marker is
		// off.
		Assert.Contains("level_1\n    active\n      Text: \"1\"\n    locked (inactive)\n  level_2\n    active (inactive)", list);
		string bar = Run("click Canvas/CenterGroup/Mask/Scroll/Content/level_1 loadLevel\nwait 1.5\nshow Canvas/CenterGroup/levelBar");
		Assert.Equal("GameLevel", SceneManager.GetActiveScene().name);
		Assert.Contains("goal1\n      Text: \"4\"\n  levelText: \"Level 1\"", bar);
		Assert.Contains("moveCount: \"20\"", bar);
		// A 6x6 board has 36 block objects.
		Assert.Equal(36, GameObject.Find("Canvas/CenterGroup/Board").transform.childCount);

		// Mod 1 merges groups of three or more: a pair is refused.
		Run("tap " + Group(0, 2, 2) + "\nwait 1");
		Assert.Equal(0, B.moveCount);
		int gold = GoldManager.count();
		// The bar asked for a goal of 4, and Group(1, 4) taps a group of at least four 1s.
		string passed = Run("tap " + Group(1, 4) + "\nwait 3\nshow Canvas/LevelPassedPrefab(Clone)");
		Assert.Contains("Text: \"Level 1\"\n  gold_row\n    gold: \"3\"", passed);
		Assert.Equal(gold + 3, GoldManager.count());
		// The arguments follow the levels[mod][group] keys used below: mod 1, group "E".
		Assert.Equal(1, LevelsManager.getFinishedLevel(1, "E"));
		Assert.Equal(3, LevelsManager.getFinishedLevelStar(1, "E", 1));

		bar = Run("click Canvas/LevelPassedPrefab(Clone) nextLevelClicked+Close\nwait 1.5\nshow Canvas/CenterGroup/levelBar");
		Assert.Contains("goal2\n      Text: \"4\"\n  levelText: \"Level 2\"", bar);
		Assert.Contains("moveCount: \"3\"", bar);

		Assert.Contains("Text: \"1/18\"", Run(Home + "\nclick Canvas OpenMods\nwait 1.5\nshow Canvas/CenterGroup/Mods/Mod1"));
		// A group the service sent no levels for is hidden.
		LevelsManager.levels[3]["E"].Clear();
		string groups = Run("click Canvas/CenterGroup/Mods/Mod1 goToLevelList\nwait 1.5\nshow Canvas/CenterGroup/Groups");
		Assert.Contains("Mod1_Easy\n    scoreGroup\n      Text: \"1/3\"", groups);
		Assert.Contains("Mod3_Easy (inactive)", groups);
		list = Run("click Canvas/CenterGroup/Groups/Mod1_Easy goToLevelList\nwait 1.5\nshow Canvas/CenterGroup/Mask/Scroll/Content");
		// The list opens at level 2's page, counted from 0.
		Assert.Equal(1, GameObject.Find("Canvas/CenterGroup/Mask/Scroll").GetComponent<ScrollSnapRect>().page);
		Assert.Contains("level_1\n    active\n      Text: \"1\"\n      stars\n        star1\n        star2\n        star3\n", list);
		Assert.Contains("level_2\n    active\n      Text: \"2\"\n    locked (inactive)\n  level_3\n    active (inactive)", list);

		// Mod 4 merges pairs.
		Run("scene Mod4Groups\nclick Canvas/CenterGroup/Groups/Mod4_Easy goToLevelList\nwait 1.5\nclick Canvas/CenterGroup/Mask/Scroll/Content/level_1 loadLevel\nwait 1.5");
		Run("tap " + Group(0, 2, 2) + "\nwait 1.5");
		// A pair tap counts as a move here, unlike in mod 1 above.
		Assert.Equal(1, B.moveCount);
	}

	[Fact]
	public void ATimeLevelEndsWhenItsSecondsRunOutNotItsMoves()
	{
		Boot();
		Level("Mod3_Easy");
		// The limit of a time level counts seconds; taps as many as it does not end the game.
		LevelsManager.activeLevel.moveLimit = 1;
		Run("tap " + Group(2) + "\nwait 2");
		Assert.Null(GameObject.Find("Canvas/LevelGameOverPrefab(Clone)"));
		Assert.Contains("levelText: \"Level 1\"", Run("wait 90\nshow Canvas/LevelGameOverPrefab(Clone)"));

		// A bonus level played next buys moves with the Move boost, not seconds.
		PlayerPrefs.SetInt("Game.bonusFifteenGameCount", 1);
		// Adds exactly the Move boost's price of 15 gold, as checked in the out-of-moves test. The
		// bar shows 28: the level's 25 plus the 3 bought.
		GoldManager.increment(15);
		Assert.Contains("moveCount: \"28\"", Run("click Canvas/LevelGameOverPrefab(Clone) Close\n" + Home + "\nclick Canvas OpenMods\nwait 1.5\nclick Canvas/CenterGroup/Mods/BonusFifteenMode PlayBonusFifteenMode\nwait 1.5\n"
			+ "click Canvas/CenterGroup/Mask/Scroll/Content/level_1 loadLevel\nwait 2\nclick Canvas/BottomGroup/BoostGroup/Move OnMouseDown\nwait 1\nshow Canvas/CenterGroup/levelBar"));
	}

	[Fact]
	public void AStuckBoardIsShuffledOneShuffleAtATimeUntilAGroupForms()
	{
		Boot();
		Level("Mod1_Easy");
		// 5s stay in place; the six others are shuffled until the three 2s fill the bottom left corner.
		Place(B, (x, y, type) => B.createBlock(x, y, type), "555553", "555555", "525555", "555525", "155555", "215555");
		Run("wait 1");
		// Shuffled sets done when shuffleBoard's coroutine ends; up to 5000 frames of 0.04 s allow
		// 200 seconds of game time.
		bool done = false;
		B.StartCoroutine(Shuffled(() => done = true));
		for (int i = 0; i < 5000 && !done; i++) Engine.Frame(0.04f);
		Assert.False(B.checkShuffle());
		string shuffled = Cells(B);
		// Two more seconds with the board unchanged show no further shuffle starts once a group
		// exists.
		Engine.Run(2, 0.04f);
		Assert.Equal(shuffled, Cells(B));
	}

	/// <summary>
	/// Yielding a started Coroutine suspends until it finishes, so then runs only after the whole
	/// shuffle.
	/// </summary>
	static System.Collections.IEnumerator Shuffled(System.Action then)
	{
		yield return B.StartCoroutine(B.shuffleBoard());
		then();
	}

	[Fact]
	public void TheDailyLevelIsPassedAndMarkedSoInMods()
	{
		Boot();
		string mod5 = Run("wait 6\nclick Canvas OpenMods\nwait 1.5\nshow Canvas/CenterGroup/Mods/Mod5");
		// Before play the waiting field shows two two-digit numbers, played is hidden and the
		// badge is shown.
		Assert.Matches("waiting\n    Text: \"\\d\\d:\\d\\d\"\n  played \\(inactive\\)\n  badge\n", mod5);
		Assert.Contains("levelText: \"Daily Level\"", Run("click Canvas ClickedDailyMod\nwait 1.5\nshow Canvas/CenterGroup/levelBar"));
		Assert.Equal("DailyGame", SceneManager.GetActiveScene().name);
		// The daily level counts as played as soon as it opens, before any move.
		Assert.True(LevelsManager.isDailyLevelPlayed());

		int gold = GoldManager.count();
		Run("tap " + Group(1, 4) + "\nwait 3");
		Assert.Contains("gold: \"50\"", Run("tap " + Group(2, 4) + "\nwait 3\nshow Canvas/DailyPassedPrefab(Clone)"));
		Assert.Equal(gold + 50, GoldManager.count());
		// A daily pass adds no finished level to mod 5's "E" list.
		Assert.Equal(0, LevelsManager.getFinishedLevel(5, "E"));

		mod5 = Run("click Canvas/DailyPassedPrefab(Clone)/ModsButton PerformTransition\nwait 1.5\nshow Canvas/CenterGroup/Mods/Mod5");
		Assert.Contains("waiting (inactive)", mod5);
		// After the pass the countdown and badge hide and played shows.
		Assert.Contains("played\n  badge (inactive)", mod5);
	}

	[Fact]
	public void OutOfMovesTheVideoGoldBuysMovesAndBoostsWithoutGoldOpenTheShop()
	{
		Boot();
		Level("Mod1_Easy");
		// The level as stored and as played has one move.
		LevelsManager.levels[1]["E"][1].moveLimit = LevelManager.instance.currentLevel.moveLimit = 1;
		// A merge that reaches no goal uses the last move.
		string over = Run("tap " + Group(2) + "\nwait 3\nshow Canvas/LevelGameOverPrefab(Clone)");
		Assert.Contains("levelText: \"Level 1\"\n  videoAds\n", over);
		// The back key on the popup retries the level.
		Assert.Contains("moveCount: \"1\"", Run("key Escape\nwait 1.5\nshow Canvas/CenterGroup/levelBar"));
		Assert.Equal(0, B.moveCount);
		Run("click Canvas/LevelGameOverPrefab(Clone) Close");

		Run("tap " + Group(2) + "\nwait 3");
		int gold = GoldManager.count();
		// The video button hides once its 15 gold is paid.
		Assert.Contains("videoAds (inactive)", Run("click Canvas/LevelGameOverPrefab(Clone) videoYesClicked\nwait 1\nshow Canvas/LevelGameOverPrefab(Clone)"));
		Assert.Equal(gold + 15, GoldManager.count());
		string moves = Run("click Canvas/LevelGameOverPrefab(Clone) Close\nclick Canvas/BottomGroup/BoostGroup/Move OnMouseDown\nwait 1\nshow Canvas/CenterGroup/levelBar/moveGroup");
		// The bar shows moves left: a limit of 1 plus 3 bought is 4, minus the 1 used is 3.
		Assert.Contains("moveCount: \"3\"", moves);
		Assert.Equal(gold, GoldManager.count());
		// Bought moves are this game's: the level keeps its own limit for later games.
		Assert.Equal(1, LevelsManager.levels[1]["E"][1].moveLimit);

		// Thunderstorm takes the tapped block for 15 gold and a move; Magnet every block of its type for 30.
		GoldManager.increment(45 - gold);
		Run("click Canvas/BottomGroup/BoostGroup/Thunderstorm OnMouseDown\nwait 0.5\ntap 1 1\nwait 1.5");
		Assert.Equal(30, GoldManager.count());
		Assert.Equal(2, B.moveCount);
		Run("click Canvas/BottomGroup/BoostGroup/Magnet OnMouseDown\nwait 0.5\ntap " + Group(2, 1) + "\nwait 2");
		Assert.Equal(0, GoldManager.count());
		Assert.Equal(3, B.moveCount);

		// With 0 gold the Move boost opens the shop and adds nothing: 4 moves less 3 used still
		// shows 1.
		string shop = Run("click Canvas/BottomGroup/BoostGroup/Move OnMouseDown\nwait 1\nshow Canvas/InAppPopup(Clone)\nshow Canvas/CenterGroup/levelBar/moveGroup");
		Assert.Contains("infoText: \"Not enough gold\"", shop);
		Assert.Contains("moveCount: \"1\"", shop);
		// A refused Thunderstorm or Magnet leaves the board playable.
		foreach (string boost in new[] { "Thunderstorm", "Magnet" })
		{
			shop = Run("click Canvas/InAppPopup(Clone) Close\nclick Canvas/BottomGroup/BoostGroup/" + boost + " OnMouseDown\nwait 0.5\ntap 1 1\nwait 1\nshow Canvas/InAppPopup(Clone)");
			Assert.Contains("infoText: \"Not enough gold\"", shop);
			// Each refused boost must leave the game not busy, or the next tap would be ignored.
			Assert.False(Settings.isGameBusy);
		}
		Run("tap " + Group(1) + "\nwait 2");
		// The last merge uses the fourth and last move.
		Assert.Equal(4, B.moveCount);
	}

	[Fact]
	public void IcedBlocksRefuseTapsAndThawWhenTheyFall()
	{
		Boot();
		Level("Mod1_Iced");
		// An iced block is stored as 10 plus its type: 11 is an iced 1 and 12 an iced 2.
		Assert.Equal(11, B.boardMatrix[2, 3]);
		Assert.Equal(12, B.boardMatrix[5, 3]);
		Assert.Contains("iced\n", Run("show Canvas/CenterGroup/Board/block_23"));
		Run("tap 2 3\nwait 1");
		Assert.Equal(0, B.moveCount);

		// A group with a block below the ice, tapped at another of its blocks, clears that cell.
		GameObject iced = B.getBlockObject(2, 3);
		string cell = null;
		for (int y = 2; y >= 1 && cell == null; y--)
			if (B.getConnectionMatrix(2, y).Count >= 2) cell = B.getConnectionMatrix(2, y)[0].x + " " + B.getConnectionMatrix(2, y)[0].y;
		Run("tap " + cell + "\nwait 2");
		BlockManager thawed = iced.GetComponent<BlockManager>();
		Assert.Equal(1, thawed.type);
		Assert.False(iced.transform.Find("iced").gameObject.activeSelf);
		// The fallen block thawed to a plain 1, so no 11 remains anywhere in column 2.
		for (int y = 1; y <= 6; y++) Assert.NotEqual(11, B.boardMatrix[2, y]);
	}

	[Fact]
	public void GoalsCountTheirOwnTypeFirstAndTypeFiveGoalsTakeAnyType()
	{
		LevelBoardManager board = Board<LevelBoardManager>("1");
		LevelsManager.activeLevel = new Level { goal1 = new[] { 1, 4 }, goal2 = new[] { 2, 5 }, goal3 = new[] { 5, 10 } };
		// Arguments are type and group size; the result is the goal number met, or 0. Four 1s meet
		// goal1's four, twelve 2s meet goal2's five. Nine 1s meet nothing: goal1 is taken and
		// goal3 needs 10. Ten 4s meet goal3, whose type 5 takes any type.
		Assert.Equal(0, board.checkGoalCompleted(1, 3));
		Assert.Equal(1, board.checkGoalCompleted(1, 4));
		Assert.Equal(2, board.checkGoalCompleted(2, 12));
		Assert.Equal(0, board.checkGoalCompleted(1, 9));
		Assert.False(board.checkLevelPassed());
		Assert.Equal(3, board.checkGoalCompleted(4, 10));
		// Goals 4 and 5 are unused (type 0) and count as met.
		Assert.True(board.checkLevelPassed());
	}

	[Fact]
	public void StarsFollowTheShareOfMovesLeft()
	{
		LevelBoardManager board = Board<LevelBoardManager>("1");
		// Added to an inactive object, so Unity runs none of its Awake or Start; only boardScript
		// is set.
		var g = new GameObject("LevelManager");
		g.SetActive(false);
		LevelManager manager = g.AddComponent<LevelManager>();
		manager.boardScript = board;
		LevelsManager.activeLevel = new Level { moveLimit = 20 };
		// Of 20 moves, 15 used leaves 5 (25%) for 3 stars, 16 leaves 4 (20%) for only 2, and 19
		// leaves 1 for 1.
		int[][] usedAndStars = { new[] { 1, 3 }, new[] { 15, 3 }, new[] { 16, 2 }, new[] { 17, 2 }, new[] { 19, 1 }, new[] { 20, 1 } };
		foreach (int[] c in usedAndStars)
		{
			board.moveCount = c[0];
			Assert.Equal(c[1], manager.calculateLevelStar());
		}
	}

	[Fact]
	public void WallsAndEmptyCellsStayWhileBlocksFallPastThem()
	{
		LevelBoardManager board = Board<LevelBoardManager>(@"
			111
			111
			111
			111");
		LevelsManager.activeLevel = new Level();
		LevelsManager.activeLevel.empty.Add(new[] { 1, 4 });
		LevelsManager.activeLevel.empty.Add(new[] { 2, 2 });
		LevelsManager.activeLevel.wall.Add(new[] { 2, 2 });
		LevelsManager.activeLevel.wall.Add(new[] { 3, 3 });
		LevelsManager.activeLevel.iced.Add(new[] { 3, 1 }, 2);
		board.applyBoardElements();
		// A cell listed as empty and as a wall is a wall.
		Assert.Equal(new[] { 8, 7, 7, 12 }, new[] { board.boardMatrix[1, 4], board.boardMatrix[2, 2], board.boardMatrix[3, 3], board.boardMatrix[3, 1] });
		board.boardMatrix[1, 1] = board.boardMatrix[2, 1] = board.boardMatrix[3, 2] = 0;
		// FallBlocks brings in no new blocks: each column's top gap stays 0.
		board.FallBlocks();
		int[,] m = board.boardMatrix;
		// Column 1 shifts down one and the 8 stays on top, leaving the 0 beneath it.
		Assert.Equal(new[] { 1, 1, 0, 8 }, new[] { m[1, 1], m[1, 2], m[1, 3], m[1, 4] });
		// The 1 from row 3 falls past the wall into row 1, and the top 1 follows down to row 3.
		Assert.Equal(new[] { 1, 7, 1, 0 }, new[] { m[2, 1], m[2, 2], m[2, 3], m[2, 4] });
		// The iced 12 holds the bottom; the top 1 falls past the wall at row 3 into the cleared
		// row 2.
		Assert.Equal(new[] { 12, 1, 7, 0 }, new[] { m[3, 1], m[3, 2], m[3, 3], m[3, 4] });
	}
}
