/*
 * Runs the buttons of the level game-over popup. The back button and retry both restart the level
 * through LevelManager. Both video buttons hide the popup's "videoAds" panel, and "yes" also
 * requests a rewarded video whose display callback flags the ad and adds 15 gold.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelGameOverController : MonoBehaviour {
	public void Start(){
		// On this popup the back button works as retry, so leaving a lost level restarts it
		// instead of going back.
		gameObject.GetComponent<Popup>().onBackButtonCallback += delegate {
			LevelManager.instance.retryLevelClicked();
		};
	}
	
	public void retryClicked(){
		LevelManager.instance.retryLevelClicked();
		Settings.instance.sendAnalyticsEvent("Mod"+LevelsManager.activeLevel.mod.ToString(), "Level"+LevelsManager.activeLevel.level.ToString(), "Restart",0);
	}

	public void videoYesClicked(){
		GameObject gameOverPopup = GameObject.Find("Canvas/LevelGameOverPrefab(Clone)").gameObject;
		if (gameOverPopup != null)
		{
			gameOverPopup.transform.FindChild("videoAds").gameObject.SetActive(false); 	
		}
		AdSystem.instance.ShowRewardedVideo(rewardedDisplayed, rewardedClosed);
        Settings.instance.sendAnalyticsEvent("Level", "Rewarded", "clicked", 0);
    }

	public void rewardedDisplayed()
	{
		LevelManager.instance.videoAdClicked = true;
		GoldManager.increment(15);
	}
	
	public void rewardedClosed()
	{
        
    }

	public void videoNoClicked(){
		GameObject gameOverPopup = GameObject.Find("Canvas/LevelGameOverPrefab(Clone)").gameObject;
		if (gameOverPopup != null)
		{
			gameOverPopup.transform.FindChild("videoAds").gameObject.SetActive(false); 	
		}
    }
}
