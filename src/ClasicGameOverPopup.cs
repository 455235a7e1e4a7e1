/*
 * Shows the end-of-game popup for classic mode and rebuilds a small picture of the final board. On
 * Start it waits half a second, reads the saved board string from PlayerPrefs, and colors and
 * spins each preview block in turn while it fills boardMatrix with block types. makeConnection
 * then uses boardMatrix, through a recursive flood fill, to draw links between same-type neighbors
 * in groups large enough to count. The retry, rewarded-video and share buttons hand control to
 * ClasicManager, AdSystem and Api. Sharing writes the fetched image to persistent storage and
 * opens the native share sheet one second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using DG.Tweening;

public class ClasicGameOverPopup : MonoBehaviour {

	//2D array that keeps track where each and every number is. This will help us in moving the cards around, perform calculations etc.
	private int[,] boardMatrix;

	/// <summary>
	/// shareImage writes this file name and shareAfter reads it, both under persistentDataPath, so
	/// the two must agree.
	/// </summary>
	private string fileName = "screenshot.png";

	public void retryGame () {
		// The saved-board flag is set to 0 before InitGame runs, and the score being abandoned is
		// reported with the restart event.
		PlayerPrefs.SetInt("Game.setupBoardFromStringForClasic", 0);
		Settings.instance.sendAnalyticsEvent("Endless", "Restart", "score", ClasicManager.instance.score);
		ClasicManager.instance.InitGame();
	}

	public void Start () {
		StartCoroutine(createBoardImage());
	}

	public void clickedYes () {
		// Both ClasicManager handlers are passed to the ad system: rewardedDisplayed grants a
		// bonus and resumes play, and rewardedClosed restarts the game.
		AdSystem.instance.ShowRewardedVideo(new RewardedCallback(ClasicManager.instance.rewardedDisplayed), new RewardedCloseCallback(ClasicManager.instance.rewardedClosed));
		Settings.instance.sendAnalyticsEvent("Endless", "Rewarded", "clicked", 0);
	}

	public void shareImage () {
		string board = PlayerPrefs.GetString("Game.boardTextForClasic");
		// The analytics event below is sent right after this request is made, not from inside the
		// callback.
		Api.instance.getShareImage(board, ClasicManager.instance.score, new WWWCallBackTexture((Texture2D texture) => {
			byte[] bytes = texture.EncodeToPNG();
			File.WriteAllBytes(Application.persistentDataPath + "/" + fileName, bytes);
			StartCoroutine(shareAfter(1f));
		}));
		Settings.instance.sendAnalyticsEvent("Endless", "ShareImage", "score", ClasicManager.instance.score);
	}

	public IEnumerator shareAfter (float second) {
		yield return new WaitForSeconds(second);
		NativeShare.Share("#lologame", Application.persistentDataPath + "/" + fileName, "", "");
	}

	public IEnumerator createBoardImage () {
		// The matrix is sized columns+1 by rows+1 so that coordinates run from 1. Row 0 and column
		// 0 are never written and stay 0.
		this.boardMatrix = new int[Settings.columns+1, Settings.rows+1];
		yield return new WaitForSeconds(0.5f);
		string board = PlayerPrefs.GetString("Game.boardTextForClasic");
		// Entries are separated by '|' and each one reads "x;y;number;type". For example
		// "3;5;12;2" stores type 2 at [3,5] and shows 12 on block_35.
		string[] blocks = board.Split('|');
		foreach (string blockData in blocks) {
			string[] data = blockData.Split(';');
			
			int x = int.Parse(data[0]);
			int y = int.Parse(data[1]);
			int number = int.Parse(data[2]);
			int type = int.Parse(data[3]);
			boardMatrix[x, y] = type;
			Color32 blockColor = ThemeManager.GetThemeColor("B", type);
			
			// The child name joins x and y with no separator, so x=1, y=2 gives "block_12". Names
			// are unique only while both coordinates are single digits, as on the 8x8 board.
			GameObject block = gameObject.transform.FindChild("BoardImage/block_" + x + y).gameObject;
			block.GetComponent<BlockManager>().setNumber(number);
			block.transform.FindChild("upBlock").GetComponent<Image>().DOColor(blockColor, 0.3f);
			block.transform.FindChild("downBlock").GetComponent<Image>().DOColor(blockColor, 0.3f);
			block.transform.FindChild("leftBlock").GetComponent<Image>().DOColor(blockColor, 0.3f);
			block.transform.FindChild("rightBlock").GetComponent<Image>().DOColor(blockColor, 0.3f);
			block.transform.DORotate(new Vector3(0, 0, 360), 0.6f, RotateMode.FastBeyond360);
			// The short wait after each block staggers the color and spin animations across the
			// board.
			yield return new WaitForSeconds(0.005f);
		}
	}

	// Returns a List of matching neighbors of given position.
	private List<Vector2> getConnectionMatrix(int x, int y)
	{
		// The flood fill never adds the start cell itself, but a neighbor can add it when it
		// recurses back. Removing it leaves the group size minus one. An isolated cell returns an
		// empty list.
		List<Vector2> allCoordinats = new List<Vector2>() ;
		checkNeighbour(ref allCoordinats, x, y);
		allCoordinats.Remove(new Vector2(x, y));
		return allCoordinats;
    }

	/// <summary>
	/// This reads boardMatrix as filled by createBoardImage. Before the string is parsed, every
	/// cell is 0 and the whole board counts as one group.
	/// </summary>
	public void makeConnection () {
		for (int i = 1; i < Settings.columns+1; i++)
		{
			for (int j = 1; j < Settings.rows+1; j++)
			{
				List<Vector2> connectionMatrix = getConnectionMatrix(i, j);
				// The start cell is excluded from the count, hence the -1. With a minimum of 3, a
				// cell needs at least two same-type cells in its group.
				if (connectionMatrix.Count >= Settings.minimumConnectionCount - 1) {
					bool up = false;
					bool right = false;
					bool down = false;
					bool left = false;
					// Each bounds check keeps lookups inside 1..rows or 1..columns. Each flag
					// marks an adjacent cell of the same type, so that side of the block is drawn
					// linked.
					if (j < Settings.rows) {
						if (boardMatrix[i, j+1] == boardMatrix[i, j]) {
							up = true;
						}
					}
					if (i < Settings.columns) {
						if (boardMatrix[i+1, j] == boardMatrix[i, j]) {
							right = true;
						}
					}
					if (j > 1) {
						if (boardMatrix[i, j-1] == boardMatrix[i, j]) {
							down = true;
						}
					}
					if (i > 1) {
						if (boardMatrix[i-1, j] == boardMatrix[i, j]) {
							left = true;
						}
					}

					gameObject.transform.FindChild("BoardImage/block_"+i+j).GetComponent<BlockManager>().makeConnection(up, right, down, left);
				} else {
					gameObject.transform.FindChild("BoardImage/block_"+i+j).GetComponent<BlockManager>().removeConnection();
				}
			}
		}
	}

	/// <summary>
	/// This is a depth-first search in the order up, down, left, right. checkExist stops any
	/// coordinate from being added or recursed into twice, so recursion depth is at most the group
	/// size (64 on an 8x8 board).
	/// </summary>
	private void checkNeighbour(ref List<Vector2> allCoordinats, int x, int y, int[,] matrix = null)
	{
		int boardValue = boardMatrix[x, y];
		if (y < Settings.rows && boardMatrix[x, y+1] == boardValue && !checkExist(allCoordinats, x, y+1)) {
			allCoordinats.Add(new Vector2(x, y+1));
			checkNeighbour(ref allCoordinats, x, y+1);
		}
		if (y > 1 && boardMatrix[x, y-1] == boardValue && !checkExist(allCoordinats, x, y-1)) {
			allCoordinats.Add(new Vector2(x, y-1));
			checkNeighbour(ref allCoordinats, x, y-1);
		}
		if (x > 1 && boardMatrix[x-1, y] == boardValue && !checkExist(allCoordinats, x-1, y)) {
			allCoordinats.Add(new Vector2(x-1, y));
			checkNeighbour(ref allCoordinats, x-1, y);
		}
		if (x < Settings.columns && boardMatrix[x+1, y] == boardValue && !checkExist(allCoordinats, x+1, y)) {
			allCoordinats.Add(new Vector2(x+1, y));
			checkNeighbour(ref allCoordinats, x+1, y);
		}
	}

	// Method that returns a boolean if the element or matching element exists in the matching elements list.
	// This is so that the same element is never checked twice preventing an infinite loop.
	bool checkExist(List<Vector2> coordinats, int x, int y)
	{
		// This is a linear scan, so the flood fill does more work as the group grows.
		foreach (Vector2 item in coordinats)
		{
			if (item.x == x && item.y == y)
			{
				return true;
			}
		}
		return false;
	}

}
