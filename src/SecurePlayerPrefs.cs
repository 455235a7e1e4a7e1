using UnityEngine;

// Holds the user's hash and id given by the web service; stored as plain PlayerPrefs strings.
public static class SecurePlayerPrefs
{
	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(key);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}
}
