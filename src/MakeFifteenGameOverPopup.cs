/*
 * Shows the game-over popup for this mode: half a second after it starts, it rebuilds the finished
 * board from the board text saved in PlayerPrefs, then tints and spins each block one after
 * another. createBoardImage fills boardMatrix, and makeConnection and its flood fill read it, so
 * links can only be drawn once that coroutine has run. The buttons handle restart, a rewarded
 * video that adds 15 gold to the shown totals, sharing a server-rendered PNG of the board, and the
 * in-app popup. Back returns to Home.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;

public class MakeFifteenGameOverPopup : MonoBehaviour {
	private string fileName = "screenshot.png";
	/// <summary>
	/// Indexed [x,y]; makeConnection and checkNeighbour use 1-based coordinates up to
	/// Settings.columns and Settings.rows, so row and column 0 stay unread by them.
	/// </summary>
	private int [,] boardMatrix;


	void Start () {
		GetComponent<Popup> ().onBackButtonCallback += (()=>{
			Transition.LoadLevel("Home",1,ThemeManager.theme.A1);
		});
		StartCoroutine(createBoardImage());
	}


	/// <summary>
	/// The restart event sends the finished game's score before InitGame resets score, move count
	/// and the board.
	/// </summary>
	public void retryGame () {		
		Settings.instance.sendAnalyticsEvent("MakeFifteen", "Restart","score",MakeFifteenManager.instance.score);
		MakeFifteenManager.instance.InitGame ();	
	}

	public void clicked2x()
	{
		// The 2xStar child is hidden before the video plays; the video is given rewardedDisplayed
		// as the callback that grants the gold.
		gameObject.transform.FindChild ("2xStar").gameObject.SetActive(false);
		Settings.instance.sendAnalyticsEvent ("MakeFifteen","GameOverRewarded","clicked",0);
		AdSystem.instance.ShowRewardedVideo(rewardedDisplayed,rewardedClosed);
	}

	public void rewardedDisplayed(){
		int goldIncrement = 15;
		GoldManager.increment (goldIncrement);
		// Both labels are refreshed: the total from GoldManager, and the earned label by parsing
		// its current integer text and adding 15, so "20" becomes "35".
		gameObject.transform.FindChild("goldGroup/gold").GetComponent<Text>().text = GoldManager.count().ToString();
		gameObject.transform.FindChild("BoardGroup/earned/gold").GetComponent<Text>().text = (int.Parse(gameObject.transform.FindChild("BoardGroup/earned/gold").GetComponent<Text>().text)+goldIncrement).ToString();
	}

	public void rewardedClosed(){
	}

	public void shareImage () {
		// The board text saved by the game and the current score go to Api; the callback writes
		// the returned texture as a PNG under persistentDataPath and shares that file 0.1 seconds
		// later.
		string boardText = PlayerPrefs.GetString ("Game.boardTextForMakeFifteen");
		Api.instance.getShareImage(boardText, MakeFifteenManager.instance.score, (Texture2D texture) => {
			byte[] bytes = texture.EncodeToPNG();
			System.IO.File.WriteAllBytes(Application.persistentDataPath+"/"+ fileName, bytes);
			StartCoroutine(shareAfter(0.1f));
		});
	}
	public IEnumerator shareAfter (float second) {
		yield return new WaitForSeconds (second);
		NativeShare.Share("#lologame",Application.persistentDataPath+"/"+ fileName,"","");
	}


	public void openInAppPopup () {
		Settings.instance.showInAppPopup ("");
	}
	
	
	public IEnumerator createBoardImage () {
		boardMatrix = new int[9,9];
		yield return new WaitForSeconds(0.5f);
		string boardText = PlayerPrefs.GetString ("Game.boardTextForMakeFifteen");
		// Blocks are separated by '|' and fields by ';', in the order x;y;connectionCount;type, so
		// "2;3;4;1" sets boardMatrix[2,3] = 1 and updates child block_23.
		string[] blocks = boardText.Split("|"[0]);
		foreach(string block in blocks)
		{
			string[] blockItems = block.Split(";"[0]);
			int x = int.Parse (blockItems[0]);
			int y = int.Parse (blockItems[1]);
			int connectionCount = int.Parse (blockItems[2]);
			int type = int.Parse(blockItems[3]);
			
			boardMatrix[x,y] = type;
			Color32 color = ThemeManager.GetThemeColor("M",type);
			// The child name is block_ followed by the digits of x and then y, with no separator.
			GameObject item = gameObject.transform.FindChild("BoardGroup/BoardImage/block_" + x.ToString()+y.ToString()).gameObject;
			item.GetComponent<BlockManager>().setNumber(connectionCount,true);
			
			item.transform.FindChild("upBlock").GetComponent<Image>().DOColor(color,0.3f);
			item.transform.FindChild("downBlock").GetComponent<Image>().DOColor(color,0.3f);
			item.transform.FindChild("leftBlock").GetComponent<Image>().DOColor(color,0.3f);
			item.transform.FindChild("rightBlock").GetComponent<Image>().DOColor(color,0.3f);

			item.transform.DORotate(new Vector3(0,0,360),0.6f,RotateMode.FastBeyond360);
			
			// The short pause per block makes the blocks recolour and spin in sequence rather than
			// all at once.
			yield return new WaitForSeconds(0.005f);
			
			
		}
	}
	
	/// <summary>
	/// For each cell, a group of same-type cells holding at least minimumConnectionCount-1 other
	/// cells gets links toward equal-type neighbours; otherwise its links are removed. With the
	/// minimum of 2 set by the manager, one matching neighbour is enough.
	/// </summary>
	public void makeConnection () {
		for (int i = 1; i < Settings.columns+1; i++) {
			for (int ii = 1; ii < Settings.rows+1; ii++) {
				List<Vector2> connectionMatrix = getConnectionMatrix(i,ii);
				if (connectionMatrix.Count >= Settings.minimumConnectionCount-1) {
					bool upBlock = false;
					bool rightBlock = false;
					bool downBlock = false;
					bool leftBlock = false;
					
					if (ii < Settings.rows && boardMatrix[i,ii+1] == boardMatrix[i,ii]) { upBlock = true; }
					if (i < Settings.columns && boardMatrix[i+1,ii] == boardMatrix[i,ii]) { rightBlock = true; }
					if (ii > 1 && boardMatrix[i,ii-1] == boardMatrix[i,ii]) { downBlock = true; }
					if (i > 1 && boardMatrix[i-1,ii] == boardMatrix[i,ii]) { leftBlock = true; }
					
					gameObject.transform.FindChild("BoardGroup/BoardImage/block_"+i.ToString()+ii.ToString()).GetComponent<BlockManager>().makeConnection(upBlock,rightBlock,downBlock,leftBlock);
				} else {
					gameObject.transform.FindChild("BoardGroup/BoardImage/block_"+i.ToString()+ii.ToString()).GetComponent<BlockManager>().removeConnection();
				}
			}
		}
	}
	
	/// <summary>
	/// The flood fill also re-adds the start cell when it recurses back from a neighbour, so
	/// removing it leaves only the other cells and Count is the group size minus one.
	/// </summary>
	List<Vector2> getConnectionMatrix (int x, int y) {
		List<Vector2> allCoordinats = new List<Vector2>();
		checkNeighbour (ref allCoordinats, x, y);
		allCoordinats.Remove(new Vector2(x,y)); 
		return allCoordinats;
	}
	
	/// <summary>
	/// Depth-first fill that keeps to 1..columns and 1..rows and visits up, down, left, then right;
	/// checkExist stops any cell from being added twice, which ends the recursion.
	/// </summary>
	void checkNeighbour (ref List<Vector2> allCoordinats, int x, int y, int [,] matrix = null) {
		int type = boardMatrix[x,y];
		if (y < Settings.rows && boardMatrix[x,y+1] == type && !checkExist( allCoordinats, x, y+1)) {
			allCoordinats.Add(new Vector2(x,y+1));
			checkNeighbour (ref allCoordinats, x, y+1);
		}
		if (y > 1 && boardMatrix[x,y-1] == type && !checkExist( allCoordinats, x, y-1)) {
			allCoordinats.Add(new Vector2(x,y-1));
			checkNeighbour (ref allCoordinats, x, y-1);
		}
		if (x > 1 && boardMatrix[x-1,y] == type && !checkExist( allCoordinats, x-1, y)) {
			allCoordinats.Add(new Vector2(x-1,y));
			checkNeighbour (ref allCoordinats, x-1, y);
		}
		if (x < Settings.columns && boardMatrix[x+1,y] == type && !checkExist( allCoordinats, x+1, y)) {
			allCoordinats.Add(new Vector2(x+1,y));
			checkNeighbour (ref allCoordinats, x+1, y);
		}
		
	}
	/// <summary>
	/// Linear scan comparing the float components of each Vector2 with the integer coordinates.
	/// </summary>
	bool checkExist (List<Vector2> coordinats, int x, int y) {
		foreach(Vector2 coordinat in coordinats) {
			if (coordinat.x == x && coordinat.y == y ) { return true;}
		}
		return false;
	}
	
}
