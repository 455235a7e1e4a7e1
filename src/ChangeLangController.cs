/*
 * Closes an open language popup, if one is found, then switches the game's language to the lang
 * field.
 */
using UnityEngine;

public class ChangeLangController : MonoBehaviour {
	public string lang = "en";
	
	public void ChangeLang () {
		GameObject langPopup = GameObject.Find("Canvas/LangPopup(Clone)");
		if (langPopup) {
			langPopup.GetComponent<Popup>().Close();
		}
		Lang.instance.changeLang (lang);
	}
}
