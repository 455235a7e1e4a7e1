/*
 * Keeps a grid of integer block types in boardMatrix and a parallel grid of block GameObjects, and
 * drives the visuals that follow from it: filling, grouping same-type neighbours, drawing
 * connection lines, deleting, dropping and spawning blocks. Cells are addressed from 1, with
 * columns 1..Settings.columns and rows 1..Settings.rows counted upward, and 0 means an empty cell.
 * Index 0 of each array is never visited by the loops. Groups come from the recursive flood fill
 * in getConnectionMatrix, which the grouping, connection and game-over checks build on.
 * removeBlocks sequences a clear: lines come off, blocks are zeroed and shrunk, survivors drop
 * through FallBlocks, then makeConnection redraws lines and checkLightup re-checks. Matrix changes
 * happen at once, while the tweens play out afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

public class BoardManager : MonoBehaviour
{
	public GameObject block1, block2, block3, block4, block5, block7, block8, block11, block12, block13;
	public Transform boardHolder;
	/// <summary>
	/// Cell size in local units. A cell at (i, j) sits at (i * 156, j * 156), so cell (1,1) is at
	/// (156,156), and every tween targets these same products.
	/// </summary>
	public static int blockSize = 156;
	/// <summary>
	/// Holds the block type per cell. Index 0 is unused, so the 10x10 size allows at most 9 columns
	/// and 9 rows.
	/// </summary>
	public int[,] boardMatrix = new int[10, 10];
	public int[,] tempMatrix = new int[10, 10];
	/// <summary>
	/// Holds the GameObject shown for each cell, read through getBlockObject. Entries are not
	/// cleared when a block is deleted or moved away, so boardMatrix, not this array, tells whether
	/// a cell is occupied.
	/// </summary>
	public GameObject[,] blockObjectHolder = new GameObject[10, 10];
	/// <summary>
	/// Filled by the shrink callback in DeleteBlocks2 with blocks parked off-screen; nothing here
	/// removes or destroys them.
	/// </summary>
	public List<GameObject> willDeleteObjects = new List<GameObject>();
	/// <summary>
	/// Each entry is {oldColumn, oldRow, newColumn, newRow} for one block moved by the last
	/// FallBlocks or FallBlocks_old call; both methods replace the list when they start.
	/// </summary>
	public List<int[]> oldAndNewCoordinats = new List<int[]>();

	public int moveCount = 0;

	void Awake()
	{
		boardHolder = GameObject.Find("Board").transform;
	}

	//method to fill matrix randomly
	public void fillMatrix()
	{
		// dict stays null when Settings.gameMode matches none of the branches below. The two
		// Level-suffixed bonus modes use weightCalculationMore with only three nonzero weights.
		Dictionary<int, int> dict = null;

		if (Settings.gameMode == GameModes.Endless)
		{
			dict = WeightedRandomizer.weightCalculation(Settings.type1PercentageEndlessGame, Settings.type2PercentageEndlessGame, Settings.type3PercentageEndlessGame, Settings.type4PercentageEndlessGame, -100);
		}
		else if (Settings.gameMode == GameModes.Clasic)
		{
			dict = WeightedRandomizer.weightCalculation(Settings.type1PercentageClasicGame, Settings.type2PercentageClasicGame, Settings.type3PercentageClasicGame, Settings.type4PercentageClasicGame, -100);
		}
		else if (Settings.gameMode == GameModes.Level)
		{
			dict = WeightedRandomizer.weightCalculation(Settings.type1PercentageLevelGame, Settings.type2PercentageLevelGame, Settings.type3PercentageLevelGame, Settings.type4PercentageLevelGame, Settings.type5PercentageLevelGame);
		}
		else if (Settings.gameMode == GameModes.BonusFifteen)
		{
			dict = WeightedRandomizer.weightCalculation(Settings.type1PercentageBonusFifteenGame, Settings.type2PercentageBonusFifteenGame, Settings.type3PercentageBonusFifteenGame, Settings.type4PercentageBonusFifteenGame, Settings.type5PercentageBonusFifteenGame);
		}
		else if (Settings.gameMode == GameModes.BonusFifteenLevel)
		{
			dict = WeightedRandomizer.weightCalculationMore(Settings.type1PercentageBonusFifteenGame, Settings.type2PercentageBonusFifteenGame, Settings.type3PercentageBonusFifteenGame, 0, 0, 0, 0, 0, 0, 0, 0, 0);
		}
		else if (Settings.gameMode == GameModes.MakeFifteen)
		{
			dict = WeightedRandomizer.weightCalculation(Settings.type1PercentageMakeFifteenGame, Settings.type2PercentageMakeFifteenGame, Settings.type3PercentageMakeFifteenGame, Settings.type4PercentageMakeFifteenGame, Settings.type5PercentageMakeFifteenGame);
		}
		else if (Settings.gameMode == GameModes.MakeFifteenLevel)
		{
			dict = WeightedRandomizer.weightCalculationMore(Settings.type1PercentageMakeFifteenGame, Settings.type2PercentageMakeFifteenGame, Settings.type3PercentageMakeFifteenGame, 0, 0, 0, 0, 0, 0, 0, 0, 0);
		}

		// Draws one weighted type per cell. Only the matrix is set here; no block objects are
		// created.
		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{
				int type = WeightedRandomizer.From(dict).TakeOne();
				boardMatrix[i, j] = type;
			}
		}
	}

	//change matrix
	//make connections
	public int arrangeMatrix()
	{
		// In the first pass, any cell whose group has fewer than three cells takes the type
		// findNeighbour returns. Cells change in place, so later cells in the scan see the new
		// types, and a change can also break up a group that was already passed.
		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{
				List<Vector2> cons = getConnectionMatrix(i, j);
				if (cons.Count < 2)
				{
					int newType = findNeighbour(i, j);
					boardMatrix[i, j] = newType;
				}
			}
		}

		// The second pass counts cells that are still in groups of fewer than three. A result of 0
		// means every cell now belongs to a group of at least three.
		int count = 0;
		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{
				List<Vector2> cons = getConnectionMatrix(i, j);
				if (cons.Count < 2)
				{
					count++;
				}
			}
		}

		return count;
	}

	//find light up coordinats
	public void lightup(List<Vector2> coordinats)
	{
		// Blinks the block of each listed cell; cells without an object are skipped.
		foreach (var item in coordinats)
		{
			GameObject bl = getBlockObject((int)item.x, (int)item.y);
			if (bl != null)
			{
				bl.GetComponent<BlockManager>().blinkColor();
			}
		}
	}


	public void highlight(List<Vector2> coordinats)
	{
		// Covers every cell that is not in coordinats with a blank block under the BoardHighlight
		// object, so only the listed cells stay uncovered. Each cell scans the whole list.
		GameObject holder = GameObject.Find("Canvas/CenterGroup/BoardHighlight").gameObject;

		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{
				bool find = false;
				foreach (var item in coordinats)
				{
					if (item.x == i && item.y == j)
					{
						find = true;
						break;
					}
				}

				if (!find)
				{
					float xPos = i * blockSize;
					float yPos = j * blockSize;
					// The block is spawned at y 800 and then moved to its cell. With
					// SetParent(..., false), that position becomes its local position under the
					// holder.
					GameObject block = Instantiate(Settings.instance.block_blank, new Vector3(xPos, 800, 0), Quaternion.identity);
					block.name = "block_" + i + j;
					block.transform.position = new Vector3(xPos, yPos, 0);
					block.transform.SetParent(holder.transform, false);
				}
			}
		}
	}

	/// <summary>
	/// Returns the last scanned cell whose group's connectionCount total reaches
	/// Settings.hideLimit, blinking the other cells of each such group along the way. A result of
	/// (0,0) means no group qualified.
	/// </summary>
	public Vector2 checkLightup()
	{
		Vector2 connectionVector = new Vector2(0, 0);

		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{
				// Only types 1 to 4 are grouped for highlighting; empty cells (0) are skipped.
				if (boardMatrix[i, j] == 0 || boardMatrix[i, j] > 4) continue;

				List<Vector2> cons = getConnectionMatrix(i, j);
				// cons excludes the cell itself, so this test requires a group of at least
				// minimumConnectionCount cells. With a minimum of 3, a cell needs two other cells
				// in its group.
				if (cons.Count < Settings.minimumConnectionCount - 1) continue;

				int totalConnection = 0;
				int maxConnection = 0;

				foreach (var item in cons)
				{
					GameObject bl2 = getBlockObject((int)item.x, (int)item.y);
					if (bl2 != null)
					{
						// Sums the numbers of the other group cells; the cell's own number is
						// added in the comparison below. Example: numbers 4, 5 and 6 with
						// hideLimit 15 give 6 + 9 = 15, so the group blinks.
						totalConnection += bl2.GetComponent<BlockManager>().connectionCount;
						if (bl2.GetComponent<BlockManager>().connectionCount > maxConnection) maxConnection = bl2.GetComponent<BlockManager>().connectionCount;
					}
				}
				GameObject bl = getBlockObject(i, j);
				// A typed cell without an object ends the whole scan here and returns whatever
				// coordinate was found so far.
				if (bl == null) return connectionVector;

				BlockManager blockManager = bl.GetComponent<BlockManager>();
				if (blockManager.connectionCount > maxConnection) maxConnection = blockManager.connectionCount;

				if (blockManager.connectionCount + totalConnection >= Settings.hideLimit)
				{
					connectionVector.x = i;
					connectionVector.y = j;
					lightup(cons);
				}
			}
		}

		return connectionVector;
	}

	/// <summary>
	/// Each wait is at least as long as the tweens started just before it: 0.2 s after the lines
	/// are removed, 0.75 s against the 0.6 s spin and 0.25 s shrink, and 0.2 s for the 0.2 s fall.
	/// There is then a 0.4 s wait before lines are rebuilt and checked.
	/// </summary>
	public IEnumerator removeBlocks(List<Vector2> coordinats, int x, int y)
	{
		int totalConnection = 0;
		foreach (var item in coordinats)
		{
			GameObject bl = getBlockObject((int)item.x, (int)item.y);
			if (bl != null)
			{
				totalConnection += bl.GetComponent<BlockManager>().connectionCount;
			}
		}

		SoundManager.instance.PlaySound("bonusAnimation");


		removeConnection();
		yield return new WaitForSeconds(0.2f);
		DeleteBlocks2(coordinats, x, y);

		yield return new WaitForSeconds(0.75f);
		FallBlocks();

		yield return new WaitForSeconds(0.2f);
		// Cancels the LeanTween tweens registered under the "blink" id.
		LeanTween.cancel("blink");

		yield return new WaitForSeconds(0.4f);
		makeConnection();
		checkLightup();
	}

	public void DeleteBlocks2(List<Vector2> coordinats, int x, int y)
	{
		foreach (var item in coordinats)
		{
			// The matrix cell is cleared right away, so FallBlocks sees the hole while the block
			// is still shrinking. The holder entry is left in place.
			boardMatrix[(int)item.x, (int)item.y] = 0;
			GameObject block = getBlockObject((int)item.x, (int)item.y);
			if (block == null)
			{
				continue;
			}

			block.transform.DORotate(new Vector3(0, 0, 360), 0.6f, RotateMode.FastBeyond360);
			// When the 0.25 s shrink ends, the block is renamed, tagged "delete", moved far off
			// the board and queued in willDeleteObjects, while the 0.6 s spin is still running.
			block.transform.DOScale(new Vector3(0, 0, 0), 0.25f).OnComplete(() =>
			{
				block.name = "<delete>";
				block.tag = "delete";
				block.GetComponent<RectTransform>().localPosition = new Vector3(2000, 2000, 0);
				willDeleteObjects.Add(block);
			});
		}
	}

	//remove connection lines from blocks
	public void removeConnection()
	{
		// Strips lines from the block in every cell; the coordinate overload below does this only
		// around one group.
		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{

				GameObject bl = getBlockObject(i, j);
				if (bl == null) continue;
				if (bl.GetComponent<BlockManager>() == null) continue;

				BlockManager b = bl.GetComponent<BlockManager>();
				b.removeConnection();
			}
		}
	}

	/// <summary>
	/// Removes connection lines from the group at (x, y) and from every cell above it in the same
	/// columns. The columns just beside the group's span in each row get a one-sided call instead.
	/// </summary>
	public void removeConnection(int x, int y)
	{
		List<Vector2> cons = getConnectionMatrix(x, y);
		cons.Add(new Vector2(x, y));

		List<Vector2> removes = new List<Vector2>();
		List<Vector2> removesLeft = new List<Vector2>();
		List<Vector2> removesRight = new List<Vector2>();

		int maxY = 0;
		int minY = Settings.rows;

		// Sized 10x10 like the board arrays, so it fits columns and rows up to 9.
		int[,] matrix = new int[10, 10];
		//bul son yıkılmış noktanın yukarısındakileri
		foreach (var item in cons)
		{
			if ((int)item.y > maxY) maxY = (int)item.y;
			if ((int)item.y < minY) minY = (int)item.y;

			matrix[(int)item.x, (int)item.y] = 1;
		}

		// For each row the group touches, finds the group's leftmost and rightmost columns. It
		// then queues the cells from the top row down to that row in each group column, and
		// separately in the columns just outside the span. Example on a 9x9 board with group
		// (3,2),(4,2),(4,3): row 2 queues columns 3 and 4 from rows 9..2 fully, column 2 rows 9..2
		// to the left and column 5 rows 9..2 to the right. Row 3 adds column 3 rows 9..3 to the
		// left list and repeats column 5 on the right.
		for (int i = minY; i <= maxY; i++)
		{
			int leftX = Settings.columns;
			int rightX = 0;

			for (int j = 1; j <= Settings.columns; j++)
			{
				if (matrix[j, i] == 1)
				{
					if (j > rightX) rightX = j;
					if (j < leftX) leftX = j;
				}
			}


			for (int j = leftX; j <= rightX; j++)
			{
				if (matrix[j, i] != 1) continue;

				for (int m = Settings.rows; m >= i; m--)
				{

					// Contains keeps each cell once in removes; the side lists can hold a cell
					// more than once, which only repeats the call.
					if (!removes.Contains(new Vector2(j, m)))
						removes.Add(new Vector2(j, m));

				}
			}


			if (leftX > 1)
			{
				for (int k = Settings.rows; k >= i; k--)
				{
					removesLeft.Add(new Vector2(leftX - 1, k));
				}
			}

			if (rightX < Settings.columns)
			{
				for (int k = Settings.rows; k >= i; k--)
				{
					removesRight.Add(new Vector2(rightX + 1, k));
				}
			}
		}


		foreach (var item in removes)
		{
			GameObject bl = getBlockObject((int)item.x, (int)item.y);

			if (bl != null)
			{
				bl.GetComponent<BlockManager>().removeConnection();
			}
		}

		foreach (var item in removesLeft)
		{
			GameObject bl = getBlockObject((int)item.x, (int)item.y);

			if (bl != null)
			{
				// Cells left of the span pass only the second flag.
				bl.GetComponent<BlockManager>().removeConnection(false, true, false, false);
			}
		}

		foreach (var item in removesRight)
		{
			GameObject bl = getBlockObject((int)item.x, (int)item.y);

			if (bl != null)
			{
				// Cells right of the span pass only the fourth flag.
				bl.GetComponent<BlockManager>().removeConnection(false, false, false, true);
			}
		}





	}


	//make connection of blocks that in same type
	public virtual void makeConnection()
	{
		// Empty cells and types 7, 8, 11, 12 and 13 are skipped. Cells in a group large enough get
		// a line toward each orthogonal neighbour of the same type, and cells in smaller groups
		// lose their lines.
		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{
				if (boardMatrix[i, j] == 7 || boardMatrix[i, j] == 8 || boardMatrix[i, j] == 11 || boardMatrix[i, j] == 12 || boardMatrix[i, j] == 13 || boardMatrix[i, j] == 0)
				{
					continue;
				}
				List<Vector2> cons = getConnectionMatrix(i, j);

				if (cons.Count >= Settings.minimumConnectionCount - 1)
				{
					bool up = false; bool right = false; bool down = false; bool left = false;


					// Up means j + 1 because rows count upward. The edge checks keep every
					// neighbour index inside 1..rows and 1..columns.
					if (j < Settings.rows && boardMatrix[i, j + 1] == boardMatrix[i, j])
					{
						up = true;
					}
					if (i < Settings.columns && boardMatrix[i + 1, j] == boardMatrix[i, j])
					{
						right = true;
					}
					if (j > 1 && boardMatrix[i, j - 1] == boardMatrix[i, j])
					{
						down = true;
					}
					if (i > 1 && boardMatrix[i - 1, j] == boardMatrix[i, j])
					{
						left = true;
					}

					GameObject bl = getBlockObject(i, j);
					if (bl != null)
					{
						bl.GetComponent<BlockManager>().makeConnection(up, right, down, left);
					}
				}
				else
				{
					GameObject bl = getBlockObject(i, j);
					if (bl != null)
					{
						bl.GetComponent<BlockManager>().removeConnection();
					}
				}

			}
		}
	}

	/// <summary>
	/// Counts a block's number up to `to` in steps over about `time` seconds, then sets `to`
	/// exactly. Counting starts at blockManager.connectionCount; `from` only sizes the steps.
	/// Example: from 3 to 28 gives step ceil(2.5) = 3 and length ceil(25 / 3) = 9, so each step
	/// waits time / 10.
	/// </summary>
	public IEnumerator incrementBlockNumber(BlockManager blockManager, int from, int to, float time)
	{
		if (blockManager == null) yield break;

		int increment = to - from;
		int endNumber = to;
		int step = Mathf.CeilToInt(increment / 10f);
		int length = Mathf.CeilToInt(((float)to - (float)from) / step);

		if (blockManager != null)
			for (int i = blockManager.connectionCount; i <= endNumber; i += step)
			{
				// Rechecked after every wait; Unity's overloaded == null also reports destroyed
				// objects as null.
				if (blockManager != null)
					blockManager.setNumber(i, false);

				yield return new WaitForSeconds(time / (length + 1));
			}

		if (blockManager != null)
			blockManager.setNumber(endNumber, false);
	}

	//check game over
	public virtual bool checkGameOver()
	{
		// Counts playable cells (types other than 0, 7, 8, 11, 12 and 13) that sit in groups of at
		// least Settings.minimumConnectionCount, and returns true when there are none.
		int count = 0;
		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{
				if (boardMatrix[i, j] == 7 || boardMatrix[i, j] == 8 || boardMatrix[i, j] == 11 || boardMatrix[i, j] == 12 || boardMatrix[i, j] == 13 || boardMatrix[i, j] == 0)
				{
					continue;
				}
				List<Vector2> cons = getConnectionMatrix(i, j);
				if (cons.Count >= Settings.minimumConnectionCount - 1)
				{
					count++;
				}
			}
		}

		if (count == 0)
		{
			return true;
		}

		return false;
	}

	//Ýcerideki boþluklarý doldurur
	public virtual void FallBlocks()
	{
		// Compacts each column downward in one bottom-up pass, updating the matrix and the holder
		// immediately and then tweening each moved block.
		oldAndNewCoordinats = new List<int[]>();
		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{
				if (boardMatrix[i, j] != 0)
				{
					int lowestEmptyRow = 1;
					// Scans the column from the bottom for the first empty row; if none is found
					// below row Settings.rows, lowestEmptyRow ends at Settings.rows and fallDistance stays
					// zero or negative, so the block does not move.
					for (; lowestEmptyRow < Settings.rows; lowestEmptyRow++)
					{
						if (boardMatrix[i, lowestEmptyRow] == 0) break;
					}

					// Example: a block at j=5 with the lowest hole at row 2 gives fallDistance 3, and the
					// block moves to row 2; the loop runs bottom-up, so that freed cell becomes
					// the next hole for blocks above.
					int fallDistance = j - lowestEmptyRow;

					if (fallDistance > 0)
					{
						boardMatrix[i, j - fallDistance] = boardMatrix[i, j];
						blockObjectHolder[i, j - fallDistance] = blockObjectHolder[i, j];
						boardMatrix[i, j] = 0;

						// The old holder slot still points at the block after the copy above, so
						// this lookup returns the block that is moving.
						GameObject bl = getBlockObject(i, j);

						float x = i * blockSize;

						// The entry is recorded as {column, oldRow, column, newRow}; the tween
						// runs 0.2 s with linear easing.
						oldAndNewCoordinats.Add(new int[] { i, j, i, j - fallDistance });

						if (bl != null)
							bl.transform.DOLocalMove(new Vector3(x, (j - fallDistance) * blockSize), 0.2f).SetEase(Ease.Linear);
					}

				}
			}
		}
	}

	//Ýcerideki boþluklarý doldurur
	public virtual void FallBlocks_old()
	{
		// Leaves the matrix untouched while scanning, so findEmptyBlock counts every hole below
		// each block, and applies all moves afterwards.
		oldAndNewCoordinats = new List<int[]>();
		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{
				if (boardMatrix[i, j] != 0)
				{
					//find current block empty count
					int emptycount = findEmptyBlock(i, j);

					if (emptycount > 0)
					{

						GameObject bl = getBlockObject(i, j);

						float x = i * blockSize;

						oldAndNewCoordinats.Add(new int[] { i, j, i, j - emptycount });
						if (bl != null)
							bl.transform.DOLocalMove(new Vector3(x, (j - emptycount) * blockSize), 0.2f).SetEase(Ease.Linear);
					}

				}
			}
		}

		// Moves are applied in recorded order, bottom-up within each column, so a lower block
		// vacates its cell before a higher block is written into it. Example: blocks at rows 2 and
		// 3 above a hole at row 1 both move down by one. Row 2 is copied to row 1 and zeroed, then
		// filled by the row-3 block. In reverse order, row 2 would be zeroed after being filled.
		foreach (var item in oldAndNewCoordinats)
		{
			boardMatrix[item[2], item[3]] = boardMatrix[item[0], item[1]];
			boardMatrix[item[0], item[1]] = 0;
			blockObjectHolder[item[2], item[3]] = blockObjectHolder[item[0], item[1]];
		}
	}

	//delete blocks and move to center
	public void DeleteBlocks(List<Vector2> coordinats, int x, int y, float deleteTime = 0.2f)
	{
		// Zeroes the listed cells and slides their blocks to the position of cell (x, y) over 0.3
		// s. SetAsFirstSibling draws them behind their sibling blocks. They stay in the holder and
		// are not destroyed here.
		float xPos = x * blockSize;
		float yPos = y * blockSize;
		foreach (var item in coordinats)
		{
			boardMatrix[(int)item.x, (int)item.y] = 0;
			GameObject block = getBlockObject((int)item.x, (int)item.y);
			if (block == null)
			{
				continue;
			}
			block.transform.SetAsFirstSibling();
			block.transform.DOLocalMove(new Vector3(xPos, yPos), 0.3f);
		}
	}

	//destroy blocks
	public void DestroyBlocks(List<Vector2> coordinats)
	{
		// Destroys the listed blocks but leaves boardMatrix and the holder unchanged. Once
		// destruction completes, Unity's null check treats those holder entries as null.
		foreach (var item in coordinats)
		{
			GameObject block = getBlockObject((int)item.x, (int)item.y);
			if (block == null)
			{
				continue;
			}
			Destroy(block);
		}
	}

	//find empty block below the current block
	public int findEmptyBlock(int currentX, int currentY)
	{
		// Counts empty cells from currentY down to row 1, currentY included. Callers pass occupied
		// cells, so the result is the number of holes below. Example: holes at rows 1 and 3 give 2
		// for a block at row 5.
		int emptyCount = 0;
		for (int i = currentY; i > 0; i--)
		{
			if (boardMatrix[currentX, i] == 0)
			{
				emptyCount++;
			}
		}
		return emptyCount;
	}

	//an the create block in given coordinats
	public virtual void createBlock(int x, int y, int type, int number = 1)
	{
		//find random block
		if (type == 0) type = UnityEngine.Random.Range(1, 3);

		boardMatrix[x, y] = type;
		// Looks up the public field "block" plus the type number by reflection, so the type must
		// match a declared field (1 to 5, 7, 8, 11, 12 or 13). For any other type, GetField
		// returns null and GetValue throws.
		GameObject prefab = (GameObject)GetType().GetField("block" + type.ToString()).GetValue(this);

		float xPos = x * blockSize;
		float yPos = y * blockSize;

		// The block spawns two rows above its cell and slides down over 0.25 s. It is stored in
		// the holder before the tween ends, so lookups find it at once.
		GameObject block = Instantiate(prefab, new Vector3(xPos, blockSize * (y + 2), 0), Quaternion.identity);
		block.name = "block_" + x + y;
		block.transform.position = new Vector3(xPos, blockSize * (y + 2), 0);
		block.transform.SetParent(boardHolder, false);
		block.GetComponent<BlockManager>().setNumber(number, false);
		blockObjectHolder[x, y] = block;
		block.transform.DOLocalMove(new Vector3(xPos, yPos), 0.25f).SetEase(Ease.Linear);
	}

	//get matrix in this function
	public List<Vector2> getConnectionMatrix(int x, int y)
	{
		// Flood fill over same-type orthogonal neighbours. The start cell is not seeded, so the
		// fill re-adds it when a neighbour looks back, and Remove then drops it. Example: type-3
		// cells at (1,1) and (1,2) give [(1,2)], and a lone cell gives an empty list. Empty cells
		// group as type 0 the same way.
		List<Vector2> allCoordinats = new List<Vector2>();
		checkNeighbour(ref allCoordinats, x, y);
		allCoordinats.Remove(new Vector2(x, y));
		return allCoordinats;
	}

	public List<Vector2> getSameMatrix(int x, int y)
	{
		// Collects every cell on the board with the type of (x, y), connected or not, except (x,
		// y) itself.
		List<Vector2> allCoordinats = new List<Vector2>();
		checkSame(ref allCoordinats, x, y);
		allCoordinats.Remove(new Vector2(x, y));
		return allCoordinats;
	}

	public List<Vector2> getTypeMatrix(int type)
	{
		// Lists every cell of the given type.
		List<Vector2> allCoordinats = new List<Vector2>();
		checkType(ref allCoordinats, type);
		return allCoordinats;
	}

	public List<Vector2> getOneConnectionMatrix()
	{
		List<Vector2> allCoordinats = new List<Vector2>();

		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{
				List<Vector2> cons = getConnectionMatrix(i, j);
				// Lists cells of type below 5, empty cells included, whose group has fewer than
				// three cells.
				if (cons.Count < 2 && boardMatrix[i, j] < 5)
				{
					allCoordinats.Add(new Vector2(i, j));
				}
			}
		}
		return allCoordinats;
	}

	//check whether coordinate is already in list
	private bool checkExist(List<Vector2> coordinats, int x, int y)
	{
		// A linear scan, so each flood-fill step costs the size of the group found so far.
		foreach (var item in coordinats)
		{
			if (item.x == x && item.y == y)
			{
				return true;
			}
		}

		return false;
	}

	//check same by boad matrix
	private void checkSame(ref List<Vector2> allCoordinats, int xx, int yy)
	{
		int type = boardMatrix[xx, yy];

		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{
				if (boardMatrix[i, j] == type)
				{
					allCoordinats.Add(new Vector2(i, j));
				}
			}
		}
	}

	//check type in whole board matrix
	private void checkType(ref List<Vector2> allCoordinats, int type)
	{
		for (int i = 1; i <= Settings.columns; i++)
		{
			for (int j = 1; j <= Settings.rows; j++)
			{
				if (boardMatrix[i, j] == type)
				{
					allCoordinats.Add(new Vector2(i, j));
				}
			}
		}
	}

	//fill matrix with same block and make connection
	private void checkNeighbour(ref List<Vector2> allCoordinats, int x, int y, int[,] matrix = null)
	{
		// Checks up, down, left and right in that order and recurses into each same-type neighbour
		// not yet listed. Recursion depth can reach the group size, at most 81 on a 9x9 board.
		int type = boardMatrix[x, y];

		if (y < Settings.rows && boardMatrix[x, y + 1] == type && !checkExist(allCoordinats, x, y + 1))
		{
			allCoordinats.Add(new Vector2(x, y + 1));

			checkNeighbour(ref allCoordinats, x, y + 1, null);
		}
		if (y > 1 && boardMatrix[x, y - 1] == type && !checkExist(allCoordinats, x, y - 1))
		{
			allCoordinats.Add(new Vector2(x, y - 1));
			checkNeighbour(ref allCoordinats, x, y - 1, null);
		}
		if (x > 1 && boardMatrix[x - 1, y] == type && !checkExist(allCoordinats, x - 1, y))
		{
			allCoordinats.Add(new Vector2(x - 1, y));
			checkNeighbour(ref allCoordinats, x - 1, y, null);
		}
		if (x < Settings.columns && boardMatrix[x + 1, y] == type && !checkExist(allCoordinats, x + 1, y))
		{
			allCoordinats.Add(new Vector2(x + 1, y));
			checkNeighbour(ref allCoordinats, x + 1, y, null);
		}
	}

	//find neigbour
	private int findNeighbour(int x, int y)
	{
		// Reads a single neighbour: the cell above whenever there is one, otherwise below,
		// otherwise left, otherwise right. Its type is not compared with anything, and 1 is
		// returned only on a one-cell board.
		int type = 1;

		if (y < Settings.rows)
		{
			type = boardMatrix[x, y + 1];
		}
		else if (y > 1)
		{
			type = boardMatrix[x, y - 1];
		}
		else if (x > 1)
		{
			type = boardMatrix[x - 1, y];
		}
		else if (x < Settings.columns)
		{
			type = boardMatrix[x + 1, y];
		}

		return type;
	}

	//get block
	public GameObject getBlockObject(int x, int y)
	{
		// There is no range check, so x and y must be within 0..9.
		return blockObjectHolder[x, y];
	}
}
