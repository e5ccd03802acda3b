using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: Unity would load the first scene and call its scripts. This does the engine's part for the title
// scene and no more: builds it, runs frames, presses Start as its button would, runs until the title screen
// loads the next scene, and prints what happened. The save (PlayerPrefs.txt in the working folder) stays for the next run.
public static class Program {
	public static int Main() {
		StartScreen screen = null;
		Host.RegisterScene("start", () => screen = TitleScene.Build());
		SceneManager.LoadScene("start");
		Host.RunSeconds(1f);
		Console.WriteLine("Title screen up; pressing Start");
		screen.GoToNext();
		if (!Host.RunUntil(() => SceneManager.GetActiveScene().name != "start", 10f)) {
			Console.Error.WriteLine("The title screen did not load the next scene");
			return 1;
		}
		Console.WriteLine("Next scene: " + SceneManager.GetActiveScene().name);
		foreach (string key in new[] { "fromStart", "selected", "loadLevel" })
			Console.WriteLine("PlayerPrefs " + key + " = " + (PlayerPrefs.HasKey(key) ? (key == "fromStart" ? PlayerPrefs.GetInt(key).ToString() : PlayerPrefs.GetString(key)) : "(not set)"));
		PlayerPrefs.Save();
		return Host.Errors.Count == 0 ? 0 : 1;
	}
}
