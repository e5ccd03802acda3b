using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The "characters" scene: the hero models, info panels and buttons ("hi" highlight, "Label" name) of CharacterSelect.
public static class CharacterScene {
	public static readonly string[] heroes = { "alaster", "edna", "louisa", "soul" };

	public static CharacterSelect Build() {
		var root = new GameObject("CharacterSelect");
		root.SetActive(false);
		var select = root.AddComponent<CharacterSelect>();
		select.sview = Nodes.Child<Animator>(root, "sview");
		Nodes.Child<UILabel>(select.sview.gameObject, "text");
		select.fader = Nodes.Child<TweenAlpha>(root, "fader");
		select.fader.enabled = false;
		foreach (string n in new[] { "alaster", "edna", "louisa", "lockLouisa", "lockSoul", "soul" }) {
			Nodes.Field(select, "m_" + n, Nodes.Child(root, "m_" + n, false));
			Nodes.Field(select, "i_" + n, Nodes.Child(root, "i_" + n, false));
		}
		foreach (string n in heroes) {
			var button = Nodes.Field(select, "b_" + n, Nodes.Child<UISprite>(root, "b_" + n));
			Nodes.Child(button.gameObject, "hi", false);
			Nodes.Child<UILabel>(button.gameObject, "Label");
		}
		select.confirmButton = Nodes.Child(root, "confirm");
		select.buyLouisaBtn = Nodes.Child(root, "buyLouisa");
		root.SetActive(true);
		return select;
	}

	public static string Shown(CharacterSelect select, string prefix) {
		foreach (Transform t in select.transform)
			if (t.name.StartsWith(prefix) && t.gameObject.activeSelf)
				return t.name.Substring(prefix.Length);
		return null;
	}

	public static string Highlighted(CharacterSelect select) {
		return System.Array.Find(heroes, n => select.transform.Find("b_" + n + "/hi").gameObject.activeSelf);
	}

	public static string Label(CharacterSelect select, string hero) {
		return select.transform.Find("b_" + hero + "/Label").GetComponent<UILabel>().text;
	}
}

public class CharacterSelectTests : GameTest {
	[Fact]
	public void StageSeventeenUnlocksLouisaSoulStaysLockedAndConfirmGoesToTheMenu() {
		TitleScene.BuildManagers();
		GameDataManager.instance.stageProgress = 17;
		CharacterSelect select = CharacterScene.Build();
		Host.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("louisaUnlock"));
		Assert.False(PlayerPrefs.HasKey("soulUnlock"));
		Assert.Equal("Louisa", CharacterScene.Label(select, "louisa"));
		Assert.Equal("???", CharacterScene.Label(select, "soul"));
		Assert.Equal("alaster", CharacterScene.Shown(select, "m_"));
		Assert.Equal(1, PlayerPrefs.GetInt("fromStart"));

		select.Soul();
		Assert.Equal("lockSoul", CharacterScene.Shown(select, "m_"));
		Assert.Equal("lockSoul", CharacterScene.Shown(select, "i_"));
		Assert.Equal("soul", CharacterScene.Highlighted(select));
		Assert.False(select.confirmButton.activeSelf);

