// Stand-in for the bought UI kit's Popup: a popup window the game closes. OnBackButton is the kit's delegate type for the game's back-button handlers.
using UnityEngine;

public delegate void OnBackButton();

public class Popup : MonoBehaviour
{
	public OnBackButton onBackButtonCallback;
	public void Close() { Destroy(gameObject); }
}
