using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AppodealAds.Unity.Api;
using CompleteProject;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

// The shop, the ads with their gift, the daily reward, the small popups and the log reports.
public class ShopAdsTests : GameTest, IDisposable
{
	const string shop = "Canvas/InAppPopup(Clone)";
	readonly List<string> logs = new List<string>();

	// The ad clocks and flags are statics that outlive a game: each test starts, and leaves them, as at launch.
	public ShopAdsTests() { Launch(); }
	public void Dispose() { Launch(); }

	static void Launch()
	{
		AdSystem.previousAdShownTime = DateTime.Now.AddHours(-1);
		AdSystem.previousAdShowStartTime = DateTime.Now.AddMinutes(1);
		Settings.nextGiftDate = Settings.lastFocusAdDate = DateTime.Now;
		Purchaser.rewardedWatched = OneSignal.registered = false;
	}

	// A new player at Home, day one's reward taken; the game's log lines are kept in logs.
	void Home(string prefs = null)
	{
		Boot(prefs);
		Application.logMessageReceived += (message, trace, type) => logs.Add(message);
		Run("wait 6\nclick Canvas/DailyRewardPopup(Clone) Close");
	}

	static int Interstitials() { return AppLovin.shown.Count(s => s == "INTER") + Appodeal.shown.Count(s => s == "INTERSTITIAL"); }
	static int Open(string name) { return GameObject.Find("Canvas").transform.Cast<Transform>().Count(t => t.name == name + "(Clone)"); }
	static void Ago(string key, TimeSpan t) { PlayerPrefs.SetString(key, (DateTime.Now - t).Ticks.ToString()); }

	// Ends an endless game as its board does: one move (which saves the board), then no move left.
	static void EndlessGameOver()
	{
		EndlessBoardManager b = EndlessManager.instance.boardScript;
		int g = Enumerable.Range(0, 36).First(i => b.getConnectionMatrix(i % 6 + 1, i / 6 + 1).Count >= 2);
		Run("tap " + (g % 6 + 1) + " " + (g / 6 + 1) + "\nwait 3");
		EndlessManager.instance.StartCoroutine(EndlessManager.instance.GameOver());
		Run("wait 2");
	}

	[Fact]
	public void InTheShopOnlyTheFreeVideoPaysUnlessAPurchaseIsApproved()
	{
		Home();
		int gold = GoldManager.count();
		string screen = Run("click Settings showInAppPopup\nshow " + shop);
		Assert.Contains("buyButtonPassive (inactive)", screen);
		Run("click " + shop + " buyTear1\nclick " + shop + " buyTear3\nclick " + shop + " buyNoAds\nwait 1");
		Assert.Equal(gold, GoldManager.count());
		Assert.False(PlayerPrefs.HasKey("Game.noAds"));
		Assert.Contains("OnPurchaseFailed: FAIL. Product: 'com.dalnera.app.noads', PurchaseFailureReason: PaymentDeclined", logs);
		screen = Run("click " + shop + " freeGold\nwait 1\nshow Canvas");
		Assert.Equal(gold + Settings.settings_freeGold, GoldManager.count());
		Assert.Contains("goldCount: \"" + GoldManager.count() + "\"", screen);
		Assert.Contains("Text: \"Thank you! You got 10 gold.\"", screen);
		// The video is spent: the passive button covers it, also when the shop opens again.
		Assert.Contains("buyButtonPassive\n", screen);
		Assert.Contains("buyButtonPassive\n", Run("click " + shop + " Close\nclick Settings showInAppPopup\nshow " + shop));
	}

