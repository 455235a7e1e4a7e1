/*
 * Runs one level of a tap-to-merge block board. The grid is held as numeric codes in boardMatrix,
 * with matching objects in blockObjectHolder and objects named "block_"+x+y; the shuffle and spin
 * code finds objects by that name. A tap flows through checkBoardClick, then
 * performBoardClickAction, which merges the group into the tapped block and then deletes, drops
 * (FallBlocks) and refills (PutNewBlocks) blocks before checking the level's outcome.
 * Settings.isGameBusy gates taps while that sequence runs. setupScene must reset the goal flags
 * before BoardSetup builds a new board, because checkGoalCompleted and checkLevelPassed keep them
 * across taps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelBoardManager : BoardManager
{
	/// <summary>
	/// Set during a tap when a block below type 5 reaches Settings.hideLimit. The end of
	/// performBoardClickAction then turns that block into type 5. A goal reached on the same tap
	/// clears this flag.
	/// </summary>
	private bool goToType5 = false;
	/// <summary>
	/// Set when a tap completes a goal. The merged block is then removed after the refill instead
	/// of staying on the board.
	/// </summary>
	private bool destroyBlockMode = false;
	/// <summary>
	/// One flag per level goal. checkGoalCompleted sets a flag when its goal is reached, and
	/// checkLevelPassed sets it when the goal's type is 0. setupScene clears them all.
	/// </summary>
	private bool goal1Passed = false;
	private bool goal2Passed = false;
	private bool goal3Passed = false;
	private bool goal4Passed = false;
	private bool goal5Passed = false;
	/// <summary>
	/// Kept so that a new board setup or a passed level can stop the running timer.
	/// </summary>
	private Coroutine countDownCoroutine = null;
	/// <summary>
	/// Seconds remaining in time mode. This is also the value reported as remaining when the level
	/// is passed.
	/// </summary>
	public int timeLeft;
	/// <summary>
	/// Collects the positions of iced cells that FallBlocks moved down.
	/// </summary>
	private List<Vector2> movedIcedBlocks = new List<Vector2>();
	
	private void Update()
	{

	}

	/// <summary>
	/// Counts from seconds down through 0 once per second, showing each value on the move counter.
	/// From 10 down, each tick also punches the counter, plays a tick sound and tints it. For
	/// seconds = 30 the display shows 30 to 0, about 31 seconds, and then the level fails with
	/// result "0". Only StopCoroutine in BoardSetup or on a pass ends it early.
	/// </summary>
	IEnumerator countDown(int seconds) {
        timeLeft = seconds;

		// The test uses >= 0, so 0 is shown for a full second before the fail.
		while (timeLeft >= 0) {
			LevelManager.instance.setMoveCount(timeLeft);
			if (timeLeft <= 10) {
				GameObject moveCountObject =  GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount");
				moveCountObject.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0), 0.9f, 5);
				SoundManager.instance.PlaySound("countTime");
				setMoveCountColor(Settings.block1Color);
			}
			yield return new WaitForSeconds(1.0f);
			timeLeft--;
		}
		
		// fail on time;
        LevelManager.instance.GameOver();
		Api.instance.saveLevelFail(
			"0",
			LevelsManager.activeLevel.mod,
			LevelsManager.activeLevel.group,
			LevelsManager.activeLevel.level
		);
		Settings.instance.sendAnalyticsEvent (
			"Mod"+LevelsManager.activeLevel.mod.ToString(),
			"Level"+LevelsManager.activeLevel.level.ToString(),
			"TimeOver",
			0
		);
	}

	/// <summary>
	/// The counter is looked up by its hierarchy path on every call, and its colour is tweened over
	/// half a second.
	/// </summary>
	public void setMoveCountColor(Color32 color) {
		GameObject moveCountObject =  GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount");
		moveCountObject.GetComponent<Text>().DOColor(color, 0.5f);

	}

	/// <summary>
	/// FastBeyond360 is needed for a -360 target to produce a full turn. Otherwise the rotation
	/// would count as no rotation at all.
	/// </summary>
	public void spinMoveCount() {
		GameObject moveCountObject =  GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount");
		moveCountObject.transform.DORotate(new Vector3(0.0f, 0.0f, -360.0f), 0.6f, RotateMode.FastBeyond360);
	}

	/// <summary>
	/// Destroys the old board's children and allocates fresh 10x10 arrays before generating a
	/// board. The retry loops then run, followed by level elements, object creation and
	/// connections. moveCount is reset last, and the countdown starts in time mode.
	/// </summary>
	IEnumerator BoardSetup()
	{
		foreach (Transform child in boardHolder)
            GameObject.Destroy(child.gameObject);
        boardMatrix = new int[10, 10];
        blockObjectHolder = new GameObject[10, 10];
        fillMatrix();
		int tekliBagSayisi = 0;
		// This loop accepts an arrangeMatrix result between 5 and 15, with at most 100 tries. A
		// result below 5 refills the matrix, which the next pass rearranges. A result above 15 is
		// rearranged once more; for example 18 becomes 12, which breaks the loop. After 100 tries
		// the last board is kept even if it is out of range.
		for (var i=0; i<100; i++) {
			tekliBagSayisi = arrangeMatrix();
			if (tekliBagSayisi < 5) {
				fillMatrix();
			} else if (tekliBagSayisi > 15) {
				tekliBagSayisi = arrangeMatrix();
			}
			if ((tekliBagSayisi >= 5) && (tekliBagSayisi <= 15)) {
				break;
			}
		}
		// The same bounded retry runs once more when checkGameOver is true for the generated
		// board.
		if (checkGameOver()) {
			for (var i=0; i<100; i++) {
				tekliBagSayisi = arrangeMatrix();
				if (tekliBagSayisi < 5) {
					fillMatrix();
				} else if (tekliBagSayisi > 15) {
					tekliBagSayisi = arrangeMatrix();
				}
				if ((tekliBagSayisi >= 5) && (tekliBagSayisi <= 15)) {
					break;
				}
			}
		}
		
		// The overlay runs after generation so that the level's fixed cells overwrite random
		// types.
		applyBoardElements();

        // Cells use indices 1 to columns and 1 to rows. Row and column 0 are left at 0, so
        // neighbour reads at the edge stay inside the array.
        for (int x = 1; x < Settings.columns + 1; x++)
        {
            for (int y = 1; y < Settings.rows + 1; y++)
            {
                createBlock(x, y, boardMatrix[x, y]);
            }
        }
        yield return new WaitForSeconds(0.02f);
		makeConnection();
        moveCount = 0;
        if (LevelsManager.isTimeMod) {
            // Stopping the previous timer keeps two countdowns from running after a restart. In
            // time mode, moveLimit is used as the number of seconds.
            if (countDownCoroutine != null) StopCoroutine(countDownCoroutine);
			countDownCoroutine = StartCoroutine(countDown(LevelsManager.activeLevel.moveLimit));
        }

        setMoveCountColor(Settings.gameColor1);
	}

	/// <summary>
	/// Order matters here: walls overwrite empties at the same cell, and ice overwrites both. Ice
	/// is stored as 10 plus its value, so a value of 2 becomes 12.
	/// </summary>
	public void applyBoardElements() {
		foreach (int[] empty in LevelsManager.activeLevel.empty) {
			boardMatrix[empty[0], empty[1]] = 8;
		}

		foreach (int[] wall in LevelsManager.activeLevel.wall) {
			boardMatrix[wall[0], wall[1]] = 7;
		}

		foreach (KeyValuePair<int[], int> ice in LevelsManager.activeLevel.iced) {
			boardMatrix[ice.Key[0], ice.Key[1]] = 10 + ice.Value;
		}
	}



	/// <summary>
	/// Codes 7, 8, 11, 12 and 13 reject the tap with a sound. A pending boost takes priority over
	/// the busy check. The list from getConnectionMatrix is compared with minimumConnectionCount -
	/// 1, so with a minimum of 3, two listed cells are enough to play. A smaller group gets a press
	/// animation and releases the busy flag.
	/// </summary>
	public IEnumerator checkBoardClick(int x, int y) {
		if (boardMatrix[x, y] == 7 || boardMatrix[x, y] == 8 || boardMatrix[x, y] == 11 || boardMatrix[x, y] == 12 || boardMatrix[x, y] == 13) { // wall
			SoundManager.instance.PlaySound("disableBlockSound");
			yield break;
		}

		// Clearing activeBoost before the dispatch makes one boost serve one tap. The busy flag is
		// released by boostClicked when gold is short, or by the boost's own sequence.
		if ((Boost.activeBoost != BoostType.None) && (! Settings.isGameBusy)) {
			BoostType clickedBoost = Boost.activeBoost;
			Boost.activeBoost = BoostType.None;
			Settings.isGameBusy = true;
			boostClicked(clickedBoost, x, y);
			yield break;
		}

		if (Settings.isGameBusy) {
			SoundManager.instance.PlaySound("disableBlockSound");
			yield break;
		}

		// The flag is held from here on. This method clears it only on the too-small-group path
		// below.
		Settings.isGameBusy = true;

		GameObject clickedBlockObject = getBlockObject(x, y);

		List < Vector2 > coordinats = getConnectionMatrix(x, y);
        if (coordinats.Count < Settings.minimumConnectionCount - 1) {
			clickedBlockObject.GetComponent<AnimatedBlock>().Press();
			SoundManager.instance.PlaySound("disableBlockSound");
			Settings.isGameBusy = false;
			yield break;
		}

		StartCoroutine(performBoardClickAction(x, y, coordinats));
	}



	/// <summary>
	/// Merges the tapped group into the tapped block, animates the removal, drops and refills the
	/// board, then settles type-5 and goal effects. After that it checks pass, move-limit fail and
	/// stuck board in that order, handles spin mode, and reactivates the game after the delay it
	/// accumulates.
	/// </summary>
	public IEnumerator performBoardClickAction(int x, int y, List < Vector2 > coordinats) {
		GameObject clickedBlockObject = getBlockObject(x, y);

		SoundManager.instance.PlaySound("blockClickSound");

        moveCount++;
		if (! LevelsManager.isTimeMod) {
			LevelManager.instance.updateMoveCount();
		}

		// The connection counts of the listed blocks are summed, and the largest is tracked. For
		// example, listed counts 3 and 4 give totalConnection 7 and biggestConnection 4. A tapped
		// count of 2 then gives totalCount 9.
		int totalConnection = 0;
		int biggestConnection = 0;
		foreach (Vector2 coor in coordinats) {
			GameObject connectBlockObject = getBlockObject ((int) coor.x, (int) coor.y);
			if (connectBlockObject != null) {
				totalConnection += connectBlockObject.GetComponent<BlockManager>().connectionCount;
				if (biggestConnection < connectBlockObject.GetComponent<BlockManager> ().connectionCount) {
					biggestConnection = connectBlockObject.GetComponent<BlockManager> ().connectionCount;
				}
			}
		}


		if (clickedBlockObject == null) {
			yield return new WaitForSeconds (1.0f);
		}

        BlockManager blockManager = clickedBlockObject.GetComponent<BlockManager>();
		if (clickedBlockObject) {
			clickedBlockObject.transform.SetAsLastSibling();
			if (blockManager.connectionCount > biggestConnection) {
				biggestConnection = blockManager.connectionCount;
			}
			int totalCount = blockManager.connectionCount + totalConnection;
			// With hideLimit 8, a type 3 block at totalCount 9 is flagged to become type 5, and
			// its number animates up to 8 rather than 9.
			if (blockManager.type < 5 && totalCount >= Settings.hideLimit) {
				goToType5 = true;
			}

			// Reaching a goal replaces the type-5 transition. The merged block is removed instead
			// of transformed.
			int goalReach = checkGoalCompleted (blockManager.type, totalCount);
			if (goalReach > 0) {
				destroyBlockMode = true;
				goToType5 = false;
				LevelManager.instance.blockReachAnimation (goalReach);
			}
		}

		removeConnection (x, y);

		// Only types below 5 are capped at hideLimit. Type 5 and above animate to the full sum.
		if (blockManager.type < 5) {
			if (blockManager.connectionCount + totalConnection < Settings.hideLimit) {
				StartCoroutine (incrementBlockNumber (blockManager, blockManager.connectionCount, blockManager.connectionCount + totalConnection, 0.3f));
			} else {
				StartCoroutine (incrementBlockNumber (blockManager, blockManager.connectionCount, Settings.hideLimit, 0.3f));
			}
		}
		else {
			StartCoroutine (incrementBlockNumber (blockManager, blockManager.connectionCount, blockManager.connectionCount + totalConnection, 0.3f));
		}
		// DeleteBlocks animates for 0.25 seconds, and the wait below matches it before
		// DestroyBlocks removes the objects. FallBlocks then rebuilds oldAndNewCoordinats, which
		// the later steps use.
		DeleteBlocks (coordinats, x, y, 0.25f);

		yield return new WaitForSeconds (0.25f);

		DestroyBlocks(coordinats);
		FallBlocks();

		yield return new WaitForSeconds(0.05f);

		PutNewBlocks();

		yield return new WaitForSeconds(0.25f);

		// The tapped block may have fallen. Its old position is looked up in oldAndNewCoordinats,
		// and the first match gives the new one. If it did not move, x and y stay the same.
		// Setting the cell to 0 lets the second fall and refill fill it.
		if (destroyBlockMode) {
			foreach (int[] oldAndNewCoordinat in oldAndNewCoordinats) {
				if (oldAndNewCoordinat[0] == x && oldAndNewCoordinat[1] == y) {
					x = oldAndNewCoordinat[2];
					y = oldAndNewCoordinat[3];
					break;
				}
			}
			coordinats = new List < Vector2 > ();
			coordinats.Add(new Vector2(x, y));
			yield return new WaitForSeconds(0.2f);

			DestroyBlocks(coordinats);
			boardMatrix[x,y] = 0;
			FallBlocks();
			yield return new WaitForSeconds(0.05f);
			PutNewBlocks();
			yield return new WaitForSeconds(0.25f);
			destroyBlockMode = false;
		}

		// A tapped type 5 block triggers a sound and a fresh connection pass.
		if (blockManager.type == 5) {
			SoundManager.instance.PlaySound("magicSound");
			makeConnection();
		}

		// The reactivation delay builds up: 0.25 seconds base, plus 0.3 for a type-5 transition,
		// plus 0.45 for a spin. When both happen, the total is 1.0 second.
		float activateGame = 0.25f;



		// The merged block follows its fall mapping, adds 50 to the score and becomes code 5 in
		// the matrix.
		if (goToType5) {
			foreach (int[] oldAndNewCoordinat in oldAndNewCoordinats) {
				if (oldAndNewCoordinat[0] == x && oldAndNewCoordinat[1] == y) {
					x = oldAndNewCoordinat[2];
					y = oldAndNewCoordinat[3];
					break;
				}
			}
			SoundManager.instance.PlaySound("magicSound");
			LevelManager.instance.updateScore(50);
			if (blockManager != null) {
				blockManager.transType5 ();
			}
			boardMatrix[x, y] = 5;
			yield return new WaitForSeconds(0.3f);
			goToType5 = false;
			makeConnection();
			activateGame += 0.3f;
		} else if (blockManager.type < 5) {
			makeConnection();
		}

        // The outcomes are checked in this order: level passed, then moves used up (not in time
        // mode, where the limit is seconds), then no playable group. Daily mode ends the game on a
        // stuck board; other modes shuffle instead.
        if(checkLevelPassed()) {
            // Stopping the timer keeps it from later reporting a time-out fail after the pass.
            if (LevelsManager.isTimeMod && countDownCoroutine != null)
				StopCoroutine(countDownCoroutine);
			LevelManager.instance.LevelSuccess();
            if (!LevelsManager.isTimeMod) {
				// The remaining moves are sent as moveLimit - moveCount. For example, a limit of
				// 20 with 14 moves used sends "6". Time mode sends timeLeft instead.
				Api.instance.saveLevelFail(
					"1",
					LevelsManager.activeLevel.mod,
					LevelsManager.activeLevel.group,
					LevelsManager.activeLevel.level,
					(LevelsManager.activeLevel.moveLimit-moveCount).ToString(),
					null
				);
            } else {
				Api.instance.saveLevelFail(
					"1", LevelsManager.activeLevel.mod, LevelsManager.activeLevel.group,
					LevelsManager.activeLevel.level, timeLeft.ToString(), null
				);
            }
			Settings.instance.sendAnalyticsEvent (
				"Mod"+LevelsManager.activeLevel.mod.ToString()+"_"+LevelsManager.activeLevel.group,
				"Level"+LevelsManager.activeLevel.level.ToString(),
				"Success",
				0
			);
        }
		else if (!LevelsManager.isTimeMod && checkMoveCountReached()) {
            LevelManager.instance.GameOver();
			Api.instance.saveLevelFail(
				"0",
				LevelsManager.activeLevel.mod,
				LevelsManager.activeLevel.group,
				LevelsManager.activeLevel.level
			);
			Settings.instance.sendAnalyticsEvent (
				"Mod"+LevelsManager.activeLevel.mod.ToString()+"_"+LevelsManager.activeLevel.group,
				"Level"+LevelsManager.activeLevel.level.ToString(),
				"GameOver",
				0
			);
		} else if (checkGameOver()) {
            if (LevelsManager.isDailyMode) {
                LevelManager.instance.GameOver();
				Api.instance.saveLevelFail(
					"0",
					LevelsManager.activeLevel.mod,
					LevelsManager.activeLevel.group,
					LevelsManager.activeLevel.level
				);
				Settings.instance.sendAnalyticsEvent (
					"Mod"+LevelsManager.activeLevel.mod.ToString()+"_"+LevelsManager.activeLevel.group,
					"Level"+LevelsManager.activeLevel.level.ToString(),
					"GameOver",
					0
				);
				yield break;
            } else {
				// The shake plays and the full shuffle finishes before the shuffle is reported
				// with result "2".
				shakeBoard();
				yield return new WaitForSeconds(0.1f);
				yield return StartCoroutine(shuffleBoard());
				Api.instance.saveLevelFail(
					"2", LevelsManager.activeLevel.mod, LevelsManager.activeLevel.group,
					LevelsManager.activeLevel.level, (LevelsManager.activeLevel.moveLimit-moveCount).ToString(), null
				);
	            Settings.instance.sendAnalyticsEvent (
					"Mod"+LevelsManager.activeLevel.mod.ToString()+"_"+LevelsManager.activeLevel.group,
					"Level"+LevelsManager.activeLevel.level.ToString(),
					"Shuffle",
					0
				);
			}
		}

		// In spin mode the board spins on every fifth move (5, 10, 15 and so on), and the busy
		// flag is set again for the spin.
		if (isBoardWillSpin (moveCount)) {
			yield return new WaitForSeconds(0.1f);
			Settings.isGameBusy = true;
			StartCoroutine(spinBoard());
			activateGame += 0.45f;
		}

		// This warns one move ahead: after move 4, the counter spins and turns block3Color.
		if (isBoardWillSpin (moveCount + 1)) {
			spinMoveCount();
			setMoveCountColor(Settings.block3Color);
		} else {
			setMoveCountColor(Settings.gameColor1);
		}

		StartCoroutine(Settings.instance.activateGame (activateGame));
	}

	public void checkTimeModeMoveCountSpin() {
	}

	/// <summary>
	/// Returns true only in spin mode for a positive multiple of 5, so move 0 never spins.
	/// </summary>
	bool isBoardWillSpin(int moveCount) {
		return (LevelsManager.isSpinMode && (moveCount > 0) && (moveCount % 5 == 0)) ? true : false;
	}

	/// <summary>
	/// Gives every occupied cell a short rotation punch. Cells with no object are skipped.
	/// </summary>
	public void shakeBoard() {
		for (var x = 1; x < Settings.columns + 1; x++) {
			for (var y = 1; y < Settings.rows + 1; y++) {
				GameObject blockObject = getBlockObject(x, y);
				if (blockObject == null) {
                    continue;
				}
				blockObject.transform.DOPunchRotation(new Vector3(0.0f, 0.0f, 10.0f), 0.1f, 7, 1);
			}
		}
	}

	/// <summary>
	/// Permutes only cells with code below 5, so type 5, walls, empties and iced cells stay in
	/// place. Blocks are only renamed and moved, and boardFix then rebuilds the matrix from the new
	/// names. The busy flag is not touched here.
	/// </summary>
	public IEnumerator shuffleBoard() {
		removeConnection();
		yield return new WaitForSeconds(0.1f);
		List<Vector2> shuffleList = new List < Vector2 > ();
		int[,] tempBoardMatrix = new int[10, 10];
		GameObject[,] tempBlockObjectHolder = new GameObject[10, 10];
		for (int x = 1; x < Settings.columns + 1; x++) {
			for (int y = 1; y < Settings.rows + 1; y++) {
				tempBoardMatrix[x, y] = boardMatrix[x, y];
				tempBlockObjectHolder[x, y] = blockObjectHolder[x, y];
				if (boardMatrix[x, y] < 5) {
					shuffleList.Add(new Vector2(x, y));
				}
			}
		}
		List<Vector2> newList = new List<Vector2>(shuffleList);
		int count = newList.Count;
		for (int i = 0; i < count; i++) {
			// Positions are drawn without replacement from shuffleList, while newList keeps the
			// original order, so the i-th drawn block goes to the i-th original cell. For cells A,
			// B and C drawn as C, A, B, block C moves to A, A moves to B, and B moves to C.
			Vector2 item = shuffleList[Random.Range(0, shuffleList.Count)];
			shuffleList.Remove(item);
			int xF = (int) item.x;
			int yF = (int) item.y;
			int xNew = (int) newList[i].x;
			int yNew = (int) newList[i].y;

			GameObject blockObject = getBlockObject(xF, yF);
			if (blockObject != null) {
				// The block's type is set from the snapshot, so boardFix reads the right code
				// under the new name.
				blockObject.GetComponent<BlockManager>().type = tempBoardMatrix[xF, yF];
				blockObject.name = "block_" + xNew + yNew;
				blockObject.transform.DOLocalMove(new Vector3(xNew * BoardManager.blockSize, yNew * BoardManager.blockSize, 0), 0.25f).SetEase(Ease.OutQuad);
			}
		}
		// This must run after all the renames, because boardFix finds objects by their new names.
		boardFix();
		yield return new WaitForSeconds(0.25f);
		// Shuffles again while no playable group exists, waiting for that shuffle to end. This has
		// no upper bound if no arrangement can ever form a group.
		while (checkShuffle()) {
			yield return StartCoroutine(shuffleBoard());
		}
		makeConnection();
	}

	/// <summary>
	/// Returns true when no cell has a large enough group, meaning a shuffle is needed. Codes 0, 5,
	/// 7, 8, 11, 12 and 13 are not tested as starting cells. Uses the same group-size threshold as
	/// checkBoardClick.
	/// </summary>
	public bool checkShuffle() {
		int playableCellCount = 0;
        for (int x = 1; x < Settings.columns + 1; ++x)  // width
        {
			for (int y = 1; y < Settings.rows + 1; ++y) { // height
                if (boardMatrix[x, y] == 5 || boardMatrix[x, y] == 7 || boardMatrix[x, y] == 8 || 
					boardMatrix[x, y] == 11 || boardMatrix[x, y] == 12 || boardMatrix[x, y] == 13 || boardMatrix[x, y] == 0) {
					continue;
				}
		        List < Vector2 > coordinats = getConnectionMatrix(x, y);
		        if (coordinats.Count >= Settings.minimumConnectionCount - 1) {
					playableCellCount ++;
				}
			}
		}
        if (playableCellCount == 0) {
            return true;
        } else {
            return false;
        }
    }

	/// <summary>
	/// Moves every block to its rotated position and swaps the level's row and column counts. The
	/// empty and wall lists are rotated too. After prepareLevelBoard, boardFix rebuilds the matrix
	/// from the renamed objects.
	/// </summary>
	public IEnumerator spinBoard() {
		removeConnection();
		yield return new WaitForSeconds(0.1f);
		List<Vector2> shuffleList = new List < Vector2 > ();
		int[,] tempBoardMatrix = new int[10, 10];
		GameObject[,] tempBlockObjectHolder = new GameObject[10, 10];
		for (int x = 1; x < Settings.columns + 1; x++) {
			for (int y = 1; y < Settings.rows + 1; y++) {
				tempBoardMatrix[x, y] = boardMatrix[x, y];
				tempBlockObjectHolder[x, y] = blockObjectHolder[x, y];
			}
		}

		int xOld = 1;
		int yOld = 1;
		for (int x = 1; x < Settings.columns + 1; x++) {
			for (int y = 1; y < Settings.rows + 1; y++) {
				xOld = x;
				yOld = y;
				int[] finalLocation = spinCoordinat90clockwise(x, y, Settings.columns);
				int xNew = finalLocation[0];
				int yNew = finalLocation[1];
				GameObject blockObject = getBlockObject(xOld, yOld);
				if (blockObject != null) {
					blockObject.GetComponent<BlockManager>().type = tempBoardMatrix[xOld, yOld];
					blockObject.name = "block_" + xNew + yNew;
					blockObject.transform.DOLocalMove(new Vector3(xNew * BoardManager.blockSize, yNew * BoardManager.blockSize, 0), 0.35f).SetEase(Ease.OutQuad);
				}
			}
		}

		// The swap comes after the moves, so each rotation uses the column count from before the
		// spin.
		int oldRows = LevelManager.instance.currentLevel.rows;
		LevelManager.instance.currentLevel.rows = LevelManager.instance.currentLevel.columns;
		LevelManager.instance.currentLevel.columns = oldRows;
		
		List<int[]> tempList = new List<int[]>();
		foreach (int[] empty in LevelsManager.activeLevel.empty) {
			tempList.Add(spinCoordinat90clockwise(empty[0], empty[1], Settings.columns));
		}
		LevelsManager.activeLevel.empty = new List<int[]>(tempList);

		tempList = new List<int[]>();
		foreach (int[] wall in LevelsManager.activeLevel.wall) {
			tempList.Add(spinCoordinat90clockwise(wall[0], wall[1], Settings.columns));
		}
		LevelsManager.activeLevel.wall = new List<int[]>(tempList);

		LevelManager.instance.prepareLevelBoard();
		boardFix();
		yield return new WaitForSeconds(0.35f);
		makeConnection();
	}

	/// <summary>
	/// Maps (x, y) to (y, boardColumns + 1 - x). With 7 columns, (1,1) becomes (1,7), (7,1) becomes
	/// (1,1), and (1,7) becomes (7,7).
	/// </summary>
	public int[] spinCoordinat90clockwise(int x, int y, int boardColumns) // 90 derece sa\u011fa d\u00f6n
    {
        return new int[]{ y, boardColumns + 1 - x};
    }

	/// <summary>
	/// For every cell with an object named "block_"+x+y, copies its BlockManager type into
	/// boardMatrix and stores it in blockObjectHolder. Cells with no such object keep their old
	/// matrix value. Empties and walls are then written back as 8 and 7.
	/// </summary>
	public void boardFix() {
		for (int x = 1; x < Settings.columns + 1; x++) {
			for (int y = 1; y < Settings.rows + 1; y++) {
				GameObject blockObject = GameObject.Find("block_" + x + y);
				if (blockObject == null) {
					continue;
				}

				BlockManager blockManager = blockObject.GetComponent<BlockManager>();
				if (blockManager == null) {
					continue;
				}
				boardMatrix[x, y] = blockManager.type;
				blockObjectHolder[x, y] = blockObject;
			}
		}

		foreach (int[] empty in LevelsManager.activeLevel.empty) {
			boardMatrix[empty[0], empty[1]] = 8;
		}

		foreach (int[] wall in LevelsManager.activeLevel.wall) {
			boardMatrix[wall[0], wall[1]] = 7;
		}
	}

	/// <summary>
	/// Unlike shuffleBoard, this includes code 5 cells, writes boardMatrix and blockObjectHolder
	/// directly, and copies connection counts between objects. While checkGameOver is true, it
	/// starts shuffleBoard every 0.35 seconds.
	/// </summary>
	public IEnumerator shuffleBoard_old() {
		removeConnection();
		yield return new WaitForSeconds(0.1f);
		List<Vector2> shuffleList = new List < Vector2 > ();
		int[,] tempBoardMatrix = new int[10, 10];
		GameObject[,] tempBlockObjectHolder = new GameObject[10, 10];
		for (int x = 1; x < Settings.columns + 1; x++) {
			for (int y = 1; y < Settings.rows + 1; y++) {
				tempBoardMatrix[x, y] = boardMatrix[x, y];
				tempBlockObjectHolder[x, y] = blockObjectHolder[x, y];
				if (boardMatrix[x, y] <= 5) {
					shuffleList.Add(new Vector2(x, y));
				}
			}
		}

		List<Vector2> newList = new List<Vector2>(shuffleList);
		int count = newList.Count;


		for (int i = 0; i < count; i++) {
			Vector2 item = shuffleList[Random.Range(0, shuffleList.Count)];
			shuffleList.Remove(item);
			int xF = (int) item.x;
			int yF = (int) item.y;
			int xNew = (int) newList[i].x;
			int yNew = (int) newList[i].y;

			GameObject blockObject = getBlockObject(xF, yF);
			boardMatrix[xNew, yNew] = tempBoardMatrix[xF, yF];
			blockObjectHolder[xNew, yNew] = tempBlockObjectHolder[xF, yF];

			blockObjectHolder[xNew, yNew].GetComponent<BlockManager>().connectionCount = tempBlockObjectHolder[xF, yF].GetComponent<BlockManager>().connectionCount;
			blockObjectHolder[xNew, yNew].GetComponent<BlockManager>().type = tempBlockObjectHolder[xF, yF].GetComponent<BlockManager>().type;
			if (blockObject != null) {
				blockObject.GetComponent<BlockManager>().type = tempBoardMatrix[xF, yF];
				blockObject.name = "block_" + xNew + yNew;
			}
			GameObject tempObject = blockObjectHolder[xNew, yNew];
			if (tempObject != null) {
				tempObject.transform.DOLocalMove(new Vector3(xNew * BoardManager.blockSize, yNew * BoardManager.blockSize, 0), 0.25f).SetEase(Ease.OutQuad);
			}
		}
		yield return new WaitForSeconds(0.25f);
		while (checkGameOver()) {
			StartCoroutine(shuffleBoard());
			yield return new WaitForSeconds(0.35f);
		}
		makeConnection();
	}

	/// <summary>
	/// Reads all four neighbours, so x and y must lie between 1 and 8 to stay inside the 10x10
	/// array.
	/// </summary>
	public List < Vector2 > checkWallBlocks(int x, int y) {
		// UP, DOWN, RIGHT, LEFT WALL CHECK
        List < Vector2 > wallCoordinats = new List < Vector2 > ();
		if (boardMatrix[x, y + 1] == 7)
            wallCoordinats.Add(new Vector2(x, y + 1));
		if (boardMatrix[x, y - 1] == 7)
            wallCoordinats.Add(new Vector2(x, y - 1));
		if (boardMatrix[x + 1, y] == 7)
            wallCoordinats.Add(new Vector2(x + 1, y));
		if (boardMatrix[x - 1, y] == 7)
            wallCoordinats.Add(new Vector2(x - 1, y));
        return wallCoordinats;
    }

	/// <summary>
	/// Each goal is stored as {type, count}. The first pass looks for a goal of the merged type;
	/// the second pass retries every goal as type 5 with the same count. Returns the number of the
	/// first unpassed goal that is met, or 0, and marks at most one goal per call. With goal2 = {3,
	/// 10}, a type 3 merge of 12 returns 2. With goal1 = {5, 10}, a type 1 merge of 12 returns 1
	/// from the second pass.
	/// </summary>
	public int checkGoalCompleted (int type, int count) {
		if (! goal1Passed && LevelsManager.activeLevel.goal1[0] == type && count >= LevelsManager.activeLevel.goal1[1]) {
			goal1Passed = true;
			return 1;
		}
		if (! goal2Passed && LevelsManager.activeLevel.goal2[0] == type && count >= LevelsManager.activeLevel.goal2[1]) {
			goal2Passed = true;
			return 2;
		}
		if (! goal3Passed && LevelsManager.activeLevel.goal3[0] == type && count >= LevelsManager.activeLevel.goal3[1]) {
			goal3Passed = true;
			return 3;
		}
		if (! goal4Passed && LevelsManager.activeLevel.goal4[0] == type && count >= LevelsManager.activeLevel.goal4[1]) {
			goal4Passed = true;
			return 4;
		}
		if (! goal5Passed && LevelsManager.activeLevel.goal5[0] == type && count >= LevelsManager.activeLevel.goal5[1]) {
			goal5Passed = true;
			return 5;
		}


		type = 5;
		if (! goal1Passed && LevelsManager.activeLevel.goal1[0] == type && count >= LevelsManager.activeLevel.goal1[1]) {
			goal1Passed = true;
			return 1;
		}
		if (! goal2Passed && LevelsManager.activeLevel.goal2[0] == type && count >= LevelsManager.activeLevel.goal2[1]) {
			goal2Passed = true;
			return 2;
		}
		if (! goal3Passed && LevelsManager.activeLevel.goal3[0] == type && count >= LevelsManager.activeLevel.goal3[1]) {
			goal3Passed = true;
			return 3;
		}
		if (! goal4Passed && LevelsManager.activeLevel.goal4[0] == type && count >= LevelsManager.activeLevel.goal4[1]) {
			goal4Passed = true;
			return 4;
		}
		if (! goal5Passed && LevelsManager.activeLevel.goal5[0] == type && count >= LevelsManager.activeLevel.goal5[1]) {
			goal5Passed = true;
			return 5;
		}
		return 0;
	}

	/// <summary>
	/// Walks each column from bottom to top, so lower cells settle first and a vacated cell can
	/// take a block from higher up. Each block other than 0, 7 and 8 drops to the lowest 0 below
	/// it, passing over walls and empty cells. For example, with 0 at y=1, a wall at y=2 and a
	/// block at y=3, the block moves to y=1. Moves are recorded as {oldX, oldY, newX, newY}.
	/// </summary>
	public override void FallBlocks() {
		oldAndNewCoordinats = new List<int[]> ();
		for (int x = 1; x < Settings.columns + 1; x++) {
			for (int y = 1; y < Settings.rows + 1; y++) {
				tempMatrix[x, y] = boardMatrix[x, y];
			}
		}

		for (int x = 1; x < Settings.columns + 1; x++) {
			for (int y = 1; y < Settings.rows + 1; y++) {
				if (boardMatrix[x, y] == 0) {
					continue;
				}
				if (boardMatrix[x, y] == 7 || boardMatrix[x, y] == 8) {
					continue;
				}

				int yFilled = 1;
				// The scan stops at the first 0. If it reaches y there is no gap, and movePower is
				// 0.
				for (yFilled = 1; yFilled < y; yFilled++) {
					if (boardMatrix[x, yFilled] == 8 || boardMatrix[x, yFilled] == 7) {
						continue;
					}
					if (boardMatrix[x, yFilled] == 0) {
						break;
					}
				}

				int movePower = y - yFilled;
				if (movePower > 0) {
					boardMatrix[x, y - movePower] = boardMatrix[x, y];
					blockObjectHolder[x, y - movePower] = blockObjectHolder[x, y];
					boardMatrix[x, y] = 0;
					GameObject blockObject = getBlockObject(x, y);
					if (blockObject != null) {
						blockObject.name = "block_" + x +  (y - movePower);
						float xNew = x * BoardManager.blockSize;
						oldAndNewCoordinats.Add(new int[]{x, y, x, y - movePower});
						blockObject.transform.DOLocalMove(new Vector3 (xNew, (y - movePower) * BoardManager.blockSize, 0), 0.2f).SetEase(Ease.Linear);
						// Iced blocks also fall, and they start breaking where they land.
						if (boardMatrix[x, y - movePower] == 11 || boardMatrix[x, y - movePower] == 12 || boardMatrix[x, y - movePower] == 13) {
							movedIcedBlocks.Add(new Vector2(x, y - movePower));
							StartCoroutine (BreakIcedBlock (x, y - movePower));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The code drops by 10 at once, so 12 plays as 2 straight away. The visual break follows after
	/// 0.2 seconds, the same length as the fall tween.
	/// </summary>
	public IEnumerator BreakIcedBlock (int x, int y) {
		boardMatrix[x, y] = boardMatrix[x, y] - 10;
		yield return new WaitForSeconds(0.2f);
		SoundManager.instance.PlaySound("plopSound");
		getBlockObject(x, y).GetComponent<BlockManager>().breakIce();
		yield break;
	}

	/// <summary>
	/// Returns the nearest wall at or below currentY, or 1 if there is none, so a wall in row 1 and
	/// no wall give the same result.
	/// </summary>
	public int findWallYCoor(int currentX, int currentY) {
		for (int y = currentY; y > 0; y--) {
			if (boardMatrix[currentX, y] == 7) {
				return y;
			}
		}
		return 1;
	}

	/// <summary>
	/// Counts cells at or below currentY with code 9 or any code up to 5, which includes 0.
	/// </summary>
	public int findFilledBlock(int currentX, int currentY) {
		int filled = 0;

		for (int y = currentY; y > 0; y--) {
			if (boardMatrix[currentX, y] <= 5 || boardMatrix[currentX, y] == 9) {
				filled++;
			}
		}
		return filled;
	}

    /// <summary>
    /// Charges the boost's gold price before starting its effect. When gold is short, it shows a
    /// popup, deactivates the boosts and releases the busy flag.
    /// </summary>
    public void boostClicked(BoostType activeBoost, int x, int y) {

		if (activeBoost == BoostType.Thunderstorm) {
			if (GoldManager.count() >= LevelManager.instance.boost.getBoostGold(BoostType.Thunderstorm)) {
				Boost.activeBoost = BoostType.None;
				GoldManager.spend(LevelManager.instance.boost.getBoostGold(BoostType.Thunderstorm));
				LevelManager.instance.updateGoldText();
				SoundManager.instance.PlaySound("magicSound");
				StartCoroutine (boostThunderstorm(x, y));
			} else {
				Settings.instance.showInAppPopup (Lang.instance.getKey ("boost_no_enough_gold"));
				LevelManager.instance.boost.SetPassiveAll();
				Settings.isGameBusy = false;
			}
		} else if (activeBoost == BoostType.Magnet) {
			if (GoldManager.count() >= LevelManager.instance.boost.getBoostGold(BoostType.Magnet)) {
				Boost.activeBoost = BoostType.None;
				GoldManager.spend(LevelManager.instance.boost.getBoostGold(BoostType.Magnet));
				LevelManager.instance.updateGoldText();
				SoundManager.instance.PlaySound("magicSound");
				StartCoroutine (boostMagnet(x, y));
			} else {
				Settings.instance.showInAppPopup (Lang.instance.getKey ("boost_no_enough_gold"));
				LevelManager.instance.boost.SetPassiveAll();
				Settings.isGameBusy = false;
			}
		}
    }

    /// <summary>
    /// Costs one move and removes only the tapped block, using the same 0.25, 0.05 and 0.25 second
    /// timing as a tap. No pass or fail check runs afterwards.
    /// </summary>
    public IEnumerator boostThunderstorm (int x, int y) {

		moveCount ++;
		if (! LevelsManager.isTimeMod) {
			LevelManager.instance.updateMoveCount();
		}

        List < Vector2 > coordinats = new List < Vector2 > ();
		coordinats.Add(new Vector2(x, y));
		removeConnection(x, y);
        DeleteBlocks(coordinats, x, y, 0.25f);

        yield return new WaitForSeconds(0.25f);

        DestroyBlocks(coordinats);
        FallBlocks();

        yield return new WaitForSeconds(0.05f);

        PutNewBlocks();

        yield return new WaitForSeconds(0.25f);

        makeConnection();

		Api.instance.saveBoostReport (LevelsManager.activeLevel.mod, LevelsManager.activeLevel.group, LevelsManager.activeLevel.level, "Thunderstorm");

		StartCoroutine (Settings.instance.activateGame (0.25f));
		LevelManager.instance.boost.SetPassiveAll();
		
    }

    /// <summary>
    /// Reuses the full tap sequence on the getSameMatrix group without waiting for it. The report
    /// and the boost reset follow after 0.8 seconds.
    /// </summary>
    public IEnumerator boostMagnet (int x, int y) {
        List < Vector2 > coordinats = getSameMatrix(x, y);
        StartCoroutine(performBoardClickAction(x, y, coordinats));
		yield return new WaitForSeconds(0.8f);
		Api.instance.saveBoostReport (LevelsManager.activeLevel.mod, LevelsManager.activeLevel.group, LevelsManager.activeLevel.level, "Magnet");
		LevelManager.instance.boost.SetPassiveAll();
    }

	/// <summary>
	/// A limit of 0 or less means no limit. With a limit of 20, the limit is reached at the 20th
	/// move.
	/// </summary>
	public bool checkMoveCountReached() {
		bool moveLimitReached = false;
		if (LevelsManager.activeLevel.moveLimit > 0 && moveCount >= LevelsManager.activeLevel.moveLimit) {
			moveLimitReached = true;
		}
		return moveLimitReached;
	}

	/// <summary>
	/// Goals whose type is 0 count as passed. All five flags must be true, and they stay set until
	/// setupScene clears them.
	/// </summary>
	public bool checkLevelPassed() {

		if (LevelsManager.activeLevel.goal1[0] == 0) {
			goal1Passed = true;
		}
		if (LevelsManager.activeLevel.goal2[0] == 0) {
			goal2Passed = true;
		}
		if (LevelsManager.activeLevel.goal3[0] == 0) {
			goal3Passed = true;
		}
		if (LevelsManager.activeLevel.goal4[0] == 0) {
			goal4Passed = true;
		}
		if (LevelsManager.activeLevel.goal5[0] == 0) {
			goal5Passed = true;
		}
		
		return goal1Passed && goal2Passed && goal3Passed && goal4Passed && goal5Passed;
	}

	/// <summary>
	/// The centre is added first, then the whole square clamped to the board, which lists the
	/// centre a second time. With spread 1 this gives up to 10 entries; at corner (1,1) it gives 5.
	/// </summary>
	private List < Vector2 > getSquareBonusMatrix(int xcoor, int ycoor, int spread) {

        List < Vector2 > coordinats = new List < Vector2 > ();
		coordinats.Add(new Vector2(xcoor, ycoor));
		int xMin = xcoor - spread;
		int xMax = xcoor + spread;
		int yMin = ycoor - spread;
		int yMax = ycoor + spread;
		if (xMin < 1) {
			xMin = 1;
		}
		if (yMin < 1) {
			yMin = 1;
		}
		if (xMax > Settings.columns) {
			xMax = Settings.columns;
		}
		if (yMax > Settings.rows) {
			yMax = Settings.rows;
		}

		for (int x = xMin; x <= xMax; x++) {
			for (int y = yMin; y <= yMax; y++) {
				coordinats.Add(new Vector2(x, y));
			}
		}
        return coordinats;
    }

	/// <summary>
	/// Clears the 3x3 square around (x, y). Cells are zeroed in the matrix before their objects are
	/// destroyed, so FallBlocks and PutNewBlocks treat them as gaps.
	/// </summary>
	public IEnumerator type4Bonus(int bonusCount, int x, int y) {

		Settings.isGameBusy = true;

		List < Vector2 > coordinats = getSquareBonusMatrix(x, y, 1);

		SoundManager.instance.PlaySound("bonusAnimation");
        foreach (Vector2 coor in coordinats) {
			removeConnection((int) coor.x, (int) coor.y);
        }

		yield return new WaitForSeconds(0.1f);

		GameObject clickedObject = getBlockObject(x, y);
		if (clickedObject != null) {
			clickedObject.transform.DOScale(new Vector3 (1.23f, 1.23f, 0), 0.1f).SetEase (Ease.InQuad);
			foreach (Vector2 coor in coordinats) {
				GameObject block = getBlockObject ((int) coor.x, (int) coor.y);
				if (block != null) {
					if ((coor.x == x) && (coor.y == y)) {
						continue;
					}
					block.GetComponent<BlockManager>().changeColorType5(0.2f);
				}
				boardMatrix[(int)coor.x, (int)coor.y] = 0;
			}

			yield return new WaitForSeconds(0.1f);
			// The tapped object is destroyed only after its shrink finishes.
			clickedObject.transform.DOScale(new Vector3 (0, 0, 0), 0.4f).SetEase (Ease.InQuad).OnComplete(()=>{
				Destroy(clickedObject);
			});
		}

		yield return new WaitForSeconds(0.4f);

		foreach (Vector2 coor in coordinats) {
			GameObject block = getBlockObject ((int) coor.x, (int) coor.y);
			if (block != null) {
				block.transform.DOScale(new Vector3 (0, 0, 0), 0.3f);
			}
			boardMatrix[(int)coor.x, (int)coor.y] = 0;
		}

		yield return new WaitForSeconds(0.3f);

        DestroyBlocks(coordinats);
        FallBlocks();

        yield return new WaitForSeconds(0.05f);

        PutNewBlocks();

        yield return new WaitForSeconds(0.25f);

		LeanTween.cancel("blink");

        makeConnection();

		StartCoroutine (Settings.instance.activateGame (0.3f));

		checkLightup ();
	}

    /// <summary>
    /// The goal flags must be cleared before the board is built, because they persist from the
    /// previous level.
    /// </summary>
    public void setupScene()  {
		goal1Passed = false;
		goal2Passed = false;
		goal3Passed = false;
		goal4Passed = false;
		goal5Passed = false;
		StartCoroutine(BoardSetup());
    }

    public Dictionary<int, int> newBlockWeights() {
        Dictionary<int, int> weights;
        weights = WeightedRandomizer.weightCalculation(Settings.type1PercentageLevelGame,
            Settings.type2PercentageLevelGame,
            Settings.type3PercentageLevelGame,
            Settings.type4PercentageLevelGame,
            Settings.type5PercentageLevelGame
        );
		return weights;
	}

	/// <summary>
	/// Fills every cell still coded 0 with a weighted random type. The weights are computed once
	/// per call.
	/// </summary>
	public void PutNewBlocks()
    { // blocklar\u0131 tekrar yarat
        Dictionary<int, int> weights = newBlockWeights();
        for (int x = 1; x < Settings.columns + 1; x++) {
            for (int y = 1; y < Settings.rows + 1; y++) {
                if (boardMatrix[x, y] == 0) { // new created one
                    int randomType = WeightedRandomizer.From(weights).TakeOne();
                    createBlock(x, y, randomType);
                }
            }
        }

    }



	/// <summary>
	/// Returns true if a wall exists at or above currentY in the column.
	/// </summary>
	public bool checkIfHasBlockTop(int currentX, int currentY)
    {
        for (int y = currentY; y <= Settings.rows; y++) {
			if (boardMatrix[currentX, y] == 7) {
                              return true;
                          }

        }
return false;
    }

	/// <summary>
	/// Finds the prefab through the public field named "block" plus the type; for example, type 3
	/// reads field block3. The block starts two cells above its target and slides down over 0.25
	/// seconds. A number above 1 is shown on the block straight away.
	/// </summary>
	public override void createBlock(int x, int y, int type, int number = 1)
    {
        boardMatrix[x, y] = type;
        GameObject prefab = (GameObject) GetType().GetField("block" + type).GetValue(this);
        float xNew = x * BoardManager.blockSize;
        float yNew = y * BoardManager.blockSize;
		GameObject newBlock = Instantiate(prefab, new Vector3(xNew, BoardManager.blockSize * (y + 2), 0), Quaternion.identity);
        // The name joins x and y with no separator. It stays unique because the 10x10 arrays keep
        // both indices to one digit.
        newBlock.name = "block_" + x + y;
        newBlock.transform.position = new Vector3(xNew, BoardManager.blockSize * (y + 2), 0);
        // With worldPositionStays false, the position set above becomes the local start point for
        // the local move below.
        newBlock.transform.SetParent(boardHolder, false);
        if (number > 1) {
            newBlock.GetComponent<BlockManager>().setNumber(number, false);
        }
        blockObjectHolder[x, y] = newBlock;
        newBlock.transform.DOLocalMove(new Vector3 (xNew, yNew, 0), 0.25f).SetEase(Ease.Linear);
    }
}
