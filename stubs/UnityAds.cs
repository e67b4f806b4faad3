// Стоит вместо Unity Ads: видео «идет» сразу и досмотрено до конца; тест может сменить исход.
using System;

namespace UnityEngine.Advertisements {

	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		public static ShowResult result = ShowResult.Finished;

		public static bool IsReady (string placementId)
		{
			return true;
		}

		public static void Show (string placementId, ShowOptions showOptions)
		{
			Console.WriteLine ("Unity Ads: video " + placementId + " " + result);
			showOptions.resultCallback (result);
		}
	}
}
