using System.Collections.Generic;

/// <summary>
/// Data for one level, keyed by mode, group and level number.
/// </summary>
public class Level{
	public int mod;
	public string group;
	public int level;
	
	public int block1Goal;
	public int block2Goal;
	public int block3Goal;
	public int block4Goal;
	public int block5Goal;

	/// <summary>
	/// Each goal holds two ints.
	/// </summary>
	public int[] goal1 = new int[2];
	public int[] goal2 = new int[2];
	public int[] goal3 = new int[2];
	public int[] goal4 = new int[2];
	public int[] goal5 = new int[2];

	public int moveLimit;
	public int rows = 6;
	public int columns = 6;

	public int color = 3;

	//holds wall as integers;
	public int[,] wallBlocks = new int[9,9];
	public int[,] mapBlocks = new int[9,9];
	
	//holdes wall as array indexes
	public List<int[]> wall = new List<int[]>();
	public List<int[]> empty = new List<int[]>();
	/// <summary>
	/// Keys are arrays compared by reference, so looking up a new array with equal values does not
	/// find an entry.
	/// </summary>
	public Dictionary<int[], int> iced = new Dictionary<int[], int>();
	
	/// <summary>
	/// A copy for one game. Its goals, walls and ice are shared: a game replaces these, never changes them.
	/// </summary>
	public Level copy() { return (Level) MemberwiseClone(); }
}
