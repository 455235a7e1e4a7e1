/*
 * Offers a rewarded video after a fifteen-mode game over. The popup animates the gold on offer and
 * starts the video on Yes. When the video is watched it swaps to an OK button and counts the gold
 * up to double. Every exit path closes the popup and sets the shared
 * MakeFifteenManager.rewardedWatched flag before calling ShowGameOverPopup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class MakeFifteenRewardedVideoPopup : MonoBehaviour
{
    public Image filledImage;
    public Text infoText;
    public GameObject buttonsYesNo;
    public GameObject buttonsOkey;
    public Text goldText;

    void Start()
    {
		// Cleared on open so that a flag left from an earlier popup does not make the back button
		// act as OK.
		MakeFifteenManager.rewardedWatched = false;

        StartCoroutine (startAnimation());

        infoText.text = string.Format(Lang.instance.getKey("gameover_endless_rewarded_star_text"), MakeFifteenManager.instance.calculateGold());
        buttonsYesNo.SetActive (true);
        buttonsOkey.SetActive (false);

        // The back button is treated like pressing OK once the video was watched, and like No before.
        GetComponent<Popup>().onBackButtonCallback += () => {
        	if (MakeFifteenManager.rewardedWatched) clickedOkey(); else clickedNo();
        };
    }


    public IEnumerator startAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        // Fills the bar only halfway here; completeFilledImage takes it to full once the video is
        // watched.
        filledImage.DOFillAmount(0.5f, 1f);
        StartCoroutine(Settings.instance.incrementText(goldText, 0, MakeFifteenManager.instance.calculateGold(), 1));
    }



    //REWARDED VIDEO REKLAMI
	public void rewardedDisplayed() {
		MakeFifteenManager.rewardedWatched = true;
        
		completeFilledImage();
		infoText.text = Lang.instance.getKey("thank_you");
		buttonsYesNo.SetActive (false);
		buttonsOkey.SetActive (true);		
		// Stops the count-up from Start if it still runs, and counts up from the offered gold to
		// twice its value.
		StopAllCoroutines ();
		int offered = MakeFifteenManager.instance.calculateGold();
		StartCoroutine(Settings.instance.incrementText(goldText, offered, offered * 2, 1));
	}

	/// <summary>
	/// Ends the same way as clickedNo: the popup closes and the flag is cleared before the
	/// game-over popup opens.
	/// </summary>
	public void rewardedClosed() {
		GetComponent<Popup>().Close();
		MakeFifteenManager.rewardedWatched = false;
		MakeFifteenManager.instance.ShowGameOverPopup();
	}

    //LoadingBar'ı FULL hale getirme işlemi :)
    public void completeFilledImage()
    {
        filledImage.DOFillAmount(1f, 1f);
    }

	public void clickedYes() {
		// The two callbacks passed here drive the rest of the flow: rewardedDisplayed on reward,
		// rewardedClosed on close.
		AdSystem.instance.ShowRewardedVideo (new RewardedCallback (rewardedDisplayed), new RewardedCloseCallback (rewardedClosed));
		Settings.instance.sendAnalyticsEvent("MakeFifteen", "Rewarded", "clicked", 0);
	}

	public void clickedNo() {
        GetComponent<Popup>().Close();
		MakeFifteenManager.rewardedWatched = false;
		MakeFifteenManager.instance.ShowGameOverPopup();
	}

	public void clickedOkey() {
		GetComponent<Popup>().Close();
		MakeFifteenManager.rewardedWatched = true;
		MakeFifteenManager.instance.ShowGameOverPopup();
	}
}
