/*
 * Marks the current first-week day as claimed, at most once per day, and opens the reward popup.
 */
using UnityEngine;
using System;

public class DailyRewardCheck : MonoBehaviour
{
	public GameObject dailyRewardPopup;

	public static int dailyRewardDay = 0;

	public void Check() {
		DateTime firstSession = Helper.getFirstSession();
		// Elapsed days are truncated, plus one: 36 hours after the first session gives day 2.
		int day = (int)DateTime.Now.Subtract(firstSession).TotalDays + 1;

		if (day <= 7 && !PlayerPrefs.HasKey("DailyReward_day_" + day)) {
			PlayerPrefs.SetInt("DailyReward_day_" + day, 1);
			dailyRewardDay = day;
			
			GetComponent<PopupOpener>().OpenPrefab(dailyRewardPopup);
		}
	}
}
