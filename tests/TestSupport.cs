using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty engine, empty PlayerPrefs and the game's default statics.
public abstract class GameTest
{
	protected GameTest()
	{
		Engine.Reset();
		Random.InitState(7);
		Settings.columns = 6;
		Settings.rows = 6;
		Settings.minimumConnectionCount = 3;
		Settings.isGameBusy = false;
		LevelsManager.levels.Clear();
	}

	// A board manager on a scene object, with the "Board" holder its Awake looks for.
	protected static T Board<T>(string rows) where T : BoardManager, new()
	{
		new GameObject("Board");
		T board = new GameObject("Game").AddComponent<T>();
		string[] lines = rows.Trim().Split('\n');
		Settings.rows = lines.Length;
		Settings.columns = lines[0].Trim().Length;
		// The first line is the top row; cells are [column, row] from 1, row 1 at the bottom.
		for (int r = 0; r < lines.Length; r++)
			for (int c = 0; c < lines[r].Trim().Length; c++)
				board.boardMatrix[c + 1, lines.Length - r] = lines[r].Trim()[c] - '0';
		return board;
	}
}
