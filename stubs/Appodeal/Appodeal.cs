// Stand-in for the Appodeal ads SDK (AppodealAds.Unity.*): after initialize the given ad types are loaded; show runs the registered listener's callbacks at once, as the SDK reports a watched ad.
using System.Collections.Generic;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
	public interface IInterstitialAdListener
	{
		void onInterstitialLoaded(bool isPrecache);
		void onInterstitialFailedToLoad();
		void onInterstitialShown();
		void onInterstitialClosed();
		void onInterstitialClicked();
	}
	public interface IRewardedVideoAdListener
	{
		void onRewardedVideoLoaded();
		void onRewardedVideoFailedToLoad();
		void onRewardedVideoShown();
		void onRewardedVideoFinished(int amount, string name);
		void onRewardedVideoClosed(bool finished);
	}
}

namespace AppodealAds.Unity.Api
{
	public class Appodeal
	{
		public const int INTERSTITIAL = 3, BANNER = 4, BANNER_TOP = 16, REWARDED_VIDEO = 128;

		// What was shown ("INTERSTITIAL", "REWARDED_VIDEO"), and whether a banner is up.
		public static List<string> shown = new List<string>();
		public static bool bannerVisible;

		static int types;
		static IInterstitialAdListener interstitialListener;
		static IRewardedVideoAdListener rewardedListener;

		public static void initialize(string appKey, int adTypes) { types |= adTypes; }
		/// <summary>
		/// Ignored here; the SDK stops using that ad network.
		/// </summary>
		public static void disableNetwork(string network) {}
		public static void disableLocationPermissionCheck() {}
		public static void setInterstitialCallbacks(IInterstitialAdListener listener) { interstitialListener = listener; }
		public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { rewardedListener = listener; }

		/// <summary>
		/// True once the type is initialized; the SDK waits for a fetched ad.
		/// </summary>
		public static bool isLoaded(int adType) { return adType != 0 && (types & adType) == adType; }

		public static bool show(int adType)
		{
			if ((adType & (BANNER | BANNER_TOP)) != 0) {
				if (isLoaded(BANNER))
					bannerVisible = true;
				return bannerVisible;
			}
			if (!isLoaded(adType))
				return false;
			if (adType == INTERSTITIAL) {
				shown.Add("INTERSTITIAL");
				if (interstitialListener != null) {
					interstitialListener.onInterstitialShown();
					interstitialListener.onInterstitialClosed();
				}
			} else if (adType == REWARDED_VIDEO) {
				shown.Add("REWARDED_VIDEO");
				if (rewardedListener != null) {
					rewardedListener.onRewardedVideoShown();
					rewardedListener.onRewardedVideoFinished(1, "reward");
					rewardedListener.onRewardedVideoClosed(true);
				}
			}
			return true;
		}

		public static void hide(int adType)
		{
			if ((adType & (BANNER | BANNER_TOP)) != 0)
				bannerVisible = false;
		}
	}
}
