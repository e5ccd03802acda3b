/*
 * Builds the loading scene in code and checks two things: that it shows one hero picture, fills
 * its bar over time and then opens the scene named by the "loadLevel" PlayerPrefs key, and that
 * its title and tip follow the "lang" key.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The "load" scene: the loader with its progress bar, tap prompt and hero pictures, a tip label and a localized title.
public static class LoadScene {
	public static LoadLevel Build() {
		// The root stays inactive while the fields are filled, so LoadLevel, LoadingTips and
		// LocalizeLabel start with them already set when it is activated.
		var root = new GameObject("Loading");
		root.SetActive(false);
		var load = root.AddComponent<LoadLevel>();
		load.progressBar = Nodes.Child<UISlider>(root, "progress");
		load.progressBar.value = 0f;
		load.tap = Nodes.Child(root, "tap", false);
		load.chara = new Animator[3];
		for (int i = 0; i < 3; i++)
			load.chara[i] = Nodes.Child<Animator>(root, "chara" + i, false);
		var tips = Nodes.Child<LoadingTips>(root, "tips");
		tips.label = tips.gameObject.AddComponent<UILabel>();
		// Two default tips and one for "id"; the title starts as "Loading", and its LocalizeLabel
		// carries the "id" text.
		tips.tips = new[] { "Roll to dodge.", "Upgrade your gear." };
		tips.tipsId = new[] { "Berguling untuk menghindar." };
		Nodes.Child<UILabel>(root, "title").text = "Loading";
		root.transform.Find("title").gameObject.AddComponent<LocalizeLabel>().id = "Memuat";
		root.SetActive(true);
		return load;
	}
}

public class LoadingTests : GameTest {
	[Fact]
	public void TheLoadSceneShowsAHeroFillsItsBarAndThenOpensTheNamedScene() {
		bool menuBuilt = false;
		// Scenes are registered with Host as builder callbacks; the menu's callback only records
		// that it ran.
		Host.RegisterScene("load", () => LoadScene.Build());
		Host.RegisterScene("menu", () => menuBuilt = true);
		PlayerPrefs.SetString("loadLevel", "menu");
		SceneManager.LoadScene("load");
		Host.Frame();
		LoadLevel load = Object.FindObjectOfType<LoadLevel>();
		UISlider bar = load.progressBar;
		// Exactly one of the three hero pictures is shown.
		Assert.Single(load.chara, c => c.gameObject.activeSelf);

		Host.RunSeconds(1.5f);
		// At 1.5 s the bar is between 0.3 and 0.7 and the scene is unchanged; within 3 s more the
		// menu opens with the bar full.
		Assert.InRange(bar.value, 0.3f, 0.7f);
		Assert.Equal("load", SceneManager.GetActiveScene().name);
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "menu", 3f));
		Assert.Equal(1f, bar.value);
		Assert.True(menuBuilt);
		// A destroyed Unity object compares equal to null, so this checks that the loader went
		// with its scene.
		Assert.True(load == null);
		Assert.Empty(Host.Errors);
	}

	[Theory]
	[InlineData("", "Loading", "Roll to dodge.|Upgrade your gear.")]
	[InlineData("id", "Memuat", "Berguling untuk menghindar.")]
	public void TipsAndLabelsFollowTheLanguage(string lang, string title, string tips) {
		// "" keeps the default title and one of the two default tips; "id" gives the localized
		// title and the only "id" tip.
		PlayerPrefs.SetString("lang", lang);
		PlayerPrefs.SetString("loadLevel", "menu");
		LoadLevel load = LoadScene.Build();
		Host.Frame();
		Assert.Equal(title, load.transform.Find("title").GetComponent<UILabel>().text);
		Assert.Contains(load.transform.Find("tips").GetComponent<UILabel>().text, tips.Split('|'));
		Assert.Empty(Host.Errors);
	}
}
