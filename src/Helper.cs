using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using UnityEngine;

public static class Helper
{
	static Dictionary<string, string> isoCodes = new Dictionary<string, string> {
		{ "English", "en" }, { "Turkish", "tr" }, { "German", "de" }, { "French", "fr" }, { "Spanish", "es" },
		{ "Italian", "it" }, { "Portuguese", "pt" }, { "Russian", "ru" }, { "Dutch", "nl" }, { "Polish", "pl" },
		{ "Arabic", "ar" }, { "Japanese", "ja" }, { "Korean", "ko" }, { "Chinese", "zh" }
	};

	public static bool isInternetAvailable()
	{
		return NetworkInterface.GetIsNetworkAvailable();
	}

	// The date of the first session, stored on the first call.
	public static DateTime getFirstSession()
	{
		if (!PlayerPrefs.HasKey("Game.firstSession")) {
			PlayerPrefs.SetString("Game.firstSession", DateTime.Now.Ticks.ToString());
		}
		return new DateTime(long.Parse(PlayerPrefs.GetString("Game.firstSession")));
	}

	// Calendar days since the day of the first session; a new daily level comes each midnight.
	public static int daysLeft()
	{
		return (DateTime.Today - getFirstSession().Date).Days;
	}

	public static TimeSpan timeLeftForNextDailyLevel()
	{
		return DateTime.Today.AddDays(1) - DateTime.Now;
	}

	public static string Get2LetterISOCodeFromSystemLanguage()
	{
		string code;
		return isoCodes.TryGetValue(Application.systemLanguage.ToString(), out code) ? code : "en";
	}
}
