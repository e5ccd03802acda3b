// Stand-in only: the part of the Unity engine that a host program or a test drives, since there is no engine here.
// Host.Frame runs one frame (Start, physics, Update, coroutines, Invoke, LateUpdate, end-of-frame, destroys, scene loads);
// RegisterScene names the builder that makes a scene's objects, as the scene file would in Unity;
// Prefab makes a GameObject that stays out of the frame, as a prefab asset does, until it is instantiated.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {

	public static class Host {
		public const float DefaultDeltaTime = 1f / 60f;
		internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();

		// Every exception the game's code threw inside the frame, and every error it logged.
		public static readonly List<string> Errors = new List<string>();

		public static void Frame(float deltaTime = DefaultDeltaTime) {
			Time.Advance(deltaTime);
			Input.BeginFrame();
			Lifecycle.RunFrame();
			Input.EndFrame();
		}

		public static void RunSeconds(float seconds, float deltaTime = DefaultDeltaTime) {
			int frames = Mathf.CeilToInt(seconds / deltaTime - 0.0001f);
			for (int i = 0; i < frames; i++)
				Frame(deltaTime);
		}

		// Runs frames until the condition holds; false if it did not within maxSeconds of unscaled time.
		public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float deltaTime = DefaultDeltaTime) {
			for (float t = 0f; t <= maxSeconds; t += deltaTime) {
				if (condition())
					return true;
				Frame(deltaTime);
			}
			return condition();
		}

		public static void RegisterScene(string name, Action build) {
			int i = scenes.FindIndex(s => s.name == name);
			if (i >= 0)
				scenes[i] = (name, build);
			else
				scenes.Add((name, build));
		}

		public static GameObject Prefab(string name) {
			var go = new GameObject(name);
			go.isPrefab = true;
			return go;
		}

		// Runs a callback once a frame after Update, as an engine system would (used by other stand-ins).
		public static void AddFrameHook(Action hook) {
			Lifecycle.frameHooks.Add(hook);
		}

		// Destroys every object, forgets the scenes and starts the clock again: a fresh start of the player.
		public static void Reset() {
			Lifecycle.DestroyEverything();
			scenes.Clear();
			SceneManager.ResetState();
			Time.ResetClock();
			Input.ResetState();
			Physics.ResetState();
			AudioListener.volume = 1f;
			Application.isQuitting = false;
			Errors.Clear();
		}
	}
}
