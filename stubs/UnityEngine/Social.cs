// Sign-in stand-in for Unity's Social API (no game service here): the local player always signs in; achievements and leaderboards do nothing but answer.
using System;

namespace UnityEngine.SocialPlatforms {

	public interface ILocalUser {
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine {
	using UnityEngine.SocialPlatforms;

	public static class Social {
		sealed class LocalPlayer : ILocalUser {
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback) {
				authenticated = true;
				callback?.Invoke(true);
			}
		}

		static readonly LocalPlayer player = new LocalPlayer();

		public static ILocalUser localUser { get { return player; } }

		public static void ReportProgress(string achievementId, double progress, Action<bool> callback) {
			callback?.Invoke(player.authenticated);
		}

		public static void ShowAchievementsUI() {
		}

		public static void ShowLeaderboardUI() {
		}
	}
}
