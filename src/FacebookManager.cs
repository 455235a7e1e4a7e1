using System;
using System.Collections.Generic;
using UnityEngine;

// Facebook login, friends and events. No Facebook session exists here, so login always fails.
public class FacebookManager : MonoBehaviour
{
	public static FacebookManager instance = null;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}

	public bool isLoggedIn()
	{
		return false;
	}

	public void FacebookLogin(Action<bool> callback)
	{
		callback(false);
	}

	public void getFriendsList(Action<List<string>> callback)
	{
		callback(new List<string>());
	}

	// Nothing to send without a logged in user.
	public void UpdateUserDetail()
	{
	}

	public void LogAchievedLevelEvent(string level)
	{
		Debug.Log("Facebook event AchievedLevel " + level);
	}
}
