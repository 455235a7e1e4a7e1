/*
 * Sets up the level-select screen for this mode and keeps its saved progress. Awake applies the
 * theme, shows or hides the lock overlay and writes the best-score text. Start creates one block
 * for each entry in the static levels dictionary and stores it under the same key. After a short
 * delay, the InitLevels coroutine pages to the next level and fills in the blocks. Progress is
 * kept in PlayerPrefs as a finished-level number plus one star value per level. The static fields,
 * such as activeLevel, are shared with other scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MakeFifteenLevelsManager : MonoBehaviour
{
	void Awake()
	{
		ThemeManager.instance.ApplyActiveTheme ();

		levelsObject = new Dictionary<int, GameObject> ();
		levelContent = GameObject.Find ("Canvas/CenterGroup/Mask/Scroll/Content").gameObject;

		// PlayerPrefs.GetInt returns 0 for a missing key, so the lock overlay also shows when the
		// count has never been saved.
		if (PlayerPrefs.GetInt ("Game.makeFifteenGameCount") == 0) {
			lockedGroup.transform.FindChild ("Text").GetComponent<Text> ().text = Lang.instance.getKey ("unlock_level_mode");
			lockedGroup.SetActive (true);
		} else {
			lockedGroup.SetActive (false);
		}

		GameObject.Find ("Canvas/PlayModeGroup/textGroup/bestText").GetComponent<Text> ().text = Lang.instance.getKey ("best") + " : " + PlayerPrefs.GetInt ("Game.bestScoreMakeFifteen").ToString ();
	}

	void Start ()
	{
		AdSystem.instance.hideBanner();
		foreach (KeyValuePair<int, MakeFifteenLevel> entry in MakeFifteenLevelsManager.levels) {
			int key = entry.Key;
			GameObject newLevel = UnityEngine.Object.Instantiate (levelsBlock, new Vector3 (0, 0, 0), Quaternion.identity);
			newLevel.name = "level_" + key.ToString ();
			newLevel.transform.SetParent (levelContent.transform, false);
			levelsObject.Add (key, newLevel);
		}
		StartCoroutine (InitLevels ());

		/* fill levels bar */
		float percent = ((getFinishedLevel () / (float)levels.Count) * 100.0f);
		if (percent >= 100) {
			percent = 100.0f;
		}
		GameObject.Find ("Canvas/TopGroup/levels_head").GetComponent<Text> ().text = string.Format (Lang.instance.getKey ("level_percentage"), percent.ToString ("f0"));
		// The fill bar's x scale is tweened to a value from 0 to 1 over 0.6 seconds.
		GameObject.Find ("Canvas/TopGroup/levelsBar/Bar/fillBackground").transform.DOScaleX (percent / 100, 0.6f);

        /* setGold */
        GameObject.Find("Canvas/CenterGroup/goldText").GetComponent<Text>().text = GoldManager.count().ToString();

		GameObject.Find ("Canvas/CenterGroup/Mask/Scroll").GetComponent<ScrollSnapRect> ().SetTotal (MakeFifteenLevelsManager.levels.Count);
	}

	public void gotoPage(int page)
	{
		GameObject.Find ("Canvas/CenterGroup/Mask/Scroll").GetComponent<ScrollSnapRect> ().setPage (page);
	}

	public IEnumerator InitLevels ()
	{
		yield return new WaitForSeconds (0.2f);
		int reachedLevel = getFinishedLevel () + 1;
		// Pages count from 0, one a level: the next unfinished level's page is shown, e.g. 4
		// finished levels gives reachedLevel 5 and page 4, or the last page once every level is
		// finished.
		gotoPage (Mathf.Min (reachedLevel, levels.Count) - 1);
		// Each level up to the last finished one shows its saved stars. The ContainsKey check
		// skips any number that has no block.
		for (int i = 1; i <= (reachedLevel-1); i++) {
			if (levelsObject.ContainsKey (i)) {
				int star = getFinishedLevelStar (i);
				levelsObject [i].GetComponent<MakeFifteenLevelBlockController> ().setNumberAndStar (i, star);
			}
		}
		// Once every level is finished, reachedLevel is past the last key, so no block is marked
		// as current.
		if(levelsObject.ContainsKey (reachedLevel)){
			levelsObject [reachedLevel].GetComponent<MakeFifteenLevelBlockController> ().setCurrentLevel (reachedLevel);
		}
	}
	public static int selectedLevelMode = 0;
	public static string selectedLevelModeGroup = null;
	public static Dictionary<int,MakeFifteenLevel> levels = new Dictionary<int, MakeFifteenLevel> ();
	public static MakeFifteenLevel activeLevel = null;

	public static int getFinishedLevel ()
	{
		return PlayerPrefs.GetInt ("MakeFifteenLevel.finishedLevel");
	}

	public static void setFinishedLevel (int level)
	{
		PlayerPrefs.SetInt ("MakeFifteenLevel.finishedLevel", level);

	}

	public static void setFinishedLevelStar (int level, int star)
	{
		// Each level has its own key, for example level 3 uses
		// "MakeFifteenLevel.finishedLevelStar3". An unsaved level reads back as 0 stars.
		PlayerPrefs.SetInt ("MakeFifteenLevel.finishedLevelStar" + level, star);
	}

	public static int getFinishedLevelStar (int level)
	{
		return PlayerPrefs.GetInt ("MakeFifteenLevel.finishedLevelStar" + level);
	}

	public static int getAllLevelsPercentage ()
	{
		int total = getLevelCount ();
		int finished = getFinishedLevel (); 
		// The percentage is rounded down, for example 5 finished out of 20 gives 25.
		return (int)Mathf.Floor (((finished * 1.0f) / total) * 100);
	}

	GameObject levelContent;
	public GameObject levelsBlock;
	Dictionary<int,GameObject> levelsObject;
	public GameObject lockedGroup;
	public void PlayEndlessMode ()
	{
		Transition.LoadLevel ("MakeFifteen", 1.0f, ThemeManager.theme.A1);
	}
	public void BackButton ()
	{
		Transition.LoadLevel ("Mods", 1.0f, ThemeManager.theme.A1);
	}




	public static int getLevelCount ()
	{
		return levels.Count;
	}

	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for a level number that is not loaded.
	/// </summary>
	public static MakeFifteenLevel getLevel (int level)
	{
		return levels [level];
	}
}
