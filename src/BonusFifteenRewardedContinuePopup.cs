/*
 * Offers to continue a lost bonus-fifteen game, either through the star button or through a
 * rewarded video, while a bar shrinks to zero and then cancels the offer. `Awake` chooses a one-
 * or two-button layout and keeps its number in `popupType`, which is appended to every analytics
 * event sent from here. Every outcome ends in `ContinueGame` or `ContinueCanceled` on the manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BonusFifteenRewardedContinuePopup : MonoBehaviour
{
	public Text StarText;
	public GameObject loadingBar;
	int countDownSecond;
	public Text countDownText;
	bool continueClicked;
	private float time = 5f;
	private string popupType = "0";

	void Awake()
	{
		continueClicked = false;
		// The two-button layout is set first and replaced below when the video choice is not
		// offered.
		set2Button ();

		// The video button is hidden if this game was already offered a continue, if the
		// thunderstorm boost's gold is 30 or more, or if no rewarded video is ready.
		if (BonusFifteenManager.isGameContinued || BonusFifteenManager.instance.boost.getBoostGold (BoostType.Thunderstorm) >= 30 || !AdSystem.instance.isRewardedVideoReady ()) {
			set1Button ();
			Settings.instance.sendAnalyticsEvent ("BonusFifteen", "ContinuePopup1", null ,0);
			popupType="1" ;
		} else {
			Settings.instance.sendAnalyticsEvent ("BonusFifteen", "ContinuePopup2", null ,0);
			popupType="2";
		}
		// Set only after the check above, so the check sees whether an earlier popup in this game
		// already ran.
		BonusFifteenManager.isGameContinued = true;
		// The counter persists in PlayerPrefs across sessions. The first three offers ever get a
		// 10 s bar, and later ones keep 5 s: on the fourth offer the count becomes 4 and `time`
		// stays 5.
		PlayerPrefs.SetInt ("Game.ContinueQuestionCount", PlayerPrefs.GetInt ("Game.ContinueQuestionCount") + 1);
		if (PlayerPrefs.GetInt ("Game.ContinueQuestionCount") <= 3) {
			time = 10f ;
		}

		StartCoroutine(StartBar ());
	}

	public IEnumerator StartBar () {
		yield return new WaitForSeconds (0.1f);
		// When the bar reaches zero, the popup is found by its clone name, closed, and the
		// continue is cancelled.
		loadingBar.transform.DOScaleX (0f, time).SetEase (Ease.Linear).OnComplete (delegate {
			GameObject popup = GameObject.Find ("RewardedContinuePopup(Clone)");
			if (popup != null) {
				popup.GetComponent<Popup> ().Close ();
			}
			BonusFifteenManager.instance.ContinueCanceled ();
		});
	}

	public void countDown () {
		countDownText.text = countDownSecond.ToString ();
		countDownSecond--;
	}

	public void set2Button () {
		transform.FindChild ("ButtonsYesNo/ContinueWithStar").localPosition = new Vector3 (0f, 0f, 0f);
		transform.FindChild ("ButtonsYesNo/ContinueWithStar").localScale = new Vector3 (1f, 1f, 1f);
		transform.FindChild ("ButtonsYesNo/ContinueWithRewarded").gameObject.SetActive (true);
	}

	public void set1Button () {
		// The one-button layout moves the star button 140 units right and scales it to 1.2.
		transform.FindChild ("ButtonsYesNo/ContinueWithStar").localPosition = new Vector3 (140f, 0f, 0f);
		transform.FindChild ("ButtonsYesNo/ContinueWithStar").localScale = new Vector3 (1.2f, 1.2f, 1.2f);
		transform.FindChild ("ButtonsYesNo/ContinueWithRewarded").gameObject.SetActive (false);
	}

	public void ContinueWithStar () {
		BonusFifteenManager.instance.ContinueGame ();
		Settings.instance.sendAnalyticsEvent ("BonusFifteen", "ContinuePopup"+popupType, "star",0 );
	}

	public void ContinueWithRewarded () {
		Settings.instance.sendAnalyticsEvent ("BonusFifteen", "ContinuePopup"+popupType, "rewarded",0 );
		// A displayed video pays gold and continues, and a closed one cancels.
		AdSystem.instance.ShowRewardedVideo (rewardedDisplayed, rewardedClosed);
	}

	public void CloseClicked () {
		BonusFifteenManager.instance.ContinueCanceled ();
	}

	public void rewardedDisplayed () {
		// A watched video pays the thunderstorm's gold as well as the continue.
		GoldManager.increment (BonusFifteenManager.instance.boost.getBoostGold (BoostType.Thunderstorm));
		BonusFifteenManager.instance.ContinueGame ();
	}

	public void rewardedClosed () {
		BonusFifteenManager.instance.ContinueCanceled ();
	}
}
