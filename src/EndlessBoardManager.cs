using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Endless 6x6 board: merges up to 50, combos of 50 blocks, the thunderstorm boost, the tutorial
/// steps and saving between sessions.
/// </summary>
public class EndlessBoardManager : BoardManager{

	IEnumerator BoardSetup(){

		foreach (Transform child in boardHolder){
			Destroy(child.gameObject);
		}

		boardMatrix= new int[9 ,9];
		blockObjectHolder= new GameObject[9 ,9];

		fillMatrix();
		int tekliBagSayisi=0;
		// The classic board's search scaled to 36 cells: 4 to 7 blocks left outside a group.
		for (int i = 0; i < 100; i++) {
			tekliBagSayisi=arrangeMatrix();
			if(tekliBagSayisi<4){
				fillMatrix();
			}else if(tekliBagSayisi>7){
				tekliBagSayisi=arrangeMatrix();
			}
			if(tekliBagSayisi>=4 && tekliBagSayisi<=7){
				break;
			}
		}

		for(int k=1;k<Settings.columns+1;k++){
			for(int y=1;y<Settings.rows+1;y++){
				createBlock(k,y,boardMatrix[k,y]);
			}
		}

		yield return new WaitForSeconds(0.02f);
		makeConnection();
		moveCount=0;
		// A new board starts the strike price at 15.
		EndlessManager.instance.boost.setBoostGold(BoostType.Thunderstorm,15);
	}

	IEnumerator BoardSetupFromString(string boardText){

		foreach (Transform child in boardHolder){
			Destroy(child.gameObject);
		}

		boardMatrix= new int[9 ,9];
		blockObjectHolder= new GameObject[9 ,9];

		// "x;y;connectionCount;type" per cell, joined by "|", as saveBoardState writes it and
		// EndlessGameOverPopup draws it.
		foreach (string piece in boardText.Split('|')) {
			string[] pieceParts = piece.Split(';');
			createBlock(int.Parse(pieceParts[0]),int.Parse(pieceParts[1]),int.Parse(pieceParts[3]),int.Parse(pieceParts[2]));
		}
		yield return new WaitForSeconds(0.02f);

		// A restored board with no move left is discarded and a new one generated.
		if(checkGameOver()){
			StartCoroutine(BoardSetup());
		}else{
			makeConnection();
			moveCount=0;
			EndlessManager.instance.updateScore(PlayerPrefs.GetInt("Game.endless_score"));
			Settings.type4PercentageEndlessGame=PlayerPrefs.GetInt("Game.type4PercentageEndlessGame");
			int gold=PlayerPrefs.GetInt("Game.LastThunderstormGold");
			EndlessManager.instance.boost.setBoostGold(BoostType.Thunderstorm,gold>0 ? gold : 15);
			checkLightup();
		}
	}

