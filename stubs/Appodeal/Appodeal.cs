// Stand-in for the Appodeal ad service (AppodealAds.Unity.Api). There is no ad network here: the
// calls are accepted and remembered, no ad loads by itself, and nothing is paid. canShow answers
// false until a test's own code marks an ad type loaded (Appodeal.loaded); show of a loaded type
// tells the registered listener it was shown; hide hides the banner.
using System.Collections.Generic;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Api
{
	public class Appodeal
	{
		public const int INTERSTITIAL = 1;
		public const int BANNER_BOTTOM = 2;
		public const int BANNER_VIEW = 4;

		public enum LogLevel { None }

		/// <summary>The ad types a test has marked loaded; no ad loads by itself.</summary>
		public static int loaded;
		public static bool bannerShown;
		/// <summary>Every call made, as "name adTypes", for a test to read.</summary>
		public static readonly List<string> calls = new List<string>();

		static IInterstitialAdListener interstitialListener;
		static IBannerAdListener bannerListener;

		public static void setLogLevel(LogLevel level) { calls.Add("setLogLevel"); }
		public static void setTesting(bool test) { calls.Add("setTesting"); }
		public static void disableLocationPermissionCheck() { calls.Add("disableLocationPermissionCheck"); }
		public static void disableWriteExternalStoragePermissionCheck() { calls.Add("disableWriteExternalStoragePermissionCheck"); }
		public static void setChildDirectedTreatment(bool value) { calls.Add("setChildDirectedTreatment"); }
		public static void muteVideosIfCallsMuted(bool value) { calls.Add("muteVideosIfCallsMuted"); }
		public static void setAutoCache(int adTypes, bool autoCache) { calls.Add("setAutoCache " + adTypes); }
		public static void setSmartBanners(bool value) { calls.Add("setSmartBanners"); }
		public static void setBannerAnimation(bool value) { calls.Add("setBannerAnimation"); }
		public static void setTabletBanners(bool value) { calls.Add("setTabletBanners"); }
		public static void setBannerBackground(bool value) { calls.Add("setBannerBackground"); }
		public static void setBannerCallbacks(IBannerAdListener listener) { bannerListener = listener; }
		public static void setInterstitialCallbacks(IInterstitialAdListener listener) { interstitialListener = listener; }
		public static void initialize(string appKey, int adTypes) { calls.Add("initialize " + adTypes); }
		public static void onResume() { calls.Add("onResume"); }
		public static void cache(int adTypes) { calls.Add("cache " + adTypes); }

		public static bool canShow(int adTypes)
		{
			return (loaded & adTypes) != 0;
		}

		public static bool show(int adTypes)
		{
			calls.Add("show " + adTypes);
			if (!canShow(adTypes)) {
				return false;
			}
			if (adTypes == INTERSTITIAL) {
				// An interstitial is used up once shown.
				loaded &= ~INTERSTITIAL;
				if (interstitialListener != null) {
					interstitialListener.onInterstitialShown();
				}
			} else {
				bannerShown = true;
				if (bannerListener != null) {
					bannerListener.onBannerShown();
				}
			}
			return true;
		}

		public static void hide(int adTypes)
		{
			calls.Add("hide " + adTypes);
			bannerShown = false;
		}
	}
}
