/*
 * Runs a number-merging board game on a grid of numbered blocks. A click on a cell raises it by
 * one and clears the group of equal neighbours. The cleared cells are refilled with new blocks
 * drawn by weight, and the result is saved to PlayerPrefs. A board is either rebuilt fresh or
 * restored from the saved text, and it ends with a win popup once a merge would reach
 * MakeFifteenManager.limit. The state shared through every step is the boardMatrix value grid and
 * the blockObjectHolder object grid. Each step waits on animation timing before it reads those
 * grids again, so the order and delays of calls in the coroutines matter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class MakeFifteenBoardManager : BoardManager {

    /// <summary>
    /// Holds the move number at which the next refill forces a type 5 block; -1 means no forced
    /// block.
    /// </summary>
    private int forceType5MoveCount = -1;

    private bool goToType5 = false;
    /// <summary>
    /// These two counters are only reset in setupScene.
    /// </summary>
    private int bonusBlockCount = 0;
    private int bonusCount = 0;

    /// <summary>
    /// The mblockN prefabs are looked up by reflection in createBlock through the name "mblock" +
    /// type, so renaming a field breaks block creation for that type.
    /// </summary>
    public GameObject mblock1;
    public GameObject mblock2;
    public GameObject mblock3;
    public GameObject mblock4;
    public GameObject mblock5;
    public GameObject mblock6;
    public GameObject mblock7;
    public GameObject mblock8;
    public GameObject mblock9;
    public GameObject mblock10;
    public GameObject mblock11;
    public GameObject mblock12;

    /// <summary>
    /// Builds a fresh board: clears old block objects, fills the value grid with fillMatrix, spawns
    /// one block per cell and resets the move count and the Thunderstorm cost to 15.
    /// </summary>
    IEnumerator BoardSetup()
    {

        foreach (Transform child in boardHolder)
        {
            Destroy(child.gameObject);
        }

        // Both grids are 9 by 9 and the loops index them from 1, so columns and rows must not
        // exceed 8; index 0 is never used.
        boardMatrix = new int[9, 9];
        blockObjectHolder = new GameObject[9, 9];
        fillMatrix();

        for (int i = 1; i < Settings.columns + 1; i++)
        {
            for (int j = 1; j < Settings.rows + 1; j++)
            {
                createBlock(i, j, boardMatrix[i, j]);
            }
        }

        // Unity's Destroy runs at the end of the frame, so this short wait lets the old children
        // go before connections and lighting are computed.
        yield return new WaitForSeconds(0.02f);

        makeConnection();
        moveCount = 0;
        checkLightup();

        MakeFifteenManager.instance.boost.setBoostGold(BoostType.Thunderstorm, 15);
      
    }

    /// <summary>
    /// Restores a saved board from text in the form "x;y;connectionCount;type" joined by "|", for
    /// example "1;1;0;3|1;2;0;4". This is the same format that saveBoardState writes.
    /// </summary>
    IEnumerator BoardSetupFromString(string boardText)
    {
        foreach (Transform child in boardHolder)
        {
            Destroy(child.gameObject);
        }

        boardMatrix = new int[9, 9];
        blockObjectHolder = new GameObject[9, 9];

        string[] boardSplit = boardText.Split(new[] { "|" }, StringSplitOptions.None);
        foreach(string box in boardSplit)
        {
            string[] boxSplit = box.Split(new[] { ";" }, StringSplitOptions.None);
            // Malformed text makes int.Parse throw, which stops this coroutine partway through the
            // rebuild.
            int x = int.Parse(boxSplit[0]);
            int y = int.Parse(boxSplit[1]);
            int connectionCount = int.Parse(boxSplit[2]);
            int type = int.Parse(boxSplit[3]);
            createBlock(x, y, type, connectionCount);
        }

        yield return new WaitForSeconds(0.02f);

        // A restored board with no legal move is thrown away and replaced by a fresh one, so the
        // player never resumes into a dead position.
        if (checkGameOver())
        {
            StartCoroutine(BoardSetup());
            yield break;
        }

        makeConnection();
        moveCount = 0;
        MakeFifteenManager.instance.updateScore(PlayerPrefs.GetInt("Game.makeFifteen_score"));

        // A saved Thunderstorm cost of 0 or less means none was stored, so the cost falls back to
        // the starting 15.
        if(PlayerPrefs.GetInt("Game.MakeFifteenLastThunderstormGold") > 0)
        {
            MakeFifteenManager.instance.boost.setBoostGold(BoostType.Thunderstorm, PlayerPrefs.GetInt("Game.MakeFifteenLastThunderstormGold"));
        } else
        {
            MakeFifteenManager.instance.boost.setBoostGold(BoostType.Thunderstorm, 15);
        }

        checkLightup();
    }

    

    /// <summary>
    /// Handles one click on cell (x, y). It merges the clicked block's group into one block with
    /// the next number. Then it drops the blocks, refills the board, saves, and checks for game
    /// over. Reaching the limit instead ends the run with a win.
    /// </summary>
    public IEnumerator checkBoardClick(int x,int y)
    {
        // While a boost is armed, the click belongs to the boost and no merge happens.
        if (Boost.activeBoost != BoostType.None)
        {
            boostClicked(x,y);
            yield break;
        }

        if (Settings.isGameBusy)
        {
            SoundManager.instance.PlaySound("disableBlockSound");
            yield break;
        }

        // The busy flag stays set through the animation delays below, so clicks that land in
        // between only play the disabled sound.
        Settings.isGameBusy=true;


        // The returned list does not include the clicked cell itself (tutorialStep adds it
        // separately), so it needs only minimumConnectionCount - 1 neighbours. For example, a
        // minimum of 3 needs 2 matching neighbours.
        List<Vector2> coordinats = getConnectionMatrix(x, y);
        GameObject clickedBlockObject = getBlockObject(x, y);

        if (coordinats.Count < Settings.minimumConnectionCount - 1 )
        {
            clickedBlockObject.GetComponent<AnimatedBlock>().Press();
            SoundManager.instance.PlaySound("disableBlockSound");
            Settings.isGameBusy = false;
            yield break;
        }

        SoundManager.instance.PlaySound("blockClickSound");

        moveCount++;

        // The tutorial ends on the fourth valid move and is stored as 2, so setupScene, which only
        // shows it for a stored 1, does not show it again.
        if(MakeFifteenManager.tutorialMode && moveCount > 3)
        {
            MakeFifteenManager.tutorialMode = false;
            PlayerPrefs.SetInt("MakeFifteenTutorialMode", 2);
            GameObject.Find("Canvas/BottomGroup/makeFifteenTutorialText").transform.DOLocalMoveX(-2000, 1f);
        }

        BlockManager blockManager = clickedBlockObject.GetComponent<BlockManager>();

        if (clickedBlockObject)
        {
            clickedBlockObject.transform.SetAsLastSibling();
        }

        // Merging adds exactly one to the clicked block's number, whatever the size of the group.
        int nextType = blockManager.type + 1;

        // Win path: every block is shown at limit - 1, the score is set to the limit, and the
        // saved board, score and Thunderstorm cost are cleared. The next setupScene therefore
        // builds a fresh board.
        if(nextType >= MakeFifteenManager.limit)
        {
            SoundManager.instance.PlaySound("bonusAnimation");

            removeConnection(x, y);
            yield return new WaitForSeconds(0.3f);
            TransAllBoard();
            yield return new WaitForSeconds(1.5f);

            MakeFifteenManager.instance.score = MakeFifteenManager.limit;

            Settings.instance.OpenPrefab(MakeFifteenManager.instance.makeFifteenCompletedPopup);

            PlayerPrefs.SetInt("Game.bestScoreMakeFifteen", MakeFifteenManager.limit);

            PlayerPrefs.SetInt("Game.setupBoardFromStringForMakeFifteen", 0);
            PlayerPrefs.SetInt("Game.MakeFifteenLastThunderstormGold",0);
            PlayerPrefs.SetInt("Game.makeFifteen_score", 0);

            Api.instance.saveScore("makeFifteen", MakeFifteenManager.limit.ToString());

            yield break;

        }

        MakeFifteenManager.instance.updateScore(nextType);
        removeConnection(x, y);
        blockManager.setNumber(nextType, false);

        // Removes the matched neighbours over 0.25 seconds while the clicked block stays in place
        // with its old value in boardMatrix, so FallBlocks carries it down like any other block.
        DeleteBlocks(coordinats, x, y, 0.25f);

        yield return new WaitForSeconds(0.25f);

        DestroyBlocks(coordinats);

        FallBlocks();

        yield return new WaitForSeconds(0.05f);

        PutNewBlocks();

        yield return new WaitForSeconds(0.25f);



        LeanTween.cancel("blink");

        // Each entry holds old x, old y, new x and new y. If the clicked block fell during
        // FallBlocks, this finds its new cell, so the upgrade below lands on the block that
        // actually moved.
        foreach (int[] oldAndNewCoordinat in oldAndNewCoordinats)
        {
            if (oldAndNewCoordinat[0] == x && oldAndNewCoordinat[1] == y)
            {
                x = oldAndNewCoordinat[2];
                y = oldAndNewCoordinat[3];
                break;
            }
        }

        // PutNewBlocks has already run for this move, so the weights changed here first affect the
        // next refill.
        updateProbability(nextType);

        if(blockManager != null)  
            blockManager.makeFiftenTransTo(nextType);
        // The value is written only after the new position is known; writing it before the fall
        // would place it in the cell the block left.
        boardMatrix[x, y] = nextType;

        yield return new WaitForSeconds(0.3f);

        makeConnection();

        StartCoroutine(Settings.instance.activateGame(0.2f));

        // Saving is started before the game-over check, so a board with no moves is still stored;
        // on the next restore it is detected and replaced.
        StartCoroutine(saveBoardState());

        checkGameOverAndFinishGame();
    }

    /// <summary>
    /// Unlocks new spawn weights as higher numbers are reached. Creating type N, for N from 6 to
    /// 13, sets the weight of type N - 1, halving from 128 for type 5 down to 1 for type 12. For
    /// example, a first 7 sets type 6 to 64. The values are assigned, not added, so repeats change
    /// nothing, and other types are ignored.
    /// </summary>
    public void updateProbability(int type)
    {
        if(type == 6)
        {
            Settings.type5PercentageMakeFifteenGame = 128;
        }
        if (type == 7)
        {
            Settings.type6PercentageMakeFifteenGame = 64;
        }
        if (type == 8)
        {
            Settings.type7PercentageMakeFifteenGame = 32;
        }
        if (type == 9)
        {
            Settings.type8PercentageMakeFifteenGame = 16;
        }
        if (type == 10)
        {
            Settings.type9PercentageMakeFifteenGame = 8;
        }
        if (type == 11)
        {
            Settings.type10PercentageMakeFifteenGame = 4;
        }
        if (type == 12)
        {
            Settings.type11PercentageMakeFifteenGame = 2;
        }
        if (type == 13)
        {
            Settings.type12PercentageMakeFifteenGame = 1;
        }
    }

    /// <summary>
    /// With no move left, the player is offered a continue if the manager allows one; otherwise the
    /// game-over coroutine starts.
    /// </summary>
    public void checkGameOverAndFinishGame()
    {
        if(checkGameOver())
        {
            if(MakeFifteenManager.instance.CheckContinueQuestion())
            {
                MakeFifteenManager.instance.ContinueQuestion();
            }
            else
            {
				StartCoroutine(MakeFifteenManager.instance.GameOver());
            }
        }
    }

    /// <summary>
    /// Only Thunderstorm is handled. A pending free use (thunderstormMode) is spent first without
    /// gold and without raising the price. A paid use spends the current cost and then doubles it,
    /// for example 15, then 30, then 60. Too little gold shows the in-app popup and disarms all
    /// boosts.
    /// </summary>
    public void boostClicked(int x,int y)
    {
        if (Boost.activeBoost == BoostType.Thunderstorm)
        {
            if(MakeFifteenManager.nextMoveHideMessage)
            {
                MakeFifteenManager.instance.hideMessage();
                MakeFifteenManager.nextMoveHideMessage = false;
            }

            if (GoldManager.count() >= MakeFifteenManager.instance.boost.getBoostGold(BoostType.Thunderstorm) || MakeFifteenManager.thunderstormMode)
            {
                if(MakeFifteenManager.thunderstormMode)
                {
                    SoundManager.instance.PlaySound("magicSound");
                    StartCoroutine(boostThunderstorm(x, y));
                    MakeFifteenManager.thunderstormMode = false;
                }
                else
                {
                    GoldManager.spend(MakeFifteenManager.instance.boost.getBoostGold(BoostType.Thunderstorm));
                    MakeFifteenManager.instance.updateGoldText();
                    SoundManager.instance.PlaySound("magicSound");
                    StartCoroutine(boostThunderstorm(x, y));
                    int newThunderstormGold = MakeFifteenManager.instance.boost.getBoostGold(BoostType.Thunderstorm) * 2;
                    MakeFifteenManager.instance.boost.setBoostGold(BoostType.Thunderstorm, newThunderstormGold);

                    Settings.instance.sendAnalyticsEvent("MakeFifteen", "Boost", "Thunderstorm", newThunderstormGold);
                }
                    
            }
            else
            {
                Settings.instance.showInAppPopup(Lang.instance.getKey("boost_no_enough_gold"));
                MakeFifteenManager.instance.boost.SetPassiveAll();
            }

        }
    }

    /// <summary>
    /// Thunderstorm removes just the clicked block, then runs the same fall, refill, reconnect,
    /// save and game-over sequence as a merge. It counts as a move, so a forced type 5 tied to a
    /// move number can shift.
    /// </summary>
    public IEnumerator boostThunderstorm(int x, int y)
    {
        Settings.isGameBusy = true;

        List<Vector2> coordinats = new List<Vector2>();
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
        MakeFifteenManager.instance.boost.SetPassiveAll();
        moveCount++;

        StartCoroutine(Settings.instance.activateGame(0.25f));
        StartCoroutine(saveBoardState());

        checkGameOverAndFinishGame();
    }

    public void thunderstormClicked()
    {

    }

    

    /// <summary>
    /// Counts the text up from from to to, one step at a time. Each step waits time / (to - from +
    /// 1), so the whole count takes about time. For example, 3 to 7 over 1 second gives five steps
    /// of 0.2 seconds. When to is less than from, nothing is written.
    /// </summary>
    public IEnumerator incrementText(Text text, int from, int to, float time)
    {
        for (int i = from; i <= to; i++)
        {
            text.text = i.ToString();
            yield return new WaitForSeconds(time / (Mathf.CeilToInt(to-from) + 1));
        }
    }

    /// <summary>
    /// Punches each block's rotation by 10 degrees around z for 1.5 seconds with 7 vibrations;
    /// empty cells are skipped.
    /// </summary>
    public void shakeBoard()
    {

        for (int i = 1; i < Settings.columns + 1; i++)
        {
            for (int j = 1; j < Settings.rows + 1; j++)
            {
                GameObject blockObject = getBlockObject(i, j);
                if (blockObject == null)
                    continue;
                blockObject.transform.DOPunchRotation(new Vector3(0, 0, 10), 1.5f, 7);
            }
        }
    }

    /// <summary>
    /// Changes only what the blocks show, setting them all to limit - 1. boardMatrix keeps its
    /// values.
    /// </summary>
    public void TransAllBoard()
    {

        for (int i = 1; i < Settings.columns + 1; i++)
        {
            for (int j = 1; j < Settings.rows + 1; j++)
            {
                GameObject blockObject = getBlockObject(i, j);
                if (blockObject == null)
                    continue;

                BlockManager block = blockObject.GetComponent<BlockManager>();
                if (block == null) continue;

                block.makeFiftenTransTo(MakeFifteenManager.limit - 1);
                block.setNumber(MakeFifteenManager.limit - 1, false);
            }
        }
    }

    /// <summary>
    /// Clears every tutorial highlight except the finger, then moves the finger off screen over 0.4
    /// seconds.
    /// </summary>
    void deleteTutorialBoard()
    {
        foreach (Transform child in GameObject.Find("Canvas/CenterGroup/BoardHighlight").gameObject.transform)
        {
            if (child.gameObject.name != "fingerGroup")
            {
                Destroy(child.gameObject);
            }
        }
        GameObject.Find("Canvas/CenterGroup/BoardHighlight/fingerGroup").transform.DOLocalMove(new Vector3(-1000, -1000, 0), 0.4f);
    }

    /// <summary>
    /// Returns the centre cell followed by every cell of the square of radius spread around it,
    /// clipped to the board. The centre therefore appears twice. For example, spread 1 at (1,1)
    /// clips to x 1 to 2 and y 1 to 2, giving 5 entries.
    /// </summary>
    List<Vector2> getSquareBonusMatrix(int xcoor,int ycoor,int spread)
    {
        List<Vector2> coordinats = new List<Vector2>();
        coordinats.Add(new Vector2(xcoor, ycoor));

        int xstart = xcoor - spread;
        int xstop = xcoor + spread;
        int ystart = ycoor - spread;
        int ystop = ycoor + spread;

        if (xstart < 1)
            xstart = 1;
        if (ystart < 1)
            ystart = 1;

        if (xstop > Settings.columns)
            xstop = Settings.columns;

        if (ystop > Settings.rows)
            ystop = Settings.rows;

        for (int i = xstart; i <= xstop; i++)
        {
            for (int j = ystart; j <= ystop; j++)
            {
                coordinats.Add(new Vector2(i, j));
            }
        }

        return coordinats;
    }

    /// <summary>
    /// Unlike the square version, these five cells are not clipped, so coordinates 0 or one past
    /// the edge can appear.
    /// </summary>
    List<Vector2> getPlusBonusMatrix(int x, int y)
    {
        List<Vector2> bonusCoordinats = new List<Vector2>() {
            new Vector2(x,y),
            new Vector2(x-1, y),
            new Vector2(x+1, y),
            new Vector2(x, y-1),
            new Vector2(x, y+1)
            };
        return bonusCoordinats;
    }

    /// <summary>
    /// Clears the clipped 3 by 3 square around (x, y). The centre swells and is destroyed, and its
    /// neighbours are recoloured and untagged before they shrink. Every cell is zeroed in
    /// boardMatrix so PutNewBlocks refills exactly that area after the fall.
    /// </summary>
    public IEnumerator type4Bonus(int bonusCount,int x, int y)
    {

        Settings.isGameBusy = true;

        List<Vector2> coordinats = getSquareBonusMatrix(x, y, 1);


        SoundManager.instance.PlaySound("bonusAnimation");

        foreach (Vector2 coordinat in coordinats)
        {
            removeConnection((int)coordinat.x,(int)coordinat.y);
        }

        yield return new WaitForSeconds(0.1f);

        GameObject clickedObject = getBlockObject(x, y);
        if (clickedObject != null)
        {
            clickedObject.transform.DOScale(new Vector3(1.23f, 1.23f, 0.0f), 0.1f).SetEase(Ease.InQuad);
            foreach (Vector2 coordinat in coordinats)
            {
                GameObject matchObject = getBlockObject((int)coordinat.x, (int)coordinat.y);

                if (matchObject != null)
                {
                    if(coordinat.x == x && coordinat.y == y)
                        continue;
                    matchObject.GetComponent<BlockManager>().changeColorType5(0.2f);
                    matchObject.tag = "Untagged";
                }
                boardMatrix[(int)coordinat.x, (int)coordinat.y] = 0;
            }

            yield return new WaitForSeconds(0.1f);

            // The centre object is destroyed in the tween's completion callback, after the 0.4
            // second shrink, rather than through DestroyBlocks.
            clickedObject.transform.DOScale(new Vector3(0.0f, 0.0f, 0.0f), 0.4f).SetEase(Ease.InQuad).OnComplete(()=>{
                Destroy(clickedObject);
            });
        }

        yield return new WaitForSeconds(0.4f);

        foreach (Vector2 coordinat in coordinats)
        {
            GameObject matchObject = getBlockObject((int)coordinat.x, (int)coordinat.y);
            if (matchObject != null)
            {
                matchObject.transform.DOScale(new Vector3(0.0f, 0.0f, 0.0f), 0.3f);
            }
            boardMatrix[(int)coordinat.x, (int)coordinat.y] = 0;
        }

        yield return new WaitForSeconds(0.3f);

        DestroyBlocks(coordinats);

        FallBlocks();

        yield return new WaitForSeconds(0.05f);

        PutNewBlocks();

        yield return new WaitForSeconds(0.25f);

        LeanTween.cancel("blink");

        makeConnection();
        StartCoroutine(Settings.instance.activateGame(0.3f));
        checkLightup();
    }

    /// <summary>
    /// The game is over when no non-empty cell has a group large enough to click; empty cells (0)
    /// are skipped.
    /// </summary>
    public bool checkGameOver()
    {
        int possibleMatrixCount = 0;
        for (int i = 1; i < Settings.columns + 1; i++)
        {
            for (int j = 1; j < Settings.rows + 1; j++)
            {
                if (boardMatrix[i, j] == 0)
                {
                    continue;
                }
                List<Vector2> coordinats = getConnectionMatrix(i, j);

                if (coordinats.Count >= Settings.minimumConnectionCount - 1)
                {
                    possibleMatrixCount++;
                }
            }
        }

        if (possibleMatrixCount == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A stored flag of 1 restores the saved board; any other value builds a fresh one. The flag is
    /// set by saveBoardState and cleared by the win path.
    /// </summary>
    public void setupScene()
    {
        if(PlayerPrefs.GetInt("Game.setupBoardFromStringForMakeFifteen") == 1)
        {
            StartCoroutine(BoardSetupFromString(PlayerPrefs.GetString("Game.boardTextForMakeFifteen")));
        }
        else
        {
            StartCoroutine(BoardSetup());
        }

        bonusBlockCount = 0;
        bonusCount = 0;

        if(MakeFifteenManager.tutorialMode && PlayerPrefs.GetInt("MakeFifteenTutorialMode") == 1)
        {
            GameObject.Find("Canvas/BottomGroup/makeFifteenTutorialText").transform.DOLocalMoveX(0, 0.5f);
            SetTutorialText(Lang.instance.getKey("makeFifteen_tutorial_step1"), ThemeManager.theme.M1, ThemeManager.theme.A2);
        }
    }

    /// <summary>
    /// Waits 0.6 seconds so the fall and refill animations have settled. It then writes every cell
    /// as "x;y;connectionCount;value" joined by "|", together with the score and the Thunderstorm
    /// cost. If any cell has no block or no BlockManager, it stops and writes nothing.
    /// </summary>
    public IEnumerator saveBoardState()
    {
        yield return new WaitForSeconds(0.6f);
        try
        {
            string boardText = string.Empty;
            List<string> boardTextList = new List<string>();
            for (int x = 1; x < Settings.columns + 1; x++)
            {
                for (int y = 1; y < Settings.rows + 1; y++)
                {
                    GameObject blockObject = getBlockObject(x, y);
				
                    if (blockObject == null)
                    {
                        yield break;
                    }

				
                    if (blockObject.GetComponent<BlockManager>() == null)
                    {
                        yield break;
                    }
                    BlockManager block = blockObject.GetComponent<BlockManager>();

                    // The value comes from boardMatrix, not from the block, so the restore
                    // rebuilds the logical grid even if a block's display differs.
                    boardTextList.Add(x + ";" + y + ";" + block.connectionCount + ";" + boardMatrix[x, y]);
                }
            }

            boardText = String.Join("|", boardTextList.ToArray());

            PlayerPrefs.SetString("Game.boardTextForMakeFifteen",boardText);
            
            PlayerPrefs.SetInt("Game.setupBoardFromStringForMakeFifteen", 1);
            
            PlayerPrefs.SetInt("Game.makeFifteen_score", MakeFifteenManager.instance.score);

            PlayerPrefs.SetInt("Game.MakeFifteenLastThunderstormGold", MakeFifteenManager.instance.boost.getBoostGold(BoostType.Thunderstorm));
        } catch (Exception)
        {

        }
    }

    /// <summary>
    /// "connection" highlights the group plus the clicked cell and moves the finger onto it. "all"
    /// highlights an empty list and leaves the finger off screen. Any other type only moves the
    /// finger.
    /// </summary>
    public void tutorialStep(int x, int y, string type)
    {
        deleteTutorialBoard();

        if (type == "connection")
        {
            List<Vector2> coordinats = getConnectionMatrix(x, y);
            coordinats.Add(new Vector2(x, y));
            highlight(coordinats);

        }
        else if (type == "all")
        {
            List<Vector2> coordinats = new List<Vector2>();
           
            highlight(coordinats);
            return;
        }

        GameObject.Find("Canvas/CenterGroup/BoardHighlight/fingerGroup").transform.SetAsLastSibling();
        // Uses the same x * blockSize, y * blockSize local position that createBlock gives a
        // block, so the finger lands on the cell.
        GameObject.Find("Canvas/CenterGroup/BoardHighlight/fingerGroup").transform.DOLocalMove(new Vector3(x * blockSize, y * blockSize, 0), 0.4f);
    }

    /// <summary>
    /// The colours always fade over 0.3 seconds. When animated, the text slides out to the right,
    /// jumps to the left, takes the new message in the completion callback and slides back to 116,
    /// so the change happens off screen.
    /// </summary>
    public void SetTutorialText(string message, Color32 color, Color32 background, bool animated = true)
    {
        GameObject.Find("Canvas/BottomGroup/makeFifteenTutorialText/Text").GetComponent<Text>().DOColor(color, 0.3f);
        GameObject.Find("Canvas/BottomGroup/makeFifteenTutorialText/border").GetComponent<Image>().DOColor(color, 0.3f);
        GameObject.Find("Canvas/BottomGroup/makeFifteenTutorialText/Image").GetComponent<Image>().DOColor(background, 0.3f);

        if (animated)
        {
            GameObject.Find("Canvas/BottomGroup/makeFifteenTutorialText/Text").transform.DOLocalMoveX(1500, 0.2f).OnComplete(()=> {
                GameObject.Find("Canvas/BottomGroup/makeFifteenTutorialText/Text").transform.localPosition = new Vector3(-1500, 0f, 0f);
                GameObject.Find("Canvas/BottomGroup/makeFifteenTutorialText/Text").GetComponent<Text>().text = message;
                GameObject.Find("Canvas/BottomGroup/makeFifteenTutorialText/Text").transform.DOLocalMoveX(116, 0.3f);
            });
        }
        else
        {
            GameObject.Find("Canvas/BottomGroup/makeFifteenTutorialText/Text").GetComponent<Text>().text = message;
        }
    }

    /// <summary>
    /// Passes the twelve per-type spawn weights in type order. updateProbability changes the
    /// weights for types 5 to 12 during play.
    /// </summary>
    public Dictionary<int, int> newBlockWeights()
    {
        Dictionary<int, int> blockWeights = WeightedRandomizer.weightCalculationMore(
            Settings.type1PercentageMakeFifteenGame,
            Settings.type2PercentageMakeFifteenGame,
            Settings.type3PercentageMakeFifteenGame,
            Settings.type4PercentageMakeFifteenGame,
            Settings.type5PercentageMakeFifteenGame,
            Settings.type6PercentageMakeFifteenGame,
            Settings.type7PercentageMakeFifteenGame,
            Settings.type8PercentageMakeFifteenGame,
            Settings.type9PercentageMakeFifteenGame,
            Settings.type10PercentageMakeFifteenGame,
            Settings.type11PercentageMakeFifteenGame,
            Settings.type12PercentageMakeFifteenGame);
        return blockWeights;
    }

    /// <summary>
    /// Fills every empty cell (value 0) with a weighted random type. The weights are read once per
    /// call, so all new blocks in one refill use the same odds.
    /// </summary>
    public void PutNewBlocks()
    {
        Dictionary<int, int> blockWeights = newBlockWeights();

        for (int i = 1; i < Settings.columns + 1; i++)
        {
            for (int j = 1; j < Settings.rows + 1; j++)
            {
                if (boardMatrix[i, j] == 0)
                {
                    int newType = WeightedRandomizer.From(blockWeights).TakeOne();
                    // forceType5MoveCount stays at -1, which moveCount never equals, so forcing
                    // happens only if something sets it to a move number. It resets after firing
                    // once.
                    if(moveCount == forceType5MoveCount)
                    {
                        newType = 5;
                        forceType5MoveCount = -1;
                    }
                    // Type 5 blocks are created with number 50; all other types use the default of
                    // 1.
                    if (newType == 5)
                    {
                        createBlock(i, j, newType, 50);
                    }
                    else
                    {
                        createBlock(i, j, newType);
                    }


                }
            }
        }
    }

    /// <summary>
    /// For each cell whose group is large enough, flags which of its four neighbours hold the same
    /// value (up is j + 1, right is i + 1). Bounds checks keep the reads inside 1 to columns and 1
    /// to rows. Cells without a big enough group have their connection display removed.
    /// </summary>
    public void makeConnection()
    {
        for (int i = 1; i < Settings.columns + 1; i++)
        {
            for (int j = 1; j < Settings.rows + 1; j++)
            {
                List<Vector2> coordinatMatrix = getConnectionMatrix(i, j);

                if (coordinatMatrix.Count >= Settings.minimumConnectionCount - 1)
                {

                    bool left = false, right = false, up = false, down = false;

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

                    GameObject blockObject = getBlockObject(i, j);
                    if(blockObject != null)
                       blockObject.GetComponent<BlockManager>().makeConnection(up, right, down, left);
                }
                else
                {
                    GameObject blockObject = getBlockObject(i, j);
                    if(blockObject != null)
						blockObject.GetComponent<BlockManager>().removeConnection();
                }

            }
        }
    }

    /// <summary>
    /// Spawns a block of the given type at (x, y). It starts two rows higher and tweens down to its
    /// cell over 0.25 seconds. The value is recorded in both grids immediately, not after the
    /// tween.
    /// </summary>
    public void createBlock(int x, int y, int type, int number = 1)
    {
        if (type == 0)
        {
            // Type 0 is replaced by 1 or 2, since Random.Range with integers excludes the upper
            // bound.
            type = UnityEngine.Random.Range(1, 3);
        }
        boardMatrix[x, y] = type;



        // The type must name an existing field, mblock1 to mblock12; any other value finds no
        // field and block creation fails.
        GameObject appropriateBlock = (GameObject)GetType().GetField("mblock" + type).GetValue(this);

        float xMove = x * blockSize;
        float yMove = y * blockSize;

        GameObject toInstatiate = Instantiate(appropriateBlock, new Vector3(xMove, blockSize * (y + 2), 0.0f), Quaternion.identity);

        toInstatiate.name = "block_" + x + y;

        toInstatiate.transform.position = new Vector3(xMove, blockSize * (y + 2), 0.0f);

        toInstatiate.transform.SetParent(boardHolder,false);

        toInstatiate.GetComponent<BlockManager>().setNumber(type, true);

        blockObjectHolder[x, y] = toInstatiate;

        toInstatiate.transform.DOLocalMove(new Vector3(xMove, yMove, 0f), 0.25f).SetEase(Ease.Linear);
    }
}
