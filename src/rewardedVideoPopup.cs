using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class rewardedVideoPopup : MonoBehaviour {

	public Image filledImage;
	public Text infoText;

	public GameObject buttonsYesNo,buttonsOkey;
	public Text goldText;


	void Start(){
		// Cleared on open. Every exit path below sets it again before ShowGameOverPopup.
		EndlessManager.rewardedWatched = false;
		StartCoroutine (startAnimation());

		//set text
		infoText.text = string.Format(Lang.instance.getKey("gameover_endless_rewarded_star_text"), EndlessManager.instance.calculateGold());

		//activate yes/no buttons
		buttonsYesNo.SetActive(true);
		buttonsOkey.SetActive(false);

		//set back button function
		GetComponent<Popup>().onBackButtonCallback += () => {
			// The back button counts as declining the offer, or as the close button once the reward is earned.
			if (EndlessManager.rewardedWatched) clickedOkey(); else clickedNo();
		};
	}

	public IEnumerator startAnimation(){
		yield return new WaitForSeconds (0.5f);
		// Fills to half while the gold counts up. completeFilledImage fills the rest once the ad
		// pays out.
		filledImage.DOFillAmount (0.5f, 1);
		StartCoroutine (Settings.instance.incrementText (goldText, 0,EndlessManager.instance.calculateGold(), 1));
	}

	public void rewardedDisplayed () {
		EndlessManager.rewardedWatched = true;
		completeFilledImage ();

		infoText.text = Lang.instance.getKey("thank_you");

		//activate close button
		buttonsYesNo.SetActive(false);
		buttonsOkey.SetActive(true);

		// Stops the count-up from Start if it still runs, and doubles the offered gold. For example,
		// 40 counts up to 80 over one second.
		StopAllCoroutines ();
		int offered = EndlessManager.instance.calculateGold();
		StartCoroutine (Settings.instance.incrementText (goldText, offered, offered * 2, 1));
	}

	public void rewardedClosed () {
		GetComponent<Popup>().Close ();

		EndlessManager.rewardedWatched = false;
		EndlessManager.instance.ShowGameOverPopup ();
	}

	public void completeFilledImage(){
		filledImage.DOFillAmount (1f, 1);
	}

	public void clickedYes(){
		AdSystem.instance.ShowRewardedVideo (rewardedDisplayed,rewardedClosed);

		Settings.instance.sendAnalyticsEvent ("Classic", "Rewarded", "clicked");
	}

	public void clickedNo(){
		GetComponent<Popup>().Close ();

		EndlessManager.rewardedWatched = false;

		EndlessManager.instance.ShowGameOverPopup ();
	}

	public void clickedOkey(){
		GetComponent<Popup>().Close ();
		EndlessManager.rewardedWatched = true;
		EndlessManager.instance.ShowGameOverPopup ();
	}

}
