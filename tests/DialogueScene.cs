using PixelCrushers.DialogueSystem;
using UnityEngine;

// The dialogue UI as the game's scenes hold it: an ECUIRoot in each scene, and the prefab GameDataManager.dialogueUI
// (ECDialogueUI with its panel, line and name labels, typewriter, portrait, skip button, yes/no prompt, blocker and
// tutorial highlights) that GameDataManager instantiates under it; and the dialogue database the test writes.
// Call Build() after TitleScene.BuildManagers(), in every scene that plays a conversation.
public static class DialogueScene {
	public static readonly Actor Edna = new Actor { Name = "Edna", portrait = new Texture2D() };
	/// <summary>
	/// An empty name makes the name label blank and hides the portrait, since the narrator has
	/// none.
	/// </summary>
	public static readonly Actor Narrator = new Actor { Name = "" };
	public static readonly AudioClip ShowClip = new AudioClip(), CloseClip = new AudioClip();

	public static ECDialogueUI UI { get { return ECDialogueUI.instance; } }

	// The scene's ECUIRoot; the first call after a reset also makes the dialogue UI prefab and forgets the answer `yes`.
	public static ECUIRoot Build() {
		if (GameDataManager.instance.dialogueUI == null) {
			GameDataManager.instance.dialogueUI = Prefab();
			DialogueLua.SetVariable("yes", null);
		}
		return new GameObject("UI Root").AddComponent<ECUIRoot>();
	}

	static GameObject Prefab() {
		GameObject root = Host.Prefab("DialogueUI");
		GameObject panel = Nodes.Child(root, "Panel"), response = Nodes.Child(root, "Response"), blocker = Nodes.Child(root, "Blocker");
		GameObject yes = Nodes.Child(Nodes.Child(response, "Yes"), "Label"), no = Nodes.Child(Nodes.Child(response, "No"), "Label");
		root.AddComponent<AudioSource>();
		var ui = root.AddComponent<ECDialogueUI>();
		ui.dialoguePanel = panel;
		ui.line = Nodes.Child(panel, "Line").AddComponent<UILabel>();
		// The typewriter calls OnTypeWriterFinished by name, so that name must match the UI's
		// method.
		ui.line.gameObject.AddComponent<TypewriterEffect>().onFinished.Add(new EventDelegate(ui, "OnTypeWriterFinished"));
		ui.nameLbl = Nodes.Child(panel, "Name").AddComponent<UILabel>();
		ui.endLineNotifier = Nodes.Child(panel, "Notifier");
		ui.portrait = Nodes.Child(panel, "Portrait").AddComponent<UITexture>();
		ui.skipBtn = Nodes.Child(panel, "Skip");
		ui.tutHighlight = new[] { Nodes.Child(root, "Highlight0"), Nodes.Child(root, "Highlight1") };
		ui.response = response;
		ui.blocker = blocker;
		ui.showClip = ShowClip;
		ui.closeClip = CloseClip;
		yes.AddComponent<UILabel>();
		no.AddComponent<UILabel>();
		// Clear, so a blocker opacity command sets the alpha from zero, with the colour staying
		// black-free.
		blocker.AddComponent<UISprite>().color = Color.clear;
		// The panel starts invisible and fades in from 0 over 0.3 s. Tests wait at least 0.5 s
		// before checking the panel.
		panel.AddComponent<UIPanel>().alpha = 0f;
		var fade = panel.AddComponent<TweenAlpha>();
		fade.from = 0f;
		fade.duration = 0.3f;
		fade.enabled = false;
		// Everything starts hidden; the UI shows each part when it is needed.
		foreach (GameObject off in new[] { panel, response, blocker, ui.tutHighlight[0], ui.tutHighlight[1] })
			off.SetActive(false);
		return root;
	}

	// Puts the conversation in the database under its title (replacing one of that title); entries play in order.
	public static void Write(string title, params DialogueEntry[] entries) {
		// An existing conversation with the same title is removed first, so rewriting it replaces
		// it rather than adding a second.
		DialogueManager.databaseToUse.conversations.RemoveAll(c => c.title == title);
		DialogueManager.databaseToUse.conversations.Add(new Conversation { title = title, entries = new System.Collections.Generic.List<DialogueEntry>(entries) });
	}

	public static DialogueEntry Line(Actor actor, string text, string sequence = "") {
		return new DialogueEntry { actor = actor, text = text, sequence = sequence };
	}

	// Clicks (the engine's mouse button) and runs the frames the click needs to land.
	public static void Click(float seconds = 0.1f) {
		// One press is read per run. The 0.1 s default gives the click frames to land.
		Input.Press(KeyCode.Mouse0);
		Host.RunSeconds(seconds);
	}
}