	[Fact]
	public void EndlessGameOverShowsAnInterstitialOnlyWhenTheTimerAllows()
	{
		Home();
		Run("click Canvas PlayEndlessGame\nwait 2");
		// A new player without no-ads, online: the banner is up.
		Assert.True(Appodeal.bannerVisible);
		int ads = Interstitials();
		// The first game is spared.
		EndlessGameOver();
		Assert.Equal(1, Open("GameOverPopup"));
		Assert.Equal(ads, Interstitials());
		Run("click Canvas/GameOverPopup(Clone) retryGame+Close\nwait 1");
		EndlessGameOver();
		Assert.Equal(1, Open("RewardedVideoPopup"));
		Assert.Equal(ads + 1, Interstitials());
		Assert.Equal(0, Open("LoadingPopup"));
		// Shown a moment ago: the next game over waits for the timer.
		Run("click Canvas/RewardedVideoPopup(Clone) Close\nclick Canvas/CenterGroup/Buttons/RetryButton OnMouseDown\nwait 1");
		EndlessGameOver();
		Assert.Equal(ads + 1, Interstitials());
		Run("click Canvas/CenterGroup/Buttons/PauseButton OpenPopup\nclick Canvas/SettingsPopup(Clone)/HomeButton PerformTransition\nwait 1");
		Assert.False(Appodeal.bannerVisible);
	}

	[Fact]
	public void TheSmallPopupsOpenAndCloseAsTheirButtonsSay()
	{
		string prefs = Path.GetTempFileName();
		Home(prefs);
		PlayerPrefs.SetInt("Game.gameSession", 9);
		Restart(prefs);
		Run("wait 6\nclick Canvas/RateUsPopup(Clone) rateUs+Close");
		Assert.Equal("market://details?id=com.quavivel.game", Application.lastOpenedURL);
		Restart(prefs);
		Assert.DoesNotContain("RateUsPopup", Run("wait 6\nshow Canvas"));

		Run("click Canvas/CenterGroup/Buttons/NotificationButton OpenPopup\nclick Canvas/NotificationPopup(Clone) ClickedYes+Close");
		Assert.True(OneSignal.registered);
		Run("click Canvas/CenterGroup/Buttons/QuitButton OpenPopup\nclick Canvas/OnQuitPopup(Clone) StayClicked");
		Assert.Equal(0, Open("OnQuitPopup") + Open("NotificationPopup"));
		GameObject canvas = GameObject.Find("Canvas");
		Run("click Canvas/CenterGroup/Buttons/QuitButton OpenPopup\nclick Canvas/OnQuitPopup(Clone) QuitClicked");
		Assert.Equal("Home", SceneManager.GetActiveScene().name);
		Assert.True(canvas == null);

		Run("click Canvas PlayEndlessGame\nwait 2\nkey Escape\nwait 0.2\nkey Escape\nwait 0.2");
		Assert.Equal(1, Open("SettingsPopup"));
		File.Delete(prefs);
	}

	[Fact]
	public async Task LoggedMessagesReachTheServiceWithTheirLevel()
	{
		Home();
		string id = Guid.NewGuid().ToString("N");
		Debug.Log("note " + id);
		Debug.LogError("error " + id);
		Debug.Log("Stale touch detected!");
		Run("wait 1");
		var posted = new List<string>();
		foreach (JSONNode l in JSON.Parse(await new HttpClient().GetStringAsync(Service.url + "/_posted?i=log")).AsArray)
			posted.Add(l["level"].Value + ": " + l["message"].Value);
		Assert.Contains("Log: note " + id, posted);
		Assert.Contains("Error: error " + id, posted);
		Assert.DoesNotContain("Log: Stale touch detected!", posted);
	}

