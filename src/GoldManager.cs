using UnityEngine;

// The player's gold, kept in PlayerPrefs. Callers check count() before they spend.
public static class GoldManager
{
	const string key = "Game.gold";

	public static int count()
	{
		return PlayerPrefs.GetInt(key);
	}

	public static void spend(int amount)
	{
		PlayerPrefs.SetInt(key, count() - amount);
	}

	public static void increment(int amount)
	{
		PlayerPrefs.SetInt(key, count() + amount);
	}
}
