/*
 * Runs the board for a merge-number bonus level on a 1-based grid held in boardMatrix, where 70
 * marks walls, 80 marks empty cells, 0 marks a vacant cell and other values are block types whose
 * prefabs come from the mblock fields. setupScene resets the five goal flags and starts
 * BoardSetup, which builds the grid and links neighbouring same-type blocks. A tap goes through
 * checkBoardClick: a large enough group is removed, the tapped block rises one type, FallBlocks
 * drops blocks into gaps, PutNewBlocks refills vacant cells, and the result is judged as success,
 * move-limit game over or reshuffle. Settings.isGameBusy is raised while a move or boost runs, and
 * ordinary taps are refused while it is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BonusFifteenLevelBoardManager : BoardManager {

    /// <summary>
    /// Sent with the success report in checkBoardClick; nothing in this class changes it.
    /// </summary>
    public int timeLeft;

    /// <summary>
    /// Block prefabs picked by createBlock, which reads the field named "mblock" plus the type
    /// number, so each field's suffix is the board value it renders; walls and empty cells use
    /// mblock70 and mblock80.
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
    /// Set once a goal slot is reached, either by checkGoalCompleted or, for a goal of 0, by
    /// checkLevelPassed; setupScene clears them before each board.
    /// </summary>
    private bool goal1Passed;

    private bool goal2Passed;

    private bool goal3Passed;

    private bool goal4Passed;

    private bool goal5Passed;

    /// <summary>
    /// When moveCount equals this value, PutNewBlocks forces one spawn to type 5 and resets it to
    /// -1; -1 keeps it off, since moveCount is reset to 0 and only counted upward here.
    /// </summary>
    private int forceType5MoveCount = -1;

    /// <summary>
    /// Rebuilds the board from scratch: old block objects are destroyed, fresh 9x9 arrays are made,
    /// fillMatrix fills values and applyBoardElements stamps walls and empty cells over them before
    /// any block is created, so those cells get the wall and empty prefabs.
    /// </summary>
    private IEnumerator BoardSetup()
    {
        foreach (Transform item in boardHolder)
        {
            Destroy(item.gameObject);
        }
        boardMatrix = new int[9,9];
        blockObjectHolder = new GameObject[9,9];
        fillMatrix();
        applyBoardElements();
        for (int xx = 1; xx < Settings.columns + 1; xx++)
        {
            for (int yy = 1; yy < Settings.rows + 1; yy++)
            {
                createBlock(xx,yy,boardMatrix[xx,yy]);
            }
        }
        yield return new WaitForSeconds(0.02f);
        makeConnection();
        // The move counter restarts at 0 for every new board, and the Thunderstorm price goes back
        // to 15 gold, undoing the doubling from earlier uses.
        moveCount = 0;
        checkLightup();
        BonusFifteenLevelManager.instance.boost.setBoostGold(BoostType.Thunderstorm,15);
        setMoveCountColor(Settings.gameColor1);

    }

    public void setMoveCountColor(Color32 color)
    {
        // Looks the move-count label up by its scene path on every call and tweens its colour over
        // half a second, so that exact hierarchy must exist.
        GameObject.Find("Canvas/CenterGroup/levelBar/moveGroup/moveCount").GetComponent<Text>().DOColor(color, 0.5f);
    }

    /// <summary>
    /// Stamps level data over the filled matrix: each empty entry becomes 80, then each wall entry
    /// becomes 70, so a coordinate listed in both ends up a wall. Each entry is an [x, y] pair.
    /// </summary>
    public void applyBoardElements()
    {

        foreach (int[] coordinat in BonusFifteenLevelsManager.activeLevel.empty)
        {
            boardMatrix[coordinat[0], coordinat[1]] = 80;
        }
        foreach (int[] coordinat2 in BonusFifteenLevelsManager.activeLevel.wall)
        {
            boardMatrix[coordinat2[0], coordinat2[1]] = 70;
        }
    }

    /// <summary>
    /// Returns the orthogonal neighbours that are walls (70). It reads x±1 and y±1 without bounds
    /// checks, so callers must pass an inner cell.
    /// </summary>
    public List<Vector2> checkWallBlocks(int x, int y)
    {
        List<Vector2> tempList = new List<Vector2>();

        if (boardMatrix[x, y + 1] == 70)
        { 
            tempList.Add(new Vector2(x, y + 1));
        }
        if (boardMatrix[x, y - 1] == 70)
        { 
            tempList.Add(new Vector2(x, y - 1));
        }
        if (boardMatrix[x + 1, y] == 70)
        { 
            tempList.Add(new Vector2(x + 1, y));
        }
        if (boardMatrix[x - 1, y] == 70)
        { 
            tempList.Add(new Vector2(x - 1, y));
        }

        return tempList;

    }

    /// <summary>
    /// Matches a newly made type against goal slots 1 to 5 in order and marks only the first
    /// unpassed slot holding that type, returning its number or 0. With goal1 = 4 and goal2 = 4,
    /// the first type-4 merge returns 1 and the next returns 2.
    /// </summary>
    public int checkGoalCompleted(int type)
    { 
        if (!goal1Passed)
        {
            if(BonusFifteenLevelsManager.activeLevel.goal1 == type)
            {
                goal1Passed = true;
                return 1;
            }
        }
        if (!goal2Passed)
        {
            if(BonusFifteenLevelsManager.activeLevel.goal2 == type)
            {
                goal2Passed = true;
                return 2;
            }
        }
        if (!goal3Passed)
        {
            if(BonusFifteenLevelsManager.activeLevel.goal3 == type)
            {
                goal3Passed = true;
                return 3;
            }
        }
        if (!goal4Passed)
        {
            if(BonusFifteenLevelsManager.activeLevel.goal4 == type)
            {
                goal4Passed = true;
                return 4;
            }
        }
        if (!goal5Passed)
        {
            if(BonusFifteenLevelsManager.activeLevel.goal5 == type)
            {
                goal5Passed = true;
                return 5;
            }
        }

        return 0;
    }

    /// <summary>
    /// Handles one tap on cell (x, y) as a coroutine; the waits between steps let each removal,
    /// fall and refill tween play before the next step reads the board.
    /// </summary>
    public IEnumerator checkBoardClick(int x, int y)
    {

        //check if selected block is empty
        if(boardMatrix[x,y] == 70 || boardMatrix[x,y] == 80)
        {
            SoundManager.instance.PlaySound("disableBlockSound");
            yield break;
        }
        //if boost is active
        if (Boost.activeBoost != BoostType.None)
        {
            // Boost taps are handled before the busy check, so a boost can be used even while
            // Settings.isGameBusy is set.
            boostClicked(x,y);
            yield break;
        }
        else
        {
            //check if there is any event going on
            if (Settings.isGameBusy)
            {
                SoundManager.instance.PlaySound("disableBlockSound");
                yield break;
            }
        }
        // The busy flag is raised before any board change; an early return after this point has to
        // lower it again, as the too-small-group branch does.
        Settings.isGameBusy = true;


        GameObject clickedBlockObject = getBlockObject(x,y);

        //get connection coordinates of selected block
        List<Vector2> coordinats = getConnectionMatrix(x,y);

        // A group counts when its list holds at least minimumConnectionCount - 1 coordinates; with
        // a minimum of 3, two listed coordinates are enough. Too-small groups cost no move.
        if (coordinats.Count < Settings.minimumConnectionCount-1)
        {
            //connections not connected enough together for deleting
            clickedBlockObject.GetComponent<AnimatedBlock>().Press();
            SoundManager.instance.PlaySound("disableBlockSound");
            Settings.isGameBusy = false;
            yield break;
        }

        SoundManager.instance.PlaySound("blockClickSound");


        //count move count
        moveCount++;

        //update move count on scren
        BonusFifteenLevelManager.instance.updateMoveCount();

        //block for check upper block type
        BlockManager blockManager = clickedBlockObject.GetComponent<BlockManager>();

        //assign sibling
        if(clickedBlockObject)
        {
            clickedBlockObject.transform.SetAsLastSibling();
        }
        

        //create upper type
        int nextType = blockManager.type+1;


        //check if goal passed
        int completedGoal = checkGoalCompleted(nextType);
        // The type being made is the tapped block's type plus one, so merging 3s makes a 4 and can
        // complete a goal of 4.
        if(completedGoal > 0)
        {
            //if there is goal completed. do goal reach animation                    
            BonusFifteenLevelManager.instance.blockReachAnimation(completedGoal);
        }

        //do score animation
        BonusFifteenLevelManager.instance.updateScore(scoreMap(blockManager.type));

        //remove old connection
        removeConnection(x,y);





        //set selected block new type with number
        blockManager.setNumber(nextType,false);


        // Score was taken from the old type before setNumber. DeleteBlocks also receives the
        // tapped cell, and its 0.25 s duration is matched by the wait that follows.
        DeleteBlocks(coordinats,x,y, 0.25f);
        yield return new WaitForSeconds(0.25f);


        //delete selected blocks horizontaly and vertically
        DestroyBlocks(coordinats);

        //fall blocks down
        FallBlocks();
        yield return new WaitForSeconds(0.05f);


        //put new blocks into board
        PutNewBlocks();
        yield return new WaitForSeconds(0.25f);

        //if block fell down, get new coordinat (invert clicked block)
        foreach (int[] oldAndNew in oldAndNewCoordinats)
        {
            // Each record is [oldX, oldY, newX, newY] from FallBlocks; a tapped block that dropped
            // from (2,5) to (2,3) moves x, y to (2,3), and with no matching record the tapped cell
            // stays as it was.
            if (oldAndNew[0] == x && oldAndNew[1] == y)
            {
                x = oldAndNew[2];
                y = oldAndNew[3];
                break;
            }
        }

        //update probabilities, sellecting new blocks
        updateProbability(nextType);

        //if block exist, transition to new block. otherwise, refill combine block from up side
        if(blockManager != null)
        {
            blockManager.makeFiftenTransTo(nextType);
        }
        // FallBlocks carried the old type down with the block, so this overwrites it with nextType
        // at the block's current cell.
        boardMatrix[x, y] = nextType;

        yield return new WaitForSeconds(0.3f);


        //make new connections
        makeConnection();

        // This first check only writes a log line; the branching below checks again.
        if (checkGameOver())
        {
            Debug.Log("Game Over");
        }
        else
        {
            Debug.Log("Not Game Over");
        }

        // Success is checked before the move limit, so reaching the last goal on the final allowed
        // move still counts as a pass. The shuffle branch runs only when neither applies.
        if(checkLevelPassed())
        {
            BonusFifteenLevelManager.instance.LevelSuccess();
            // The status string differs per outcome: "1" here with timeLeft, "0" on game over and
            // "2" on shuffle with the moves left.
            Api.instance.saveModLevelFail("BonusFifteenLevel","1",BonusFifteenLevelsManager.activeLevel.level,timeLeft.ToString(), null);
            Settings.instance.sendAnalyticsEvent("Levels", "BonusFifteenLevel_" + BonusFifteenLevelsManager.activeLevel.level.ToString(), "Success", 0L);

        }else if (checkMoveCountReached())
        {
            BonusFifteenLevelManager.instance.GameOver();
            Api.instance.saveModLevelFail("BonusFifteenLevel","0",BonusFifteenLevelsManager.activeLevel.level,null, null);
            Settings.instance.sendAnalyticsEvent("Levels", "BonusFifteenLevel_" + BonusFifteenLevelsManager.activeLevel.level.ToString(), "GameOver", 0L);

        }else if (checkGameOver()){
            //go to shuffle board
            shakeBoard();
            yield return new WaitForSeconds(0.1f);
            // Waits for the shuffle, so the board takes taps again only once it is playable.
            yield return StartCoroutine(shuffleBoard());

            // Moves left is moveLimit minus moveCount; with a limit of 20 after 12 moves it sends
            // "8".
            Api.instance.saveModLevelFail("BonusFifteenLevel","2",BonusFifteenLevelsManager.activeLevel.level,(BonusFifteenLevelsManager.activeLevel.moveLimit-moveCount).ToString(), null);

            Settings.instance.sendAnalyticsEvent("Levels", "BonusFifteenLevel_" + BonusFifteenLevelsManager.activeLevel.level.ToString(), "Shuffle", 0L);
        }
        //have to wait anim to deactivate
        StartCoroutine(Settings.instance.activateGame(0.2f));
    }


    /// <summary>
    /// A moveLimit of 0 or less means no limit, so this stays false. With a limit of 20 it turns
    /// true once moveCount reaches 20.
    /// </summary>
    public bool checkMoveCountReached()
    {
        bool reached = false;

        if (BonusFifteenLevelsManager.activeLevel.moveLimit > 0)
        {

            if (moveCount >= BonusFifteenLevelsManager.activeLevel.moveLimit)
            {
                reached = true;
            }
        }

        return reached;
    }

    /// <summary>
    /// Goal slots holding 0 are marked passed here, so a level with only goal1 set passes as soon
    /// as goal1 is reached. All five flags must be true.
    /// </summary>
    public bool checkLevelPassed()
    {
        if (BonusFifteenLevelsManager.activeLevel.goal1 == 0)
        {
            goal1Passed = true;
        }

        if (BonusFifteenLevelsManager.activeLevel.goal2 == 0) 
        {
            goal2Passed = true;
        }

        if (BonusFifteenLevelsManager.activeLevel.goal3 == 0)
        {
            goal3Passed = true;
        }

        if (BonusFifteenLevelsManager.activeLevel.goal4 == 0)
        {
            goal4Passed = true;
        }

        if (BonusFifteenLevelsManager.activeLevel.goal5 == 0)
        {
            goal5Passed = true;
        }


        if(goal1Passed && goal2Passed && goal3Passed && goal4Passed && goal5Passed)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Drops blocks down each column into vacant (0) cells and records each move; tempMatrix
    /// receives a copy of the board before any change.
    /// </summary>
    public override void FallBlocks()
    {


        oldAndNewCoordinats = new List<int[]>();


        for (int x = 1; x < Settings.columns + 1; x++)
        {
            for (int y = 1; y < Settings.rows + 1; y++)
            {
                tempMatrix[x,y] = boardMatrix[x,y];
            }
        }





        // Each column is walked bottom-up, so cells below y have already settled when y is
        // reached.
        for (int x = 1; x < Settings.columns+1; x++) {
            for (int y = 1; y < Settings.rows+1; y++) {

                //check if there is emtpy block
                if(boardMatrix[x,y] != 0)
                {
                    if(boardMatrix[x,y] != 70 && boardMatrix[x,y] != 80)
                    {

                        //empty block can go down check
                        int free_space = 1;
                        // free_space stops at the lowest 0 below y; cells holding walls, empty
                        // cells or blocks are passed over. With no 0 below, the loop ends at y and
                        // the gap is 0. Example: values 0, 70, 4 at y = 1, 2, 3 give free_space =
                        // 1 and gap 2, so the 4 lands at y = 1 beneath the wall.
                        for (; free_space < y; free_space++) {
                            if (boardMatrix[x, free_space] != 80 && boardMatrix[x, free_space] != 70)
                            { 

                                //if there is no empty allign it
                                if (boardMatrix[x, free_space] == 0) {
                                    break;
                                }
                            }
                        }

                        //calculate empty block is being to much down
                        int gap = y - free_space;

                        //if empty block can be fall down
                        if (gap > 0) {

                            // Value and object move down and the old cell becomes 0, which later
                            // cells in this column can then fall into.
                            boardMatrix[x, y - gap] = boardMatrix[x, y];
                            blockObjectHolder[x, y - gap] = blockObjectHolder[x, y];

                            boardMatrix[x, y] = 0;

                            GameObject tempBlock = getBlockObject(x,y);

                            //if block object not null, make fall block down
                            if(tempBlock != null)
                            {
                                // Names are "block_" followed by the column and row digits run
                                // together, e.g. column 3 row 1 gives block_31; boardFix finds
                                // blocks by this name.
                                getBlockObject(x, y).name = "block_" + x + (y - gap);
                                float newBlockPositionX = x * blockSize;
                            
                                // Only blocks with an object are recorded, and checkBoardClick
                                // uses these records to follow the tapped block.
                                oldAndNewCoordinats.Add( new int[] { x, y, x, y - gap } );
                            
                                tempBlock.transform.DOLocalMove(new Vector3(newBlockPositionX,((y - gap) * blockSize),0),0.2f).SetEase(Ease.Linear);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Points for removing a group, keyed by the group's type before the merge: tapping a group of
    /// 3s scores 20, and types above 7 or any unlisted type score 0.
    /// </summary>
    public int scoreMap(int type)
    {

        if(type == 1)
        {
            return 5;
        }

        if(type == 2)
        {
            return 10;
        }

        if(type == 3)
        {
            return 20;
        }

        if(type == 4)
        {
            return 30;
        }

        if(type == 5)
        {
            return 50;
        }

        if(type == 6)
        {
            return 100;
        }

        if(type == 7)
        {
            return 500;
        }


        return 0;
    }


    /// <summary>
    /// When a merge makes type 4 to 8, the spawn setting for the type one below is set to a fixed
    /// value, e.g. making a 6 sets type5PercentageBonusFifteenGame to 128; newBlockWeights reads
    /// these settings on the next refill. Other types leave the settings as they are.
    /// </summary>
    public void updateProbability(int type)
    {
        //mega boost

        if (type == 4)
        {
            Settings.type3PercentageBonusFifteenGame = 512;
        }

        if (type == 5)
        {
            Settings.type4PercentageBonusFifteenGame = 256;
        }

        if (type == 6)
        {
            Settings.type5PercentageBonusFifteenGame = 128;
        }

        if (type == 7)
        {
            Settings.type6PercentageBonusFifteenGame = 64;
        }

        if (type == 8)
        {
            Settings.type7PercentageBonusFifteenGame = 32;
        }
    }

    /// <summary>
    /// Only the Thunderstorm boost is acted on. Its price is read, spent and then doubled for the
    /// next use, so successive uses on a fresh board cost 15, 30, 60 gold. With too little gold a
    /// popup is shown and all boosts are switched off.
    /// </summary>
    public void boostClicked(int x, int y)
    {

        if (Boost.activeBoost == BoostType.Thunderstorm)
        {
            // A message flagged to close on the next move is hidden whatever the gold balance.
            if (BonusFifteenLevelManager.nextMoveHideMessage == true)
            {
                BonusFifteenLevelManager.instance.hideMessage();
                BonusFifteenLevelManager.nextMoveHideMessage = false;
            }
            if (GoldManager.count() >= BonusFifteenLevelManager.instance.boost.getBoostGold(BoostType.Thunderstorm))
            {
                GoldManager.spend(BonusFifteenLevelManager.instance.boost.getBoostGold(BoostType.Thunderstorm));
                BonusFifteenLevelManager.instance.updateGoldText();
                SoundManager.instance.PlaySound("magicSound");
                StartCoroutine(boostThunderstorm(x, y));
                int nextCount = BonusFifteenLevelManager.instance.boost.getBoostGold(BoostType.Thunderstorm) * 2;
                BonusFifteenLevelManager.instance.boost.setBoostGold(BoostType.Thunderstorm, nextCount);
                // The event value is the new, doubled price, not the amount just spent.
                Settings.instance.sendAnalyticsEvent("BonusFifteenLevel", "Boost", "Thunderstorm", nextCount);
            }
            else
            {
                Settings.instance.showInAppPopup(Lang.instance.getKey("boost_no_enough_gold"));
                BonusFifteenLevelManager.instance.boost.SetPassiveAll();
            }
        }
    }


    /// <summary>
    /// Removes the single tapped block, lets its column fall and refills it, then switches boosts
    /// off and counts the use as a move. moveCount rises only after PutNewBlocks, so a forced
    /// type-5 spawn sees the count from before this use.
    /// </summary>
    public IEnumerator boostThunderstorm(int x, int y)
    {
        Settings.isGameBusy = true;

        //create connections coordinat
        List<Vector2> coordinats = new List<Vector2>();
        coordinats.Add(new Vector2(x,y));


        //remove connection
        removeConnection(x,y);

        DeleteBlocks(coordinats,x,y, 0.25f);
        yield return new WaitForSeconds(0.25f);


        //delete selected blocks horizontaly and vertically
        DestroyBlocks(coordinats);

        //fall blocks down
        FallBlocks();
        yield return new WaitForSeconds(0.05f);


        //put new blocks into board
        PutNewBlocks();
        yield return new WaitForSeconds(0.25f);

        //make new connections
        makeConnection();

        BonusFifteenLevelManager.instance.boost.SetPassiveAll();


        moveCount++;

        StartCoroutine (Settings.instance.activateGame(0.25f));

    }

    public void thunderstormClicked()
    {
  
    }


    /// <summary>
    /// Writes each integer from from to to into the label, pausing time / (to - from + 1) seconds
    /// between steps so the count takes about time seconds: 0 to 9 over 1 s shows ten numbers 0.1 s
    /// apart. If to is below from nothing is written.
    /// </summary>
    public IEnumerator incrementText(Text text, int from, int to, float time)
    {


        for (int i = from; i <= to; i++)
        {
            text.text = "" + i;

            yield return new WaitForSeconds(time / (Mathf.CeilToInt(to-from) + 1));
        }
    }


    /// <summary>
    /// Lists the square of cells within spread of the centre, clamped to 1..columns and 1..rows.
    /// The centre is added first and again by the loop, so it appears twice; spread 1 at (1,1)
    /// gives (1,1) plus the four cells of the clamped 2x2 square.
    /// </summary>
    private List<Vector2> getSquareBonusMatrix(int xcoor, int ycoor, int spread)
    {
        List<Vector2> tempList = new List<Vector2>();
        tempList.Add(new Vector2(xcoor, ycoor));


        int xminus = xcoor - spread;
        int xplus = xcoor + spread;
        int yminus = ycoor - spread;
        int yplus = ycoor + spread;

        if (xminus < 1)
        {
            xminus = 1;
        }

        if (yminus < 1)
        {
            yminus = 1;
        }

        if(xplus > Settings.columns)
        {
            xplus = Settings.columns;
        }

        if (yplus > Settings.rows)
        {
            yplus = Settings.rows;
        }

        for (int i = xminus; i <= xplus; i++)
        {
            for (int j = yminus; j <= yplus; j++)
            {
                tempList.Add(new Vector2(i,j));                
            }
        }

        return tempList;

    }

    /// <summary>
    /// Returns the centre and its four orthogonal neighbours without clamping, so at an edge the
    /// list includes index 0 or one past the last column or row.
    /// </summary>
    private List<Vector2> getPlusBonusMatrix(int x, int y)
    {
        List<Vector2> tempList = new List<Vector2>()
        {
            new Vector2(x,y),
            new Vector2(x-1,y),
            new Vector2(x+1,y),
            new Vector2(x,y-1),
            new Vector2(x,y+1)
        };

        return tempList;
    }

    /// <summary>
    /// Clears the 3x3 square around (x, y): connections are removed, the centre block grows, its
    /// neighbours play their transition and are untagged, then the centre shrinks and is destroyed
    /// while the rest shrink and are destroyed, before the board falls and refills.
    /// </summary>
    public IEnumerator type4Bonus(int bonusCount, int x, int y)
    {
        Settings.isGameBusy = true;

        List<Vector2> coordinats = getSquareBonusMatrix(x,y,1);


        SoundManager.instance.PlaySound("magicSound");


        foreach(Vector2 pos in coordinats)
        {
            removeConnection((int)pos.x,(int)pos.y);
        }

        yield return new WaitForSeconds(0.1f);


        GameObject clickedObject = getBlockObject(x,y);
        if(clickedObject != null)
        {
            clickedObject.transform.DOScale(new Vector3(1.23f,1.23f,0),0.1f).SetEase(Ease.InQuad);


            foreach(Vector2 pos in coordinats)
            {
                GameObject tempBlockObject = getBlockObject((int)pos.x, (int)pos.y);
                if (tempBlockObject != null)
                {
                    // The centre is skipped here because it gets its own grow-and-shrink
                    // animation.
                    if(pos.x == x && pos.y == y)
                    {
                        continue;
                    }
                    tempBlockObject.GetComponent<BlockManager>().bonusFifteenTrans(0.2f);
                    tempBlockObject.tag = "Untagged";
                }
                boardMatrix[(int)pos.x, (int)pos.y] = 0;
            }

            yield return new WaitForSeconds(0.1f);

            // The centre object destroys itself when its 0.4 s shrink ends; the wait below matches
            // that length.
            clickedObject.transform.DOScale(new Vector3(0,0,0),0.4f).SetEase(Ease.InQuad).OnComplete(delegate() {
                Destroy(clickedObject);
            });
        }

        yield return new WaitForSeconds(0.4f);

        foreach(Vector2 pos in coordinats)
        {
            GameObject tempBlockObject = getBlockObject((int)pos.x, (int)pos.y);
            if (tempBlockObject != null)
            {

                tempBlockObject.transform.DOScale(new Vector3(0,0,0),0.3f);

            }
            // Zeroing again here covers the case where the centre had no object and the earlier
            // loop was skipped, so FallBlocks and PutNewBlocks treat the whole square as vacant.
            boardMatrix[(int)pos.x, (int)pos.y] = 0;
        }

        yield return new WaitForSeconds(0.3f);

        DestroyBlocks(coordinats);

        //fall blocks down

        FallBlocks();
        yield return new WaitForSeconds(0.05f);


        //put new blocks into board

        PutNewBlocks();

        yield return new WaitForSeconds(0.25f);

        //deactivate still winks
        LeanTween.cancel ("blink");

        //make new connections
        makeConnection();


        StartCoroutine (Settings.instance.activateGame(0.3f));

        checkLightup();

    }


    /// <summary>
    /// True when no block cell has a group big enough to tap; vacant, wall and empty cells are
    /// skipped.
    /// </summary>
    public bool checkGameOver()
    {
        int playableCellCount = 0;
        for (int i = 1; i < Settings.columns + 1; i++)
        {
            for (int j = 1; j < Settings.rows + 1; j++)
            {

                if(boardMatrix[i,j] == 0 || boardMatrix[i,j] == 70 || boardMatrix[i,j] == 80)
                {
                    continue;
                }
                List<Vector2> tempConnectionMatrix = getConnectionMatrix(i, j); 
                if (tempConnectionMatrix.Count >= Settings.minimumConnectionCount-1)
                {
                    playableCellCount++;
                }

            }
        }
        if (playableCellCount == 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    //when there is no left game, it gives game over. to animate 
    public void shakeBoard()
    {
        // Each block gets a 10 degree punch around z for 0.1 s; cells without an object are
        // skipped.
        for (int i = 1; i < Settings.columns + 1; i++)
        {
            for (int j = 1; j < Settings.rows + 1; j++)
            {
                GameObject tempBlock = getBlockObject(i,j);
                if(tempBlock == null)
                {
                    continue;
                }
                tempBlock.transform.DOPunchRotation(new Vector3(0, 0, 10),0.1f,7,1);
            }
        }
    }



    /// <summary>
    /// Rearranges the movable blocks at random, rebuilds the matrix from the objects' new names,
    /// and repeats until a tappable group exists.
    /// </summary>
    public IEnumerator shuffleBoard()
    {
        removeConnection();
        yield return new WaitForSeconds(0.1f);

        List<Vector2> shuffleList = new List<Vector2>();
        int [,] tempBoardMatrix = new int [10,10];
        GameObject[,] tempBlockObjectHolder = new GameObject[10,10];

        //fill lists and arrays inverse with current board
        for(int i = 1; i < Settings.columns+1; i++)
        {
            for(int j = 1; j < Settings.rows+1; j++)
            {
                tempBoardMatrix[i,j] = boardMatrix[i,j]; 
                tempBlockObjectHolder[i,j] = blockObjectHolder[i,j];
                // Only cells below 5 take part, vacant ones included; walls (70), empty cells (80)
                // and blocks of type 5 or higher stay where they are.
                if(boardMatrix[i,j] < 5)
                {
                    shuffleList.Add(new Vector2(i,j));
                }
            }
        }

        List<Vector2> newList = new List<Vector2>(shuffleList);

        int count = newList.Count;
        // Each pass draws a random remaining source cell and sends its block to the i-th target,
        // so sources and targets form a random permutation of the same cells. Objects are renamed
        // to their target cell at once while positions tween over 0.25 s.
        for(int i = 0; i < count; i++)
        {
            Vector2 item = shuffleList[Random.Range(0,shuffleList.Count)];
            shuffleList.Remove(item);
            //variables

            int xF = (int)item.x;
            int yF = (int)item.y;

            int xNew = (int)newList[i].x;
            int yNew = (int)newList[i].y;


            GameObject tempBlockObject = getBlockObject(xF,yF);

            if(tempBlockObject != null)
            {
                // The type comes from the snapshot taken before any move, so it belongs to the
                // block being moved.
                tempBlockObject.GetComponent<BlockManager>().type = tempBoardMatrix[xF,yF];
                tempBlockObject.name = "block_" + xNew + yNew;

                tempBlockObject.transform.DOLocalMove(new Vector3(xNew * blockSize,yNew * blockSize,0),0.25f).SetEase(Ease.OutQuad);
            }
        }

        // boardFix reads blocks by name, not by position, so it can rebuild the matrix before the
        // move tweens finish.
        boardFix();
        yield return new WaitForSeconds(0.25f);


        // Shuffles again until a tappable group exists, each time waiting for the shuffle it starts.
        while (checkShuffle())
        {
            yield return StartCoroutine(shuffleBoard());
        }

        makeConnection();
    }

    /// <summary>
    /// Same test as checkGameOver: true when no block cell has a tappable group, which is the
    /// condition for shuffling again.
    /// </summary>
    public bool checkShuffle()
    {
        int playableCellCount = 0;
        for (int i = 1; i < Settings.columns + 1; i++)
        {
            for (int j = 1; j < Settings.rows + 1; j++)
            {
                if(boardMatrix[i,j] == 70 || boardMatrix[i,j] == 80 || boardMatrix[i,j] == 0)
                {
                    continue;
                }
                List<Vector2> tempConnectionMatrix = getConnectionMatrix(i, j); 
                if (tempConnectionMatrix.Count >= Settings.minimumConnectionCount-1)
                {
                    playableCellCount++;
                }

            }
        }
        if (playableCellCount == 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Rebuilds boardMatrix and blockObjectHolder from scene objects named
    /// block_&lt;column&gt;&lt;row&gt;, taking each type from its BlockManager; cells whose name
    /// finds nothing keep their old values. Walls and empty cells are then stamped again so they
    /// override any block read there.
    /// </summary>
    public void boardFix()
    {
        for(int i = 1; i < Settings.columns+1; i++)
        {
            for(int j = 1; j < Settings.rows+1; j++)
            {
                GameObject tempObject = GameObject.Find("block_"+i+j);

                if(tempObject == null)
                {
                    continue;
                }

                BlockManager tempBlock = tempObject.GetComponent<BlockManager>();

                if(tempBlock == null)
                {
                    continue;
                }

                boardMatrix[i,j] = tempBlock.type;
                blockObjectHolder[i,j] = tempObject;
            }
        }


        foreach (int[] coordinat in BonusFifteenLevelsManager.activeLevel.empty)
        {
            boardMatrix[coordinat[0], coordinat[1]] = 80;
        }
        foreach (int[] coordinat2 in BonusFifteenLevelsManager.activeLevel.wall)
        {
            boardMatrix[coordinat2[0], coordinat2[1]] = 70;
        }
    }


    /// <summary>
    /// Goal flags are cleared first because checkGoalCompleted and checkLevelPassed read them
    /// during the new board.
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
    /// Builds spawn weights from the eight bonus-level percentage settings followed by four zeros;
    /// updateProbability changes some of these settings during play.
    /// </summary>
    public Dictionary<int, int> newBlockWeights()
    {
        Dictionary<int, int> weights = WeightedRandomizer.weightCalculationMore(
            Settings.type1PercentageBonusFifteenGame,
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

        return weights;

    }

    /// <summary>
    /// Fills every vacant cell with a weighted random type. When moveCount equals
    /// forceType5MoveCount, one spawn is forced to type 5 and the trigger resets to -1, which
    /// disables it. Type 5 blocks are created with number 50.
    /// </summary>
    public void PutNewBlocks()
    {
        // Weights are built once per refill, so every vacant cell in this pass draws from the same
        // table.
        Dictionary<int, int> tempWeight = newBlockWeights();

        for (int i = 1; i < Settings.columns+1; i++) {
            for (int j = 1; j < Settings.rows+1; j++) {

                if (boardMatrix [i, j] == 0)
                {
                    int rand = WeightedRandomizer.From(tempWeight).TakeOne();
                    if(moveCount == forceType5MoveCount)
                    {
                        rand = 5;
                        forceType5MoveCount = -1;
                    }
                    if(rand == 5)
                    {
                        createBlock(i,j,rand,50);
                    }else{
                        createBlock(i,j,rand,1);
                    }
                }

            }
        }

    }

    /// <summary>
    /// For each block whose group is large enough to tap, tells its BlockManager which orthogonal
    /// neighbours share its type so they are drawn as linked; blocks in too-small groups have their
    /// links removed. Vacant, wall and empty cells are skipped and their objects left unchanged.
    /// </summary>
    public void makeConnection()
    {
        for (int i = 1; i < Settings.columns+1; i++) {
            for (int j = 1; j < Settings.rows+1; j++) {

                //70 wall 80 empty
                if(boardMatrix[i,j] == 70 || boardMatrix[i,j] == 80 || boardMatrix[i,j] == 0)
                {
                    continue;
                }

                List<Vector2> tempConnectionMatrix = getConnectionMatrix(i, j); 
                if (tempConnectionMatrix.Count >= Settings.minimumConnectionCount-1)
                {
                    bool upValue = false;
                    bool rightValue = false;
                    bool downValue = false;
                    bool leftValue = false;

                    // Bounds checks keep neighbour reads inside 1..rows and 1..columns; at column
                    // 1 there is no left neighbour to compare.
                    if (j < Settings.rows) {
                        if (boardMatrix [i, j + 1] == boardMatrix [i, j]) {
                            upValue = true;
                        }
                    }

                    if (i < Settings.columns) {
                        if (boardMatrix [i + 1, j] == boardMatrix [i, j]) {
                            rightValue = true;
                        }
                    }

                    if (j > 1) {
                        if (boardMatrix [i, j - 1] == boardMatrix [i, j]) {
                            downValue = true;
                        }
                    }

                    if (i > 1) {
                        if (boardMatrix [i - 1, j] == boardMatrix [i, j]) {
                            leftValue = true;
                        }
                    }

                    GameObject tempObject = getBlockObject(i,j);
                    if(tempObject != null)
                    {
                        tempObject.GetComponent<BlockManager>().makeConnection(upValue, rightValue, downValue, leftValue);
                    }

                }else{
                    GameObject tempObject = getBlockObject(i,j);
                    if(tempObject != null)
                    {                
                        tempObject.GetComponent<BlockManager>().removeConnection();
                    }
                }


            }
        }


    }


    /// <summary>
    /// Writes the type to the matrix and spawns its prefab two rows above the target, then slides
    /// it into place over 0.25 s. Type 0 becomes 1 or 2 at random, since Random.Range with ints
    /// excludes its upper bound.
    /// </summary>
    public void createBlock(int x, int y, int type, int number = 1)
    {

        if(type == 0)
        {
            type = Random.Range(1,3); 
        }

        boardMatrix[x,y] = type;

        // The prefab comes from the field named "mblock" plus the type, so the type must have a
        // matching field: 1 to 12, 70 or 80.
        GameObject block = (GameObject)GetType().GetField("mblock"+type.ToString()).GetValue(this);

        float newBlockPositionX = x * blockSize;
        float newBlockPositionY = y * blockSize;

        // For cell (3, 2) the block starts at y = 4 * blockSize and moves down to 2 * blockSize.
        GameObject newBlock = Instantiate(block, new Vector3(newBlockPositionX, blockSize * (y+2), 0), Quaternion.identity);

        newBlock.name = "block_"+x+y;
        newBlock.transform.position = new Vector3(newBlockPositionX, blockSize * (y+2), 0);
        // With worldPositionStays false, the coordinates set above become the local position under
        // boardHolder, matching the local target of the move.
        newBlock.transform.SetParent(boardHolder,false);

        // Walls and empty cells (70, 80) get no number.
        if (type <= 15)
        {
            newBlock.GetComponent<BlockManager>().setNumber(type, true);
        }


        blockObjectHolder[x,y] = newBlock;

        newBlock.transform.DOLocalMove(new Vector3(newBlockPositionX, newBlockPositionY,0),0.25f).SetEase(Ease.Linear);
    }

}
