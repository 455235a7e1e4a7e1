/*
 * Runs the level-passed popup. If no rewarded video is ready at Awake, it hides the rewarded
 * next-level button and shrinks the white background to a height of 725. Its buttons forward to
 * LevelManager, and SetStar colours the stars earned.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPassedController : MonoBehaviour {
	// Use this for initialization

	public void Awake(){
		if(!AdSystem.instance.isRewardedVideoReady())
		{
			gameObject.transform.FindChild("nextLevelWithRewardedButton").gameObject.SetActive(false);
			gameObject.transform.FindChild("Background/White").GetComponent<RectTransform>().sizeDelta = new Vector2(gameObject.transform.FindChild("Background/White").GetComponent<RectTransform>().sizeDelta.x, 725);
		}
	}

	public void Start(){
		// On this popup the back button also retries the level.
		gameObject.GetComponent<Popup>().onBackButtonCallback += delegate {
			LevelManager.instance.retryLevelClicked();
		};
	}
	
	public void nextLevelClicked(){
		LevelManager.instance.nextLevelClicked();
	}
	
	public void nextLevelWithRewardedClicked(){
		Settings.instance.sendAnalyticsEvent("Level", "RewardedNextLevel", "clicked", 0);
		AdSystem.instance.ShowRewardedVideo(delegate {
			// Random.Range(7.51, 22.49) divided by 5 lies between about 1.5 and 4.5, and rounding
			// gives 2, 3 or 4. The bonus is therefore 10, 15 or 20 gold. Only the first callback
			// pays, but both advance to the next level.
			int bonusGold = Mathf.RoundToInt(Random.Range(7.51f, 22.49f) / 5) * 5;
			Settings.instance.showGiftOnlyStarPopup(bonusGold);
			GoldManager.increment(bonusGold);
			LevelManager.instance.nextLevelClicked();
		}, delegate {
			LevelManager.instance.nextLevelClicked();
		});
	}

	
	public void retryClicked(){
		LevelManager.instance.retryLevelClicked();
		Settings.instance.sendAnalyticsEvent("Mod"+LevelsManager.activeLevel.mod.ToString(), "Level"+LevelsManager.activeLevel.level.ToString(), "Restart",0);
	}

	public void SetStar(int star)
	{
		gameObject.transform.FindChild("Stars/star1").GetComponent<Image>().color=ThemeManager.theme.C5;
		gameObject.transform.FindChild("Stars/star2").GetComponent<Image>().color=ThemeManager.theme.C5;
		gameObject.transform.FindChild("Stars/star3").GetComponent<Image>().color=ThemeManager.theme.C5;
		// All three stars are reset first, so a star value of 2 colours only star1 and star2.
		for(int i = 1; i<=star; i++)
		{
			gameObject.transform.FindChild("Stars/star"+i.ToString()).gameObject.GetComponent<Image>().color=ThemeManager.theme.C6;
		}
	}
}
