using System.Collections.Generic;
using UnityEngine;

public class BonusFifteenLevel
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
	/// Fixed 9x9 arrays, big enough for the default 6x6 board.
	/// </summary>
	public int[,] wallBlocks = new int[9, 9];
	public int[,] mapBlocks = new int[9, 9];

	public List<int[]> wall = new List<int[]>();
	public List<int[]> empty = new List<int[]>();
	/// <summary>
	/// Array keys compare by reference, so a lookup with a new array holding the same coordinates
	/// never finds an entry.
	/// </summary>
	public Dictionary<int[], int> iced = new Dictionary<int[], int>();

	// A copy for one game, which may raise its move limit without changing the stored level.
	public BonusFifteenLevel copy() { return (BonusFifteenLevel) MemberwiseClone(); }
}
