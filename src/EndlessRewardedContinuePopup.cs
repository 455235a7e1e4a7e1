/*
 * Offers to continue an endless-mode game after it ends. Awake picks a one-button or two-button
 * layout, sends an analytics event, marks the continue as used, and starts a shrinking bar. If the
 * bar finishes shrinking, the popup is closed and the continue is canceled. A star continue calls
 * ContinueGame directly. The rewarded path shows a video whose displayed callback grants gold and
 * continues, while its closed callback cancels.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class EndlessRewardedContinuePopup : MonoBehaviour {

	public Text StarText;
	public GameObject loadingBar;
	int countDownSecond;
	public Text countDownText;
	float time = 5;
	string popupType = "0";

	void Awake(){
			set2Button ();
	
			// Only the star button stays when a continue was already used, the thunderstorm boost
			// costs 30 or more, or no rewarded video is ready; popupType tags later analytics with
			// the chosen layout.
			if (EndlessManager.isGameContinued || EndlessManager.instance.boost.getBoostGold (BoostType.Thunderstorm) >= 30 || !AdSystem.instance.isRewardedVideoReady ()) {
				set1Button ();
				Settings.instance.sendAnalyticsEvent("Classic", "ContinuePopup1");
				popupType = "1";
			}else{
				Settings.instance.sendAnalyticsEvent("Classic", "ContinuePopup2");
				popupType = "2";
			}
			//bir tane bitti
			EndlessManager.isGameContinued = true;

			//Setting Base Time...
			PlayerPrefs.SetInt ("Game.ContinueQuestionCount", PlayerPrefs.GetInt ("Game.ContinueQuestionCount") + 1);
			// The counter is incremented before the check, so the first three offers get 10
			// seconds and later ones keep the default 5.
			if (PlayerPrefs.GetInt ("Game.ContinueQuestionCount") <= 3) {
				time = 10;
			}
			StartCoroutine (StartBar ());
	}

	public IEnumerator StartBar(){

			yield return new WaitForSeconds (0.1f);
			// Scales X down to 0 over time seconds; reaching completion counts as the player
			// letting the offer expire.
			loadingBar.transform.DOScaleX (0, time).SetEase (Ease.Linear).OnComplete (() => {
					GameObject popupGameObject = GameObject.Find ("RewardedContinuePopup(Clone)");
					if (popupGameObject != null) {
						popupGameObject.GetComponent<Popup> ().Close ();
					}
					EndlessManager.instance.ContinueCanceled ();
			});
		

	}

	public void countDown(){
		countDownText.text = countDownSecond.ToString ();
		countDownSecond--;
	}

	public void set2Button(){
		transform.FindChild ("ButtonsYesNo/ContinueWithStar").localPosition = new Vector3 (0, 0, 0);
		transform.FindChild ("ButtonsYesNo/ContinueWithStar").localScale = new Vector3 (1, 1, 1);
		transform.FindChild ("ButtonsYesNo/ContinueWithRewarded").gameObject.SetActive (true);
	}

	public void set1Button(){
		transform.FindChild ("ButtonsYesNo/ContinueWithStar").localPosition = new Vector3 (140, 0, 0);
		transform.FindChild ("ButtonsYesNo/ContinueWithStar").localScale = new Vector3 (1.2f, 1.2f, 1.2f);
		transform.FindChild ("ButtonsYesNo/ContinueWithRewarded").gameObject.SetActive (false);
	}

	public void ContinueWithStar(){
		EndlessManager.instance.ContinueGame ();
		Settings.instance.sendAnalyticsEvent("Classic", "ContinuePopup" + popupType, "star");
	}

	public void ContinueWithRewarded(){
		Settings.instance.sendAnalyticsEvent("Classic", "ContinuePopup" + popupType, "rewarded");
		AdSystem.instance.ShowRewardedVideo (rewardedDisplayed,rewardedClosed);
	}

	public void CloseClicked(){
		EndlessManager.instance.ContinueCanceled ();
	}

	public void rewardedDisplayed () {
		// Gold equal to the thunderstorm boost cost is granted before the game continues.
		GoldManager.increment(EndlessManager.instance.boost.getBoostGold (BoostType.Thunderstorm));
		EndlessManager.instance.ContinueGame ();
	}

	public void rewardedClosed () {
		EndlessManager.instance.ContinueCanceled ();
	}
}
