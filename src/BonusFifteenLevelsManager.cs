/*
 * Drives the level-select screen of the bonus fifteen level mode. Awake themes the scene, shows a
 * lock overlay while the saved bonus fifteen game count is zero and fills the best-score label.
 * Start builds one block per entry of the static levels dictionary, fills the progress header,
 * bar, gold label and scroll page count, and starts InitLevels, which gives finished levels their
 * stars and marks the next level as current. Progress is kept in PlayerPrefs through the static
 * finished-level and star accessors.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;


public class BonusFifteenLevelsManager : MonoBehaviour{
	public static int selectedLevelMode=0;
	public static string selectedLevelModeGroup=null;

	private GameObject levelContent;
	public GameObject levelsBlock;
	private  Dictionary<int,GameObject> levelsObject;
	public GameObject lockedGroup;

	/// <summary>
	/// Keyed by level number. Start makes one block for each key present when it runs, so this must
	/// be filled before the scene starts, and the same keys index levelsObject.
	/// </summary>
	public static Dictionary<int,BonusFifteenLevel> levels= new Dictionary<int, BonusFifteenLevel>();
	public static BonusFifteenLevel activeLevel=null;

	void Awake () {
		ThemeManager.instance.ApplyActiveTheme();
		levelsObject= new Dictionary<int,GameObject>();
		levelContent=GameObject.Find("Canvas/CenterGroup/Mask/Scroll/Content").gameObject;
		lockedGroup.transform.FindChild("Text").GetComponent<Text>().text=Lang.instance.getKey("unlock_level_mode");
		// PlayerPrefs.GetInt returns 0 for a key that was never set, so the mode stays locked
		// until a non-zero count has been stored.
		if(PlayerPrefs.GetInt("Game.bonusFifteenGameCount")==0){
			lockedGroup.transform.FindChild("Text").GetComponent<Text>().text=Lang.instance.getKey("unlock_level_mode");
			lockedGroup.SetActive(true);
		}else{
			lockedGroup.SetActive(false);
		}
		GameObject.Find("Canvas/PlayModeGroup/textGroup/bestText").GetComponent<Text>().text = Lang.instance.getKey("best") + " : " + PlayerPrefs.GetInt("Game.bestScoreBonusFifteen").ToString();

	}
	void Start(){
		AdSystem.instance.hideBanner();
		 foreach(KeyValuePair<int,BonusFifteenLevel> entry in levels){
	        int levelno=entry.Key;

			GameObject levelBlock= Instantiate(levelsBlock, new Vector3(0,0,0), Quaternion.identity);
			levelBlock.name="level_"+levelno;
			levelBlock.transform.SetParent(levelContent.transform,false);
			levelsObject.Add(levelno,levelBlock);
	    }
	    StartCoroutine(InitLevels());

	    // Share of finished levels as a percentage, capped at 100. For example, 3 finished of 15
	    // gives 20, shown as "20" by the f0 format, and the bar scales to 0.2 over 0.6 seconds.
	    float percent= getFinishedLevel()*1.0f/(levels.Count)*100;
	    if(percent>=100){
	    	percent=100;
	    }
		GameObject.Find("Canvas/TopGroup/levels_head").GetComponent<Text>().text = string.Format(Lang.instance.getKey("level_percentage"),percent.ToString("f0"));
		GameObject.Find("Canvas/TopGroup/levelsBar/Bar/fillBackground").transform.DOScaleX(percent/100,0.6f);
		GameObject.Find("Canvas/CenterGroup/goldText").GetComponent<Text>().text=GoldManager.count().ToString();
	    GameObject.Find("Canvas/CenterGroup/Mask/Scroll").GetComponent<ScrollSnapRect>().SetTotal(levels.Count);
	    
	}
	public  void gotoPage(int page){
		 GameObject.Find("Canvas/CenterGroup/Mask/Scroll").GetComponent<ScrollSnapRect>().setPage(page);
	}

	
	public IEnumerator InitLevels(){
		// The coroutine first runs up to this wait and hands back to Start, so the paging and
		// marking below happen after Start has set the scroll total.
		yield return new WaitForSeconds(0.2f);
		// The level to play next is one past the last finished level; with 5 finished, level 6 is
		// current and levels 1 to 5 get stars. Pages count from 0, one a level: the current level's
		// page is shown, or the last page once every level is finished.
		int reachedLevel=getFinishedLevel()+1;
		gotoPage(Mathf.Min(reachedLevel, levels.Count) - 1);
		
		// Only level numbers that have a block get a star; getFinishedLevelStar gives 0 for a
		// level whose stars were never saved.
		for (int i=1 ; i<=reachedLevel-1; i++) {
			if(levelsObject.ContainsKey(i)){
				int star=getFinishedLevelStar(i);
				levelsObject[i].GetComponent<BonusFifteenLevelBlockController>().setNumberAndStar(i,star);
			}
		}

		if(levelsObject.ContainsKey(reachedLevel)){
			levelsObject[reachedLevel].GetComponent<BonusFifteenLevelBlockController>().setCurrentLevel(reachedLevel);
		}
	}


	public static int getFinishedLevel(){
		// Progress is a single highest level number, so InitLevels treats every level from 1 up to
		// it as finished.
		return PlayerPrefs.GetInt("BonusFifteenLevel.finishedLevel");
		
	}
	public static void setFinishedLevel(int level){
		PlayerPrefs.SetInt("BonusFifteenLevel.finishedLevel",level);
	}
	public static void setFinishedLevelStar(int level,int star){
		// One key per level, made by appending the level number to the prefix.
		PlayerPrefs.SetInt("BonusFifteenLevel.finishedLevelStar"+level,star);
	}
	public static int getFinishedLevelStar(int level){
		return PlayerPrefs.GetInt("BonusFifteenLevel.finishedLevelStar"+level);
	}
	
	public static int getAllLevelsPercentage(){
		int levelCount  		= getLevelCount();
		int finishedLevelCount  = getFinishedLevel();

		// Rounded down, so 7 of 15 gives 46.67 and returns 46. Unlike the header in Start, this
		// value is not capped at 100.
		return  Mathf.FloorToInt((float)finishedLevelCount/(float)levelCount*100);
	}

	public void PlayEndlessMode(){
		Transition.LoadLevel("BonusFifteen", 1.0f, ThemeManager.theme.A1); 
	}

	public void BackButton(){
		Transition.LoadLevel("Mods", 1.0f, ThemeManager.theme.A1); 
	}

	public static int getLevelCount(){
		return levels.Count;
	}

	public static BonusFifteenLevel getLevel(int level){
		// Throws KeyNotFoundException when the level number has no entry.
		return levels[level];
	}
}
