// Stand-in for the NiobiumStudios Daily Rewards asset (not in the repo): daily and timed rewards on the machine's clock, kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace NiobiumStudios {

	// The part both kinds share: one instance of each, the clock, and the dates kept in PlayerPrefs.
	// now is the machine's clock plus whatever a debug button added by setting it (there is no time server).
	public abstract class DailyRewardsCore<T> : MonoBehaviour where T : DailyRewardsCore<T> {
		public static T instance;
		public static Action<bool, string> onInitialize;
		TimeSpan clockOffset;

		public DateTime now {
			get { return DateTime.Now + clockOffset; }
			set { clockOffset = value - DateTime.Now; }
		}

		protected virtual void Awake() {
			instance = (T)this;
			Load();
		}

		protected virtual void Start() {
			onInitialize?.Invoke(false, null);
		}

		protected abstract void Load();

		protected static DateTime LoadTime(string key) {
			DateTime t;
			return DateTime.TryParse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out t) ? t : DateTime.MinValue;
		}

		protected static void SaveTime(string key, DateTime t) {
			PlayerPrefs.SetString(key, t.ToString("o", CultureInfo.InvariantCulture));
			PlayerPrefs.Save();
		}
	}

	[Serializable]
	public class Reward {
		public string unit;
		public int reward;
	}

	// One reward a calendar day, going through rewards in order and starting again after the last.
	// PlayerPrefs "LastReward" (int, the last day claimed) and "LastRewardTime" (string, when), as SaveData bundles them.
	public class DailyRewards : DailyRewardsCore<DailyRewards> {
		public static Action<int> onClaimPrize;
		public List<Reward> rewards = new List<Reward>();
		public int lastReward;
		public int availableReward;
		[NonSerialized] public DateTime lastRewardTime;

		protected override void Load() {
			lastReward = PlayerPrefs.GetInt("LastReward");
			lastRewardTime = LoadTime("LastRewardTime");
		}

		// availableReward: the day (from 1) that can be claimed now, or 0 when today's has been claimed.
		public void CheckRewards() {
			availableReward = 0;
			if (lastRewardTime != DateTime.MinValue && now.Date <= lastRewardTime.Date)
				return;
			if (rewards.Count > 0 && lastReward >= rewards.Count)
				lastReward = 0;
			availableReward = lastReward + 1;
		}

		public void ClaimPrize() {
			CheckRewards();
			if (availableReward == 0) {
				Debug.LogWarning("DailyRewards: today's reward has already been claimed");
				return;
			}
			int day = availableReward;
			lastReward = day;
			lastRewardTime = now;
			availableReward = 0;
			PlayerPrefs.SetInt("LastReward", lastReward);
			SaveTime("LastRewardTime", lastRewardTime);
			onClaimPrize?.Invoke(day);
		}

		public Reward GetReward(int day) {
			return rewards[day - 1];
		}

		public void Reset() {
			PlayerPrefs.DeleteKey("LastReward");
			PlayerPrefs.DeleteKey("LastRewardTime");
			lastReward = 0;
			lastRewardTime = DateTime.MinValue;
			CheckRewards();
		}
	}

	// A prize every maxTime hours, counted from the last claim (at once when nothing was ever claimed).
	// PlayerPrefs "TimedRewardsTime" (string) holds the last claim; onCanClaim is sent once, from Update, when the wait is over.
	public class TimedRewards : DailyRewardsCore<TimedRewards> {
		public static Action onCanClaim;
		public static Action<int> onClaimPrize;
		public float maxTime = 4f;
		[NonSerialized] public DateTime lastRewardTime;
		bool announced;

		public TimeSpan timer {
			get {
				TimeSpan left = lastRewardTime.AddHours(maxTime) - now;
				return left > TimeSpan.Zero ? left : TimeSpan.Zero;
			}
		}

		protected override void Load() {
			lastRewardTime = LoadTime("TimedRewardsTime");
		}

		void Update() {
			if (announced || timer > TimeSpan.Zero)
				return;
			announced = true;
			onCanClaim?.Invoke();
		}

		public void ClaimReward(int index) {
			if (timer > TimeSpan.Zero) {
				Debug.LogWarning("TimedRewards: the timer is still running");
				return;
			}
			lastRewardTime = now;
			announced = false;
			SaveTime("TimedRewardsTime", lastRewardTime);
			onClaimPrize?.Invoke(index);
		}

		public void ReduceTimer(int hours) {
			if (timer <= TimeSpan.Zero)
				return;
			lastRewardTime = lastRewardTime.AddHours(-hours);
			SaveTime("TimedRewardsTime", lastRewardTime);
		}
	}
}
