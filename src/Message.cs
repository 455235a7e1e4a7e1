using UnityEngine;
using UnityEngine.UI;

// Shows a text in Settings' message popup (one open at a time, as Settings.OpenPrefab allows).
public class Message : MonoBehaviour
{
	public static Message instance = null;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}

	public void Show(string text, MessageType type)
	{
		GameObject popup = Settings.instance.messagePopup;
		popup.transform.FindChild("Text").GetComponent<Text>().text = text;
		Settings.instance.OpenPrefab(popup);
	}
}
