using System;
using System.IO;
using UnityEngine;
using Xunit;

// The leaderboard popup and the language popup on Home, each test on a service stand-in of its own (empty boards).
public class LeaderboardLangTests : GameTest, IDisposable
{
	GameServer.Server server;
	string url;

	public LeaderboardLangTests()
	{
		Service.Start();
		server = Service.New(out url);
		Environment.SetEnvironmentVariable("GAME_API_URL", url);
	}

	public void Dispose()
	{
		server.Dispose();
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
	public void TwoGamesShowOnTheirTabsAndTheSavedNameInTheOwnRow()
	{
		Boot();
		Run("wait 4\nclick Canvas/DailyRewardPopup(Clone) Close\nclick Canvas OpenMods\nwait 1.5\nclick Canvas/CenterGroup/Mods/ClassicMode PlayClassicMode\nwait 1.5");
		string classic = PlayToTheEnd(8, "score");
		Run(@"click Canvas/GameOverPopup(Clone) retryGame+Close
			click Canvas/CenterGroup/Buttons/PauseButton OpenPopup
			click Canvas/SettingsPopup(Clone)/HomeButton PerformTransition
			wait 1.5
			click Canvas PlayEndlessGame
			wait 1.5");
		string endless = PlayToTheEnd(6, "BoardGroup/score");
		Run("key Escape\nwait 0.5\nclick Canvas/SettingsPopup(Clone)/HomeButton PerformTransition\nwait 1.5\nclick Canvas OpenLeaderboard\nwait 1");
		string row = "      item_1\n        score: \"{0}\"\n        name: \"{1}\"\n        rank\n          text: \"#1\"\n";
		string own = "  ownItem\n    score: \"{0}\"\n    name_input: \"Player1\"\n    rank\n      text: \"#1\"\n";
		string screen = Run("show " + Popup);
		Assert.Contains(string.Format(row, endless, "Player1"), screen);
		Assert.Contains(string.Format(own, endless), screen);
		screen = Run("click " + Popup + " loadClassicScores\nwait 1\nshow " + Popup);
		Assert.Contains(string.Format(row, classic, "Player1"), screen);
		Assert.Contains(string.Format(own, classic), screen);
		foreach (string tab in new[] { "loadMakeFifteenScores", "loadBonusFifteenScores" })
			Assert.Contains("    Content\n  loading (inactive)\n", Run("click " + Popup + " " + tab + "\nwait 1\nshow " + Popup));

		string saved = Run("click " + Popup + "/ownItem/name_input set_text Alice\nclick " + Popup + " ownSaveButton\nwait 1\nshow Canvas");
		Assert.Contains("MessagePopup(Clone)\n    Text: \"Name saved\"", saved);
		Assert.Contains("      name: \"Alice\"", saved);
		Assert.DoesNotContain("name_input", saved);
		Assert.Contains(string.Format(row, endless, "Alice"), Run("click Canvas/MessagePopup(Clone) Close\nclick " + Popup + " loadEndlessScores\nwait 1\nshow " + Popup));
	}

	[Fact]
	public void TheSecondLanguageChangesModsAndDailyRewardAndSurvivesARestart()
	{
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
		Restart(prefs);
		string daily = Run("wait 6\nshow Canvas/DailyRewardPopup(Clone)");
		Assert.Contains("HeadText: \"Günlük Ödül\"", daily);
		Assert.Contains("dayText: \"2. Gün\"", daily);
		Assert.Contains("Text: \"Bölümler\"", Run("click Canvas/DailyRewardPopup(Clone) Close\nclick Canvas OpenMods\nwait 1.5\nshow Canvas/CenterGroup/Mods"));
		File.Delete(prefs);
	}

	[Fact]
	public void ListsArePagedInRankOrderAndFailuresLeaveThemEmpty()
	{
		Boot();
		Run("wait 1");
		// 52 players with classic scores 10..520; the last one is this phone's.
		for (int i = 1; i <= 52; i++)
		{
			if (i > 1) SecurePlayerPrefs.SetString("Game.hash", "");
			Api.instance.sendUserDetail(delegate { });
			Run("wait 0.1");
			Api.instance.saveScore("classic", (i * 10).ToString());
			Run("wait 0.1");
		}
		string page = Run("click Canvas OpenLeaderboard\nwait 1\nclick " + Popup + " loadClassicScores 1\nwait 1\nshow " + Popup);
		Assert.Contains("item_51\n        score: \"20\"\n        name: \"Player2\"\n        rank\n          text: \"#51\"\n        avatar\n      item_52", page);
		Assert.DoesNotContain("item_53", page);
		Assert.Equal(1100, GameObject.Find(Popup + "/Scroll/Content").GetComponent<RectTransform>().sizeDelta.y);
		Assert.Contains("ownItem\n    score: \"520\"\n    name_input: \"Player52\"\n    rank\n      text: \"#1\"", page);
		string first = Run("click " + Popup + " loadClassicScores\nwait 1\nshow " + Popup);
		Assert.True(first.IndexOf("item_1\n") < first.IndexOf("item_2\n") && first.IndexOf("item_49\n") < first.IndexOf("item_50\n"));
		Assert.Contains("score: \"520\"\n        name: \"Player52\"", first);
		Assert.DoesNotContain("item_51", first);
		Assert.Equal(50 * 270, GameObject.Find(Popup + "/Scroll/Content").GetComponent<RectTransform>().sizeDelta.y);

		// Not logged in to Facebook: the login fails and says so.
		Assert.Contains("Text: \"Facebook login failed\"", Run("click " + Popup + " checkAndLoadFacebookScores\nwait 0.5\nshow Canvas/MessagePopup(Clone)"));
		Environment.SetEnvironmentVariable("GAME_API_URL", url + "/gone");
		Assert.Contains("    Content\n  loading (inactive)\n", Run("click Canvas/MessagePopup(Clone) Close\nclick " + Popup + " loadClassicScores\nwait 1\nshow " + Popup));
	}

	[Fact]
	public void UnknownKeysAnswerNullAFailedReplyKeepsTheStringsAndTheFirstRunTakesTheSystemLanguage()
	{
		Application.systemLanguage = SystemLanguage.Turkish;
		Boot();
		Run("wait 1");
		Assert.Equal("tr", PlayerPrefs.GetString("lang"));
		Assert.Equal("Tamam", Lang.instance.getKey("okay"));
		Assert.Null(Lang.instance.getKey("no_such_key"));

		Environment.SetEnvironmentVariable("GAME_API_URL", url + "/gone");
		Lang.instance.changeLang("en");
		Run("wait 1");
		Assert.Equal("Tamam", Lang.instance.getKey("okay"));
		Assert.Equal("tr", PlayerPrefs.GetString("lang"));
		Assert.Contains("Tamam", PlayerPrefs.GetString("Game.langStrings"));
	}
}
