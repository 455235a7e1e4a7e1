/*
 * Each test starts its own game server with Service.New and points GAME_API_URL at it. Dispose
 * closes that server and clears the Facebook user and the system language, so the next test starts
 * in English with no login. The tests work the Home popups through Run, post real scores by
 * playing whole games with PlayToTheEnd, and restart the app to check what survives. Setting the
 * URL to "/gone" makes every later request fail.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The leaderboard popup and the language popup on Home, each test on a service stand-in of its own (empty boards).
public class LeaderboardLangTests : GameTest, IDisposable
{
	GameServer.Server server;
	string url;

	/// <summary>
	/// xUnit makes a new instance for every test, so every test gets a fresh server here and a
	/// Dispose after it.
	/// </summary>
	public LeaderboardLangTests()
	{
		Service.Start();
		server = Service.New(out url);
		Environment.SetEnvironmentVariable("GAME_API_URL", url);
	}

	public void Dispose()
	{
		server.Dispose();
		Environment.SetEnvironmentVariable("FACEBOOK_USER", null);
		Application.systemLanguage = SystemLanguage.English;
	}

	const string Popup = "Canvas/LeaderboardPopup(Clone)";

	// Taps every cell in turn until the game over popup opens; returns the score it shows.
	static string PlayToTheEnd(int size, string score)
	{
		for (int n = 0; n < 2000 && !GameObject.Find("Canvas/GameOverPopup(Clone)"); n++)
			Run("tap " + (n % size + 1) + " " + (n / size % size + 1) + "\nwait 0.6");
		return int.Parse(GameObject.Find("Canvas/GameOverPopup(Clone)/" + score).GetComponent<UnityEngine.UI.Text>().text).ToString("n0");
	}

	[Fact]
	public void ANameSavedOnAnEmptyBoardAndTwoGamesShowOnTheirTabs()
	{
		Boot();
		Run("wait 4\nclick Canvas/DailyRewardPopup(Clone) Close\nclick Canvas OpenLeaderboard\nwait 1");
		// set_text fills the name input, and the save button sends it. Once saved, the name shows
		// as text and the input is gone.
		string saved = Run("click " + Popup + "/ownItem/name_input set_text Alice\nclick " + Popup + " ownSaveButton\nwait 1\nshow Canvas");
		Assert.Contains("MessagePopup(Clone)\n    Text: \"Name saved\"", saved);
		Assert.Contains("      name: \"Alice\"", saved);
		Assert.DoesNotContain("name_input", saved);
		Run("click Canvas/MessagePopup(Clone) Close\nclick " + Popup + " Close\nclick Canvas OpenMods\nwait 1.5\nclick Canvas/CenterGroup/Mods/ClassicMode PlayClassicMode\nwait 1.5");
		string classic = PlayToTheEnd(8, "score");
		Run(@"click Canvas/GameOverPopup(Clone) retryGame+Close
			click Canvas/CenterGroup/Buttons/PauseButton OpenPopup
			click Canvas/SettingsPopup(Clone)/HomeButton PerformTransition
			wait 1.5
			click Canvas PlayEndlessGame
			wait 1.5");
		// The same player then plays the endless game on its 6-wide board, after a classic game on
		// an 8-wide one.
		string endless = PlayToTheEnd(6, "BoardGroup/score");
		// The back key on the game over popup goes Home.
		Run("key Escape\nwait 1.5");
		Assert.Equal("Home", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Run("click Canvas OpenLeaderboard\nwait 1");
		// Templates for the top row and the player's own row, where {0} is the formatted score.
		// The rank is #1 because the board started empty.
		string row = "      item_1\n        score: \"{0}\"\n        name: \"Alice\"\n        rank\n          text: \"#1\"\n";
		string own = "  ownItem\n    score: \"{0}\"\n    rank\n      text: \"#1\"\n    name: \"\"\n    name_input: \"Alice\"\n";
		string screen = Run("show " + Popup);
		Assert.Contains(string.Format(row, endless), screen);
		Assert.Contains(string.Format(own, endless), screen);
		screen = Run("click " + Popup + " loadClassicScores\nwait 1\nshow " + Popup);
		Assert.Contains(string.Format(row, classic), screen);
		Assert.Contains(string.Format(own, classic), screen);
		// The two make-fifteen tabs get no rows: Content stays empty and the loading indicator is
		// inactive.
		foreach (string tab in new[] { "loadMakeFifteenScores", "loadBonusFifteenScores" })
			Assert.Contains("    Content\n  loading (inactive)\n", Run("click " + Popup + " " + tab + "\nwait 1\nshow " + Popup));
	}

	[Fact]
	public void TheSecondLanguageChangesModsAndDailyRewardAndSurvivesARestart()
	{
		// A prefs file of its own lets Restart reload exactly what this run saved.
		string prefs = Path.GetTempFileName();
		Boot(prefs);
		string list = Run("wait 1\nclick Canvas OpenLangPopup\nwait 1\nshow Canvas/LangPopup(Clone)");
		Assert.Contains("item_en\n        changeLangButton\n        name: \"English\"\n        logo\n      item_tr\n        changeLangButton\n        name: \"Türkçe\"", list);
		// The icon came through WWW: the service's 50x50 PNG.
		Assert.Equal(50, GameObject.Find("Canvas/LangPopup(Clone)/Scroll/Content/item_tr/logo").GetComponent<UnityEngine.UI.Image>().sprite.texture.width);
		string screen = Run("click Canvas/LangPopup(Clone)/Scroll/Content/item_tr/changeLangButton ChangeLang\nwait 1\nshow Canvas");
		Assert.DoesNotContain("LangPopup(Clone)", screen);
		Assert.Contains("ClassicMode\n    scoreGroup\n      Text: \"0\"\n      high_score_text: \"En iyi\"\n    Text: \"Klasik\"",
			Run("click Canvas OpenMods\nwait 1.5\nshow Canvas/CenterGroup/Mods"));

		// The next day on the same phone: the daily reward opens again, in the chosen language.
		PlayerPrefs.SetString("Game.firstSession", DateTime.Now.AddDays(-1).Ticks.ToString());
		// The restart reads the same file, so the chosen language and the first session, moved
		// back a day, are both kept.
		Restart(prefs);
		string daily = Run("wait 6\nshow Canvas/DailyRewardPopup(Clone)");
		Assert.Contains("HeadText: \"Günlük Ödül\"", daily);
		Assert.Contains("dayText: \"2. Gün\"", daily);
		Assert.Contains("Text: \"Bölümler\"", Run("click Canvas/DailyRewardPopup(Clone) Close\nclick Canvas OpenMods\nwait 1.5\nshow Canvas/CenterGroup/Mods"));
		File.Delete(prefs);
	}

	[Fact]
	public void TheFriendsTabShowsOnlyFacebookFriendsAfterALoginAndAFailedReplyEmptiesTheList()
	{
		Boot();
		// Three phones: no Facebook, Facebook user 200, then 100, a friend of 200.
		string[] accounts = { null, "200", "100:200" }, messages = { "Facebook login failed", "No friends found", null };
		for (int i = 0; i < 3; i++)
		{
			Environment.SetEnvironmentVariable("FACEBOOK_USER", accounts[i]);
			Restart(null);
			Run("wait 1");
			Api.instance.saveScore("endless", (300 - 100 * i).ToString());
			string screen = Run("click Canvas OpenLeaderboard\nwait 1\nclick " + Popup + " checkAndLoadFacebookScores\nwait 1\nshow Canvas");
			if (messages[i] != null) Assert.Contains("MessagePopup(Clone)\n    Text: \"" + messages[i] + "\"", screen);
		}
		string friends = Run("show " + Popup + "/Scroll/Content");
		// Only the two Facebook friends are listed; the 300 score posted without Facebook is left
		// out.
		Assert.Contains("item_1\n    score: \"200\"\n    name: \"Player3\"", friends);
		Assert.Contains("item_2\n    score: \"100\"\n    name: \"Player4\"", friends);
		Assert.DoesNotContain("item_3", friends);

		// A reply that fails empties the list, and the loading indicator stays off.
		Environment.SetEnvironmentVariable("GAME_API_URL", url + "/gone");
		Assert.Contains("    Content\n  loading (inactive)\n", Run("click " + Popup + " loadClassicScores\nwait 1\nshow " + Popup));
	}

	[Fact]
	public void UnknownKeysAnswerNullAFailedReplyKeepsTheStringsAndTheFirstRunTakesTheSystemLanguage()
	{
		// On a first run the language comes from the system, so Turkish gives "tr".
		Application.systemLanguage = SystemLanguage.Turkish;
		Boot();
		Run("wait 1");
		Assert.Equal("tr", PlayerPrefs.GetString("lang"));
		Assert.Equal("Tamam", Lang.instance.getKey("okay"));
		Assert.Null(Lang.instance.getKey("no_such_key"));

		// With the server failing, changeLang keeps the Turkish strings, the "tr" setting and the
		// stored string cache.
		Environment.SetEnvironmentVariable("GAME_API_URL", url + "/gone");
		Lang.instance.changeLang("en");
		Run("wait 1");
		Assert.Equal("Tamam", Lang.instance.getKey("okay"));
		Assert.Equal("tr", PlayerPrefs.GetString("lang"));
		Assert.Contains("Tamam", PlayerPrefs.GetString("Game.langStrings"));
	}
}
