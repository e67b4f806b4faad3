/*
 * Calls done synchronously with 0 when the rewarded video is not ready. Otherwise it shows the
 * video and maps the result in the callback, where any unlisted result also gives 0.
 */
using System;
using UnityEngine.Advertisements;

public static class OpenChoose {

	// Видео за награду: 1 досмотрено, 0 ошибка или не готово, 2 пропущено
	public static void showAd (Action<int> done)
	{
		if (!Advertisement.IsReady ("rewardedVideo")) {
			done (0);
			return;
		}
		ShowOptions options = new ShowOptions ();
		options.resultCallback = (ShowResult result) => {
			if (result == ShowResult.Finished) {
				done (1);
			} else if (result == ShowResult.Skipped) {
				done (2);
			} else {
				done (0);
			}
		};
		Advertisement.Show ("rewardedVideo", options);
	}
}
