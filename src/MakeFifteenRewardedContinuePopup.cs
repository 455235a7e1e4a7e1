using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

/// <summary>
/// Offers to continue a MakeFifteen game for stars or a rewarded video; if the timer bar runs out,
/// the continue is cancelled.
/// </summary>
public class MakeFifteenRewardedContinuePopup : MonoBehaviour
{
    public Text StarText;
    public GameObject loadingBar;
    private int countDownSecond;
    public Text countDownText;
	private bool continueClicked = false;
	private float time = 5f;
	string popupType = "0";

	void Awake ()
	{
		continueClicked = false;

		// The two-button layout is the default; set1Button overrides it when only the star option
		// applies.
		set2Button();

        // One button when the game was already continued, the thunderstorm boost costs 30 or more,
        // or no video is ready.
        if (MakeFifteenManager.isGameContinued || MakeFifteenManager.instance.boost.getBoostGold(BoostType.Thunderstorm) >= 30 || !AdSystem.instance.isRewardedVideoReady()) // Eğer oyun daha önceden devam ettirildi ise
        {
            set1Button();
            Settings.instance.sendAnalyticsEvent("MakeFifteen", "ContinuePopup1", null, 0);

			popupType = "1";
        }
        else
        {
            Settings.instance.sendAnalyticsEvent("MakeFifteen", "ContinuePopup2", null, 0);

			popupType = "2";
        }

        // Set after the layout is chosen, so any later prompt in this game shows only the star
        // button.
        MakeFifteenManager.isGameContinued = true;

		// The counter is saved across sessions: the first three prompts get 10 seconds, and from
		// the fourth on the bar runs 5 seconds.
		PlayerPrefs.SetInt("Game.ContinueQuestionCount", PlayerPrefs.GetInt("Game.ContinueQuestionCount") + 1);

		if (PlayerPrefs.GetInt("Game.ContinueQuestionCount") <= 3) {
			time = 10;
		}

		StartCoroutine (StartBar());
	}

	//Loading Bar icinin start fonksiyonu
	public IEnumerator StartBar ()
	{
		yield return new WaitForSeconds(0.1f);
		
		// The bar shrinks linearly to zero over the chosen time; the popup is found by its
		// instantiated prefab name, so renaming the prefab leaves it open.
		loadingBar.transform.DOScaleX(0, time).SetEase(Ease.Linear).OnComplete( () => {

			GameObject popup = GameObject.Find("RewardedContinuePopup(Clone)");
			if (popup != null) {
				popup.GetComponent<Popup>().Close(); // Continue popup penceresini kapat
			}

			MakeFifteenManager.instance.ContinueCanceled(); //Devam etme işlemi iptal edildi

		});
	}


    // Secondly decreases and updates the remaining seconds
    public void countDown()
    {
        countDownText.text = countDownSecond.ToString();
        countDownSecond--;
    }


	public void set2Button()
	{
		transform.FindChild("ButtonsYesNo/ContinueWithStar").localPosition  = new Vector3(0,0,0);
		transform.FindChild("ButtonsYesNo/ContinueWithStar").localScale  = new Vector3(1f,1f,1f);

		transform.FindChild("ButtonsYesNo/ContinueWithRewarded").gameObject.SetActive(true);
	}
	
	public void set1Button()
	{
		transform.FindChild("ButtonsYesNo/ContinueWithStar").localPosition  = new Vector3(140,0,0);
		transform.FindChild("ButtonsYesNo/ContinueWithStar").localScale  = new Vector3(1.2f,1.2f,1.2f);

		transform.FindChild("ButtonsYesNo/ContinueWithRewarded").gameObject.SetActive(false);
	}

    //Popup kapatılıyor ve STAR-GOLD ile devam ediliyor
   public void ContinueWithStar()
    {

		MakeFifteenManager.instance.ContinueGame();


		// popupType tags which layout the choice was made from, "1" or "2".
		Settings.instance.sendAnalyticsEvent("MakeFifteen", "ContinuePopup"+popupType, "star", 0);
    }


    //Popup kapatılıyor ve Reklam ile devam ediliyor
    public void ContinueWithRewarded()
    {
		Settings.instance.sendAnalyticsEvent("MakeFifteen", "ContinuePopup"+popupType, "rewarded", 0);
		AdSystem.instance.ShowRewardedVideo (new RewardedCallback (rewardedDisplayed), new RewardedCloseCallback (rewardedClosed));	//Ödüllü reklamı baslat
    }

	public void CloseClicked() {
		MakeFifteenManager.instance.ContinueCanceled();	//Devam etme işlemi iptal edildi
	}

	public void rewardedDisplayed() {
		// A watched video pays the thunderstorm's gold as well as the continue.
		GoldManager.increment (MakeFifteenManager.instance.boost.getBoostGold(BoostType.Thunderstorm));
		MakeFifteenManager.instance.ContinueGame();	// Devam et
	}

	public void rewardedClosed() {
		MakeFifteenManager.instance.ContinueCanceled();	//Reklam kapandıgında devam etme işlemi iptal edilir
	}

}
