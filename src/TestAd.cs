/*
 * Closing a simulated ad reports a shown interstitial or a rewarded video, as chosen by type.
 */
using UnityEngine;

public class TestAd : MonoBehaviour {
	public static int type = 1;
	// Use this for initialization
	void Start () {
	
	}
	
	public void CloseAd () {
		if (type == 1) {
			AdSystem.instance._onInterstitialShown ();
		} else if (type == 2) {
			AdSystem.instance._onRewardedVideoShown ();
		}
	}
}