	public IEnumerator checkBoardClick(int x, int y){

		// The hint shown by a continue goes away with the next tap.
		if(EndlessManager.nextMoveHideMessage){
			EndlessManager.instance.hideMessage();
			EndlessManager.nextMoveHideMessage=false;
		}

		// An armed boost takes the tap instead of a merge.
		if(Boost.activeBoost!=BoostType.None){
			boostClicked(x,y);
			yield break;
		}

		if(Settings.isGameBusy){
			SoundManager.instance.PlaySound("disableBlockSound");
			yield break;
		}

		Settings.isGameBusy=true;
		GameObject clickedBlockObject=getBlockObject(x,y);
		List<Vector2> coordinats=getConnectionMatrix(x,y);

		// The list leaves out the tapped cell, hence the minus 1.
		if(coordinats.Count<Settings.minimumConnectionCount-1){
			clickedBlockObject.GetComponent<AnimatedBlock>().Press();
			SoundManager.instance.PlaySound("disableBlockSound");
			Settings.isGameBusy=false;
			yield break;
		}

		SoundManager.instance.PlaySound("blockClickSound");
		moveCount++;
		// Past 100 points the fourth block type joins the refills, as on the classic board.
		if(EndlessManager.instance.score>100){
			Settings.type4PercentageEndlessGame=0;
		}
		if(PlayerPrefs.GetInt("TutorialMode")==1){
			PlayerPrefs.SetInt("TutorialMode",2);
			showTutorial(2);
		}

		BlockManager blockManager=clickedBlockObject.GetComponent<BlockManager>();
		clickedBlockObject.transform.SetAsLastSibling();
		// The tapped block grows by the sum of the group, e.g. 3 with neighbours 3 and 3 gives 9.
		int totalCount=blockManager.connectionCount;
		foreach(Vector2 point in coordinats){
			totalCount+=getBlockObject((int)point.x,(int)point.y).GetComponent<BlockManager>().connectionCount;
		}

		Coroutine combo=null;
		if(boardMatrix[x,y]==5){
			// Three or more 50 blocks are a combo: the tapped one shows their sum (150 for three),
			// then the whole group is taken off the board for the combo bonus.
			coordinats.Add(new Vector2(x,y));
			EndlessManager.instance.bonusCount=coordinats.Count;
			StartCoroutine(incrementBlockNumber(blockManager,blockManager.connectionCount,totalCount,0.2f));
			combo=StartCoroutine(EndlessManager.instance.showMessageAndHide(EndlessManager.instance.bonusCount));
			made150();
			yield return StartCoroutine(removeBlocks(coordinats,x,y));
			foreach(GameObject block in willDeleteObjects){
				Destroy(block);
			}
			willDeleteObjects.Clear();
		}else{
			// The number shows at most hideLimit (50); reaching it scores as a bonus.
			bool reached50=totalCount>=Settings.hideLimit;
			removeConnection(x,y);
			StartCoroutine(incrementBlockNumber(blockManager,blockManager.connectionCount,Mathf.Min(totalCount,Settings.hideLimit),0.3f));
			if(reached50){
				GameObject.Find("Canvas/CenterGroup/ScoreGroup/scoreAnimation").GetComponent<Text>().text="+"+Settings.hideLimit;
				StartCoroutine(EndlessManager.instance.showBonusScore(Settings.hideLimit));
			}else{
				EndlessManager.instance.updateScore(totalCount);
			}
			DeleteBlocks(coordinats,x,y,0.25f);
			yield return new WaitForSeconds(0.25f);
			DestroyBlocks(coordinats);
			FallBlocks();

			// The block that reached 50 becomes a 50 block where it fell to.
			if(reached50){
				foreach(int[] coordinat in oldAndNewCoordinats){
					if(coordinat[0]==x && coordinat[1]==y){
						x=coordinat[2];
						y=coordinat[3];
						break;
					}
				}
				SoundManager.instance.PlaySound("magicSound");
				blockManager.transType5();
				boardMatrix[x,y]=5;
				if(PlayerPrefs.GetInt("TutorialMode")==2){
					PlayerPrefs.SetInt("TutorialMode",3);
					showTutorial(0);
				}
			}
			yield return new WaitForSeconds(0.05f);
		}
		yield return StartCoroutine(endMove(combo));
	}

	// Making 150 is the lesson of the fourth game; made before it, it counts as done as well.
	void made150(){
		if(EndlessManager.learn150Mode){
			EndlessManager.learn150Mode=false;
			PlayerPrefs.SetInt("Game.150done",1);
			showTutorial(0);
		}else{
			PlayerPrefs.SetInt("Game.150doneSpecial",1);
		}
		EndlessManager.instance.goalManager.StartGoal();
		EndlessManager.instance.goalManager.Clear();
	}

	// Refills the emptied cells, lights up the groups worth 50, then frees the board, saves it and
	// ends the game if no move is left. A running combo is waited for, so its bonus is counted.
	IEnumerator endMove(Coroutine combo){
		PutNewBlocks();
		yield return new WaitForSeconds(0.25f);
		LeanTween.cancel("blink");
		makeConnection();
		checkLightup();
		yield return combo;

		StartCoroutine(Settings.instance.activateGame(0.2f));
		StartCoroutine(saveBoardState());

		if(checkGameOver()){
			int step=PlayerPrefs.GetInt("TutorialMode");
			if(PlayerPrefs.GetInt("Game.thunderstormModeStatus")<3 && step!=1 && step!=2){
				// The first board without a move after the tutorial's 50 teaches the thunderstorm:
				// one free strike instead of the game over. Status 1 owes it, 2 armed it, 3 used it.
				PlayerPrefs.SetInt("Game.thunderstormModeStatus",1);
				EndlessManager.thunderstormMode=true;
				GameObject.Find("Canvas/BottomGroup").transform.FindChild("BoostGroup").gameObject.SetActive(true);
				showTutorial(3);
			}else if(EndlessManager.instance.CheckContinueQuestion()){
				EndlessManager.instance.ContinueQuestion();
			}else{
				StartCoroutine(EndlessManager.instance.GameOver());
			}
		}
	}

	public void boostClicked(int x, int y){
		if(Boost.activeBoost!=BoostType.Thunderstorm){
			return;
		}
		int price=EndlessManager.instance.boost.getBoostGold(BoostType.Thunderstorm);
		if(EndlessManager.thunderstormMode){
			// The lesson's strike is free and ends the tutorial.
			EndlessManager.thunderstormMode=false;
			EndlessManager.tutorialMode=false;
			PlayerPrefs.SetInt("Game.thunderstormModeStatus",3);
			PlayerPrefs.SetInt("TutorialMode",4);
		}else if(GoldManager.count()>=price){
			GoldManager.spend(price);
			EndlessManager.instance.updateGoldText();
			// The price doubles after each paid strike: 15, 30, 60...
			EndlessManager.instance.boost.setBoostGold(BoostType.Thunderstorm,price*2);
			Settings.instance.sendAnalyticsEvent("Classic","Boost","Thunderstorm",price*2);
		}else{
			Settings.instance.showInAppPopup(Lang.instance.getKey("boost_no_enough_gold"));
			EndlessManager.instance.boost.SetPassiveAll();
			return;
		}
		SoundManager.instance.PlaySound("magicSound");
		StartCoroutine(boostThunderstorm(x,y));
	}

