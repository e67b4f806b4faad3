// Стоит вместо Google Mobile Ads: загрузка удается, показ печатает строку.
using System;

namespace GoogleMobileAds.Api {

	public class AdRequest {
		public class Builder {
			public AdRequest Build ()
			{
				return new AdRequest ();
			}
		}
	}

	public class InterstitialAd {
		private bool loaded;

		public InterstitialAd (string adUnitId)
		{
		}

		public void LoadAd (AdRequest request)
		{
			// Here loading succeeds at once; the real SDK loads asynchronously and may fail.
			loaded = true;
		}

		public bool IsLoaded ()
		{
			return loaded;
		}

		public void Show ()
		{
			loaded = false;
			Console.WriteLine ("Google Mobile Ads: interstitial shown");
		}
	}
}
