/*
 * Runs the board for a level mode in which tapping a group of equal-numbered blocks raises the
 * tapped block by one and clears the rest of the group. boardMatrix holds each cell's value: a
 * block number, 0 for a cleared cell, 70 for a wall or 80 for an empty cell. blockObjectHolder
 * holds the matching GameObjects, and the two must be kept in step. A tap runs checkBoardClick,
 * which merges the group and then calls FallBlocks, PutNewBlocks and makeConnection, before
 * checking the goals, the move limit and whether any move remains, and shuffling when none does.
 * setupScene must run first to reset the goal flags and build the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MakeFifteenLevelBoardManager : BoardManager
{
    /// <summary>
    /// Sent to the API as the result value when the level succeeds.
    /// </summary>
    public int timeLeft;
    /// <summary>
    /// Prefabs for block numbers 1 to 12 and for walls (70) and empty cells (80). createBlock finds
    /// them by reflection from the name "mblock" plus the cell value, so a field must exist for
    /// every value that can be created.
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
    public GameObject mblock70;
    public GameObject mblock80;

    /// <summary>
    /// Set once a goal's block number has been reached. They are reset in setupScene, and goals
    /// whose value is 0 are marked passed in checkLevelPassed.
    /// </summary>
    private bool goal1Passed;
    private bool goal2Passed;
    private bool goal3Passed;
    private bool goal4Passed;
    private bool goal5Passed;

    /// <summary>
    /// Move number at which the next refill forces one type-5 block. -1 means no forced block, and
    /// PutNewBlocks sets it back to -1 after using it.
    /// </summary>
    private int forceType5MoveCount = -1;

    /// <summary>
    /// Builds a fresh board: clears old children, allocates 9x9 matrices, fills them, overlays
    /// level walls and empties, then creates one object per cell. Rows and columns use indices 1
    /// and up.
    /// </summary>
    private IEnumerator BoardSetup()
    {
        foreach (Transform child in boardHolder)
        {
            Destroy(child.gameObject);
        }

        boardMatrix = new int[9, 9];
        blockObjectHolder = new GameObject[9, 9];

        // applyBoardElements must follow fillMatrix so the level's walls and empties overwrite
        // whatever fillMatrix put in those cells.
        fillMatrix();
        applyBoardElements();

        for (int x = 1; x < Settings.columns + 1; x++)
        {
            for (int y = 1; y < Settings.rows + 1; y++)
            {
                // A cell still holding 0 here becomes a random 1 or 2 inside createBlock.
                createBlock(x, y, boardMatrix[x, y]);
            }
        }
        // Yields briefly before linking neighbours, after all blocks have been instantiated.
        yield return new WaitForSeconds(0.02f);
        makeConnection();
        moveCount = 0;

        checkLightup();
        // Resets the Thunderstorm price to 15 gold at each setup. boostClicked doubles it after
        // every use.
        MakeFifteenLevelManager.instance.boost.setBoostGold(BoostType.Thunderstorm, 15);
        setMoveCountColor(Settings.gameColor1);
    }

    public void setMoveCountColor(Color32 color)
    {
        // Finds the move counter text by its full hierarchy path and tweens its colour over 0.5
        // seconds.
        GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount").GetComponent<Text>().DOColor(color, 0.5f);
    }

    /// <summary>
    /// Marks the level's empty cells as 80 and then its walls as 70. Because walls are written
    /// second, a cell listed in both ends up as a wall. Each entry is read as [x, y].
    /// </summary>
    public void applyBoardElements()
    {
        foreach (int[] pos in MakeFifteenLevelsManager.activeLevel.empty)
        {
            boardMatrix[pos[0], pos[1]] = 80;
        }
        foreach (int[] pos in MakeFifteenLevelsManager.activeLevel.wall)
        {
            boardMatrix[pos[0], pos[1]] = 70;
        }
    }

    /// <summary>
    /// Returns the orthogonal neighbours of (x, y) that hold walls (70). There are no bounds
    /// checks, so x and y must each be at least 1 and at most one less than the last array index.
    /// </summary>
    public List<Vector2> checkWallBlocks(int x, int y)
    {
        List<Vector2> walls = new List<Vector2>();
        if (boardMatrix[x, y + 1] == 70) walls.Add(new Vector2(x, y + 1));
        if (boardMatrix[x, y - 1] == 70) walls.Add(new Vector2(x, y - 1));
        if (boardMatrix[x + 1, y] == 70) walls.Add(new Vector2(x + 1, y));
        if (boardMatrix[x - 1, y] == 70) walls.Add(new Vector2(x - 1, y));
        return walls;
    }

    /// <summary>
    /// Marks at most one goal per call: the first goal, in order 1 to 5, that is not yet passed and
    /// equals type. It returns that goal's number, or 0 if none matches. For example, with goals 5,
    /// 5, 6, a first type-5 result returns 1 and a second returns 2.
    /// </summary>
    public int checkGoalCompleted(int type)
    {
        if (!goal1Passed && MakeFifteenLevelsManager.activeLevel.goal1 == type)
        {
            goal1Passed = true;
            return 1;
        }
        if (!goal2Passed && MakeFifteenLevelsManager.activeLevel.goal2 == type)
        {
            goal2Passed = true;
            return 2;
        }
        if (!goal3Passed && MakeFifteenLevelsManager.activeLevel.goal3 == type)
        {
            goal3Passed = true;
            return 3;
        }
        if (!goal4Passed && MakeFifteenLevelsManager.activeLevel.goal4 == type)
        {
            goal4Passed = true;
            return 4;
        }
        if (!goal5Passed && MakeFifteenLevelsManager.activeLevel.goal5 == type)
        {
            goal5Passed = true;
            return 5;
        }
        return 0;
    }

    /// <summary>
    /// Handles a tap. Walls and empties are rejected first, then an active boost takes the tap, and
    /// only then is the busy flag checked.
    /// </summary>
    public IEnumerator checkBoardClick(int x, int y)
    {
        if (boardMatrix[x, y] == 70 || boardMatrix[x, y] == 80)
        {
            SoundManager.instance.PlaySound("disableBlockSound");
            yield break;
        }

        if (Boost.activeBoost != BoostType.None)
        {
            boostClicked(x, y);
            yield break;
        }

        if (Settings.isGameBusy)
        {
            SoundManager.instance.PlaySound("disableBlockSound");
            yield break;
        }

        Settings.isGameBusy = true;

        GameObject clickedBlockObject = getBlockObject(x, y);

        // The group must contain at least minimumConnectionCount - 1 entries. With a minimum of 3,
        // that means two entries. Otherwise the block plays a press animation and the busy flag is
        // released at once.
        List<Vector2> coordinats = getConnectionMatrix(x, y);

        if (coordinats.Count < Settings.minimumConnectionCount - 1)
        {
            clickedBlockObject.GetComponent<AnimatedBlock>().Press();
            SoundManager.instance.PlaySound("disableBlockSound");
            Settings.isGameBusy = false;
            yield break;
        }

        SoundManager.instance.PlaySound("blockClickSound");

        // The move is counted only after the group qualifies, so rejected taps cost nothing.
        moveCount++;
        MakeFifteenLevelManager.instance.updateMoveCount();

        BlockManager blockManager = clickedBlockObject.GetComponent<BlockManager>();
        if (clickedBlockObject)
        {
            // Moves the clicked block last among its siblings so it draws above the blocks being
            // cleared.
            clickedBlockObject.transform.SetAsLastSibling();
        }

        int nextType = blockManager.type + 1;

        // The goal check uses the merged number (type + 1), while the score below uses the number
        // before the merge.
        int completedGoal = checkGoalCompleted(nextType);
        if (completedGoal > 0)
        {
            MakeFifteenLevelManager.instance.blockReachAnimation(completedGoal);
        }

        MakeFifteenLevelManager.instance.updateScore(scoreMap(blockManager.type));

        // The clicked block keeps its object and is raised in place, while the other group cells
        // are animated away and destroyed after 0.25 seconds.
        removeConnection(x, y);

        blockManager.setNumber(nextType, false);

        DeleteBlocks(coordinats, x, y, 0.25f);

        yield return new WaitForSeconds(0.25f);

        DestroyBlocks(coordinats);
        // Falling can move the clicked block, so the delays let each tween finish before the next
        // stage starts.
        FallBlocks();
        yield return new WaitForSeconds(0.05f);
        PutNewBlocks();
        yield return new WaitForSeconds(0.25f);

        // FallBlocks records entries of the form [oldX, oldY, newX, newY]. This loop follows the
        // clicked block to its new cell. If it did not move, x and y stay unchanged.
        foreach (int[] pos in oldAndNewCoordinats)
        {
            if (pos[0] == x && pos[1] == y)
            {
                x = pos[2];
                y = pos[3];
                break;
            }
        }

        updateProbability(nextType);
        if (blockManager != null)
        {
            blockManager.makeFiftenTransTo(nextType);
        }
        // Only at this point does the matrix get the merged number. Until now, the cell held the
        // old type through falling and refilling, so it must be written at the block's final
        // position.
        boardMatrix[x, y] = nextType;
        
        yield return new WaitForSeconds(0.3f);

        makeConnection();

        // The outcomes are checked in priority order: success wins over reaching the move limit,
        // which wins over the no-moves shuffle. The API receives status "1" with timeLeft, "0", or
        // "2" with the moves remaining.
        if (checkLevelPassed())
        {
            MakeFifteenLevelManager.instance.LevelSuccess();
            Api.instance.saveModLevelFail("MakeFifteenLevel", "1", MakeFifteenLevelsManager.activeLevel.level, timeLeft.ToString());
            Settings.instance.sendAnalyticsEvent("Levels", "MakeFifteenLevel_" + MakeFifteenLevelsManager.activeLevel.level, "Success", 0L);
        }
        else if (checkMoveCountReached())
        {
            MakeFifteenLevelManager.instance.GameOver();
            Api.instance.saveModLevelFail("MakeFifteenLevel", "0", MakeFifteenLevelsManager.activeLevel.level);
            Settings.instance.sendAnalyticsEvent("Levels", "MakeFifteenLevel_" + MakeFifteenLevelsManager.activeLevel.level, "GameOver", 0L);
        }
        else if (checkGameOver())
        {
            shakeBoard();
            yield return new WaitForSeconds(0.1f);
            // Waits for the shuffle, so the board takes taps again only once it is playable.
            yield return StartCoroutine(shuffleBoard());
            Api.instance.saveModLevelFail("MakeFifteenLevel", "2", MakeFifteenLevelsManager.activeLevel.level, (MakeFifteenLevelsManager.activeLevel.moveLimit - moveCount).ToString());
            Settings.instance.sendAnalyticsEvent("Levels", "MakeFifteenLevel_" + MakeFifteenLevelsManager.activeLevel.level, "Shuffle", 0L);
        }
        // Every branch, including success and game over, ends by handing control back through
        // Settings.instance.activateGame after 0.2 seconds.
        StartCoroutine(Settings.instance.activateGame(0.2f));
    }

    /// <summary>
    /// A moveLimit of 0 or less means the level has no move limit.
    /// </summary>
    public bool checkMoveCountReached()
    {
        bool moveReached = false;
        if (MakeFifteenLevelsManager.activeLevel.moveLimit > 0 && moveCount >= MakeFifteenLevelsManager.activeLevel.moveLimit)
        {
            moveReached = true;
        }
        return moveReached;
    }

    /// <summary>
    /// A goal set to 0 counts as passed, so a level with only goal1 set succeeds as soon as that
    /// one number is reached.
    /// </summary>
    public bool checkLevelPassed()
    {
        if (MakeFifteenLevelsManager.activeLevel.goal1 == 0)
        {
            goal1Passed = true;
        }
        if (MakeFifteenLevelsManager.activeLevel.goal2 == 0)
        {
            goal2Passed = true;
        }
        if (MakeFifteenLevelsManager.activeLevel.goal3 == 0)
        {
            goal3Passed = true;
        }
        if (MakeFifteenLevelsManager.activeLevel.goal4 == 0)
        {
            goal4Passed = true;
        }
        if (MakeFifteenLevelsManager.activeLevel.goal5 == 0)
        {
            goal5Passed = true;
        }

        return goal1Passed && goal2Passed && goal3Passed && goal4Passed && goal5Passed;
    }

    /// <summary>
    /// Drops blocks toward row 1 in each column. The outer variable y walks columns and x walks
    /// rows, and the matrices are indexed [column, row]. Rows are handled from the bottom up, so
    /// lower blocks settle before the blocks above them.
    /// </summary>
    public override void FallBlocks()
    {
        oldAndNewCoordinats = new List<int[]>();

        for (int x = 1; x < Settings.columns + 1; x++)
        {
            for (int y = 1; y < Settings.rows + 1; y++)
            {
                tempMatrix[x, y] = boardMatrix[x, y];
            }
        }
        for (int y = 1; y < Settings.columns + 1; y++)
        {
            for (int x = 1; x < Settings.rows + 1; x++)
            {
                if (boardMatrix[y, x] != 0)
                {
                    // Walls and empty cells never move.
                    if (boardMatrix[y, x] == 70 || boardMatrix[y, x] == 80)
                    {
                        continue;
                    }
                    int uppperTest = 1;
                    // Scans downward from row 1 for the first cleared cell (0), stepping over
                    // walls and empties. If the scan reaches x without finding one, step is 0 and
                    // the block stays. For example, a column of [3, 0, 70, 2] moves the 2 from row
                    // 4 to row 2, past the wall.
                    for (uppperTest = 1; uppperTest < x; uppperTest++)
                    {
                        if (boardMatrix[y, uppperTest] == 80 || boardMatrix[y, uppperTest] == 70)
                        {
                            continue;
                        }
                        if (boardMatrix[y, uppperTest] == 0)
                        {
                            break;
                        }
                    }

                    int step = x - uppperTest;
                    if (step > 0)
                    {
                        // The value and the object reference move to the lower cell, and the old
                        // cell becomes 0 so that later blocks above can fall into it.
                        boardMatrix[y, x - step] = boardMatrix[y, x];

                        blockObjectHolder[y, x - step] = blockObjectHolder[y, x];
                        boardMatrix[y, x] = 0;

                        var blockObject = getBlockObject(y, x);
                        if (blockObject != null)
                        {
                            // The name is rebuilt from the new coordinates so that name-based
                            // lookups, such as boardFix, find the block at its new cell.
                            getBlockObject(y, x).name = "block_" + y + (x - step);
                            int ypos = y * blockSize;

                            oldAndNewCoordinats.Add(new[] { y, x, y, x - step });

                            blockObject.transform.DOLocalMove(
                                                    new Vector3(ypos, (x - step) * blockSize, 0),
                                                    0.2f).SetEase(Ease.Linear);


                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Points for merging a block of the given number before the merge: 1 gives 5 points and 7
    /// gives 500. Any other number scores 0.
    /// </summary>
    public int scoreMap(int type)
    {
        if (type == 1)
        {
            return 5;
        }
        if (type == 2)
        {
            return 10;
        }
        if (type == 3)
        {
            return 20;
        }
        if (type == 4)
        {
            return 30;
        }
        if (type == 5)
        {
            return 50;
        }
        if (type == 6)
        {
            return 100;
        }
        if (type == 7)
        {
            return 500;
        }
        return 0;
    }

    /// <summary>
    /// When a block reaches number t (from 4 to 13), the spawn weight of number t - 1 is set,
    /// halving at each step: reaching 4 sets the weight for 3 to 512, and reaching 13 sets the
    /// weight for 12 to 1. The values are written into static Settings fields.
    /// </summary>
    public void updateProbability(int type)
    {
        if (type == 4)
        {
            Settings.type3PercentageMakeFifteenGame = 512;
        }
        if (type == 5)
        {
            Settings.type4PercentageMakeFifteenGame = 256;
        }
        if (type == 6)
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
    /// Only the Thunderstorm boost is handled. Its price doubles after each purchase, from 15 to 30
    /// and then 60, and the analytics event carries the new price. When gold is short, a popup
    /// appears and all boosts are set passive.
    /// </summary>
    public void boostClicked(int x, int y)
    {
        if (Boost.activeBoost == BoostType.Thunderstorm)
        {
            if (MakeFifteenLevelManager.nextMoveHideMessage)
            {
                MakeFifteenLevelManager.instance.hideMessage();
                MakeFifteenLevelManager.nextMoveHideMessage = false;
            }
            if (GoldManager.count() >= MakeFifteenLevelManager.instance.boost.getBoostGold(BoostType.Thunderstorm))
            {
                GoldManager.spend(MakeFifteenLevelManager.instance.boost.getBoostGold(BoostType.Thunderstorm));
                MakeFifteenLevelManager.instance.updateGoldText();
                SoundManager.instance.PlaySound("magicSound");
                StartCoroutine(boostThunderstorm(x, y));
                int old = MakeFifteenLevelManager.instance.boost.getBoostGold(BoostType.Thunderstorm);
                MakeFifteenLevelManager.instance.boost.setBoostGold(BoostType.Thunderstorm, old * 2);
                Settings.instance.sendAnalyticsEvent("MakeFifteenLevel", "Boost", "Thunderstorm", old * 2);
            }
            else
            {
                Settings.instance.showInAppPopup(Lang.instance.getKey("boost_no_enough_gold"));
                MakeFifteenLevelManager.instance.boost.SetPassiveAll();
            }
        }
    }

    /// <summary>
    /// Removes the single tapped block, then drops and refills the board. It counts as one move,
    /// and releases the boost state before handing control back.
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
        MakeFifteenLevelManager.instance.boost.SetPassiveAll();
        moveCount++;
        StartCoroutine(Settings.instance.activateGame(0.25f));
    }

    public void thunderstormClicked()
    {
    }

    /// <summary>
    /// Counts the text from from to to, waiting time / (to - from + 1) seconds per value. For
    /// example, 0 to 4 over 1 second shows five values 0.2 seconds apart. If to is less than from,
    /// nothing is shown.
    /// </summary>
    public IEnumerator incrementText(Text text, int from, int to, float time)
    {
        for (int i = from; i <= to; i++)
        {
            int length = Mathf.CeilToInt(to - from);
            text.text = i.ToString();

            yield return new WaitForSeconds((time / (length + 1)));
        }
        yield break;
    }

    /// <summary>
    /// Returns the square of half-width spread around the centre, clamped to the board. The centre
    /// is added first and then again by the loop, so it appears twice. At (1, 1) with spread 1, the
    /// list is the centre plus the four cells from (1, 1) to (2, 2).
    /// </summary>
    List<Vector2> getSquareBonusMatrix(int xcoor, int ycoor, int spread)
    {
        List<Vector2> coordinats = new List<Vector2>();

        coordinats.Add(new Vector2(xcoor, ycoor));

        int xminus = xcoor - spread;
        int xplus = xcoor + spread;

        int yminus = ycoor - spread;
        int yplus = ycoor + spread;

        if (xminus < 1) xminus = 1;
        if (yminus < 1) yminus = 1;

        if (xplus > Settings.columns) xplus = Settings.columns;
        if (yplus > Settings.rows) yplus = Settings.rows;

        for (int x = xminus; x <= xplus; x++)
        {
            for (int y = yminus; y <= yplus; y++)
            {
                coordinats.Add(new Vector2(x, y));
            }
        }
        return coordinats;
    }

    /// <summary>
    /// The tapped cell and its four orthogonal neighbours, unclamped. At a board edge, this
    /// includes index 0 or one past the last row or column.
    /// </summary>
    List<Vector2> getPlusBonusMatrix(int x, int y)
    {
        List<Vector2> coordinats = new List<Vector2>()
        {
            new Vector2(x, y),
            new Vector2(x - 1, y),
            new Vector2(x + 1, y),
            new Vector2(x, y - 1),
            new Vector2(x, y + 1)
        };
        return coordinats;
    }

    /// <summary>
    /// Clears the 3x3 square around (x, y): the centre block grows and then shrinks away while its
    /// neighbours play their bonus transition. Then all of them are removed, and the board falls
    /// and refills.
    /// </summary>
    public IEnumerator type4Bonus(int bonusCount, int x, int y)
    {
        Settings.isGameBusy = true;
        List<Vector2> coordinats = getSquareBonusMatrix(x, y, 1);

        SoundManager.instance.PlaySound("magicSound");

        foreach (Vector2 pos in coordinats)
        {
            removeConnection((int)pos.x, (int)pos.y);
        }

        yield return new WaitForSeconds(0.1f);

        GameObject clickedObject = getBlockObject(x, y);
        if (clickedObject != null)
        {
            clickedObject.transform.DOScale(new Vector3(1.23f, 1.23f, 0), 0.1f).SetEase(Ease.InQuad);
            foreach (Vector2 pos in coordinats)
            {
                var blockObject = getBlockObject((int)pos.x, (int)pos.y);
                if (blockObject != null)
                {
                    if (pos.x == x && pos.y == y) continue;
                    blockObject.GetComponent<BlockManager>().bonusFifteenTrans(0.2f);
                    blockObject.tag = "Untagged";
                }
                // The matrix cells are cleared before the objects are destroyed, so every cell in
                // the square is 0 when FallBlocks runs.
                boardMatrix[(int)pos.x, (int)pos.y] = 0;
            }

            yield return new WaitForSeconds(0.1f);

            clickedObject.transform.DOScale(new Vector3(0, 0, 0), 0.4f).SetEase(Ease.InQuad).OnComplete(
                () =>
                {
                    Destroy(clickedObject);
                }
            );
        }
        yield return new WaitForSeconds(0.4f);

        foreach (Vector2 pos in coordinats)
        {
            var blockObject = getBlockObject((int)pos.x, (int)pos.y);
            if (blockObject != null)
            {
                blockObject.transform.DOScale(new Vector3(0, 0, 0), 0.3f);
            }
            boardMatrix[(int)pos.x, (int)pos.y] = 0;
        }

        yield return new WaitForSeconds(0.3f);
        DestroyBlocks(coordinats);

        FallBlocks();
        yield return new WaitForSeconds(0.05f);
        PutNewBlocks();
        yield return new WaitForSeconds(0.25f);

        // Stops any LeanTween animation with the id "blink" before connections are rebuilt.
        LeanTween.cancel("blink");
        makeConnection();
        StartCoroutine(Settings.instance.activateGame(0.3f));
        checkLightup();
    }

    /// <summary>
    /// Returns true when no block on the board belongs to a group large enough to tap. Cleared
    /// cells, walls and empties are skipped.
    /// </summary>
    public bool checkGameOver()
    {
        int total = 0;

        for (int x = 1; x < Settings.columns + 1; x++)
        {
            for (int y = 1; y < Settings.rows + 1; y++)
            {
                if (boardMatrix[x, y] == 0 || boardMatrix[x, y] == 70 || boardMatrix[x, y] == 80) continue;
                List<Vector2> coordinats = getConnectionMatrix(x, y);
                if (coordinats.Count >= Settings.minimumConnectionCount - 1)
                {
                    total++;
                }
            }
        }

        if (total == 0) return true;

        return false;
    }

    public void shakeBoard()
    {
        for (int x = 1; x < Settings.columns + 1; x++)
        {
            for (int y = 1; y < Settings.rows + 1; y++)
            {
                var blockObject = getBlockObject(x, y);
                if (blockObject == null) continue;
                // Gives each block a short 10-degree punch rotation (0.1 seconds, vibrato 7)
                // before the shuffle.
                blockObject.transform.DOPunchRotation(new Vector3(0, 0, 10), 0.1f, 7);
            }
        }
    }

    /// <summary>
    /// Shuffles every cell whose value is below 5, which includes cleared cells, among those same
    /// cells. Walls, empties and blocks of 5 or more stay put. The matrix is then rebuilt from the
    /// objects' new names.
    /// </summary>
    public IEnumerator shuffleBoard()
    {
        removeConnection();

        yield return new WaitForSeconds(0.1f);

        List<Vector2> shuffleList = new List<Vector2>();

        // A snapshot of the values is taken before anything moves, so each block's type is read
        // from its original cell.
        int[,] tempBoardMatrix = new int[10, 10];
        GameObject[,] tempBlockObjectHolder = new GameObject[10, 10];
        for (int x = 1; x < Settings.columns + 1; x++)
        {
            for (int y = 1; y < Settings.rows + 1; y++)
            {
                tempBoardMatrix[x, y] = boardMatrix[x, y];
                tempBlockObjectHolder[x, y] = blockObjectHolder[x, y];
                if (boardMatrix[x, y] < 5)
                {
                    shuffleList.Add(new Vector2(x, y));
                }
            }
        }

        List<Vector2> newList = new List<Vector2>(shuffleList);

        int count = newList.Count;

        // Builds a random permutation: target i, in the original order, receives a block drawn at
        // random from the remaining source cells. Each source is removed after use, so every
        // target receives exactly one block.
        for (var i = 0; i < count; i++)
        {
            var temp = shuffleList[Random.Range(0, shuffleList.Count)];
            shuffleList.Remove(temp);

            int x = (int)temp.x;
            int y = (int)temp.y;
            int x2 = (int)newList[i].x;
            int y2 = (int)newList[i].y;

            var blockObject = getBlockObject(x, y);
            if (blockObject != null)
            {
                blockObject.GetComponent<BlockManager>().type = tempBoardMatrix[x, y];
                blockObject.name = "block_" + x2 + y2;

                blockObject.transform.DOLocalMove(new Vector3(x2 * blockSize, y2 * blockSize, 0), 0.25f).SetEase(Ease.OutQuad);
            }


        }
        // boardFix runs only after all renames are done, when each cell name belongs to a single
        // object.
        boardFix();
        yield return new WaitForSeconds(0.25f);

        // When the shuffle still leaves no moves, the shuffle runs again, each time waiting for the
        // shuffle it starts.
        while (checkShuffle())
        {
            yield return StartCoroutine(shuffleBoard());
        }
        makeConnection();
    }

    /// <summary>
    /// Same test as checkGameOver: it returns true while no tappable group exists, which keeps
    /// shuffleBoard repeating.
    /// </summary>
    public bool checkShuffle()
    {
        var total = 0;

        for (int x = 1; x < Settings.columns + 1; x++)
        {
            for (int y = 1; y < Settings.rows + 1; y++)
            {
                if (boardMatrix[x, y] == 70 || boardMatrix[x, y] == 80 || boardMatrix[x, y] == 0) continue;
                List<Vector2> coordinats = getConnectionMatrix(x, y);
                if (coordinats.Count >= Settings.minimumConnectionCount - 1)
                {
                    total++;
                }
            }
        }
        if (total == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Rebuilds boardMatrix and blockObjectHolder by finding each "block_" + x + y object and
    /// reading its type. Cells without such an object keep their old values. The level's empties
    /// and walls are then written again so the layout overrides any block value.
    /// </summary>
    public void boardFix()
    {
        for (int x = 1; x < Settings.columns + 1; x++)
        {
            for (int y = 1; y < Settings.rows + 1; y++)
            {
                GameObject blockObject = GameObject.Find("block_" + x + y);
                if (blockObject == null) continue;
                BlockManager blockManager = blockObject.GetComponent<BlockManager>();
                if (blockManager == null) continue;
                boardMatrix[x, y] = blockManager.type;
                blockObjectHolder[x, y] = blockObject;
            }
        }

        foreach (int[] pos in MakeFifteenLevelsManager.activeLevel.empty)
        {
            boardMatrix[pos[0], pos[1]] = 80;
        }
        foreach (int[] pos in MakeFifteenLevelsManager.activeLevel.wall)
        {
            boardMatrix[pos[0], pos[1]] = 70;
        }
    }

    /// <summary>
    /// The goal flags must be cleared before setup, because checkGoalCompleted and checkLevelPassed
    /// only ever set them.
    /// </summary>
    public void setupScene()
    {
        goal1Passed = false;
        goal2Passed = false;
        goal3Passed = false;
        goal4Passed = false;
        goal5Passed = false;
        StartCoroutine(BoardSetup());
    }

    /// <summary>
    /// Passes the current Settings weights for numbers 1 to 8 to the randomizer, followed by four
    /// zero weights.
    /// </summary>
    public Dictionary<int, int> newBlockWeights()
    {
        Dictionary<int, int> tmp = WeightedRandomizer.weightCalculationMore(
        Settings.type1PercentageMakeFifteenGame,
        Settings.type2PercentageMakeFifteenGame,
        Settings.type3PercentageMakeFifteenGame,
        Settings.type4PercentageMakeFifteenGame,
        Settings.type5PercentageMakeFifteenGame,
        Settings.type6PercentageMakeFifteenGame,
        Settings.type7PercentageMakeFifteenGame,
        Settings.type8PercentageMakeFifteenGame,
        0, 0, 0, 0);

        return tmp;
    }

    public void PutNewBlocks()
    {
        // The weights are computed once per refill, so every cell filled in this pass uses the
        // same distribution.
        Dictionary<int, int> blockWeights = newBlockWeights();

        for (int x = 1; x < Settings.columns + 1; x++)
        {
            for (int y = 1; y < Settings.rows + 1; y++)
            {
                if (boardMatrix[x, y] == 0)
                {
                    int type = WeightedRandomizer.From(blockWeights).TakeOne();
                    // At most one cell per refill is forced to 5, because the marker is reset
                    // right after use.
                    if (moveCount == forceType5MoveCount)
                    {
                        type = 5;
                        forceType5MoveCount = -1;
                    }
                    if (type == 5)
                    {
                        createBlock(x, y, type, 50);
                    }
                    else
                        createBlock(x, y, type);
                }
            }
        }
    }

    /// <summary>
    /// For each block in a tappable group, sets a flag for each orthogonal neighbour holding the
    /// same value, checking bounds first. Blocks not in such a group have their connections
    /// removed.
    /// </summary>
    public void makeConnection()
    {
        for (int x = 1; x < Settings.columns + 1; x++)
        {
            for (int y = 1; y < Settings.rows + 1; y++)
            {
                if (boardMatrix[x, y] == 70 || boardMatrix[x, y] == 80 || boardMatrix[x, y] == 0) continue;

                List<Vector2> coordinats = getConnectionMatrix(x, y);
                if (coordinats.Count >= Settings.minimumConnectionCount - 1)
                {
                    bool up = false;
                    bool right = false;
                    bool down = false;
                    bool left = false;

                    if (y < Settings.rows && boardMatrix[x, y + 1] == boardMatrix[x, y]) up = true;
                    if (x < Settings.columns && boardMatrix[x + 1, y] == boardMatrix[x, y]) right = true;
                    if (y > 1 && boardMatrix[x, y - 1] == boardMatrix[x, y]) down = true;
                    if (x > 1 && boardMatrix[x - 1, y] == boardMatrix[x, y]) left = true;

                    var blockObject = getBlockObject(x, y);
                    if (blockObject != null)
                    {
                        blockObject.GetComponent<BlockManager>().makeConnection(up, right, down, left);
                    }
                }
                else
                {
                    var blockObject = getBlockObject(x, y);
                    if (blockObject != null)
                    {
                        blockObject.GetComponent<BlockManager>().removeConnection();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the type to the matrix and then instantiates the prefab named by the type. It starts
    /// two rows above the target cell and slides down over 0.25 seconds. A type of 0 becomes 1 or
    /// 2, because Random.Range with ints excludes the upper bound.
    /// </summary>
    public void createBlock(int x, int y, int type, int number = 1)
    {
        if (type == 0)
        {
            type = Random.Range(1, 3);
        }
        boardMatrix[x, y] = type;
        GameObject prefab = (GameObject)GetType().GetField("mblock" + type).GetValue(this);
        float xpos = x * blockSize;
        float ypos = y * blockSize;
        GameObject block = Instantiate(prefab, new Vector3(xpos, (blockSize * (y + 2)), 0), Quaternion.identity);

        block.name = "block_" + x + y;
        block.transform.position = new Vector3(xpos, (blockSize * (y + 2)), 0);
        // With worldPositionStays set to false, the coordinates set above become the local
        // position under boardHolder, which matches the local target of the tween.
        block.transform.SetParent(boardHolder, false);
        // Only values below 16 get a number shown, so wall (70) and empty (80) objects are left as
        // they are.
        if (type < 16)
            block.GetComponent<BlockManager>().setNumber(type, true);
        blockObjectHolder[x, y] = block;

        block.transform.DOLocalMove(new Vector3(xpos, ypos, 0), 0.25f).SetEase(Ease.Linear);
    }
}