	// Removes only the tapped block: no score, but it counts as a move.
	public IEnumerator boostThunderstorm(int x, int y){
		Settings.isGameBusy=true;
		List<Vector2> coordinats=new List<Vector2>();
		coordinats.Add(new Vector2(x,y));
		removeConnection(x,y);
		DeleteBlocks(coordinats,x,y,0.25f);
		yield return new WaitForSeconds(0.25f);
		DestroyBlocks(coordinats);
		FallBlocks();
		yield return new WaitForSeconds(0.05f);
		EndlessManager.instance.boost.SetPassiveAll();
		moveCount++;
		yield return StartCoroutine(endMove(null));
	}

	// Called by Boost when the thunderstorm button is pressed during the lesson: the animation
	// gives way while the strike is armed.
	public void thunderstormClicked(){
		PlayerPrefs.SetInt("Game.thunderstormModeStatus",2);
		showTutorial(Boost.activeBoost==BoostType.Thunderstorm ? 0 : 3);
	}

	public void shakeBoard(){
		for(int k=1;k<Settings.columns+1;k++){
			for(int y=1;y<Settings.rows+1;y++){
				GameObject blockObject=getBlockObject(k,y);
				if(blockObject!=null){
					blockObject.transform.DOPunchRotation(new Vector3(0,0,10),1.5f,7,1f);
				}
			}
		}
	}

	public void setupScene(){
		if(PlayerPrefs.GetInt("Game.setupBoardFromStringForEndless")==1){
			StartCoroutine(BoardSetupFromString(PlayerPrefs.GetString("Game.boardTextForEndless")));
		}else{
			StartCoroutine(BoardSetup());
		}
		// Animations: 1 merge, 2 reach 50, 3 the free thunderstorm, 4 the 150 lesson.
		int step=PlayerPrefs.GetInt("TutorialMode");
		if(EndlessManager.thunderstormMode){
			step=3;
		}else if(EndlessManager.learn150Mode){
			step=4;
		}else if(!EndlessManager.tutorialMode || step>2){
			step=0;
		}
		showTutorial(step);
	}

	// Shows one endlessTutorialText animation and hides the others; 0 hides them all.
	void showTutorial(int step){
		Transform tutorial=GameObject.Find("Canvas/BottomGroup/endlessTutorialText").transform;
		for(int i=1;i<=4;i++){
			tutorial.FindChild("Animation"+i).gameObject.SetActive(i==step);
		}
	}

	public IEnumerator saveBoardState(){
		// Waits past the turn animations so every cell holds a block when read.
		yield return new WaitForSeconds(0.6f);
		List<string> arrayText= new List<string>();
		for(int k=1;k<Settings.columns+1;k++){
			for(int y=1;y<Settings.rows+1;y++){
				GameObject blockObject=getBlockObject(k,y);
				// An empty cell aborts the save, leaving the previous one in place.
				if(blockObject==null || boardMatrix[k,y]==0)
					yield break;
				arrayText.Add(k+";"+y+";"+blockObject.GetComponent<BlockManager>().connectionCount+";"+boardMatrix[k,y]);
			}
		}
		PlayerPrefs.SetString("Game.boardTextForEndless",string.Join("|", arrayText.ToArray()));
		PlayerPrefs.SetInt("Game.setupBoardFromStringForEndless",1);
		PlayerPrefs.SetInt("Game.endless_score",EndlessManager.instance.score);
		PlayerPrefs.SetInt("Game.LastThunderstormGold",EndlessManager.instance.boost.getBoostGold(BoostType.Thunderstorm));
		PlayerPrefs.SetInt("Game.type4PercentageEndlessGame",Settings.type4PercentageEndlessGame);
	}

	public void PutNewBlocks(){
		Dictionary<int, int> dict=WeightedRandomizer.weightCalculation(
				Settings.type1PercentageEndlessGame,
				Settings.type2PercentageEndlessGame,
				Settings.type3PercentageEndlessGame,
				Settings.type4PercentageEndlessGame,
				Settings.type5PercentageEndlessGame);
		for(int k=1;k<Settings.columns+1;k++){
			for(int y=1;y<Settings.rows+1;y++){
				// Only cells emptied by the last move are refilled.
				if(boardMatrix[k,y]==0){
					createBlock(k,y,WeightedRandomizer.From<int>(dict).TakeOne());
				}
			}
		}
	}
}