	[Fact]
	public void ApprovedPurchasesPayTheSettingsGoldOrRemoveAdsFromTheNextLaunch()
	{
		string prefs = Path.GetTempFileName();
		Home(prefs);
		Run("click Settings showInAppPopup");
		int gold = GoldManager.count();
		foreach (var buy in new[] { ("buyTear1", Settings.settings_tear1Star), ("buyTear2", Settings.settings_tear2Star), ("buyTear3", Settings.settings_tear3Star) })
		{
			// Only the approved first purchase pays.
			UnityPurchasing.ApproveNextPurchaseForTest();
			string screen = Run("click " + shop + " " + buy.Item1 + "\nclick " + shop + " " + buy.Item1 + "\nshow Canvas");
			gold += buy.Item2;
			Assert.Equal(gold, GoldManager.count());
			Assert.Contains("goldCount: \"" + gold + "\"", screen);
			Assert.Contains("MessagePopup(Clone)\n    Text: \"Gold added\"", screen);
			Run("click Canvas/MessagePopup(Clone) Close");
		}
		// Restoring is Apple's only; elsewhere it says so and restores nothing.
		Run("click " + shop + " restoreProducts");
		Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", logs);
		Assert.False(PlayerPrefs.HasKey("Game.noAds"));
		UnityPurchasing.ApproveNextPurchaseForTest();
		Assert.Contains("Text: \"Ads removed\"", Run("click " + shop + " buyNoAds\nshow Canvas"));
		Assert.Equal(1, PlayerPrefs.GetInt("Game.noAds"));

		// The next launch shows no banner, no interstitial, and a rewarded video pays without an ad.
		Restart(prefs);
		Run("wait 6\nclick Canvas PlayEndlessGame\nwait 2");
		int ads = AppLovin.shown.Count + Appodeal.shown.Count;
		bool paid = false;
		AdSystem.instance.showInterstitial();
		AdSystem.instance.ShowRewardedVideo(() => paid = true, null);
		Assert.True(paid);
		Assert.False(Appodeal.bannerVisible);
		Assert.Equal(ads, AppLovin.shown.Count + Appodeal.shown.Count);
		File.Delete(prefs);
	}

	[Fact]
	public void AdsWaitForTheirTimersAndSpareNewPlayers()
	{
		Home();
		Settings s = Settings.instance;
		AdSystem.previousAdShownTime = DateTime.Now.AddSeconds(5 - Settings.settings_adFrequencySeconds);
		Assert.False(s.checkAdSeconds());
		AdSystem.previousAdShownTime = DateTime.Now.AddSeconds(-Settings.settings_adFrequencySeconds);
		Assert.True(s.checkAdSeconds());
		// A player is new up to newUserMinutes after the first session, that minute included.
		Ago("Game.firstSession", TimeSpan.FromMinutes(Settings.settings_newUserMinutes));
		Assert.True(s.checkNewUser());
		Ago("Game.firstSession", TimeSpan.FromMinutes(Settings.settings_newUserMinutes + 1));
		Assert.False(s.checkNewUser());

		// Back from the background, a focus ad needs every one of its checks.
		int ads = Interstitials();
		Action allow = () =>
		{
			Ago("Game.firstSession", TimeSpan.FromDays(3));
			PlayerPrefs.SetInt("Game.bestScoreEndless", 1001);
			Settings.settings_focusAd = 1;
			Settings.lastFocusAdDate = DateTime.Now.AddSeconds(-Settings.settings_focusAdFrequencySeconds);
			AdSystem.previousAdShownTime = AdSystem.previousAdShowStartTime = DateTime.Now.AddSeconds(-Settings.settings_adFrequencySeconds);
		};
		var blockers = new Action[] {
			() => PlayerPrefs.SetInt("Game.bestScoreEndless", 1000),
			() => Ago("Game.firstSession", TimeSpan.FromDays(1)),
			() => Settings.settings_focusAd = 0,
			() => Settings.lastFocusAdDate = DateTime.Now.AddSeconds(5 - Settings.settings_focusAdFrequencySeconds),
			() => AdSystem.previousAdShownTime = DateTime.Now.AddSeconds(5 - Settings.settings_adFrequencySeconds),
			() => AdSystem.previousAdShowStartTime = DateTime.Now.AddSeconds(5 - Settings.settings_adFrequencySeconds),
			() => { },
		};
		foreach (Action block in blockers)
		{
			allow();
			block();
			GameObject.Find("Settings").SendMessage("OnApplicationPause", false);
			Run("wait 1");
		}
		Assert.Equal(ads + 1, Interstitials());
		// The ad just shown holds back the next resume.
		GameObject.Find("Settings").SendMessage("OnApplicationPause", false);
		Assert.Equal(ads + 1, Interstitials());
		Assert.Equal(0, Open("LoadingPopup"));
	}

