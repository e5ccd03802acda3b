// Stand-in for UnityEngine.SceneManagement (the Unity engine is not available here): loading a scene destroys every
// object not kept by DontDestroyOnLoad, makes the scene active, then runs the builder the host registered for it.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {

	public enum LoadSceneMode { Single, Additive }

	public struct Scene {
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager {
		static Scene active = new Scene { name = "", buildIndex = -1 };
		static string pending;
		static AsyncOperation pendingAsync;
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() {
			return active;
		}

		public static void LoadScene(string sceneName) {
			pending = sceneName;
		}

		public static void LoadScene(int sceneBuildIndex) {
			pending = Host.scenes[sceneBuildIndex].name;
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) {
			pendingAsync = new AsyncOperation(sceneName);
			return pendingAsync;
		}

		internal static void ProcessPending() {
			if (pendingAsync != null) {
				AsyncOperation op = pendingAsync;
				op.progress = 0.9f;
				if (op.allowSceneActivation) {
					pendingAsync = null;
					Load(op.sceneName);
					op.progress = 1f;
					op.isDone = true;
				}
			}
			if (pending != null) {
				string name = pending;
				pending = null;
				Load(name);
			}
		}

		static void Load(string name) {
			Lifecycle.UnloadScene();
			// A name not found in Host.scenes still unloads the old scene and makes one with
			// buildIndex -1 active here, whereas Unity logs an error and keeps the current scene.
			int index = Host.scenes.FindIndex(s => s.name == name);
			active = new Scene { name = name, buildIndex = index };
			Time.LevelLoaded();
			// Unity writes no such log line when a scene loads.
			Debug.Log("Scene loaded: " + name);
			if (index >= 0)
				Host.scenes[index].build?.Invoke();
			sceneLoaded?.Invoke(active, LoadSceneMode.Single);
		}

		internal static void ResetState() {
			active = new Scene { name = "", buildIndex = -1 };
			pending = null;
			pendingAsync = null;
			sceneLoaded = null;
		}
	}
}

namespace UnityEngine {

	public class AsyncOperation : YieldInstruction {
		internal readonly string sceneName;
		public bool allowSceneActivation = true;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }

		internal AsyncOperation(string sceneName) {
			this.sceneName = sceneName;
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
