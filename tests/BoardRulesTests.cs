/*
 * Tests the board rules of BoardManager on small boards built by Board<T> from digit rows, the top
 * row being the highest y and cells counted from 1. They check group finding, the game-over test,
 * falling blocks, a group removed at the far corner of a 9x9 board, refill weights in Endless and
 * MakeFifteen modes, and how LevelsManager keeps level progress and stars. Settings are static, so
 * the spawn test puts back the type-4 weight it changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardRulesTests : GameTest
{
	[Fact]
	public void GroupsFollowSameTypeNeighboursButNotDiagonals()
	{
		BoardManager board = Board<BoardManager>(@"
			123
			113
			231");
		// The group lists the same-type neighbours of (1,2), not the tapped cell itself; ordering
		// by x makes the comparison independent of search order.
		List<Vector2> group = board.getConnectionMatrix(1, 2);
		Assert.Equal(new[] { new Vector2(1, 3), new Vector2(2, 2) }.OrderBy(v => v.x), group.OrderBy(v => v.x));
		// The 1 at (3,1) touches the group only diagonally.
		Assert.Empty(board.getConnectionMatrix(3, 1));
	}

	[Fact]
	public void GameIsOverOnlyWhenNoGroupReachesTheMinimum()
	{
		BoardManager board = Board<BoardManager>(@"
			121
			212
			121");
		Assert.True(board.checkGameOver());
		// Making (2,2) and (2,1) into 1s joins them with the bottom-row 1s at (1,1) and (3,1), so
		// a group exists.
		board.boardMatrix[2, 2] = 1;
		board.boardMatrix[2, 1] = 1;
		Assert.False(board.checkGameOver());
		// Special blocks (7) never count as a group, however many touch.
		board.boardMatrix[1, 1] = board.boardMatrix[2, 1] = board.boardMatrix[2, 2] = 7;
		Assert.True(board.checkGameOver());
	}

	[Fact]
	public void BlocksFallIntoTheHolesBelowThem()
	{
		BoardManager board = Board<BoardManager>(@"
			12
			30
			02");
		board.FallBlocks();
		// Column 1 held 0, 3, 1 from the bottom: the 3 drops to y=1 and the 1 to y=2, leaving the
		// top empty.
		Assert.Equal(new[] { 3, 1, 0 }, new[] { board.boardMatrix[1, 1], board.boardMatrix[1, 2], board.boardMatrix[1, 3] });
		Assert.Equal(new[] { 2, 2, 0 }, new[] { board.boardMatrix[2, 1], board.boardMatrix[2, 2], board.boardMatrix[2, 3] });
		// Each entry is old x, old y, new x, new y; here the 1 moved from (1,3) to (1,2).
		Assert.Contains(board.oldAndNewCoordinats, m => m.SequenceEqual(new[] { 1, 3, 1, 2 }));
	}

	[Fact]
	public void AGroupOnTheNinthColumnAndRowOfANineByNineBoardLosesItsLines()
	{
		// The top row ends in three 1s at x 7-9, so (9,9) sits in a group on both last lines.
		BoardManager board = Board<BoardManager>("121212111\n212121212\n121212121\n212121212\n121212121\n212121212\n121212121\n212121212\n121212121");
		Assert.Null(Record.Exception(() => board.removeConnection(9, 9)));
	}

	[Fact]
	public void CellsEmptiedByAFallAreNotLitUpByTheBlocksThatLeftThem()
	{
		// Three blocks worth 20 each fall three rows, apart by type; the cells they left still hold them until the refill.
		BoardManager board = Board<BoardManager>("1\n2\n1\n0\n0\n0");
		for (int y = 4; y <= 6; y++)
		{
			BlockManager block = new GameObject("block").AddComponent<BlockManager>();
			block.rightBlock = block.leftBlock = block.upBlock = block.downBlock = new GameObject("arm");
			block.connectionCount = 20;
			board.blockObjectHolder[1, y] = block.gameObject;
		}
		board.FallBlocks();
		// (0,0) means no cell was lit.
		Assert.Equal(new Vector2(0, 0), board.checkLightup());
	}

	[Fact]
	public void EndlessBoardsSpawnOnlyTheTypesTheirWeightsAllow()
	{
		Settings.gameMode = GameModes.Endless;
		// A weight of -100 keeps type 4 out of the refill, so only types 1-3 may appear.
		Settings.type4PercentageEndlessGame = -100;
		BoardManager board = Board<BoardManager>("000000\n000000\n000000\n000000\n000000\n000000");
		board.fillMatrix();
		var types = new HashSet<int>();
		for (int i = 1; i <= 6; i++)
			for (int j = 1; j <= 6; j++)
				types.Add(board.boardMatrix[i, j]);
		Assert.Subset(new HashSet<int> { 1, 2, 3 }, types);
		Assert.True(types.Count > 1);

		Settings.type4PercentageEndlessGame = 0;
		int fours = 0;
		// Twenty refills of 36 cells give type 4 many chances to appear once its weight is 0.
		for (int round = 0; round < 20; round++)
		{
			board.fillMatrix();
			for (int i = 1; i <= 6; i++)
				for (int j = 1; j <= 6; j++)
					if (board.boardMatrix[i, j] == 4) fours++;
		}
		Assert.True(fours > 0);
		Settings.type4PercentageEndlessGame = -100;

		// Make-fifteen weights halve from type 1 to 4, and type 5 (weight 0) never starts on the board.
		Settings.gameMode = GameModes.MakeFifteen;
		Settings.type1PercentageMakeFifteenGame = 2048;
		Settings.type2PercentageMakeFifteenGame = 1024;
		Settings.type3PercentageMakeFifteenGame = 512;
		Settings.type4PercentageMakeFifteenGame = 256;
		Settings.type5PercentageMakeFifteenGame = 0;
		var counts = new int[6];
		for (int round = 0; round < 20; round++)
		{
			board.fillMatrix();
			for (int i = 1; i <= 6; i++)
				for (int j = 1; j <= 6; j++)
					counts[board.boardMatrix[i, j]]++;
		}
		Assert.Equal(0, counts[5]);
		Assert.True(counts[1] > counts[2] && counts[2] > counts[3] && counts[3] > counts[4] && counts[4] > 0);
	}

	[Fact]
	public void LevelProgressIsKeptPerModAndGroup()
	{
		LevelsManager.setFinishedLevel(1, "E", 3);
		LevelsManager.setFinishedLevel(1, "M", 2);
		LevelsManager.setFinishedLevel(2, "E", 1);
		LevelsManager.setFinishedLevel(4, "E", 5);
		LevelsManager.setFinishedLevelStar(1, "E", 3, 2);
		// Mod 1's total also counts group E of mods 2 and 3.
		Assert.Equal(6, LevelsManager.getFinishedLevel(1));
		Assert.Equal(5, LevelsManager.getFinishedLevel(4));
		Assert.Equal(2, LevelsManager.getFinishedLevelStar(1, "E", 3));
		// A level with no stars set reads as 0.
		Assert.Equal(0, LevelsManager.getFinishedLevelStar(1, "E", 2));
	}
}
