// Stand-in for UnityEngine's Random (the Unity engine is not available here): our own code, written from the game's calls.
using System;

namespace UnityEngine {
	public static class Random {
		static System.Random rng = new System.Random(Environment.TickCount);

		public static void InitState(int seed) { rng = new System.Random(seed); }

		public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		public static float Range(float min, float max) => min + (max - min) * value;

		public static Vector3 insideUnitSphere {
			get {
				while (true) {
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}
	}
}
