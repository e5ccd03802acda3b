// Stand-in for a rewarded-video ad service (no ad network here): always ready; an ad "shown" finishes at once as watched.
// For the game's AdManager: Ads.RewardedVideo.IsReady(), then Show(watched => { if (watched) give the reward; }).
// The callback is called before Show returns. shownCount tells a test how many ads were shown.
using System;

namespace Ads {

	public static class RewardedVideo {
		public static int shownCount;

		public static bool IsReady() {
			return true;
		}

		public static void Show(Action<bool> onFinished) {
			shownCount++;
			onFinished?.Invoke(true);
		}
	}
}
