using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using SimpleJSON;

// Facebook login, friends and events through the Facebook SDK.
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
		if (!FB.IsInitialized) {
			FB.Init();
		}
	}

	public bool isLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	// The friends list needs the user_friends permission.
	public void FacebookLogin(Action<bool> callback)
	{
		FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, delegate (ILoginResult result) {
			callback(!result.Cancelled && string.IsNullOrEmpty(result.Error) && FB.IsLoggedIn);
		});
	}

	// The Facebook ids of the friends who play the game; null when the request fails.
	public void getFriendsList(Action<List<string>> callback)
	{
		FB.API("/me/friends", HttpMethod.GET, delegate (IGraphResult result) {
			if (!string.IsNullOrEmpty(result.Error)) {
				callback(null);
				return;
			}
			List<string> friends = new List<string>();
			JSONNode data = JSON.Parse(result.RawResult)["data"];
			for (int i = 0; i < data.Count; i++) {
				friends.Add(data[i]["id"].Value);
			}
			callback(friends);
		});
	}

	// The service keeps the user's Facebook id, so that friends find each other's scores. No push token is known here.
	public void UpdateUserDetail()
	{
		if (FB.IsLoggedIn) {
			Api.instance.saveToken(AccessToken.CurrentAccessToken.UserId, "");
		}
	}

	public void LogAchievedLevelEvent(string level)
	{
		FB.LogAppEvent("AchievedLevel", null, new Dictionary<string, object> { { "Level", level } });
	}
}
