using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using SimpleJSON;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty engine, empty PlayerPrefs and the game's default statics.
public abstract class GameTest
{
	protected GameTest()
	{
		Engine.Reset();
		UnityEngine.Random.InitState(7);
		Settings.columns = 6;
		Settings.rows = 6;
		Settings.minimumConnectionCount = 3;
		Settings.isGameBusy = false;
		LevelsManager.levels.Clear();
		BonusFifteenLevelsManager.levels.Clear();
		MakeFifteenLevelsManager.levels.Clear();
		Settings.levelsLoaded = Settings.apiLoaded = false;
		if (Service.url != null) Environment.SetEnvironmentVariable("GAME_API_URL", Service.url);
	}

	// The game as the host starts it, talking to the service stand-in: returns the first screen.
	protected static string Boot(string prefsFile = null)
	{
		Service.Start();
		return GameHost.Start(prefsFile);
	}

	// The game started again on the same phone: the PlayerPrefs file stays, everything else goes.
	protected static string Restart(string prefsFile)
	{
		PlayerPrefs.filePath = null;
		Engine.Reset();
		LevelsManager.levels.Clear();
		BonusFifteenLevelsManager.levels.Clear();
		MakeFifteenLevelsManager.levels.Clear();
		Settings.levelsLoaded = false;
		return GameHost.Start(prefsFile);
	}

	// Runs host commands, one a line; fails on any exception a script threw meanwhile.
	protected static string Run(string commands)
	{
		string output = "";
		foreach (string line in commands.Trim().Split('\n'))
			output += GameHost.Execute(line.Trim());
		Assert.DoesNotContain("ERROR", output);
		return output;
	}

	// Shares the game over board: the cells sent to the service, "x;y;number;type", are the board's, each with its type on screen.
	protected static async Task AssertSharedBoardIs(BoardManager board, int cellCount)
	{
		Run("click Canvas/GameOverPopup(Clone) shareImage\nwait 2");
		JSONArray shared = JSON.Parse(await new HttpClient().GetStringAsync(Service.url + "/_posted?i=shareImage")).AsArray;
		string[] cells = shared[shared.Count - 1]["data"].Value.Split('|');
		Assert.Equal(cellCount, cells.Length);
		Assert.All(cells, c => Assert.Equal(board.boardMatrix[c[0] - '0', c[2] - '0'] + "", c.Split(';')[3]));
	}

	// A board as the boards save it, "x;y;number;type" cells joined by "|". Rows are top first, their cells one
	// character each or split by spaces; a cell's number is number(type) unless x, y, number triples say otherwise.
	protected static string SavedBoard(string rows, Func<string, string> number, params int[] xyn)
	{
		string[][] r = Array.ConvertAll(rows.Trim().Split('\n'), row => row.Trim().Contains(' ')
			? row.Split(' ', StringSplitOptions.RemoveEmptyEntries) : Array.ConvertAll(row.Trim().ToCharArray(), c => c.ToString()));
		var cells = new System.Collections.Generic.List<string>();
		for (int x = 1; x <= r[0].Length; x++)
			for (int y = 1; y <= r.Length; y++)
			{
				string t = r[r.Length - y][x - 1], n = number(t);
				for (int i = 0; i < xyn.Length; i += 3)
					if (xyn[i] == x && xyn[i + 1] == y) n = xyn[i + 2].ToString();
				cells.Add(x + ";" + y + ";" + n + ";" + t);
			}
		return string.Join("|", cells);
	}

	// Replaces a board's blocks by new ones of the given types, rows top first; create is the board's own createBlock.
	protected static void Place(BoardManager board, Action<int, int, int> create, params string[] rows)
	{
		for (int x = 1; x <= rows[0].Length; x++)
			for (int y = 1; y <= rows.Length; y++)
			{
				UnityEngine.Object.Destroy(board.getBlockObject(x, y));
				create(x, y, rows[rows.Length - y][x - 1] - '0');
			}
	}

	// The board's types, rows from the bottom, split by "/".
	protected static string Cells(BoardManager board)
	{
		string s = "";
		for (int y = 1; y <= Settings.rows; y++, s += "/")
			for (int x = 1; x <= Settings.columns; x++) s += board.boardMatrix[x, y];
		return s;
	}

	// After a move that left no group: runs frames at 25 a second, at most maxFrames, until the board takes taps
	// again; it must then be playable, and no shuffle may still move it.
	protected static void AssertTheShuffleHoldsTheBoardUntilPlayable(BoardManager board, Func<bool> gameOver, int maxFrames)
	{
		for (int i = 0; i < maxFrames && Settings.isGameBusy; i++) Engine.Frame(0.04f);
		Assert.False(gameOver());
		string shuffled = Cells(board);
		Engine.Run(2, 0.04f);
		Assert.Equal(shuffled, Cells(board));
	}

	// A size x size board of 1s and 2s where no two like blocks touch: no group, whatever the minimum.
	protected static int[,] Checkerboard(int size)
	{
		int[,] stuck = new int[9, 9];
		for (int x = 1; x <= size; x++)
			for (int y = 1; y <= size; y++) stuck[x, y] = 1 + (x + y) % 2;
		return stuck;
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

// The game's web-service stand-in, started once on a free port of 127.0.0.1; the game reaches it
// through GAME_API_URL.
public static class Service
{
	static GameServer.Server server;
	public static string url;

	public static void Start()
	{
		if (server != null) return;
		server = New(out url);
		Environment.SetEnvironmentVariable("GAME_API_URL", url);
	}

	// A stand-in of its own on a free port, with no users or scores yet.
	public static GameServer.Server New(out string address)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		GameServer.Server fresh = new GameServer.Server(port, Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(SourceFile())), "stubs", "GameServer", "data"));
		fresh.Start();
		address = "http://127.0.0.1:" + port + "/api";
		return fresh;
	}

	static string SourceFile([System.Runtime.CompilerServices.CallerFilePath] string path = null) { return path; }
}
