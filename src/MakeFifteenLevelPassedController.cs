/*
 * Runs the popup shown after a level of this mode is passed. When no rewarded video is ready,
 * Awake hides the rewarded button and shortens the panel. The button handlers and the popup's back
 * button hand control to MakeFifteenLevelManager's next-level or retry actions. SetStar colours
 * the three star images to show the stars earned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MakeFifteenLevelPassedController : MonoBehaviour
{
    public void Awake()
    {
        if (!AdSystem.instance.isRewardedVideoReady())
        {
            gameObject.transform.FindChild("nextLevelWithRewardedButton").gameObject.SetActive(false);
            // The panel's height becomes 725 and its width stays the same, so the panel shrinks to
            // fit without the hidden button.
            gameObject.transform.FindChild("Background/White").GetComponent<RectTransform>().sizeDelta = new Vector2(gameObject.transform.FindChild("Background/White").GetComponent<RectTransform>().sizeDelta.x, 725f);
        }
    }
    
	// Use this for initialization
	public void Start ()
	{
	    // Pressing back on this popup retries the level instead of just closing the popup.
	    GetComponent<Popup>().onBackButtonCallback += () => {
            MakeFifteenLevelManager.instance.retryLevelClicked();
        };
	}

	public void nextLevelClicked()
	{
		MakeFifteenLevelManager.instance.nextLevelClicked ();
	}

    public void nextLevelWithRewardedClicked()
    {
        Settings.instance.sendAnalyticsEvent("MakeFifteenLevel", "RewardedNextLevel", "clicked", 0L);
        AdSystem.instance.ShowRewardedVideo(() => {
            // This gives 10, 15 or 20 gold. The range divided by 5 is about 1.50 to 4.50, which
            // rounds to 2, 3 or 4. For example, a roll of 12.6 gives 2.52, which rounds to 3, for
            // 15 gold.
            int gold = 5 * Mathf.RoundToInt(UnityEngine.Random.Range(7.51f, 22.49f) / 5f);
            Settings.instance.showGiftOnlyStarPopup(gold);
            GoldManager.increment(gold);
            MakeFifteenLevelManager.instance.nextLevelClicked();
        }, () => {
            MakeFifteenLevelManager.instance.nextLevelClicked();
        });
    }

	public void retryClicked()
	{
		MakeFifteenLevelManager.instance.retryLevelClicked ();
		// The level number for analytics is read from MakeFifteenLevelsManager.activeLevel, so it
		// must already be set.
		Settings.instance.sendAnalyticsEvent("Levels", "MakeFifteenLevel_" + MakeFifteenLevelsManager.activeLevel.level, "Restart", 0L);
	}

	public void SetStar(int star)
	{
		gameObject.transform.FindChild ("Stars/star1").GetComponent<Image> ().color = ThemeManager.theme.C5;
		gameObject.transform.FindChild ("Stars/star2").GetComponent<Image> ().color = ThemeManager.theme.C5;
		gameObject.transform.FindChild ("Stars/star3").GetComponent<Image> ().color = ThemeManager.theme.C5;
		// All stars are first reset to C5, then stars 1 to star are set to C6. With star 2, star1
		// and star2 use C6 and star3 stays C5. With star 0, all three stay C5.
		for (int i = 1; i <= star; i++) {
			gameObject.transform.FindChild ("Stars/star" + i).gameObject.GetComponent<Image> ().color = ThemeManager.theme.C6;
		}
	}
}
