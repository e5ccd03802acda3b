// Stand-in for UnityEngine.Application, Debug and Resources (the Unity engine is not available here): our own code.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine {

	public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, Android, IPhonePlayer }

	public static class Application {
		public static bool isQuitting { get; internal set; }
		public static readonly List<string> openedUrls = new List<string>();

		/// <summary>
		/// Always LinuxPlayer in this stub; Unity reports the running platform.
		/// </summary>
		public static RuntimePlatform platform {
			get { return RuntimePlatform.LinuxPlayer; }
		}

		/// <summary>
		/// The working folder in this stub; Unity gives a per-application data folder.
		/// </summary>
		public static string persistentDataPath {
			get { return Environment.CurrentDirectory; }
		}

		public static string loadedLevelName {
			get { return SceneManager.GetActiveScene().name; }
		}

		public static void LoadLevel(string name) {
			SceneManager.LoadScene(name);
		}

		/// <summary>
		/// Unlike a Unity player build, the program keeps running: this only flags, saves and logs.
		/// </summary>
		public static void Quit() {
			isQuitting = true;
			PlayerPrefs.Save();
			Debug.Log("Application.Quit");
		}

		public static void OpenURL(string url) {
			openedUrls.Add(url);
			Debug.Log("Application.OpenURL " + url);
		}
	}

	public static class Debug {
		public static bool printLogs = true;

		// a release build, as the game ships
		public static bool isDebugBuild {
			get { return false; }
		}

		public static void Log(object message) {
			if (printLogs)
				Console.WriteLine(message);
		}

		public static void LogWarning(object message) {
			if (printLogs)
				Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message) {
			Host.Errors.Add(message?.ToString());
			Console.Error.WriteLine("Error: " + message);
		}

		public static void LogException(Exception e) {
			Host.Errors.Add(e.ToString());
			Console.Error.WriteLine("Exception: " + e);
		}
	}

	public class TextAsset : Object {
		public string text { get; }

		public TextAsset(string text) {
			this.text = text;
		}

		public override string ToString() {
			return text;
		}
	}

	// Resources.Load reads the game's src/Resources folder (copied beside the program), a text file becoming a TextAsset.
	public static class Resources {
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) {
			foreach (string file in Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0])
				if (Path.GetFileNameWithoutExtension(file) == path || Path.GetFileName(file) == path)
					return new TextAsset(File.ReadAllText(file)) { name = path };
			return null;
		}
	}
}
