using System.Collections.Generic;
using UnityEngine;

public class MakeFifteenLevel
{
	public int level;
	public int goal1;
	public int goal2;
	public int goal3;
	public int goal4;
	public int goal5;
	public int moveLimit;
	public int rows = 6;
	public int columns = 6;
	/// <summary>
	/// Both grids are 9x9, larger than the default 6x6 rows and columns, so a layout of up to 9x9
	/// fits.
	/// </summary>
	public int[,] wallBlocks = new int[9, 9];
	public int[,] mapBlocks = new int[9, 9];
	public List<int[]> wall = new List<int[]>();
	public List<int[]> empty = new List<int[]>();
	/// <summary>
	/// Keys are arrays, which compare by reference, so a lookup only succeeds with the exact array
	/// instance that was stored.
	/// </summary>
	public Dictionary<int[], int> iced = new Dictionary<int[], int>();

	// A copy for one game, which may raise its move limit without changing the stored level.
	public MakeFifteenLevel copy() { return (MakeFifteenLevel) MemberwiseClone(); }
}
