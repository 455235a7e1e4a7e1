using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

// Texts of the chosen language. The service answers {"success":1,"data":{"key":"text",...}}; the
// last good reply is kept in "Game.langStrings", its language code in "lang".
public class Lang : MonoBehaviour
{
	public static Lang instance = null;
	private Dictionary<string, string> strings = new Dictionary<string, string>();

	void Awake()
	{
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
		if (PlayerPrefs.HasKey("Game.langStrings")) {
			load(PlayerPrefs.GetString("Game.langStrings"));
		}
	}

	public string getKey(string key)
	{
		string text;
		return strings.TryGetValue(key, out text) ? text : null;
	}

	public void changeLang(string lang)
	{
		Api.instance.getLang(lang, delegate (string result) {
			// A failed reply keeps the strings already loaded.
			if (!load(result)) {
				return;
			}
			PlayerPrefs.SetString("Game.langStrings", result);
			PlayerPrefs.SetString("lang", lang);
			PlayerPrefs.SetInt("lang_loaded", 1);
			updatePrefab(GameObject.Find("Canvas"));
		});
	}

	// Loads the strings once, in the language chosen before or else the device's.
	public void checkLanguage()
	{
		if (PlayerPrefs.GetInt("lang_loaded") != 1) {
			changeLang(PlayerPrefs.HasKey("lang") ? PlayerPrefs.GetString("lang") : Helper.Get2LetterISOCodeFromSystemLanguage());
		}
	}

	// Every Text under prefab whose object is named after a key shows that key's text.
	public void updatePrefab(GameObject prefab)
	{
		foreach (Transform child in prefab.transform) {
			string text = getKey(child.name);
			if (text != null) {
				child.GetComponent<Text>().text = text;
			}
			updatePrefab(child.gameObject);
		}
	}

	private bool load(string reply)
	{
		try {
			JSONNode json = JSON.Parse(reply);
			if (json["success"].AsInt == 0 || json["data"] == null) {
				return false;
			}
			Dictionary<string, string> loaded = new Dictionary<string, string>();
			foreach (KeyValuePair<string, JSONNode> pair in json["data"].AsObject) {
				loaded[pair.Key] = pair.Value.Value;
			}
			strings = loaded;
			return true;
		} catch (Exception) {
			return false;
		}
	}
}