	[Fact]
	public void AfterAnAdTheGiftPaysThreeGoldOncePerQuarterHour()
	{
		Home();
		int gold = GoldManager.count();
		// The debug stand-in ad: closing it counts as an interstitial shown.
		Settings.instance.StartCoroutine(Settings.instance.showTestAd(1, "Applovin"));
		Assert.Contains("text: \"Applovin\"", Run("wait 2\nshow Canvas/TestAd(Clone)"));
		string screen = Run("click Canvas/TestAd(Clone) CloseAd+Close\nwait 1\nshow Canvas");
		Assert.Contains("GiftPopup(Clone)\n    Text: \"Thank you! You got 3 gold.\"", screen);
		Assert.Contains("goldCount: \"" + (gold + 3) + "\"", screen);
		Assert.InRange((Settings.nextGiftDate - DateTime.Now).TotalMinutes, 14.9, 15);
		Run("click Canvas/GiftPopup(Clone) Close");
		AdSystem.instance.showInterstitial();
		Run("wait 1");
		Assert.Equal(0, Open("GiftPopup"));
		Settings.nextGiftDate = DateTime.Now;
		AdSystem.instance.showInterstitial();
		Run("wait 1");
		Assert.Equal(1, Open("GiftPopup"));
		Assert.Equal(gold + 6, GoldManager.count());
	}

	[Fact]
	public void RewardedVideosRunTheRewardOrOnAnUnfinishedCloseTheCloseCallback()
	{
		Home();
		int rewarded = 0, closed = 0, appLovin = AppLovin.shown.Count, appodeal = Appodeal.shown.Count;
		// AppLovin serves its share, then Appodeal; each watched video pays once.
		for (int i = 0; i < 3; i++) AdSystem.instance.ShowRewardedVideo(() => rewarded++, () => closed++);
		Assert.Equal(new[] { 3, 0, 2, 1 }, new[] { rewarded, closed, AppLovin.shown.Count - appLovin, Appodeal.shown.Count - appodeal });
		AdSystem.instance.onRewardedVideoClosed(false);
		Assert.Equal(new[] { 3, 1 }, new[] { rewarded, closed });
		// A loading popup that no ad closes closes itself after six seconds.
		Settings.instance.LoadingPopup(true);
		Assert.Equal(1, Open("LoadingPopup"));
		Run("wait 6.1");
		Assert.Equal(0, Open("LoadingPopup"));
	}

	[Fact]
	public void TheDayIndexCountsWholeDaysAndEachDayPaysItsOwnRewardOnce()
	{
		Home();
		int[] pay = { 10, 20, 30, 80, 50, 60, 70, 0 };
		// A minute before a full day it is still day one, already paid; days three to seven pay their own gold, then nothing.
		Ago("Game.firstSession", TimeSpan.FromMinutes(24 * 60 - 1));
		Settings.instance.GetComponent<DailyRewardCheck>().Check();
		Assert.Equal(0, Open("DailyRewardPopup"));
		for (int day = 3; day <= 8; day++)
		{
			int gold = GoldManager.count();
			Ago("Game.firstSession", TimeSpan.FromMinutes((day - 1) * 24 * 60 + 1));
			Settings.instance.GetComponent<DailyRewardCheck>().Check();
			Settings.instance.GetComponent<DailyRewardCheck>().Check();
			string screen = Run("wait 1\nshow Canvas");
			Assert.Equal(gold + pay[day - 1], GoldManager.count());
			Assert.Equal(day <= 7 ? 1 : 0, Open("DailyRewardPopup"));
			// Every claimed day is marked; the skipped day two stays unmarked.
			if (day == 7)
			{
				Assert.Contains("day2\n        given (inactive)", screen);
				Assert.Equal(2, screen.Split("given (inactive)").Length);
			}
			if (day <= 7) Run("click Canvas/DailyRewardPopup(Clone) Close");
		}
	}
}
