/*
 * Keeps one interstitial ad loaded. Start requests the first one, and GameOver shows it only if
 * loading has finished, then always requests a fresh one that replaces the previous object.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class Admob : MonoBehaviour {

	// Тестовый блок межстраничной рекламы
	private const string adUnitId = "ca-app-pub-3940256099942544/1033173712";

	private InterstitialAd interstitial;

	void Start () {
		requestInterstitial ();
	}

	// Показ рекламы и загрузка следующей
	public void GameOver ()
	{
		if (interstitial.IsLoaded ()) {
			interstitial.Show ();
		}
		requestInterstitial ();
	}

	private void requestInterstitial ()
	{
		interstitial = new InterstitialAd (adUnitId);
		interstitial.LoadAd (new AdRequest.Builder ().Build ());
	}
}