		select.Louisa();
		Assert.Equal("louisa", CharacterScene.Shown(select, "m_"));
		Assert.Equal("louisa", CharacterScene.Shown(select, "i_"));
		Assert.True(select.confirmButton.activeSelf);
		select.Confirm();
		Host.Frame();
		Assert.True(select.fader.enabled);
		Host.RunSeconds(1.1f);
		Assert.Equal("louisa", PlayerPrefs.GetString("selected"));
		Assert.Equal("menu", PlayerPrefs.GetString("loadLevel"));
		Assert.Equal("load", SceneManager.GetActiveScene().name);
		Assert.Empty(Host.Errors);
	}

	[Theory]
	[InlineData(34, 0, "Louisa", "Zerav", "soul")]
	[InlineData(0, 1, "Louisa", "Zerav", "soul")]
	[InlineData(0, 0, "???", "???", "lockSoul")]
	public void HeroesUnlockByProgressOrPurchase(int progress, int bought, string louisa, string soul, string soulModel) {
		TitleScene.BuildManagers();
		GameDataManager.instance.stageProgress = progress;
		if (bought == 1) {
			PlayerPrefs.SetInt("louisaUnlock", 1);
			PlayerPrefs.SetInt("soulUnlock", 1);
		}
		PlayerPrefs.SetString("selected", "soul");
		CharacterSelect select = CharacterScene.Build();
		Host.Frame();
		Assert.Equal(louisa, CharacterScene.Label(select, "louisa"));
		Assert.Equal(soul, CharacterScene.Label(select, "soul"));
		Assert.Equal(soulModel, CharacterScene.Shown(select, "m_"));
		Assert.Equal(progress >= 34 || bought == 1 ? 1 : 0, PlayerPrefs.GetInt("soulUnlock"));
		Assert.Equal(progress >= 34 || bought == 1 ? 1 : 0, PlayerPrefs.GetInt("louisaUnlock"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PickingAHeroInTheDialogueSavesItAndEndsTheConversation() {
		TitleScene.BuildManagers();
		DialogueManager.databaseToUse = new DialogueDatabase();
		DialogueManager.databaseToUse.conversations.Add(new Conversation { title = "prolog/choose", entries = {
			new DialogueEntry { actor = new Actor { Name = "Edna" }, text = "Who comes with me?" } } });
		ECDialogueUI ui = DialogueScene.BuildUI();
		var choice = new GameObject("choice").AddComponent<Event_CharacterSelect>();
		Host.Frame();
		DialogueManager.StartConversation("prolog/choose");
		Host.Frame();
		Assert.True(DialogueManager.IsConversationActive);
		Assert.True(ui.dialoguePanel.activeSelf);

		choice.SelectLouisa();
		Host.RunSeconds(0.6f);
		Assert.Equal("louisa", PlayerPrefs.GetString("selected"));
		Assert.False(DialogueManager.IsConversationActive);
		Assert.False(choice.gameObject.activeSelf);
		Assert.False(ui.dialoguePanel.activeSelf);
		Assert.Empty(Host.Errors);
	}
}

// The dialogue UI (ECDialogueUI) with the children its Awake and subtitles use.
public static class DialogueScene {
	public static ECDialogueUI BuildUI() {
		var root = new GameObject("DialogueUI");
		root.SetActive(false);
		root.AddComponent<AudioSource>();
		var ui = root.AddComponent<ECDialogueUI>();
		ui.dialoguePanel = Nodes.Child(root, "panel", false);
		ui.dialoguePanel.AddComponent<UIWidget>();
		ui.dialoguePanel.AddComponent<TweenAlpha>().enabled = false;
		ui.line = Nodes.Child<UILabel>(ui.dialoguePanel, "line");
		ui.line.gameObject.AddComponent<TypewriterEffect>();
		ui.nameLbl = Nodes.Child<UILabel>(ui.dialoguePanel, "name");
		ui.endLineNotifier = Nodes.Child(ui.dialoguePanel, "end");
		ui.portrait = Nodes.Child<UITexture>(ui.dialoguePanel, "portrait");
		ui.skipBtn = Nodes.Child(ui.dialoguePanel, "skip");
		ui.tutHighlight = new GameObject[0];
		ui.response = Nodes.Child(ui.dialoguePanel, "response", false);
		Nodes.Child<UILabel>(Nodes.Child(ui.response, "Yes"), "Label");
		Nodes.Child<UILabel>(Nodes.Child(ui.response, "No"), "Label");
		ui.blocker = Nodes.Child(root, "blocker", false);
		ui.blocker.AddComponent<UISprite>();
		root.SetActive(true);
		DialogueManager.DialogueUI = ui;
		return ui;
	}
}
