/*
 * Drives the popup shown when a level of this mode ends, and sends each button press on it to
 * MakeFifteenLevelManager.instance. On wake, if no rewarded video is ready, it hides the rewarded
 * next-level button and shortens the white background. The back button retries the level, and both
 * rewarded paths move on to the next level once the video's callbacks run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MakeFifteenLevelGameOverController : MonoBehaviour 
{
	public MakeFifteenLevelGameOverController()
	{
	}

	public void Awake()
	{
		if(!AdSystem.instance.isRewardedVideoReady())
		{
			gameObject.transform.FindChild ("nextLevelWithRewardedButton").gameObject.SetActive(false);
			// Keeps the current width and sets the height to 725.
			gameObject.transform.FindChild ("Background/White").GetComponent<RectTransform>().sizeDelta = new Vector2(gameObject.transform.FindChild ("Background/White").GetComponent<RectTransform>().sizeDelta.x, 725f);
		}
	}

	public void Start ()
	{
		// The back button counts as a retry, the same as retryClicked without its analytics event.
		GetComponent<Popup>().onBackButtonCallback += delegate {
			MakeFifteenLevelManager.instance.retryLevelClicked();
		};
	}

	public void nextLevelClicked()
	{
		MakeFifteenLevelManager.instance.nextLevelClicked();
	}

	public void nextLevelWithRewardedClicked()
	{
		Settings.instance.sendAnalyticsEvent("MakeFifteenLevel", "RewardedNextLevel", "clicked", 0);
		AdSystem.instance.ShowRewardedVideo(delegate {
			// Range 7.51–22.49 divided by 5 gives 1.502–4.498, which rounds to 2, 3 or 4, so the
			// reward is 10, 15 or 20; for example 12.3 / 5 = 2.46 → 2 → 10.
			int increment = 5 * Mathf.RoundToInt(UnityEngine.Random.Range(7.51f, 22.49f) / 5);
			Settings.instance.showGiftOnlyStarPopup(increment);
			GoldManager.increment(increment);
			MakeFifteenLevelManager.instance.nextLevelClicked();
		}, delegate {
            MakeFifteenLevelManager.instance.nextLevelClicked();
        });
	}

	public void retryClicked()
	{
		MakeFifteenLevelManager.instance.retryLevelClicked();
		var level = MakeFifteenLevelsManager.activeLevel.level;
		Settings.instance.sendAnalyticsEvent("Levels", "MakeFifteenLevel_"+level, "Restart", 0);
	}

	public void SetStar(int star)
	{
		// All three stars are reset to C5 first, so a lower count than before still clears them;
		// stars 1 through star are then set to C6, and 0 leaves all three in C5.
		gameObject.transform.FindChild ("Stars/star1").GetComponent<Image>().color = ThemeManager.theme.C5;
		gameObject.transform.FindChild ("Stars/star2").GetComponent<Image>().color = ThemeManager.theme.C5;
		gameObject.transform.FindChild ("Stars/star3").GetComponent<Image>().color = ThemeManager.theme.C5;
		for (int i=1; i<=star; i++) {
			gameObject.transform.FindChild ("Stars/star" + i).gameObject.GetComponent<Image>().color = ThemeManager.theme.C6;
		}
	}

	public void videoYesClicked()
	{
		// Looks up the spawned popup clone by its scene path to hide its video offer.
		GameObject gameOverPopup = GameObject.Find("Canvas/MakeFifteenLevelGameOverPrefab(Clone)").gameObject;
		if (gameOverPopup != null) 
		{
			gameOverPopup.transform.FindChild ("videoAds").gameObject.SetActive (false);
		}
		AdSystem.instance.ShowRewardedVideo(rewardedDisplayed, rewardedClosed);
		Settings.instance.sendAnalyticsEvent("MakeFifteenLevel", "Rewarded", "clicked", 0);
	}

	public void rewardedDisplayed(){
		// Sets the manager's videoAdClicked flag and grants a flat 15 gold.
		MakeFifteenLevelManager.instance.videoAdClicked = true;
		GoldManager.increment(15);
	}

	public void rewardedClosed()
	{	
	}


	public void videoNoClicked()
	{
		GameObject gameOverPopup = GameObject.Find ("Canvas/MakeFifteenLevelGameOverPrefab(Clone)").gameObject;
		if (gameOverPopup != null) 
		{
			gameOverPopup.transform.FindChild ("videoAds").gameObject.SetActive (false);
		}
	}
}
