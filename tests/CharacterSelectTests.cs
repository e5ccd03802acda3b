/*
 * Builds the character-select screen by hand and checks which heroes unlock, what their buttons
 * and models show, and where a choice leads. CharacterScene adds the children and fields
 * CharacterSelect reads while the root is inactive, then activates it; the next Host.Frame lets
 * the screen start up before anything is checked. Its Shown, Highlighted and Label helpers read
 * state back from child objects. Unlocks and the chosen hero are checked in PlayerPrefs, and the
 * dialogue test checks that picking a hero saves it and closes the conversation.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The "characters" scene: the hero models, info panels and buttons ("hi" highlight, "Label" name) of CharacterSelect.
public static class CharacterScene {
	/// <summary>
	/// the order in which Highlighted searches.
	/// </summary>
	public static readonly string[] heroes = { "alaster", "edna", "louisa", "soul" };

	public static CharacterSelect Build() {
		var root = new GameObject("CharacterSelect");
		// the root stays inactive until every field is set, so the component doesn't wake up
		// before its children exist.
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

	/// <summary>
	/// only direct children are searched; the first active one with the prefix gives the rest of
	/// its name, for example "m_lockSoul" gives "lockSoul". Returns null if none is active.
	/// </summary>
	public static string Shown(CharacterSelect select, string prefix) {
		foreach (Transform t in select.transform)
			if (t.name.StartsWith(prefix) && t.gameObject.activeSelf)
				return t.name.Substring(prefix.Length);
		return null;
	}

	public static string Highlighted(CharacterSelect select) {
		// null when no button's "hi" child is active.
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
		// 17 unlocks Louisa but not Soul.
		GameDataManager.instance.stageProgress = 17;
		CharacterSelect select = CharacterScene.Build();
		Host.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("louisaUnlock"));
		Assert.False(PlayerPrefs.HasKey("soulUnlock"));
		Assert.Equal("Louisa", CharacterScene.Label(select, "louisa"));
		Assert.Equal("???", CharacterScene.Label(select, "soul"));
		Assert.Equal("alaster", CharacterScene.Shown(select, "m_"));
		Assert.Equal(1, PlayerPrefs.GetInt("fromStart"));

		// picking locked Soul shows the lock model and info, highlights its button and hides
		// confirm.
		select.Soul();
		Assert.Equal("lockSoul", CharacterScene.Shown(select, "m_"));
		Assert.Equal("lockSoul", CharacterScene.Shown(select, "i_"));
		Assert.Equal("soul", CharacterScene.Highlighted(select));
		Assert.False(select.confirmButton.activeSelf);

		select.Louisa();
		Assert.Equal("louisa", CharacterScene.Shown(select, "m_"));
		Assert.Equal("louisa", CharacterScene.Shown(select, "i_"));
		Assert.True(select.confirmButton.activeSelf);
		// the fade starts the next frame; after 1.1 seconds the choice and the target scene are
		// saved and the load scene is active.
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
		// Soul is preselected, so the model shown tells whether Soul is unlocked.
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
		DialogueScene.Build();
		DialogueScene.Write("prolog/choose", DialogueScene.Line(DialogueScene.Edna, "Who comes with me?"));
		var choice = new GameObject("choice").AddComponent<Event_CharacterSelect>();
		GameDataManager.instance.PlayConversation("prolog/choose", 0f);
		Host.RunSeconds(0.1f);
		ECDialogueUI ui = DialogueScene.UI;
		Assert.True(DialogueManager.IsConversationActive);
		Assert.True(ui.dialoguePanel.activeSelf);

		// after 0.6 seconds the pick is saved, the conversation has ended, and the choice object
		// and dialogue panel are hidden.
		choice.SelectLouisa();
		Host.RunSeconds(0.6f);
		Assert.Equal("louisa", PlayerPrefs.GetString("selected"));
		Assert.False(DialogueManager.IsConversationActive);
		Assert.False(choice.gameObject.activeSelf);
		Assert.False(ui.dialoguePanel.activeSelf);
		Assert.Empty(Host.Errors);
	}
}
