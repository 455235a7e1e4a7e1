// Stand-in for the bought UI kit's Popup: a popup window the game closes. OnBackButton is the kit's delegate type for the game's back-button handlers,
// run when the back key (Escape) is pressed while the popup is open.
using UnityEngine;

public delegate void OnBackButton();

public class Popup : MonoBehaviour
{
	public OnBackButton onBackButtonCallback;
	public void Close() { Destroy(gameObject); }

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && onBackButtonCallback != null) onBackButtonCallback();
	}
}
