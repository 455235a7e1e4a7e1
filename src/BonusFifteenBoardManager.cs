/*
 * Runs a merge-tile board for the bonus mode. Clicking a cell whose same-type group is large
 * enough does several things: it scores the clicked type, raises the clicked block one type,
 * clears the rest of the group, drops the remaining blocks and fills empty cells with weighted
 * random types. boardMatrix holds cell types and blockObjectHolder the matching objects, both
 * indexed from 1. Each move runs as a coroutine that sets Settings.isGameBusy first and ends by
 * starting activateGame, so clicks during the animation are refused. Reaching type 7 clears a 3x3
 * square instead of upgrading, and the thunderstorm boost removes one block through the same
 * destroy-fall-refill steps. After each move the board, score and boost price are saved to
 * PlayerPrefs, and setupScene rebuilds from that save when one exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using DG.Tweening.Plugins;
using System;
using DG.Tweening.Plugins.Options;

public class BonusFifteenBoardManager : BoardManager
{
    private bool               goToType5;
    private int                bonusBlockCount;
    private int                bonusCount;
    /// <summary>
    /// Holds -1 when no move is marked; PutNewBlocks forces a type 5 tile when moveCount equals
    /// this value.
    /// </summary>
    private int                forceType5MoveCount = -1;
    /// <summary>
    /// The prefabs mblock1 to mblock12 are found by name through reflection in createBlock
    /// ("mblock" + type), so renaming a field breaks block creation for that type.
    /// </summary>
    public GameObject          mblock1;
	public GameObject          mblock2;
	public GameObject          mblock3;
    public GameObject          mblock4;
    public GameObject          mblock5;
    public GameObject          mblock6;
    public GameObject          mblock7;
    public GameObject          mblock8;
    public GameObject          mblock9;
    public GameObject          mblock10;
    public GameObject          mblock11;
    public GameObject          mblock12;

	/// <summary>
	/// Builds a fresh random board: it clears the old objects, fills the matrix, spawns one object
	/// per cell and waits one short frame so the blocks exist before connections are drawn. The
	/// new-game thunderstorm price is 15.
	/// </summary>
	private IEnumerator BoardSetup()
	{
		// Destroy the last board.
		foreach (Transform child in boardHolder) {
			UnityEngine.Object.Destroy(child.gameObject);
		}

        // Create the board
        boardMatrix                                       = new int[9, 9];
        // Both arrays are 9x9 and only indices 1 to columns/rows are used, with index 0 left
        // empty, so this layout needs columns and rows to be at most 8.
        blockObjectHolder                                 = new GameObject[9, 9];


        // fill the blocks recursively random
        fillMatrix();


        // Put the block game objects on the board
        for (int i = 1; i < Settings.columns + 1; i++) {
            for (int j = 1; j < Settings.rows + 1; j++) {
                createBlock(i, j, boardMatrix [i, j]);
			}
        }

		// Wait for block instantiation
		yield return new WaitForSeconds (0.02f);

        // Make shade connections
        makeConnection();

        // Resetting here makes forceType5MoveCount and the move-based checks count from a fresh
        // board.
        moveCount = 0;
        checkLightup();

        BonusFifteenManager.instance.boost.setBoostGold(BoostType.Thunderstorm,  15);
	}

	/// <summary>
	/// Rebuilds the board from the text written by saveBoardState. Entries are separated by "|" and
	/// hold "x;y;connectionCount;type". For example "2;3;1;4" puts a type 4 block with count 1 at
	/// column 2, row 3. A malformed entry makes int.Parse throw.
	/// </summary>
	private IEnumerator BoardSetupFromString(string boardText)
	{
		// Destroy the last board.
		foreach (Transform child in boardHolder) {
			UnityEngine.Object.Destroy(child.gameObject);
		}

        // Create the board
        boardMatrix                                       = new int[9, 9];
        blockObjectHolder                                 = new GameObject[9, 9];
		string[] blocks                                   = boardText.Split (new string[]{ "|" }, StringSplitOptions.None);

		foreach(String blockdata in blocks) {
			string[] parts         = blockdata.Split(new string[]{ ";" }, StringSplitOptions.None);
			int    xcoor           = int.Parse(parts [0]);
			int    ycoor           = int.Parse(parts [1]);
			int    connectionCount = int.Parse(parts [2]);
			int    blockType       = int.Parse(parts [3]);
			createBlock(xcoor, ycoor, blockType, connectionCount);    
		}

		// Wait for block instantiation
		yield return new WaitForSeconds (0.02f);

		// A restored board with no legal move is discarded and a random one is generated, so the
		// saved score and boost price are not reapplied in that case.
		if (checkGameOver ()) {
			// If player can not move at start then generat a new board
			StartCoroutine (BoardSetup ());
		} else {
            // Make shade connections
	        makeConnection();
	        moveCount                                     = 0;

	        BonusFifteenManager.instance.updateScore(PlayerPrefs.GetInt("Game.bonusFifteen_score"));
	        // A saved price of 0 or less, or no saved price, falls back to the starting price of
	        // 15.
	        if (PlayerPrefs.GetInt("Game.BonusFifteenLastThunderstormGold") > 0) {
		        BonusFifteenManager.instance.boost.setBoostGold(BoostType.Thunderstorm, PlayerPrefs.GetInt("Game.BonusFifteenLastThunderstormGold"));
	        } else {
		        BonusFifteenManager.instance.boost.setBoostGold(BoostType.Thunderstorm,  15);
	        }

            checkLightup();
		}
	}


    /// <summary>
    /// Handles one cell click. An active boost takes the click instead. While another move is
    /// animating the click only plays a sound. Otherwise the clicked block's group decides between
    /// a refused press and a full merge move.
    /// </summary>
    public IEnumerator checkBoardClick(int x, int y)
    {
        if (Boost.activeBoost != BoostType.None) {
            boostClicked(x, y);
            yield break;
        }

        if (Settings.isGameBusy) {
            SoundManager.instance.PlaySound("disableBlockSound");
            yield break;
        }

        Settings.isGameBusy                               = true;
        GameObject clickedBlockObject                     = getBlockObject(x, y);

        // The clicked block's same-type group, read before anything on the board changes.
        List<Vector2> coordinats                          = getConnectionMatrix(x, y);


        // The group size is compared against minimumConnectionCount - 1. With a minimum of 3, a
        // group list of 2 or more is accepted and 1 or 0 is refused. The busy flag is cleared here
        // because this path never reaches activateGame.
        if (coordinats.Count < Settings.minimumConnectionCount - 1) {
            clickedBlockObject.GetComponent<AnimatedBlock>().Press();
            SoundManager.instance.PlaySound("disableBlockSound");
            Settings.isGameBusy                           = false;
            yield break;
        }

        SoundManager.instance.PlaySound("blockClickSound");
        // moveCount rises before PutNewBlocks runs below, so a forced type 5 set for move N
        // appears in the refill of the Nth click.
        moveCount++;

        BlockManager blockManager                        = clickedBlockObject.GetComponent<BlockManager>();

        if (clickedBlockObject) {
            clickedBlockObject.transform.SetAsLastSibling();
        }

        // The clicked block becomes one type higher, for example a type 3 group turns the clicked
        // block into type 4.
        int nextType                                     = blockManager.type + 1;

        // Making the first type 7 ends the tutorial and stores step 2, so setupScene no longer
        // shows the tutorial text.
        if (BonusFifteenManager.tutorialMode && nextType == 7) {
            BonusFifteenManager.tutorialMode             = false;
            PlayerPrefs.SetInt("BonusFifteenTutorialMode", 2);
            GameObject.Find("Canvas/BottomGroup/bonusFifteenTutorialText").transform.DOLocalMoveX(-2000f, 1f);
        }

        // Points are for the type being merged, not the new type: merging type 3 adds 20.
        BonusFifteenManager.instance.updateScore(scoreMap(blockManager.type));

        removeConnection(x, y);

        // The clicked block is renumbered before the group is cleared. Its matrix cell is only
        // written after the refill, using the remapped position.
        blockManager.setNumber(nextType, false);

        // drop selected blocks
        DeleteBlocks (coordinats, x, y, 0.25f);

        // Each wait matches the animation length of the step before it, so the next step sees
        // settled objects.
        yield return new WaitForSeconds(0.25f);

        // Destroy the blocks
        DestroyBlocks (coordinats);

        // Pull the blocks to bottom when the blocks are destroyed
        FallBlocks();
        yield return new WaitForSeconds(0.05f);

        // Put the new blocks on the board
        PutNewBlocks();
        yield return new WaitForSeconds(0.25f);

        // Make more realistic this more sample
        LeanTween.cancel("blink");

		// Get the new block position after block sorting
        foreach (int[] coordinat in oldAndNewCoordinats) {
	        if (coordinat[0] == x && coordinat[1] == y) {
		        x = coordinat[2];
		        y = coordinat[3];
		        break;
	        }
        }

		// Type 7 is not written to the matrix. type4Bonus zeroes the 3x3 square around the block,
		// and the 1.2 second wait covers its own waits (0.1 + 0.1 + 0.4 + 0.3 + 0.05 + 0.25).
		if (nextType == 7) {
	        StartCoroutine(type4Bonus(nextType, x, y));
	        yield return new WaitForSeconds(1.2f);
        } else {
	        // Update block probability
	        updateProbability(nextType);

	        // transform to the block to selected type
	        if (blockManager != null) {
		        blockManager.makeFiftenTransTo(nextType);
	        }

            // update table
	        boardMatrix[x, y] = nextType;

	        yield return new WaitForSeconds(0.3f);

            // Make shade connections
	        makeConnection();
        }

        // Activate player input
        StartCoroutine(Settings.instance.activateGame(0.2f));
        // Saving and the game-over check run after every merge move, including the type 7 bonus
        // path.
        StartCoroutine(saveBoardState());
        checkGameOverAndFinishGame();
    }

    /// <summary>
    /// Fixed points per merged type: 5, 10, 20, 30, 50, 100 and 500 for types 1 to 7. Any other
    /// type scores 0.
    /// </summary>
    public int scoreMap(int type)
    {
        if (type == 1) return 5;
        if (type == 2) return 10;
        if (type == 3) return 20;
        if (type == 4) return 30;
        if (type == 5) return 50;
        if (type == 6) return 100;
        if (type == 7) return 500;
        return 0;
    }

    /// <summary>
    /// Raises the spawn weight of the type below the one just made. Creating a type 6 sets the type
    /// 5 weight to 128, type 7 sets type 6 to 64, and type 8 sets type 7 to 32. The values are only
    /// set here, never lowered.
    /// </summary>
    public void updateProbability(int type)
    {
        if (type == 6) {
	        Settings.type5PercentageBonusFifteenGame      = 128;
        }
        if (type == 7) {
	        Settings.type6PercentageBonusFifteenGame      = 64;
        }
        if (type == 8) {
	        Settings.type7PercentageBonusFifteenGame      = 32;
        }
    }

    // Check the game is over. if yes, call showLevelFinishScreen otherwise activate the player input
    public void checkGameOverAndFinishGame()
    {
        // Once no group is large enough, the continue offer is shown if the manager allows it.
        // Otherwise the game-over coroutine starts.
        if (checkGameOver ()) {
            if (BonusFifteenManager.instance.CheckContinueQuestion()) {
                BonusFifteenManager.instance.ContinueQuestion();
            } else {
                StartCoroutine(BonusFifteenManager.instance.GameOver());
            }
        }
    }

    /// <summary>
    /// Spends one thunderstorm on the clicked cell. The free mode is used up first and leaves the
    /// price as it is. A paid use needs gold at least equal to the price, spends it, and doubles
    /// the next price: 15, then 30, then 60.
    /// </summary>
    public void boostClicked(int x, int y)
    {
        if (Boost.activeBoost == BoostType.Thunderstorm) {
            if (BonusFifteenManager.nextMoveHideMessage) {
                BonusFifteenManager.instance.hideMessage();
                BonusFifteenManager.nextMoveHideMessage       = false;
            }

            if ( GoldManager.count() >= BonusFifteenManager.instance.boost.getBoostGold( BoostType.Thunderstorm ) || BonusFifteenManager.thunderstormMode) {
                if (BonusFifteenManager.thunderstormMode) {
                    SoundManager.instance.PlaySound("magicSound");
                    StartCoroutine(boostThunderstorm(x, y));
                    BonusFifteenManager.thunderstormMode      = false;
                } else {
                    GoldManager.spend(BonusFifteenManager.instance.boost.getBoostGold(BoostType.Thunderstorm));
                    BonusFifteenManager.instance.updateGoldText();
                    SoundManager.instance.PlaySound("magicSound");
                    StartCoroutine(boostThunderstorm(x, y));                           

                    int boostGold                             = BonusFifteenManager.instance.boost.getBoostGold(BoostType.Thunderstorm) * 2;
                    BonusFifteenManager.instance.boost.setBoostGold(BoostType.Thunderstorm, boostGold);

                    Settings.instance.sendAnalyticsEvent("BonusFifteenLevel", "Boost", "Thunderstorm", boostGold);
                }
            } else {
                // Without enough gold a purchase popup appears and all boosts are switched off, so
                // the next click acts as a normal move.
                Settings.instance.showInAppPopup(Lang.instance.getKey("boost_no_enough_gold"));
                BonusFifteenManager.instance.boost.SetPassiveAll();
            }
        }
    }

    /// <summary>
    /// Removes only the clicked block and refills the board with the same destroy, fall and refill
    /// timing as a merge, without any score.
    /// </summary>
    public IEnumerator boostThunderstorm(int x, int y)
    {
        Settings.isGameBusy                               = true;
        List<Vector2> coordinats                          = new List<Vector2> ();   
        coordinats.Add(new Vector2(x, y));

        removeConnection(x, y);
        DeleteBlocks (coordinats, x, y, 0.25f);
        yield return new WaitForSeconds(0.25f);

        // Destroy the blocks
        DestroyBlocks (coordinats);

        // Pull the blocks to bottom when the blocks are destroyed
        FallBlocks();
        yield return new WaitForSeconds(0.05f);

        // Put the new blocks on the board
        PutNewBlocks();
        yield return new WaitForSeconds(0.25f);
        makeConnection();

        BonusFifteenManager.instance.boost.SetPassiveAll();
        // moveCount is raised after the refill here, unlike in checkBoardClick, so a forced type 5
        // tile uses the count from before this move.
        moveCount++;
        StartCoroutine(Settings.instance.activateGame(0.25f));
        StartCoroutine(saveBoardState());

        // Check the game over
        checkGameOverAndFinishGame();
    }

    public void thunderstormClicked()
    {
    }

    /// <summary>
    /// Counts the text from 'from' to 'to' inclusive, spreading 'time' over the length + 1 values.
    /// From 10 to 14 with time 1 shows five numbers, 0.2 seconds apart. If 'to' is below 'from'
    /// nothing is shown.
    /// </summary>
    public IEnumerator incrementText(Text text, int from, int to, float time)
    {
        int length                                        = Mathf.CeilToInt(to - from);

        for (int newValue = from; newValue <= to; newValue++) {
            text.text                                     = newValue.ToString();
            yield return new WaitForSeconds(time / (length + 1.0f));
        }
    }

    /// <summary>
    /// Gives every existing block a 10 degree punch rotation for 1.5 seconds (vibrato 7, elasticity
    /// 1). Empty cells are skipped.
    /// </summary>
    public void shakeBoard()
    {
        for (int i = 1; i < Settings.columns + 1; i++) {
            for (int j = 1; j < Settings.rows + 1; j++) {
                GameObject blockObject                    = getBlockObject(i, j);
                if (blockObject == null)
                    continue;

                blockObject.transform.DOPunchRotation(new Vector3(0f, 0f, 10f), 1.5f, 7, 1f);

            }
        }
    }

    /// <summary>
    /// Clears the tutorial highlight overlay but keeps the finger pointer, which is moved off
    /// screen instead.
    /// </summary>
    private void deleteTutorialBoard()
    {
        foreach (Transform child in GameObject.Find("Canvas/CenterGroup/BoardHighlight").gameObject.transform) {
            if (child.gameObject.name != "fingerGroup")
                GameObject.Destroy(child.gameObject);
        }

        GameObject.Find("Canvas/CenterGroup/BoardHighlight/fingerGroup").transform.DOLocalMove(new Vector3(-1000.0f, -1000.0f), 0.4f);
    }

    /// <summary>
    /// Returns the centre followed by the square of the given spread around it, clamped to the
    /// board. The centre is added before the loop and again inside it, so it appears twice. At
    /// (1,1) with spread 1 the square is x 1..2, y 1..2, giving 5 entries.
    /// </summary>
    private List<Vector2> getSquareBonusMatrix(int xcoor, int ycoor, int spread)
    {
        List<Vector2> coordinats                          = new List<Vector2>();
        coordinats.Add(new Vector2(xcoor, ycoor));

        int startX                                        = xcoor - spread;
        int endX                                          = xcoor + spread;
        int startY                                        = ycoor - spread;
        int endY                                          = ycoor + spread;

        if (startX < 1) {
            startX                                        = 1;
        }
        if (startY < 1) {
            startY                                        = 1;
        }
        if (endX > Settings.columns) {
            endX                                          = Settings.columns;
        }
        if (endY > Settings.rows) {
            endY                                          = Settings.rows;
        }

        for (int i = startX; i <= endX; i++) {
            for (int j = startY; j <= endY; j++) {
                coordinats.Add(new Vector2(i, j));
            }
        }
        return coordinats;
    }

    /// <summary>
    /// Centre and its four direct neighbours. There is no clamping, so at an edge the list holds
    /// coordinates of 0 or one past the last column or row.
    /// </summary>
    private List<Vector2> getPlusBonusMatrix(int x, int y)
    {
        List<Vector2> coordinats                          = new List<Vector2>();
        coordinats.Add(new Vector2(x, y));
        coordinats.Add(new Vector2(x - 1, y));
        coordinats.Add(new Vector2(x + 1, y));
        coordinats.Add(new Vector2(x, y - 1));
        coordinats.Add(new Vector2(x, y + 1));
        return coordinats;
    }

    /// <summary>
    /// Clears the 3x3 square around the new type 7 block in three phases. First the connections are
    /// removed. Then the centre grows and the neighbours play their transition and lose their tag.
    /// Finally the centre shrinks away and the rest scale to zero before destroy, fall and refill.
    /// Saving and game over are left to the caller.
    /// </summary>
    public IEnumerator type4Bonus(int bonusCount, int x, int y)
    {
        Settings.isGameBusy                               = true;

        // Get the 3x3 as default
        List<Vector2> coordinats                          = getSquareBonusMatrix(x, y, 1);

        SoundManager.instance.PlaySound("bonusAnimation");

        // Remove 3x3 matrix connections
        foreach (Vector2 coordinat in coordinats) {
            removeConnection((int) coordinat.x, (int) coordinat.y);
        }

        yield return new WaitForSeconds(0.1f);
        GameObject clickedObject                          = getBlockObject(x, y);

        if (clickedObject != null) {
            clickedObject.transform.DOScale(new Vector3(1.23f, 1.23f, 0f), 0.1f).SetEase(Ease.InQuad);

            foreach (Vector2 coordinat in coordinats) {
                GameObject blockObject                    = getBlockObject((int) coordinat.x, (int) coordinat.y);
                if (blockObject != null) {
                    // The centre is skipped here because it gets its own grow and shrink
                    // animation.
                    if (coordinat.x == x && coordinat.y == y) continue;
                    blockObject.GetComponent<BlockManager>().bonusFifteenTrans(0.2f);
                    blockObject.tag = "Untagged";
                }
                // The cell is zeroed even when it has no object, so the refill treats the whole
                // square as empty.
                boardMatrix[(int) coordinat.x,(int) coordinat.y] = 0;
            }

            yield return new WaitForSeconds(0.1f);
            // The clicked object removes itself when its shrink ends. Until then the clamped
            // square is zeroed a second time below, in case the first loop was skipped because the
            // centre had no object.
            clickedObject.transform.DOScale(new Vector3(0f, 0f, 0f), 0.4f).SetEase(Ease.InQuad).OnComplete(() => {
                Destroy(clickedObject);
            });

        }

        yield return new WaitForSeconds(0.4f);
        foreach (Vector2 coordinat in coordinats) {
            GameObject blockObject                        = getBlockObject ((int) coordinat.x, (int) coordinat.y);
            if (blockObject != null)
                blockObject.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f);

            boardMatrix[(int) coordinat.x,(int) coordinat.y] = 0;
        }

        yield return new WaitForSeconds(0.3f);

        // Destroy the blocks
        DestroyBlocks (coordinats);

        // Pull the blocks to bottom when the blocks are destroyed
        FallBlocks();
        yield return new WaitForSeconds(0.05f);

        // Put the new blocks on the board
        PutNewBlocks();
        yield return new WaitForSeconds(0.25f);

        // Make more realistic this more sample
        LeanTween.cancel("blink");

        // Make shade connections
        makeConnection();

        // Activate player input
        StartCoroutine(Settings.instance.activateGame(0.3f));

        checkLightup();
    }

    /// <summary>
    /// Counts non-empty cells whose group passes the same size test used for clicks. The game is
    /// over only when that count is zero. An all-empty board also returns true.
    /// </summary>
    public bool checkGameOver()
    {
        int counter                                       = 0;

        for (int i = 1; i < Settings.columns + 1; i++) {
            for (int j = 1; j < Settings.rows + 1; j++) {
                if (boardMatrix[i, j] == 0) continue;
                List<Vector2> coordinats                  = getConnectionMatrix (i, j);
                if (coordinats.Count >= Settings.minimumConnectionCount - 1) {
                    counter++;
                }
            }
        }

        return counter == 0;
    }


    // If the player has game before, save board texts
    public void setupScene()
    {
        // The flag is set by saveBoardState after a full board was written, so it selects resuming
        // over a new random board.
        if (PlayerPrefs.GetInt("Game.setupBoardFromStringForBonusFifteen") == 1) {
	        StartCoroutine(BoardSetupFromString(PlayerPrefs.GetString("Game.boardTextForBonusFifteen")));
        } else {
	        StartCoroutine(BoardSetup());
        }

        bonusBlockCount                                   = 0;
        bonusCount                                        = 0;

        // The tutorial text appears only while tutorial mode is on and the stored tutorial step is
        // 1.
        if (BonusFifteenManager.tutorialMode && PlayerPrefs.GetInt("BonusFifteenTutorialMode") == 1) {
            GameObject.Find("Canvas/BottomGroup/bonusFifteenTutorialText").transform.DOLocalMoveX(0f, 0.5f);
            SetTutorialText(Lang.instance.getKey("bonusFifteen_tutorial_step1"), ThemeManager.theme.M7, ThemeManager.theme.A2, true);
        }
    }

    /// <summary>
    /// Waits 0.6 seconds for falling blocks to settle, then writes every cell as
    /// "column;row;connectionCount;type" joined by "|", together with score and thunderstorm price.
    /// If any cell is empty or lacks a BlockManager, it exits before writing anything, so an
    /// incomplete board never replaces the last full save.
    /// </summary>
    public IEnumerator saveBoardState()
    {
        // Wait for settle down the blocks
        yield return new WaitForSeconds(0.6f);

        // Any exception while saving is swallowed, so a failed save only loses this snapshot.
        try {
            string boardData                              = string.Empty;
            List<string> boardText                        = new List<string>();

            for (int i = 1; i < Settings.columns + 1; i++) {
                for (int j = 1; j < Settings.rows + 1; j++) {
                    GameObject blockObject                = getBlockObject(i, j);
                    if (blockObject == null) {
                        yield break;
                    }

                    if (blockObject.GetComponent<BlockManager>() == null) {
                        yield break;
                    }
                    BlockManager blockManager             = blockObject.GetComponent<BlockManager>();
                    boardText.Add(i + ";" + j + ";" + blockManager.connectionCount + ";" + boardMatrix[i, j]);
                }
            }

            boardData                                     = string.Join("|", boardText.ToArray());
            PlayerPrefs.SetString("Game.boardTextForBonusFifteen",                  boardData);
            PlayerPrefs.SetInt("Game.setupBoardFromStringForBonusFifteen",          1);


            PlayerPrefs.SetInt("Game.bonusFifteen_score",                           BonusFifteenManager.instance.score);
            PlayerPrefs.SetInt("Game.BonusFifteenLastThunderstormGold",             BonusFifteenManager.instance.boost.getBoostGold(BoostType.Thunderstorm));
        } catch (Exception) {

        }
    }

    /// <summary>
    /// "connection" highlights the group plus the cell itself and points the finger at it. "all"
    /// highlights with an empty list and returns without moving the finger. Any other type only
    /// moves the finger.
    /// </summary>
    public void tutorialStep(int x, int y, string type)
    {
        // First delete tutorial board
        deleteTutorialBoard();

        // Check the step
        if (type == "connection") {

	        List<Vector2> coordinats = getConnectionMatrix(x, y);
	        coordinats.Add(new Vector2 (x, y));
	        highlight(coordinats);
        } else if (type == "all") {
	        List<Vector2> coordinats        = new List<Vector2>();
	        highlight(coordinats);
	        return;
        }
        GameObject.Find("Canvas/CenterGroup/BoardHighlight/fingerGroup").transform.SetAsLastSibling();
        // The finger is placed in board units, using cell index times blockSize, the same scale
        // createBlock uses.
        GameObject.Find("Canvas/CenterGroup/BoardHighlight/fingerGroup").transform.DOLocalMove(new Vector3(x * blockSize, y * blockSize), 0.4f);
    }

    public void SetTutorialText(string message, Color32 color, Color32 background, bool animated = true)
    {
        (GameObject.Find("Canvas/BottomGroup/bonusFifteenTutorialText/Text").GetComponent<Text>()).DOColor(color, 0.3f); 
        (GameObject.Find("Canvas/BottomGroup/bonusFifteenTutorialText/border").GetComponent<Image>()).DOColor(color, 0.3f);
        (GameObject.Find("Canvas/BottomGroup/bonusFifteenTutorialText/Image").GetComponent<Image>()).DOColor(background, 0.3f);

        // The animated path slides the old text out to x 1500, jumps it to x -1500, swaps the
        // message and slides it in to x 116. The colours change over 0.3 seconds in both paths.
        if (animated) {
            GameObject.Find("Canvas/BottomGroup/bonusFifteenTutorialText/Text").transform.DOLocalMoveX(1500f, 0.2f).OnComplete(() => {
                GameObject.Find("Canvas/BottomGroup/bonusFifteenTutorialText/Text").transform.localPosition = new Vector3(-1500.0f, 0f);
                (GameObject.Find("Canvas/BottomGroup/bonusFifteenTutorialText/Text").GetComponent<Text>()).text = message;
                GameObject.Find("Canvas/BottomGroup/bonusFifteenTutorialText/Text").transform.DOLocalMoveX(116f, 0.3f);
            });
        } else {
            (GameObject.Find("Canvas/BottomGroup/bonusFifteenTutorialText/Text").GetComponent<Text>()).text = message;
        }
    }

    public Dictionary<int, int> newBlockWeights()
    {
        // Spawn weights for types 1 to 8 come from Settings. The remaining four slots are passed
        // as 0.
        Dictionary<int, int> weightTypes                  = WeightedRandomizer.weightCalculationMore(Settings.type1PercentageBonusFifteenGame,
			                                                  Settings.type2PercentageBonusFifteenGame,
			                                                  Settings.type3PercentageBonusFifteenGame,
			                                                  Settings.type4PercentageBonusFifteenGame,
			                                                  Settings.type5PercentageBonusFifteenGame,
			                                                  Settings.type6PercentageBonusFifteenGame,
			                                                  Settings.type7PercentageBonusFifteenGame,
			                                                  Settings.type8PercentageBonusFifteenGame,
			                                                  0,
			                                                  0,
                                                              0,
                                                              0
                                                            );

        return weightTypes;
    }

    /// <summary>
    /// Fills every empty cell, found by a matrix value of 0, with a weighted random type.
    /// </summary>
    public void PutNewBlocks()
    {
        Dictionary<int, int>     weightTypes              = newBlockWeights();

        for (int i = 1; i < Settings.columns + 1; i++) {
            for (int j = 1; j < Settings.rows + 1; j++) {
                if (boardMatrix[i, j] == 0) {
                    int newType                           = WeightedRandomizer.From(weightTypes).TakeOne();
                    // forceType5MoveCount is -1 unless set, and moveCount is never negative. When
                    // it matches, one new tile is forced to type 5 and the force is cleared.
                    if (moveCount == forceType5MoveCount) {
                        newType                           = 5;
                        forceType5MoveCount               = -1;
                    }

                    // Type 5 tiles are created with a number of 50. All other types use the
                    // default of 1.
                    if (newType == 5) {
                        createBlock(i, j, newType, 50);
                    } else {
                        createBlock(i, j, newType);
                    }
                }
            }
        }
    }

    // Make shade connections
    public void makeConnection()
    {
        // For each cell in a large enough group, a side is marked connected when the neighbour
        // there has the same type. Top is row + 1 and right is column + 1, and board edges are
        // never marked. Cells in smaller groups have their connection shading removed.
        for (int i = 1; i < Settings.columns + 1; i++) {
            for (int j = 1; j < Settings.rows + 1; j++) {
                List<Vector2> coordinats                  = getConnectionMatrix(i, j);
                if (coordinats.Count >= Settings.minimumConnectionCount - 1) {
                    bool top                              = false;
                    bool right                            = false;
                    bool bottom                           = false;
                    bool left                             = false;

                    if (j < Settings.rows && boardMatrix[i, j + 1] == boardMatrix[i, j]) {
                        top                               = true;
                    }
                    if (i < Settings.columns && boardMatrix[i + 1, j] == boardMatrix[i, j]) {
                        right                             = true;
                    }
                    if (j > 1 && boardMatrix[i, j - 1] == boardMatrix[i, j]) {
                        bottom                            = true;
                    }
                    if (i > 1 && boardMatrix[i - 1, j] == boardMatrix[i, j]) {
                        left                              = true;
                    }
                    GameObject blockObject                 = getBlockObject(i, j);
                    if (blockObject != null) {
                        blockObject.GetComponent<BlockManager>().makeConnection(top, right, bottom, left); 
                    }
                } else {
                    GameObject blockObject                 = getBlockObject(i, j);
                    if (blockObject != null) {
                        blockObject.GetComponent<BlockManager>().removeConnection();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates the object for one cell and records its type in the matrix. A type of 0 becomes a
    /// random 1 or 2, since Random.Range excludes the upper bound. The block appears two rows above
    /// its cell and slides down to it in 0.25 seconds.
    /// </summary>
    public void createBlock(int x, int y, int type, int number = 1)
    {
        if (type == 0) type                               = UnityEngine.Random.Range(1, 3);

        boardMatrix[x, y]                                 = type;

        // Looks up the prefab field named "mblock" + type, so the type must be one of 1 to 12.
        GameObject selectedObject                         = (GameObject) this.GetType().GetField("mblock" + type).GetValue(this);

        float xpos                                        = x * BoardManager.blockSize;
        float ypos                                        = y * BoardManager.blockSize;
        GameObject block                                  = Instantiate(selectedObject, new Vector3(xpos, blockSize * (y + 2), 0f), Quaternion.identity);
        block.name                                        = "block_" + x + y;
        block.transform.position                          = new Vector3(xpos, blockSize * (y + 2), 0f);
        block.transform.SetParent(boardHolder, false);

        block.GetComponent<BlockManager>().setNumber(type, true);
        blockObjectHolder[x, y]                            = block;

        block.transform.DOLocalMove(new Vector3(xpos, ypos, 0f), 0.25f).SetEase(Ease.Linear);
    }

}
