/*
 * Tests the start screen's routing and its smaller screens: credits, the language flag and the
 * disclaimer. StartScreen.GoToNext picks the next scene from the two heroes' tutorial state,
 * stageProgress and disclaimerSeen, and leaves selected or loadLevel in PlayerPrefs for the scene
 * it opens. The flag and the disclaimer are built as bare components and checked after one frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TitleTests : GameTest {
	[Fact]
	public void StartFadesInAndAFreshSaveGoesToEdnasProlog() {
		PlayerPrefs.SetInt("hideCostume", 1);
		StartScreen screen = TitleScene.Build();
		Host.Frame();
		Assert.True(screen.fader.enabled);
		Assert.Equal(1, PlayerPrefs.GetInt("fromStart"));
		// Building the title sets fromStart and deletes the hideCostume key.
		Assert.False(PlayerPrefs.HasKey("hideCostume"));

		screen.GoToNext();
		// The second GoToNext starts no second transition: only one blink trigger and one sound
		// are expected.
		screen.GoToNext();
		Host.RunSeconds(1f);
		Assert.Equal(new[] { "blink" }, screen.blink.triggerLog);
		Assert.Single(screen.GetComponent<AudioSource>().played);
		Assert.False(screen.blink.gameObject.activeSelf);
		// A second after the press, no scene has loaded yet; the prolog opens by 2.6 s.
		Assert.Equal("", SceneManager.GetActiveScene().name);
		Host.RunSeconds(1.6f);
		Assert.Equal("prolog_00", SceneManager.GetActiveScene().name);
		Assert.Equal("edna", PlayerPrefs.GetString("selected"));
		Assert.Empty(Host.Errors);
	}

	[Theory]
	[InlineData(false, 0, 0, "prolog_04")]
	[InlineData(true, 34, 0, "disclaimer")]
	[InlineData(true, 34, 1, "load")]
	[InlineData(true, 33, 0, "load")]
	public void StartRoutesByTutorialsProgressAndDisclaimer(bool alasterDone, int progress, int disclaimerSeen, string scene) {
		PlayerPrefs.SetInt("disclaimerSeen", disclaimerSeen);
		StartScreen screen = TitleScene.Build();
		GameDataManager gdm = GameDataManager.instance;
		gdm.LoadEdnaData().SetTutorialDone();
		if (alasterDone)
			gdm.LoadAlasterData().SetTutorialDone();
		gdm.stageProgress = progress;
		Host.Frame();
		screen.GoToNext();
		Host.RunSeconds(2.6f);
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
		Assert.Equal(scene == "prolog_04" ? "alaster" : "", PlayerPrefs.GetString("selected"));
		Assert.Equal(scene == "load" ? "menu" : "", PlayerPrefs.GetString("loadLevel"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CreditsOpenAndCloseTheFlagFollowsTheLanguageAndLanguageOpensItsScene() {
		StartScreen screen = TitleScene.Build();
		ToggleFlag english = Flag();
		Host.Frame();
		// Changing the language after the first flag's frame does not affect it; only the flag
		// built next shows id.
		PlayerPrefs.SetString("lang", "id");
		ToggleFlag indonesian = Flag();
		Host.Frame();
		Assert.True(english.en.activeSelf && !english.id.activeSelf);
		Assert.True(indonesian.id.activeSelf && !indonesian.en.activeSelf);

		screen.OpenCredit();
		Assert.True(screen.credits.activeSelf);
		screen.CloseCredit();
		Assert.False(screen.credits.activeSelf);
		screen.GoToLang();
		Host.Frame();
		Assert.Equal("language", SceneManager.GetActiveScene().name);
		Assert.Empty(Host.Errors);
	}

	static ToggleFlag Flag() {
		var go = new GameObject("flag");
		// The object stays inactive until en and id are set, so the flag does not read them before
		// they exist.
		go.SetActive(false);
		var flag = go.AddComponent<ToggleFlag>();
		flag.en = Nodes.Child(go, "en");
		flag.id = Nodes.Child(go, "id");
		go.SetActive(true);
		return flag;
	}

	[Fact]
	public void DisclaimerMarksItSeenAndAClickGoesToTheMenu() {
		var disclaimer = new GameObject("Disclaimer").AddComponent<DisclaimerScene>();
		Host.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("disclaimerSeen"));
		Assert.Equal(1, PlayerPrefs.GetInt("fromStart"));

		disclaimer.SendMessage("OnClick");
		Host.Frame();
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
		Assert.Empty(Host.Errors);
	}
}
