/*
 * Exercises the cloud save window and the colour-tap check on the test host. CloudScene builds the
 * window under an inactive root, so every field is wired before its components wake, and deletes
 * the savedgames folder so a test starts with nothing saved. The first test saves, wipes all prefs
 * and managers, loads and restarts to prove the values come back. The second drives the warnings
 * that compare play time. The third scores taps on coloured boxes.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The cloud save window of the menu (CloudSaveHandler with its SaveData), its Google button and the colour-tap check.
public static class CloudScene {
	/// <summary>
	/// Panels are looked up by child name, so these names must match the ones Shown and the handler
	/// use; Nodes.Field sets the handler field of the same name to each panel.
	/// </summary>
	public static CloudSaveHandler Build() {
		var root = new GameObject("CloudSave");
		// The root stays inactive until every reference is set, so anything the handler does when
		// enabled sees a finished window.
		root.SetActive(false);
		var handler = root.AddComponent<CloudSaveHandler>();
		handler.sd = root.AddComponent<SaveData>();
		handler.saveInfo = Nodes.Child<UILabel>(Nodes.Child(root, "window", false), "info");
		foreach (string n in new[] { "blocker", "saveSuccess", "loadSuccess", "saveWarning", "loadWarning" })
			Nodes.Field(handler, n, Nodes.Child(root, n, false));
		root.SetActive(true);
		return handler;
	}

	public static bool Shown(CloudSaveHandler handler, string child) {
		// Reads activeSelf rather than activeInHierarchy, so a panel counts as shown even while
		// its parent is hidden.
		return handler.transform.Find(child).gameObject.activeSelf;
	}

	public static void ClearCloud() {
		// The folder is deleted recursively and only if present, so the first run does not fail on
		// a missing folder.
		string folder = Path.Combine(Application.persistentDataPath, "savedgames");
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
	}
}

public class CloudSaveTests : GameTest {
	/// <summary>
	/// These prefs are compared before the save and after the load; an int pref is read back as its
	/// string form, so both kinds fit one array.
	/// </summary>
	static readonly string[] keys = { "gamedata", "edna_attributes", "inventory", "selected", "costume_edna_1" };

	[Fact]
	public void SaveSendsTheSaveToTheCloudAndLoadBringsItBackOnAFreshPhone() {
		CloudScene.ClearCloud();
		TitleScene.BuildManagers();
		var button = new GameObject("BtnCloud");
		button.AddComponent<UIButton>();
		button.AddComponent<GoogleServiceButton>();
		Host.Frame();
		Assert.True(button.GetComponent<UIButton>().isEnabled);
		GameDataManager gdm = GameDataManager.instance;
		gdm.AddGold(1234);
		gdm.LoadEdnaData().level = 9;
		gdm.SaveData();
		InventoryManager.instance.AddItem("radiant_gem", ItemCategory.material, 3);
		InventoryManager.instance.SaveInventoryData();
		PlayerPrefs.SetString("selected", "edna");
		PlayerPrefs.SetInt("costume_edna_1", 1);
		// Every key must be set by now: a missing one gives null here but "0" after the load, and
		// the two arrays would differ.
		string[] saved = keys.Select(k => PlayerPrefs.HasKey(k) ? PlayerPrefs.GetString(k, PlayerPrefs.GetInt(k).ToString()) : null).ToArray();
		// 100 seconds of play formats as 00:01:40, the text expected after Save; with nothing
		// saved yet, the window reads 00:00:00.
		gdm.timeCounter = 100f;

		CloudSaveHandler handler = CloudScene.Build();
		handler.OpenSavedGame();
		Assert.True(CloudScene.Shown(handler, "window"));
		Assert.Equal("saved at 00:00:00 playtime", handler.saveInfo.text);
		handler.Save();
		Assert.True(CloudScene.Shown(handler, "saveSuccess"));
		Assert.Equal("saved at 00:01:40 playtime", handler.saveInfo.text);

		// Reset and DeleteAll leave only the saved copy, so the load below is the only way these
		// values can return.
		Host.Reset();
		PlayerPrefs.DeleteAll();
		TitleScene.BuildManagers();
		Host.Frame();
		handler = CloudScene.Build();
		handler.OpenSavedGame();
		handler.Load();
		Assert.False(CloudScene.Shown(handler, "loadWarning"));
		Assert.True(CloudScene.Shown(handler, "loadSuccess"));
		Assert.Equal(saved, keys.Select(k => PlayerPrefs.GetString(k, PlayerPrefs.GetInt(k).ToString())).ToArray());
		// Closing the load notice quits the app, so fresh managers after the next reset must read
		// the loaded prefs.
		handler.CloseLoadInfo();
		Assert.True(Application.isQuitting);

		Host.Reset();
		TitleScene.BuildManagers();
		Assert.Equal(1234, GameDataManager.instance.gold);
		Assert.Equal(9, GameDataManager.instance.LoadEdnaData().level);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheCloudCopyWarnsBeforeItIsOverwrittenByLessPlayOrLoadedOverMore() {
		CloudScene.ClearCloud();
		TitleScene.BuildManagers();
		Host.Frame();
		GameDataManager gdm = GameDataManager.instance;
		CloudSaveHandler handler = CloudScene.Build();
		gdm.timeCounter = 100f;
		handler.OpenSavedGame();
		handler.Save();
		handler.CloseSaveInfo();

		// 50 seconds is less than the 100 already saved, so Save shows the warning instead of
		// success until ProceedSave confirms it.
		gdm.timeCounter = 50f;
		handler.OpenSavedGame();
		Assert.Equal("saved at 00:01:40 playtime", handler.saveInfo.text);
		handler.Save();
		Assert.True(CloudScene.Shown(handler, "saveWarning"));
		Assert.False(CloudScene.Shown(handler, "saveSuccess"));
		handler.ProceedSave();
		Assert.False(CloudScene.Shown(handler, "saveWarning"));
		Assert.Equal("saved at 00:00:50 playtime", handler.saveInfo.text);

		// 500 seconds is more than the saved 50, so Load warns and leaves the local selected hero
		// as soul.
		gdm.timeCounter = 500f;
		PlayerPrefs.SetString("selected", "soul");
		handler.OpenSavedGame();
		handler.Load();
		Assert.True(CloudScene.Shown(handler, "loadWarning"));
		Assert.False(CloudScene.Shown(handler, "loadSuccess"));
		Assert.Equal("soul", PlayerPrefs.GetString("selected"));
		handler.CloseLoadWarning();
		Assert.False(CloudScene.Shown(handler, "loadWarning"));

		// signed out: opening the window signs in again instead
		GoogleServiceManager.instance.connected = false;
		handler.CloseSaveWindow();
		// With the manager disconnected, opening keeps the window closed and reconnects instead,
		// as the next two asserts check.
		handler.OpenSavedGame();
		Assert.False(CloudScene.Shown(handler, "window"));
		Assert.True(GoogleServiceManager.instance.connected);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheColourTapCheckScoresTheNamedColourAndNeverDropsBelowZero() {
		var root = new GameObject("Confirm");
		root.SetActive(false);
		// The root stays inactive until the six boxes, the hint and the slider are set.
		var game = root.AddComponent<CloudSaveConfirm>();
		GameObject grid = Nodes.Child(root, "grid");
		game.boxes = new ConfirmBoxes[6];
		for (int i = 0; i < 6; i++) {
			GameObject box = Nodes.Child(grid, "box" + i);
			box.AddComponent<UISprite>();
			box.AddComponent<UIButton>();
			game.boxes[i] = box.AddComponent<ConfirmBoxes>();
		}
		game.hint = Nodes.Child<UILabel>(root, "hint");
		game.progress = Nodes.Child<UISlider>(root, "progress");
		root.SetActive(true);
		Host.Frame();
		game.StartGame();
		string[] names = { "WHITE", "BLUE", "RED", "YELLOW", "GREEN", "BLACK" };
		Color[] colours = { Color.white, Color.blue, Color.red, Color.yellow, Color.green, Color.black };
		// Maps the hint's colour name to a Color by shared index, e.g. hint BLUE gives index 1 and
		// Color.blue. It then keeps the boxes whose sprite colour matches (right true) or does not
		// match.
		ConfirmBoxes[] Matching(bool right) {
			Color named = colours[System.Array.IndexOf(names, game.hint.text)];
			return game.boxes.Where(b => (b.GetComponent<UISprite>().color == named) == right).ToArray();
		}

		// A wrong tap on a zero score must leave progress at 0 rather than going negative.
		Matching(false)[0].SendMessage("OnClick");
		Assert.Equal(0f, game.progress.value);
		for (int i = 1; i <= 5; i++) {
			ConfirmBoxes right = Assert.Single(Matching(true));
			// The matching box's sprite colour and its button's default colour must agree.
			Assert.Equal(right.GetComponent<UISprite>().color, right.GetComponent<UIButton>().defaultColor);
			right.SendMessage("OnClick");
			// Each right tap adds a fifth, e.g. after the third tap progress is 3/5 = 0.6, checked
			// to three places.
			Assert.Equal(i / 5f, game.progress.value, 3);
		}
		Assert.Empty(Host.Errors);
	}
}
