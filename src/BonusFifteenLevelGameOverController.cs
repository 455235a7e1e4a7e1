/*
 * Handles the bonus level game-over popup: retry and the back button restart the level through
 * BonusFifteenLevelManager, while the video offer hides its panel and plays a rewarded ad.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusFifteenLevelGameOverController : MonoBehaviour {

    public void Start () {

        // The back button retries like retryClicked but sends no analytics event.
        GetComponent<Popup>().onBackButtonCallback += delegate {
            BonusFifteenLevelManager.instance.retryLevelClicked();
        };
	}

    public void retryClicked()
    {
        BonusFifteenLevelManager.instance.retryLevelClicked();
        Settings.instance.sendAnalyticsEvent("Levels", "BonusFifteenLevel_"+BonusFifteenLevelsManager.activeLevel.level.ToString(), "Restart", 0L);
    }

    public void videoYesClicked()
    {
        GameObject gameOverPopup = GameObject.Find("Canvas/BonusFifteenLevelGameOverPrefab(Clone)").gameObject;
        if (gameOverPopup != null)
        {
            gameOverPopup.transform.FindChild("videoAds").gameObject.SetActive(false);
        }
        AdSystem.instance.ShowRewardedVideo(rewardedDisplayed, rewardedClosed);
        Settings.instance.sendAnalyticsEvent("BonusFifteenLevel", "Rewarded", "clicked", 0L);

    }
    /// <summary>
    /// Runs as the ad's display callback, granting 15 gold and flagging videoAdClicked on the level
    /// manager.
    /// </summary>
    public void rewardedDisplayed()
    {
        BonusFifteenLevelManager.instance.videoAdClicked = true;
        GoldManager.increment(15);
    }

    public void rewardedClosed()
    {
        
    }

    public void videoNoClicked()
    {
        GameObject gameOverPopup = GameObject.Find("Canvas/BonusFifteenLevelGameOverPrefab(Clone)").gameObject;
        if (gameOverPopup != null)
        {
            gameOverPopup.transform.FindChild("videoAds").gameObject.SetActive(false);
        }
    }
}
