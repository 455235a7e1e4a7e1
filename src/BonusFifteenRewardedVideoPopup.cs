/*
 * Offers, after a game ends, a rewarded video that takes the shown gold from the earned amount to
 * twice that. `Start` fills a bar halfway and counts gold up from 0. A watched video fills the bar
 * and counts on to double. Every exit closes the popup and calls `ShowGameOverPopup`, with the
 * static `rewardedWatched` saying whether the video was seen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BonusFifteenRewardedVideoPopup : MonoBehaviour
{
	public Image filledImage;
	public Text infoText;
	public GameObject buttonsYesNo;
	public GameObject buttonsOkey;
	public Text goldText;

	void Start()
	{
		// Reset on each opening so a previous game's watch does not carry over.
		BonusFifteenManager.rewardedWatched = false;

		StartCoroutine (startAnimation ());

		// The gold earned is formatted into the localised offer text.
		infoText.text = string.Format(Lang.instance.getKey ("gameover_endless_rewarded_star_text"), BonusFifteenManager.instance.calculateGold ());

		buttonsYesNo.SetActive (true);
		buttonsOkey.SetActive (false);

		// The back button is treated like pressing OK once the video was watched, and like No before.
		GetComponent<Popup>().onBackButtonCallback += delegate {
			if (BonusFifteenManager.rewardedWatched) clickedOkey(); else clickedNo();
		};
	}

	public IEnumerator startAnimation() {
		yield return new WaitForSeconds (0.5f);
		// After a 0.5 s delay, the bar tweens to half over 1 s, and full marks a watched video.
		filledImage.DOFillAmount (0.5f, 1f);

		StartCoroutine (Settings.instance.incrementText (goldText, 0, BonusFifteenManager.instance.calculateGold (), 1));
	}

	/**
	 * Button listeners
	 * */
	public void rewardedDisplayed() {

		// Set before the OK button appears, so the back-button handler now takes the OK path.
		BonusFifteenManager.rewardedWatched = true;

		completeFilledImage ();
		infoText.text = Lang.instance.getKey ("thank_you");

		buttonsYesNo.SetActive (false);
		buttonsOkey.SetActive (true);

		// Stops the count-up from Start if it still runs, and counts up from the offered gold to
		// twice its value.
		StopAllCoroutines ();
		int offered = BonusFifteenManager.instance.calculateGold ();
		StartCoroutine (Settings.instance.incrementText (goldText, offered, offered * 2, 1));
	}

	public void rewardedClosed() {

		GetComponent<Popup>().Close();
		// A video closed without reward counts as not watched.
		BonusFifteenManager.rewardedWatched = false;

		BonusFifteenManager.instance.ShowGameOverPopup ();
	}

	public void completeFilledImage() {
		filledImage.DOFillAmount (1f, 1f);
	}

	public void clickedYes() {

		AdSystem.instance.ShowRewardedVideo(rewardedDisplayed, rewardedClosed);

		Settings.instance.sendAnalyticsEvent ("BonusFifteen", "Rewarded", "clicked", 0);
	}

	public void clickedNo() {

		GetComponent<Popup>().Close();
		BonusFifteenManager.rewardedWatched = false;

		BonusFifteenManager.instance.ShowGameOverPopup ();
	}

	public void clickedOkey() {

		GetComponent<Popup>().Close();
		// Set again here so the game-over popup sees the watch even if the flag was changed in
		// between.
		BonusFifteenManager.rewardedWatched = true;

		BonusFifteenManager.instance.ShowGameOverPopup ();
	}
}
