/*
 * Shows the level-select grid for the selected mode and group, and keeps level progress in
 * PlayerPrefs. The static fields carry the selection and the level table between scenes. Awake
 * finds the scroll content and tints the camera. Start adds one block per level, then fills the
 * percentage text, progress bar, gold count and page total. InitLevels then scrolls to the current
 * level and marks the blocks. The static helpers build PlayerPrefs keys from the mode, group and
 * level number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelsManager : MonoBehaviour
{
	/// <summary>
	/// Mode number chosen on the mode screen; getModColor maps 1 to 4 to theme colours, and
	/// BackButton sends mode 4 to Mod4Groups and any other mode to Mod1Groups.
	/// </summary>
	public static int selectedLevelMode = 0;
	public static string selectedLevelModeGroup = null;
	public static bool isTimeMod = false;
	public static bool isSpinMode = false;
	public static bool is2ConnectionMode = false;
	public static bool isDailyMode = false;

	/// <summary>
	/// Keyed by mode, then group letter (the totals below read E, M, H and I), then level number;
	/// Start and getModLevelCount index it directly, so the selected entries must exist before they
	/// run.
	/// </summary>
	public static Dictionary<int, Dictionary<string, Dictionary<int, Level>>> levels = new Dictionary<int, Dictionary<string, Dictionary<int, Level>>>();
	public static Level activeLevel = null;

	private GameObject levelContent;
	public GameObject levelsBlock;

	/// <summary>
	/// Block objects by level number, so InitLevels can reach the block for a given level.
	/// </summary>
	private Dictionary<int, GameObject> levelsObject;

	/// <summary>
	/// Modes outside 1 to 4 get a default Color32.
	/// </summary>
	public static Color32 getModColor(int mod)
	{
		Color32 color = new Color32();

		if (mod == 1)
		{
			color = ThemeManager.theme.F1;
		}
		else if (mod == 2)
		{
			color = ThemeManager.theme.F2;
		}
		else if (mod == 3)
		{
			color = ThemeManager.theme.F3;
		}
		else if (mod == 4)
		{
			color = ThemeManager.theme.F4;
		}

		return color;
	}

	void Awake()
	{
		ThemeManager.instance.ApplyActiveTheme();
		levelsObject = new Dictionary<int, GameObject>();
		levelContent = GameObject.Find("Canvas/CenterGroup/Mask/Scroll/Content").gameObject;
		GameObject.Find("MainCamera").GetComponent<Camera>().backgroundColor = Color.Lerp(LevelsManager.getModColor(selectedLevelMode), ThemeManager.theme.A1, 0.4f);
	}
	// Use this for initialization
	void Start()
	{
		AdSystem.instance.hideBanner();

		foreach (KeyValuePair<int, Level> iter in levels[selectedLevelMode][selectedLevelModeGroup])
		{
			int levelKey = iter.Key;
			GameObject blockGameObject = Instantiate(levelsBlock, new Vector3(0, 0, 0), Quaternion.identity);
			blockGameObject.name = "level_" + levelKey.ToString();
			blockGameObject.transform.SetParent(levelContent.transform, false);
			levelsObject.Add(levelKey, blockGameObject);
		}

		StartCoroutine(InitLevels());


		// Share of the group finished, e.g. 7 of 20 gives 35; the clamp below keeps the text and
		// bar at 100 when the stored count exceeds the group size.
		float levelPercentage = ((float)getFinishedLevel(selectedLevelMode, selectedLevelModeGroup) / (float)levels[selectedLevelMode][selectedLevelModeGroup].Count) * 100;


		if (levelPercentage >= 100)
		{
			levelPercentage = 100;
		}
		GameObject.Find("Canvas/TopGroup/levels_head").GetComponent<Text>().text = string.Format(Lang.instance.getKey("level_percentage"), levelPercentage.ToString("f0"));
		GameObject.Find("Canvas/TopGroup/levelsBar/Bar/fillBackground").transform.DOScaleX(levelPercentage / 100, 0.6f);
		GameObject.Find("Canvas/CenterGroup/goldText").GetComponent<Text>().text = GoldManager.count().ToString();
		GameObject.Find("Canvas/CenterGroup/Mask/Scroll").GetComponent<ScrollSnapRect>().SetTotal(levels[selectedLevelMode][selectedLevelModeGroup].Count);
	}


	public void gotoPage(int page)
	{
		GameObject.Find("Canvas/CenterGroup/Mask/Scroll").GetComponent<ScrollSnapRect>().setPage(page);
	}

	public IEnumerator InitLevels()
	{

		yield return new WaitForSeconds(0.2f);
		int reachedLevel = LevelsManager.getFinishedLevel(LevelsManager.selectedLevelMode, LevelsManager.selectedLevelModeGroup) + 1;

		// The current level's page, counted from 0; the last page once every level is finished.
		gotoPage(Mathf.Min(reachedLevel, levels[selectedLevelMode][selectedLevelModeGroup].Count) - 1);

		// With 3 of 10 levels finished, reachedLevel is 4: blocks 1 to 3 show their stars and
		// block 4 is marked current; with all 10 finished, reachedLevel is 11, no block has that
		// key and none is marked current.
		for (var i = 1; i <= (reachedLevel - 1); i++)
		{
			if (levelsObject.ContainsKey(i))
			{

				int star = getFinishedLevelStar(LevelsManager.selectedLevelMode, LevelsManager.selectedLevelModeGroup, i);
				levelsObject[i].GetComponent<LevelsBlockController>().setNumberAndStar(i, star);
			}
		}
		if (levelsObject.ContainsKey(reachedLevel))
		{
			levelsObject[reachedLevel].GetComponent<LevelsBlockController>().setCurrentLevel(reachedLevel);
		}
	}



	public static int getFinishedLevel_forFix(int mod)
	{
		return PlayerPrefs.GetInt("Level.finishedLevel_mod" + mod);
	}
	public static int getFinishedLevel(int mod, string group)
	{
		return PlayerPrefs.GetInt("Level.finishedLevel_mod" + mod + "_" + group);
	}

	public static int getFinishedLevel(int mod)
	{
		if (mod == 1)
		{
			return getFinishedLevel(1, "E") + getFinishedLevel(1, "M") + getFinishedLevel(1, "H") + getFinishedLevel(1, "I") + getFinishedLevel(2,"E") + getFinishedLevel(3, "E");
		}
		else
		{
			return getFinishedLevel(mod, "E") + getFinishedLevel(mod, "M") + getFinishedLevel(mod, "H") + getFinishedLevel(mod, "I");
		}
	}

	public static void setFinishedLevel(int mod, string group, int level)
	{
		PlayerPrefs.SetInt("Level.finishedLevel_mod" + mod + "_" + group, level);
	}

	public static void setFinishedLevelStar(int mod, string group,int level, int star)
	{
		PlayerPrefs.SetInt("Level.finishedLevel_mod" + mod + "_" + group + "_" + level, star);
	}

	public static int getFinishedLevelStar(int mod, string group, int level)
	{
		return PlayerPrefs.GetInt("Level.finishedLevel_mod" + mod + "_" + group + "_" + level);
	}

	/// <summary>
	/// Only a stored 1 counts as active; an unset key reads 0.
	/// </summary>
	public static bool isModActive(int mod)
	{
		return (PlayerPrefs.GetInt("Level.mod" + mod) == 1) ? true : false;
	}

	public static void setModActive(int mod)
	{
		PlayerPrefs.SetInt("Level.mod" + mod, 1);
	}

	public static int getAllLevelsPercentage()
	{
		int totalLevelCount = getModLevelCount(1) + getModLevelCount(4);
		int finishedLevelCount = getFinishedLevel(1) + getFinishedLevel(4);
		// Covers modes 1 and 4 only, with mode 1 including its share of modes 2 and 3, and floors
		// the result, so 33 of 200 gives 16.
		return Mathf.FloorToInt(((float)finishedLevelCount / (float)totalLevelCount) * 100);
	}


	public void BackButton()
	{

		if (LevelsManager.selectedLevelMode == 4)
		{
			Transition.LoadLevel("Mod4Groups", 1, ThemeManager.theme.A1);
		}
		else
		{
			Transition.LoadLevel("Mod1Groups", 1, ThemeManager.theme.A1);
		}
	}

	public static int getModLevelCount(int mod)
	{
		if (mod == 1)
		{
			return levels[1]["E"].Count + levels[1]["M"].Count + levels[1]["H"].Count + levels[1]["I"].Count + levels[2]["E"].Count + levels[3]["E"].Count;
		}
		else
		{
			return levels[mod]["E"].Count + levels[mod]["M"].Count + levels[mod]["H"].Count + levels[mod]["I"].Count;
		}
	}

	public static void setDailyLevelPassed()
	{
		// Stores "Day" plus Helper.daysLeft(); isDailyLevelPassed compares against the same
		// expression, so it is true only while daysLeft returns the value it had here.
		PlayerPrefs.SetString("DailyLevelPassedDay", "Day" + Helper.daysLeft());
	}

	public static void setDailyLevelPlayed()
	{
		PlayerPrefs.SetString("DailyLevelPlayedDay", "Day" + Helper.daysLeft());
	}

	public static bool isDailyLevelPassed()
	{
		return (PlayerPrefs.GetString("DailyLevelPassedDay") == "Day" + Helper.daysLeft()) ? true : false;
	}

	public static bool isDailyLevelPlayed()
	{
		return (PlayerPrefs.GetString("DailyLevelPlayedDay") == "Day" + Helper.daysLeft()) ? true : false;
	}
}
