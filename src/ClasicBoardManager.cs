/*
 * Runs the classic-mode board, a grid whose cells are numbered from 1 up to Settings.columns and
 * Settings.rows inside 9 by 9 arrays, so neither setting may exceed 8. setupScene either restores
 * a board saved as text or generates a new one. Each click goes through checkBoardClick, which
 * merges a connected group into the clicked block, drops and refills the grid, saves it and checks
 * for game over. type4Bonus turns a 3 by 3 area into Type4 blocks. Settings.isGameBusy keeps
 * clicks from overlapping while a move runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic; 		//Allows us to use Lists. 
using DG.Tweening;
using UnityEngine.SceneManagement;

public class ClasicBoardManager : BoardManager{
	private bool goToType5=false;

	IEnumerator BoardSetup(){

		foreach (Transform child in boardHolder){
			Destroy(child.gameObject);
		}

		boardMatrix= new int[9 ,9];
		blockObjectHolder= new GameObject[9 ,9];

		fillMatrix();
		int tekliBagSayisi=0;
		// Up to 100 attempts are made to get an arrangeMatrix result from 7 to 12. Below 7 the
		// matrix is refilled and rearranged on the next pass, and above 12 it is rearranged once
		// more at once. The loop stops as soon as a result is in range; if none is, the board is
		// built from the last matrix anyway.
		for (int i = 0; i < 100; i++) {
			tekliBagSayisi=arrangeMatrix();
			if(tekliBagSayisi<7){
				fillMatrix();
			}else if(tekliBagSayisi>12){
				tekliBagSayisi=arrangeMatrix();
			}
			if(tekliBagSayisi>=7 && tekliBagSayisi<=12){
				break;
			}
		}

		for(int k=1;k<Settings.columns+1;k++){
			for(int y=1;y<Settings.rows+1;y++){
				createBlock(k,y,boardMatrix[k,y]);
			}
		}

		// makeConnection runs only after a 0.02 second wait that follows the creation of every
		// block above.
		yield return new WaitForSeconds(0.02f);
		makeConnection();
        moveCount=0;
	}

	IEnumerator BoardSetupFromString(string boardText){

		foreach (Transform child in boardHolder){
			Destroy(child.gameObject);
		}

		boardMatrix= new int[9 ,9];
		blockObjectHolder= new GameObject[9 ,9];

		// One piece per cell, separated by '|' and written by saveBoardState as
		// x;y;connectionCount;type, for example "1;1;2;3". A piece that int.Parse cannot read
		// throws and ends this coroutine.
		string[] pieces = boardText.Split("|"[0]);
		foreach (string piece in pieces) {
			string[] pieceParts = piece.Split(";"[0]);
			int x=int.Parse(pieceParts[0]);
			int y=int.Parse(pieceParts[1]);
			int connectionCount=int.Parse(pieceParts[2]);
			int type=int.Parse(pieceParts[3]);

			createBlock(x,y,type ,connectionCount);
		}
		yield return new WaitForSeconds(0.02f);

		// A restored board for which checkGameOver is true is replaced by a newly generated one.
		// Otherwise the saved score is passed to updateScore.
		if(checkGameOver()){
			StartCoroutine(BoardSetup());
		}else{
			makeConnection();
			moveCount=0;
			ClasicManager.instance.updateScore(PlayerPrefs.GetInt("Game.clasic_score"));
		}
	}


	public IEnumerator checkBoardClick(int x, int y ){
        
        // Once the score passes 100, the Type4 share read by newBlockWeights is set to 0, so later
        // refills use a zero Type4 weight.
        if (ClasicManager.instance.score>100){
			Settings.type4PercentageClasicGame=0;
		}

        // A click during a running move only plays the disabled sound. The flag set below is
        // cleared directly when a click is rejected, and otherwise through
        // Settings.instance.activateGame(0.4f) after the board has been refilled.
        if (Settings.isGameBusy){
            SoundManager.instance.PlaySound("disableBlockSound");
            yield break;
        }

        Settings.isGameBusy = true;
        var clickedBlockObject	= getBlockObject(x,y);
		List<Vector2> coordinats = getConnectionMatrix(x, y);
        
        // With a minimum of 3, a list of fewer than 2 coordinates is rejected: the block plays its
        // press animation and the board is left unchanged.
        if (coordinats.Count < Settings.minimumConnectionCount - 1){
            clickedBlockObject.GetComponent<AnimatedBlock>().Press();
            SoundManager.instance.PlaySound("disableBlockSound");
            Settings.isGameBusy = false;
            yield break;
        }
        
        SoundManager.instance.PlaySound("blockClickSound");
		moveCount++;
		int totalConnection=0;
        int biggestConnection = 0;
        // Sums the connection counts of every block in the group. With the clicked block at 2 and
        // three linked blocks at 2 each, totalConnection is 6, and the clicked block counts up
        // from 2 to 8 over 0.3 seconds.
        foreach(Vector2 point in coordinats){
			var blockObject = getBlockObject((int)point.x ,(int)point.y);
			if(blockObject!=null){
				totalConnection+=blockObject.GetComponent<BlockManager>().connectionCount;
				if(blockObject.GetComponent<BlockManager>().connectionCount>biggestConnection){
					biggestConnection=blockObject.GetComponent<BlockManager>().connectionCount;
				}
			}
		}
		 if(clickedBlockObject==null){
			 yield return new WaitForSeconds(1f);
		 }
		 BlockManager blockManager = clickedBlockObject.GetComponent<BlockManager>();
		if(clickedBlockObject){
			clickedBlockObject.transform.SetAsLastSibling();
			if(blockManager.connectionCount>biggestConnection){
				biggestConnection=blockManager.connectionCount;
			}
		}
		
		

		// Steps run in order: links are removed, the group animates out for 0.25 seconds before
		// its objects are destroyed, blocks fall into the gaps, and only then are empty cells
		// refilled and links rebuilt.
		removeConnection(x,y);
		StartCoroutine(incrementBlockNumber(blockManager , blockManager.connectionCount , blockManager.connectionCount+totalConnection , 0.3f));
		DeleteBlocks(coordinats,x,y,0.25f);
		yield return new WaitForSeconds(0.25f);
		DestroyBlocks(coordinats);
		

		FallBlocks();

		yield return new WaitForSeconds(0.05f);
		PutNewBlocks();
		yield return new WaitForSeconds(0.25f);
		LeanTween.cancel("blink");
		makeConnection();

        StartCoroutine(Settings.instance.activateGame(0.4f));
		StartCoroutine(saveBoardState());

		// By this point 0.55 seconds have passed since the 0.3 second count-up began. The clicked
		// block's connectionCount is stored as the classic maximum when it beats the saved one.
		if(blockManager.connectionCount>PlayerPrefs.GetInt("Game.classicGameMaxNumber")){
			PlayerPrefs.SetInt("Game.classicGameMaxNumber",blockManager.connectionCount);
		}

		ClasicManager.instance.updateScore(blockManager.connectionCount);

		if(checkGameOver()){
			ClasicManager.instance.GameOver();
		}

	}


	/// <summary>
	/// Collects the clicked cell, then a 3 by 3 window around it that is shifted inward at the
	/// edges so it stays three wide. With 8 columns, x = 8 gives columns 6 to 8 and x = 1 gives 1
	/// to 3. Window cells whose matrix value is 5 are left out.
	/// </summary>
	private List<Vector2> getType4BonusMatrix(int xcoor, int ycoor) {
		List<Vector2> matrix = new List<Vector2> ();
		
		matrix.Add (new Vector2(xcoor,ycoor));
		int minX = xcoor - 1;
		int maxX = xcoor + 1;
		int minY = ycoor - 1;
		int maxY = ycoor + 1;
		
		if (maxX == Settings.columns + 1) {
			  maxX = Settings.columns;
			  minX = Settings.columns-2;
		}
		
		if (minX == 0) {
			minX = 1;
			maxX = 3;
		}
		
		if (maxY == Settings.columns + 1) {
			maxY = Settings.columns;
			minY = Settings.columns-2;
		}
		
		if (minY == 0) {
			minY = 1;
			maxY = 3;
		}

		for (int i = minX; i <= maxX; i++) {
			for (int j = minY; j <= maxY; j++) {
				if(boardMatrix[i,j]!=5){
					matrix.Add (new Vector2(i,j));
				}
			}
		}
		return matrix;
	}

	/// <summary>
	/// Unlinks every cell of the area, then turns each cell into a Type4 block 0.03 seconds apart
	/// and records Type4 in boardMatrix. The clicked cell also has its number set to 1.
	/// </summary>
	public IEnumerator type4Bonus(int x,int y){
		List<Vector2> coordinats = getType4BonusMatrix (x, y);
		SoundManager.instance.PlaySound("bonusAnimation");
		foreach(Vector2 point in coordinats){
	        removeConnection((int)point.x,(int)point.y);
	    }
	     yield return new WaitForSeconds(0.1f);
	    foreach(Vector2 coordinat in coordinats){
			GameObject blockObject = getBlockObject((int)coordinat.x , (int)coordinat.y);
			yield return new WaitForSeconds(0.03f);
			blockObject.GetComponent<BlockManager>().transType4();
			if((int)coordinat.x == x && (int)coordinat.y == y){
				blockObject.GetComponent<BlockManager>().setNumber(1,false);
			}
			boardMatrix[(int)coordinat.x,(int)coordinat.y]=(int)BlockState.Type4; //Type4
		}
		
		yield return new WaitForSeconds(0.35f);
		FallBlocks();
		LeanTween.cancel("blink");
		yield return new WaitForSeconds(0.4f);
		makeConnection();
		// The continued board is saved, and so turns on again the restore that the game over turned off.
		StartCoroutine(saveBoardState());
	}
	

	public void setupScene(){
		// A flag of 1, set by saveBoardState, restores the saved board; a flag that was never set
		// reads as 0, and a new board is built.
		if(PlayerPrefs.GetInt("Game.setupBoardFromStringForClasic")==1){
			StartCoroutine(BoardSetupFromString(PlayerPrefs.GetString("Game.boardTextForClasic")));
		}else{
			StartCoroutine(BoardSetup());
		}
	}

	public IEnumerator saveBoardState(){
		// Stops before writing anything if any cell lacks a block or a BlockManager, so a partly
		// filled grid is never stored. An exception thrown while reading the blocks is swallowed.
		yield return new WaitForSeconds(0.6f);
		try{
			List<string> arrayText= new List<string>();
			for(int k=1;k<Settings.columns+1;k++){
				for(int y=1;y<Settings.rows+1;y++){
					GameObject blockObject =getBlockObject(k,y);
					if(blockObject==null)
						yield break;
					
					if(blockObject.GetComponent<BlockManager>()==null)
						yield break;
					
					BlockManager bm=blockObject.GetComponent<BlockManager>();
					arrayText.Add(k+";"+y+";"+bm.connectionCount+";"+bm.type);
				}
			}
			string boardText=string.Join("|", arrayText.ToArray());
			
			// Stores the board text, turns the restore flag on, and saves the score that
			// BoardSetupFromString passes back on the next start.
			PlayerPrefs.SetString("Game.boardTextForClasic",boardText);
			PlayerPrefs.SetInt("Game.setupBoardFromStringForClasic",1);
			PlayerPrefs.SetInt("Game.clasic_score",ClasicManager.instance.score);
		}catch(Exception){
			
		}
	}

	public void tutorialStep(int x,int y,string type,string message){
		// For a connection step the group and the clicked cell are highlighted together. Whatever
		// the type, the finger moves to x*blockSize, y*blockSize over 0.4 seconds.
		if(type=="connection"){
	        List<Vector2>coordinats=getConnectionMatrix (x,y);
	        coordinats.Add (new Vector2(x,y));
	        highlight(coordinats);
		}
        
        GameObject.Find("Canvas/focusGroup/classicTutorialText/Text").GetComponent<Text>().text =message;
    	GameObject.Find("Canvas/CenterGroup/BoardHighlight/fingerGroup").transform.DOLocalMove(new Vector3(x*blockSize,y*blockSize,0),0.4f);
	}

	public Dictionary<int, int> newBlockWeights(){
		
		// Weights for the block types come from the four classic-game percentages in Settings and
		// a fifth value of -100, passed in as they stand.
		var dict = WeightedRandomizer.weightCalculation (
				Settings.type1PercentageClasicGame,  
				Settings.type2PercentageClasicGame, 
				Settings.type3PercentageClasicGame, 
				Settings.type4PercentageClasicGame, 
				-100);
		return dict;
	}
	public void PutNewBlocks(){
		// The weights are computed once per refill, and every cell whose matrix value is 0 gets a
		// type drawn from them.
		Dictionary<int, int> dict=newBlockWeights();
		for(int k=1;k<Settings.columns+1;k++){
			for(int y=1;y<Settings.rows+1;y++){
				if(boardMatrix[k,y]==0){
					int type=WeightedRandomizer.From<int> (dict).TakeOne ();
					createBlock(k,y,type);
				}
			}
		}
	}
}
