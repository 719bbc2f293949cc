// Stand-in for the Appodeal ad service's interstitial listener (AppodealAds.Unity.Common), the five
// callbacks GameState implements.
namespace AppodealAds.Unity.Common {
	public interface IInterstitialAdListener {
		void onInterstitialLoaded(bool isPrecache);
		void onInterstitialFailedToLoad();
		void onInterstitialShown();
		void onInterstitialClosed();
		void onInterstitialClicked();
	}
}
