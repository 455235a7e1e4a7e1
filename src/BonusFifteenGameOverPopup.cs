/*
 * Shows the board left at the end of a bonus fifteen game and handles the popup's buttons. On
 * Start it routes the back button to the Home scene and starts createBoardImage. createBoardImage
 * rebuilds boardMatrix and the block objects from the saved board string in PlayerPrefs.
 * makeConnection reads boardMatrix and uses getConnectionMatrix and checkNeighbour to find groups
 * of same-valued cells, so it needs createBoardImage to have filled the matrix first. The other
 * methods share an image of the board and score, grant gold for a rewarded video, restart the game
 * or open the in-app popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.IO;
using DG.Tweening;
using System.Collections.Generic;

public class BonusFifteenGameOverPopup : MonoBehaviour {
	
	/// <summary>
	/// Holds each cell's value, indexed from 1 to Settings.columns and Settings.rows as
	/// createBoardImage fills it. Row and column 0 are never written.
	/// </summary>
	private int[,] boardMatrix;
	/// <summary>
	/// The name is fixed, so each share overwrites the previous image in the persistent data
	/// folder.
	/// </summary>
	string fileName ="screenshot.png";
	// Use this for initialization
	public void Start () {
		
		// Registered on the Popup so the back button leaves this popup for the Home scene with a
		// one second transition.
		OnBackButton onBackButtonCallback = delegate() {
			Transition.LoadLevel("Home", 1.0f, ThemeManager.theme.A1);
		};
		this.GetComponent<Popup>().onBackButtonCallback+=onBackButtonCallback;
		StartCoroutine(createBoardImage());
	}


	public void retryGame()
	{
		Settings.instance.sendAnalyticsEvent("BonusFifteen","Restart","score",BonusFifteenManager.instance.score);
		BonusFifteenManager.instance.InitGame();
	}


	public void clicked2x()
	{
		gameObject.transform.FindChild("2xStar").gameObject.SetActive(false);

		Settings.instance.sendAnalyticsEvent("BonusFifteen","GameOverRewarded","clicked",0);

		AdSystem.instance.ShowRewardedVideo(rewardedDisplayed, rewardedClosed);
	}

	public void rewardedDisplayed()
	{
		int rewardGold = 15;
		GoldManager.increment(rewardGold);

		gameObject.transform.FindChild("goldGroup/gold").GetComponent<Text>().text = GoldManager.count().ToString();
		// Adds the reward to the earned figure that ShowGameOverPopup wrote, by parsing the
		// label's text. int.Parse throws if the label holds anything but an integer.
		gameObject.transform.FindChild("BoardGroup/earned/gold").GetComponent<Text>().text = (int.Parse(gameObject.transform.FindChild("BoardGroup/earned/gold").GetComponent<Text>().text) + rewardGold).ToString();	
	}

	public void rewardedClosed()
	{

	}



	/// <summary>
	/// The share image is built from the same saved board string that createBoardImage reads, plus
	/// the manager's current score. The callback runs once the texture arrives.
	/// </summary>
	public void shareImage()
	{		
		//allow custom size screenshot with initial parameters called padding and level
		string boardText = PlayerPrefs.GetString("Game.boardTextForBonusFifteen");
		//call screenshot service and after screenshot completed it's return this code block

		Api.instance.getShareImage(boardText,BonusFifteenManager.instance.score,texture =>
		{
			//After texture has returned from webservice convert it byte array 

			var bytes = texture.EncodeToPNG();
			//and write texture to file 
			File.WriteAllBytes(Application.persistentDataPath+"/"+fileName, bytes);
			//We need to wait previous statement completed, give sometime for safe.
			//so we create a delay and call NativeShare plugin
			StartCoroutine(shareAfter(0.1f));

		});
	}


	//give some time
	public IEnumerator shareAfter(float second)
	{
		yield return new WaitForSeconds(second);
		// Shares the PNG that shareImage wrote, by its full path.
		NativeShare.Share("#lologame",Application.persistentDataPath+"/"+fileName,string.Empty,string.Empty);
	}



	public void openInAppPopup()
	{
		Settings.instance.showInAppPopup(string.Empty);
	}

	public void makeConnection()
	{
		for (int x = 1; x < Settings.columns+1; x++)
		{
			for (int y = 1; y < Settings.rows+1; y++)
			{
				List<Vector2> connectionList = getConnectionMatrix(x,y);
				// The list excludes the cell itself, so the group size is Count + 1. With
				// minimumConnectionCount 3, a cell needs at least 2 other same-valued cells joined
				// to it.
				if(connectionList.Count >= Settings.minimumConnectionCount-1)
				{
					bool up =false;
					bool right=false;
					bool down =false;
					bool left =false;
					// A direction is set only when the in-bounds neighbour on that side has the
					// same value, so the block draws links only toward equal cells.
					if((y < Settings.rows)&& (boardMatrix[x,y+1]==boardMatrix[x,y]))
					{
						up =true;
					}
					if((x < Settings.columns)&& (boardMatrix[x+1,y]==boardMatrix[x,y]))
					{
						right =true;
					}
					if((y>1)&& (boardMatrix[x,y-1]==boardMatrix[x,y]))
					{
						down =true;
					}
					if((x >1)&& (boardMatrix[x-1,y]==boardMatrix[x,y]))
					{
						left =true;
					}

					// Block names join x and y with no separator, so x 3, y 5 gives block_35. This
					// stays unique while both stay below 10.
					gameObject.transform.FindChild("BoardGroup/BoardImage/block_"+x+""+y).GetComponent<BlockManager>().makeConnection(up,right,down,left);
				}
				else
				{
					gameObject.transform.FindChild("BoardGroup/BoardImage/block_"+x+""+y).GetComponent<BlockManager>().removeConnection();
				}
			}
		}
	}


	public IEnumerator createBoardImage()
    {
        boardMatrix =new int[9,9];//  defined to contain block values temporarly
		yield return new WaitForSeconds(0.5f);	
		String savedBoardText =PlayerPrefs.GetString("Game.boardTextForBonusFifteen");//get board String from PlayerPrefs

		// An empty saved string splits into one empty entry, which int.Parse rejects with a
		// FormatException.
		string[] blocksText = savedBoardText.Split(new[] { "|" }, StringSplitOptions.None);// create array for all blocks
		foreach (string blockText in blocksText) {//loop all array items

            string[] blockInfo = blockText.Split(new[] { ";" }, StringSplitOptions.None);//split each item:   x-y-level-value
			int x = int.Parse(blockInfo[0]);	
			int y = int.Parse(blockInfo[1]);
			int level = int.Parse(blockInfo[2]);
			int value = int.Parse(blockInfo[3]);
           
            // boardMatrix stores the value, not the level, so makeConnection groups cells by
            // value.
            boardMatrix[x,y] =value;//set block value to matrix too
            //for theme type

              Color32 color = ThemeManager.GetThemeColor("M",value);
           
               GameObject Block = transform.FindChild("BoardGroup/BoardImage/block_"+x+""+y).gameObject;
            Block.GetComponent<BlockManager>().setNumber(level,true);//set game block's level and animate it

            Block.transform.FindChild("upBlock").GetComponent<Image>().DOColor(color, 0.3f);
            Block.transform.FindChild("downBlock").GetComponent<Image>().DOColor(color, 0.3f);
            Block.transform.FindChild("leftBlock").GetComponent<Image>().DOColor(color, 0.3f);
            Block.transform.FindChild("rightBlock").GetComponent<Image>().DOColor(color, 0.3f);


            Block.transform.DORotate(new Vector3(0,0,360), 0.3f*2,RotateMode.FastBeyond360);
			// The short pause per block makes the spins start one after another instead of all at
			// once.
			yield return new WaitForSeconds(0.005f);	

		}

	}





	List<Vector2> getConnectionMatrix(int x,int y)
	{
		List<Vector2> allCoordinats = new List<Vector2>();
		checkNeighbour(ref allCoordinats,x,y);
		// checkNeighbour can walk back to the start cell and add it, so it is taken out here.
		// Remove drops only the first match, which is enough because checkExist keeps entries
		// unique.
		allCoordinats.Remove(new Vector2(x,y));
		return allCoordinats;
	}


	//check is there connectable neighbour
	private void checkNeighbour(ref List<Vector2> allCoordinats, int x, int y, int[,] matrix = null)
	{				
		int type =boardMatrix[x,y];
		// Depth-first flood fill: a neighbour is added before recursing, and checkExist blocks
		// revisits, so each connected same-valued cell appears once. Recursion depth grows with
		// group size, up to rows times columns.
		if((y < Settings.rows)&& (boardMatrix[x,y+1]==type)&&!checkExist(allCoordinats,x,y+1))
		{
			allCoordinats.Add(new Vector2(x,y+1));
			checkNeighbour(ref allCoordinats,x,y+1);
		}
		if((y>1)&& (boardMatrix[x,y-1]==type)&&!checkExist(allCoordinats,x,y-1))
		{
			allCoordinats.Add(new Vector2(x,y-1));
			checkNeighbour(ref allCoordinats,x,y-1);
		}
		if((x>1)&& (boardMatrix[x-1,y]==type)&&!checkExist(allCoordinats,x-1,y))
		{
			allCoordinats.Add(new Vector2(x-1,y));
			checkNeighbour(ref allCoordinats,x-1,y);
		}
		if((x < Settings.columns)&& (boardMatrix[x+1,y]==type)&&!checkExist(allCoordinats,x+1,y))
		{
			allCoordinats.Add(new Vector2(x+1,y));
			checkNeighbour(ref allCoordinats,x+1,y);
		}
	}
	private bool checkExist(List<Vector2> coordinats,int x,int y)
	{
		// This is a linear scan per check, so the fill's cost grows with the square of the group
		// size.
		foreach(Vector2 xy in coordinats)
        {
            if(xy.x ==x && xy.y ==y)
            {
                return true;
            }
        }
        return false;
	}

}
