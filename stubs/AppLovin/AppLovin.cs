// Stand-in for the AppLovin SDK: once InitializeSdk ran, preloading loads an ad; showing one sends the SDK's events as Unity messages (onAppLovinEventReceived) to the listener object.
using System.Collections.Generic;
using UnityEngine;

public class AppLovin
{
	// What was shown ("INTER", "REWARDED").
	public static List<string> shown = new List<string>();

	static bool initialized, interstitialLoaded, rewardedLoaded;
	static string listener;

	public static void SetSdkKey(string key) {}
	public static void InitializeSdk() { initialized = true; }
	public static void SetUnityAdListener(string gameObjectName) { listener = gameObjectName; }

	public static void PreloadInterstitial() { interstitialLoaded |= initialized; }
	public static bool HasPreloadedInterstitial() { return interstitialLoaded; }
	public static void ShowInterstitial()
	{
		if (!interstitialLoaded)
			return;
		interstitialLoaded = false;
		shown.Add("INTER");
		Send("DISPLAYEDINTER", "HIDDENINTER");
	}

	public static void LoadRewardedInterstitial() { rewardedLoaded |= initialized; }
	public static bool IsIncentInterstitialReady() { return rewardedLoaded; }
	public static void ShowRewardedInterstitial()
	{
		if (!rewardedLoaded)
			return;
		rewardedLoaded = false;
		shown.Add("REWARDED");
		Send("DISPLAYEDREWARDED", "VIDEOBEGAN", "VIDEOSTOPPED", "REWARDAPPROVED", "HIDDENREWARDED");
	}

	static void Send(params string[] events)
	{
		foreach (string ev in events) {
			GameObject target = listener == null ? null : GameObject.Find(listener);
			if (target != null)
				target.SendMessage("onAppLovinEventReceived", ev);
		}
	}
}
