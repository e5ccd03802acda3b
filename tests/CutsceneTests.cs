/*
 * Plays the cutscene rooms and the prologue on the test host, stepping time with Host.RunSeconds
 * and clicks. Room builds one cutscene scene, and each registered name runs it when that scene
 * loads. The first test chains two rooms and checks that the music object survives the first
 * switch and is gone after the second. The prologue tests build Prologue_World by hand and follow
 * it through its lines and middle page, and through skips to the title or menu.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CutsceneTests : GameTest {
	/// <summary>
	/// Adds a widget so the TweenAlpha has something to fade; the tween stays disabled until code
	/// starts it.
	/// </summary>
	static TweenAlpha Fade(GameObject parent, string name) {
		GameObject go = Nodes.Child(parent, name);
		go.AddComponent<UIWidget>();
		var fade = go.AddComponent<TweenAlpha>();
		fade.enabled = false;
		return fade;
	}

	// A cutscene scene: its dialogue UI root, the music object every cutscene scene holds, and the DialogueRoom.
	internal static void Room(string conversation, string next, bool useLoadingScreen, bool disableSkip, string changeSelected = null) {
		DialogueScene.Build();
		new GameObject("BGM").AddComponent<CutsceneBGM>();
		var go = new GameObject("DialogueRoom");
		go.SetActive(false);
		var room = go.AddComponent<DialogueRoom>();
		room.conversationId = conversation;
		room.nextScene = next;
		room.useLoadingScreen = useLoadingScreen;
		room.disableSkip = disableSkip;
		room.changeSelected = changeSelected;
		// With these delays, the first test expects the scene switch between 1.9 and 2.1 seconds
		// after the closing click.
		room.delayToFade = 0.5f;
		room.delayToNextScene = 1f;
		room.fader = Fade(go, "Fader");
		// The fader starts inactive; the first test expects it to be active 1.5 seconds after the
		// scene loads.
		room.fader.gameObject.SetActive(false);
		go.SetActive(true);
	}

	[Fact]
	public void CutsceneRoomsPlayTheirTalkThenMoveOnKeepingTheMusicUntilDeleted() {
		// cut-a disables skip and leads to cut-b; cut-b uses the loading screen and sets the
		// selected hero to edna.
		Host.RegisterScene("cut-a", () => Room("cut-a", "cut-b", false, true));
		Host.RegisterScene("cut-b", () => Room("cut-b", "1-0-1", true, false, "edna"));
		TitleScene.BuildManagers();
		DialogueScene.Write("cut-a", DialogueScene.Line(DialogueScene.Narrator, "The village burns."));
		// cut-b's first line runs DestroyBgm() in its sequence, and by the end the test expects
		// the music to be gone.
		DialogueScene.Write("cut-b", DialogueScene.Line(DialogueScene.Edna, "Where am I?", "DestroyBgm()"), DialogueScene.Line(DialogueScene.Edna, "..."));
		SceneManager.LoadScene("cut-a");
		Host.RunSeconds(1.5f);
		Assert.True(DialogueRoom.instance.fader.gameObject.activeSelf);
		Assert.Equal("The village burns.", DialogueScene.UI.line.text);
		Assert.False(DialogueScene.UI.skipBtn.activeSelf);
		CutsceneBGM music = CutsceneBGM.instance;

		DialogueScene.Click(1.9f);
		Assert.Equal("cut-a", SceneManager.GetActiveScene().name);
		Host.RunSeconds(0.2f);
		Assert.Equal("cut-b", SceneManager.GetActiveScene().name);
		// Only the music object from cut-a remains, so the one cut-b's builder added did not
		// persist.
		Assert.Same(music, Assert.Single(Object.FindObjectsOfType<CutsceneBGM>()));

		Host.RunSeconds(1f);
		Assert.Equal("Where am I?", DialogueScene.UI.line.text);
		Assert.True(DialogueScene.UI.skipBtn.activeSelf);
		// Skip in cut-b goes through the load scene, with 1-0-1 written to the loadLevel pref.
		DialogueScene.UI.Skip();
		Host.RunSeconds(2.1f);
		Assert.Equal("load", SceneManager.GetActiveScene().name);
		Assert.Equal("1-0-1", PlayerPrefs.GetString("loadLevel"));
		Assert.Equal("edna", PlayerPrefs.GetString("selected"));
		// Uses == null rather than Assert.Null, because a destroyed Unity object equals null only
		// through its overloaded operator.
		Assert.True(music == null);
		Assert.Empty(Host.Errors);
	}

	static Prologue_World Prologue(Texture first, Texture middle) {
		var go = new GameObject("Prologue");
		go.SetActive(false);
		go.AddComponent<AudioSource>();
		var p = go.AddComponent<Prologue_World>();
		p.background = Nodes.Child(go, "Background").AddComponent<UITexture>();
		p.black = Fade(go, "Black");
		p.white = Fade(go, "White");
		p.bottomText = Fade(go, "Bottom").gameObject.AddComponent<UILabel>();
		// When the typewriter finishes, it calls TypeEnd on the prologue by name.
		p.bottomText.gameObject.AddComponent<TypewriterEffect>().onFinished.Add(new EventDelegate(p, "TypeEnd"));
		p.middleText = Fade(go, "Middle").gameObject.AddComponent<UILabel>();
		p.sview = Nodes.Child(go, "ScrollView").AddComponent<Animator>();
		p.sview.gameObject.AddComponent<Prologue_World_AnimatorListener>();
		p.lines = new[] {
			new Prologue_World.TextInfo { background = first, lines = new[] { "Long ago...", "Demons came." } },
			new Prologue_World.TextInfo { lines = new[] { "Heroes rose." } } };
		p.midBg = middle;
		p.middles = new[] { "Four heroes." };
		p.notifier = Nodes.Child(go, "Notifier");
		p.GG = Nodes.Child(go, "GG");
		p.mainAudio = Nodes.Child(go, "Music").AddComponent<AudioSource>();
		p.skipBtn = Nodes.Child(go, "Skip");
		p.confirmSkip = Nodes.Child(go, "Confirm");
		p.skipBtn.SetActive(false);
		p.confirmSkip.SetActive(false);
		go.SetActive(true);
		return p;
	}

	[Fact]
	public void ThePrologueTypesItsLinesAdvancesOnClicksAndEndsAtTheTitle() {
		// The two textures are compared by reference to tell which page's background is showing.
		Texture first = new Texture2D(), middle = new Texture2D();
		Prologue_World p = Prologue(first, middle);
		// Within 5.1 seconds the skip button appears and the music plays once; half a second later
		// the first line is still typing.
		Host.RunSeconds(5.1f);
		Assert.True(p.skipBtn.activeSelf);
		Assert.Single(p.mainAudio.played);
		Assert.False(p.GG.activeSelf);
		Host.RunSeconds(0.5f);
		Assert.Same(first, p.background.mainTexture);
		Assert.NotEqual("Long ago...", p.bottomText.text);

		// The first click finishes the typing at once and shows the notifier; the next click moves
		// to the following line.
		DialogueScene.Click();
		Assert.Equal("Long ago...", p.bottomText.text);
		Assert.True(p.notifier.activeSelf);
		DialogueScene.Click(0.6f);
		Assert.False(p.notifier.activeSelf);
		Host.RunSeconds(1f);
		Assert.Equal("Demons came.", p.bottomText.text);
		DialogueScene.Click(0.6f);
		Host.RunSeconds(1f);
		Assert.Equal("Heroes rose.", p.bottomText.text);
		Assert.Same(first, p.background.mainTexture);

		// Past the last line of the last page, a click shows the middle background and text and
		// triggers the scroll view once.
		DialogueScene.Click(1.2f);
		Assert.Same(middle, p.background.mainTexture);
		Assert.Equal("Four heroes.", p.middleText.text);
		Assert.Equal(new[] { "go" }, p.sview.triggerLog);
		Host.RunSeconds(1f);
		Assert.Equal("", SceneManager.GetActiveScene().name);
		// The scene changes only after the animator's listener gets AnimationEnd; the title then
		// loads within 3.6 seconds.
		p.sview.SendMessage("AnimationEnd");
		Host.RunSeconds(3.6f);
		Assert.Equal("start", SceneManager.GetActiveScene().name);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AReturningPlayerGoesStraightToTheTitle() {
		// With a selected hero already stored, no line is typed and the title loads within 2.1
		// seconds.
		PlayerPrefs.SetString("selected", "louisa");
		Prologue_World p = Prologue(new Texture2D(), null);
		Host.RunSeconds(2.1f);
		Assert.Equal("start", SceneManager.GetActiveScene().name);
		Assert.Equal("", p.bottomText.text);
	}

	[Fact]
	public void SkippingThePrologueAsksFirstThenEndsAtTheTitleOrTheMenu() {
		Prologue_World p = Prologue(new Texture2D(), null);
		Host.RunSeconds(5.1f);
		p.SkipProlog();
		Assert.True(p.confirmSkip.activeSelf);
		p.CancelSkip();
		Assert.False(p.confirmSkip.activeSelf);
		p.SkipProlog();
		p.ConfirmSkip();
		Assert.False(p.confirmSkip.activeSelf);
		Host.RunSeconds(1.9f);
		Assert.Equal("", SceneManager.GetActiveScene().name);
		Host.RunSeconds(0.2f);
		Assert.Equal("start", SceneManager.GetActiveScene().name);

		// SkipToMenu loads the menu on the next frame, without the fade that a confirmed skip
		// waits for.
		Prologue(new Texture2D(), null).SkipToMenu();
		Host.Frame();
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
		Assert.Empty(Host.Errors);
	}
}
