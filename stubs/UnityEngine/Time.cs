// Stand-in for UnityEngine.Time (the Unity engine is not available here): the clock follows the frames the host runs.
namespace UnityEngine {

	public static class Time {
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeSinceLevelLoad { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		internal static void Advance(float dt) {
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
			// This grows only by the frame steps the host passes in, whereas in Unity it reads the
			// real clock.
			realtimeSinceStartup += dt;
			timeSinceLevelLoad += deltaTime;
			frameCount++;
		}

		internal static void LevelLoaded() {
			timeSinceLevelLoad = 0f;
		}

		internal static void ResetClock() {
			deltaTime = unscaledDeltaTime = time = unscaledTime = timeSinceLevelLoad = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
