/*
 * Daily reward popup for a seven-day track. Awake hides every "given" marker. Start localizes the
 * texts if a language has loaded, then ShowDailyReward credits the gold for the day that
 * DailyRewardCheck chose. Half a second later, each day is shown as given or waiting according to
 * its PlayerPrefs flag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DailyReward : MonoBehaviour
{
	/// <summary>
	/// getDayObject maps days 1 to 7 onto these fields.
	/// </summary>
	public GameObject	day1,
		day2,
		day3,
		day4,
		day5,
		day6,
		day7;


	public void Awake() {
		getDayObject(1).transform.FindChild("given").gameObject.SetActive(false);
		getDayObject(2).transform.FindChild("given").gameObject.SetActive(false);
		getDayObject(3).transform.FindChild("given").gameObject.SetActive(false);
		getDayObject(4).transform.FindChild("given").gameObject.SetActive(false);
		getDayObject(5).transform.FindChild("given").gameObject.SetActive(false);
		getDayObject(6).transform.FindChild("given").gameObject.SetActive(false);
		getDayObject(7).transform.FindChild("given").gameObject.SetActive(false);
	}

	public void Start() {
		// Texts are replaced only when lang_loaded is 1. Otherwise the prefab's own texts stay.
		if (PlayerPrefs.GetInt("lang_loaded") == 1) {
			gameObject.transform.FindChild("HeadText").GetComponent<Text>().text = Lang.instance.getKey ("daily_reward_head");
			gameObject.transform.FindChild("line1").GetComponent<Text>().text = Lang.instance.getKey ("daily_reward_line1");
			gameObject.transform.FindChild("line2").GetComponent<Text>().text = Lang.instance.getKey ("daily_reward_line2");

			gameObject.transform.FindChild("Days/day1/waiting/dayText").GetComponent<Text>().text = string.Format(Lang.instance.getKey ("day_n"), 1);
			gameObject.transform.FindChild("Days/day1/given/dayText").GetComponent<Text>().text = string.Format(Lang.instance.getKey ("day_n"), 1);
			gameObject.transform.FindChild("Days/day2/waiting/dayText").GetComponent<Text>().text = string.Format(Lang.instance.getKey ("day_n"), 2);
			gameObject.transform.FindChild("Days/day2/given/dayText").GetComponent<Text>().text = string.Format(Lang.instance.getKey ("day_n"), 2);
			gameObject.transform.FindChild("Days/day3/waiting/dayText").GetComponent<Text>().text = string.Format(Lang.instance.getKey ("day_n"), 3);
			gameObject.transform.FindChild("Days/day3/given/dayText").GetComponent<Text>().text = string.Format(Lang.instance.getKey ("day_n"), 3);
			// Day 4 shows the special_day label instead of a number, matching its larger reward of
			// 80.
			gameObject.transform.FindChild("Days/day4/waiting/dayText").GetComponent<Text>().text = Lang.instance.getKey ("special_day");
			gameObject.transform.FindChild("Days/day4/given/dayText").GetComponent<Text>().text = Lang.instance.getKey ("special_day");
			gameObject.transform.FindChild("Days/day5/waiting/dayText").GetComponent<Text>().text = string.Format(Lang.instance.getKey ("day_n"), 5);
			gameObject.transform.FindChild("Days/day5/given/dayText").GetComponent<Text>().text = string.Format(Lang.instance.getKey ("day_n"), 5);
			gameObject.transform.FindChild("Days/day6/waiting/dayText").GetComponent<Text>().text = string.Format(Lang.instance.getKey ("day_n"), 6);
			gameObject.transform.FindChild("Days/day6/given/dayText").GetComponent<Text>().text = string.Format(Lang.instance.getKey ("day_n"), 6);
			gameObject.transform.FindChild("Days/day7/waiting/dayText").GetComponent<Text>().text = string.Format(Lang.instance.getKey ("day_n"), 7);
			gameObject.transform.FindChild("Days/day7/given/dayText").GetComponent<Text>().text = string.Format(Lang.instance.getKey ("day_n"), 7);

			gameObject.transform.FindChild("closeButton/Text").GetComponent<Text>().text = Lang.instance.getKey ("okay");
		}
		// DailyRewardCheck.Check sets this before opening the popup. If it is still 0,
		// getDayReward gives 0 gold, but the day markers are still shown.
		ShowDailyReward(DailyRewardCheck.dailyRewardDay);
	}
	
	public void ShowDailyReward(int day) {
		StartCoroutine(loadDays());
		int goldAmount = getDayReward(day);
		// Gold is credited every time this method runs. The once-per-day limit comes only from the
		// flag that DailyRewardCheck writes.
		GoldManager.increment(goldAmount);

		// The gold label is refreshed only when the Canvas carries a HomeScene component.
		if (GameObject.Find("Canvas").GetComponent<HomeScene>() != null) {
			GameObject.Find("Canvas").GetComponent<HomeScene>().updateGoldText();
		}
	}

	IEnumerator loadDays () {
		yield return new WaitForSeconds(0.5f);
		for (int i = 1; i <= 7; i++) {
			// A flag of 1 means given. A missing key reads as 0 and the day shows as waiting.
			setDayGiven(i, PlayerPrefs.GetInt("DailyReward_day_" + i) == 1);
		}
	}

	private void setDayGiven (int day, bool isGiven) {
		// The sound plays once for each given day in the same loop, so on day 3 it starts three
		// times at once.
		if (isGiven == true) {
			SoundManager.instance.PlaySound("magicSound");
		}
		
		if (isGiven) {
			getDayObject(day).transform.FindChild("given").gameObject.SetActive(true);
			getDayObject(day).transform.FindChild("waiting").gameObject.SetActive(false);
		} else {
			getDayObject(day).transform.FindChild("waiting").gameObject.SetActive(true);
			getDayObject(day).transform.FindChild("given").gameObject.SetActive(false);
		}
	}

	public GameObject getDayObject (int day) {
		if (day == 1) {
			return day1;
		} else if (day == 2) {
			return day2;
		} else if (day == 3) {
			return day3;
		} else if (day == 4) {
			return day4;
		} else if (day == 5) {
			return day5;
		} else if (day == 6) {
			return day6;
		} else if (day == 7) {
			return day7;
		}
		// A day outside 1 to 7 falls back to day1.
		return day1;
	}

	public int getDayReward(int day) {
		// The rewards are 10, 20, 30, 80, 50, 60 and 70, for a total of 320 gold over the week.
		if(day == 1) {
			return 10;
		} else if(day == 2) {
			return 20;
		} else if(day == 3) {
			return 30;
		} else if(day == 4) {
			return 80;
		} else if(day == 5) {
			return 50;
		} else if(day == 6) {
			return 60;
		} else if(day == 7) {
			return 70;
		} else {
			return 0;
		}
	}
}
