/*
 * Plays conversations through the dialogue UI on the test host. Scene builds the managers, the
 * dialogue UI and a database holding one conversation titled talk. Play starts it through
 * GameDataManager and runs a tenth of a second so the first line lands. The tests follow typing,
 * speaker and portrait, yes/no branches, skip, and the box, world and stage sequence commands. The
 * last test plays a stage listener's opening after a cutscene.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

public class DialogueTests : GameTest {
	static ECDialogueUI ui { get { return DialogueScene.UI; } }

	/// <summary>
	/// DialogueScene.Build reads GameDataManager.instance, so BuildManagers must come first.
	/// </summary>
	static void Scene(params DialogueEntry[] entries) {
		TitleScene.BuildManagers();
		DialogueScene.Build();
		DialogueScene.Write("talk", entries);
	}

	static void Play(string title = "talk") {
		// The delay passed is zero, so only the 0.1 seconds run here stand between the call and
		// the first line.
		GameDataManager.instance.PlayConversation(title, 0f);
		Host.RunSeconds(0.1f);
	}

	[Fact]
	public void ASceneStartConversationTypesEachLineWithItsSpeakerAndEndsOnClicks() {
		Scene(DialogueScene.Line(DialogueScene.Edna, "Open your bag."), DialogueScene.Line(DialogueScene.Narrator, "She smiles at you."));
		var go = new GameObject("Trigger");
		go.SetActive(false);
		var trigger = go.AddComponent<ECConversationTrigger>();
		trigger.title = "talk";
		// With a 0.5 second delay, nothing is active at 0.4 seconds, and the panel is up by 0.8.
		trigger.delay = 0.5f;
		go.SetActive(true);
		Host.RunSeconds(0.4f);
		Assert.False(DialogueManager.IsConversationActive);

		Host.RunSeconds(0.4f);
		Assert.True(ui.dialoguePanel.activeSelf);
		// The UI prefab is instantiated under the scene's ECUIRoot.
		Assert.Same(ui.transform.parent, ECUIRoot.instance.transform);
		Assert.Equal("Edna", ui.nameLbl.text);
		Assert.Same(DialogueScene.Edna.portrait, ui.portrait.mainTexture);
		Assert.True(ui.portrait.gameObject.activeSelf);
		// The line is still typing: what is shown is a proper prefix of the full line.
		Assert.StartsWith(ui.line.text, "Open your bag.");
		Assert.NotEqual("Open your bag.", ui.line.text);
		Assert.False(ui.endLineNotifier.activeSelf);

		Host.RunSeconds(1f);
		Assert.Equal("Open your bag.", ui.line.text);
		Assert.True(ui.endLineNotifier.activeSelf);

		// The first click moves to the narrator line, whose empty name hides the portrait; the
		// second click finishes its typing.
		DialogueScene.Click();
		Assert.Equal("", ui.nameLbl.text);
		Assert.False(ui.portrait.gameObject.activeSelf);
		DialogueScene.Click();
		Assert.Equal("She smiles at you.", ui.line.text);
		Assert.True(DialogueManager.IsConversationActive);

		// The last click ends the conversation, and the 0.6 seconds cover the panel closing; one
		// show sound and one close sound are logged.
		DialogueScene.Click(0.6f);
		Assert.False(ui.dialoguePanel.activeSelf);
		Assert.False(GameDataManager.instance.conversation.IsConversationRunning());
		Assert.Equal(new[] { DialogueScene.ShowClip, DialogueScene.CloseClip }, ui.GetComponent<AudioSource>().played);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AYesNoPromptHoldsTheLineAndTheAnswerPicksTheBranch() {
		// AddResponse labels the Yes and No buttons, and DisableContinue keeps the notifier off,
		// so a click only finishes the typing.
		DialogueEntry ask = DialogueScene.Line(DialogueScene.Edna, "Rest here?", "AddResponse(Sure,Never); DisableContinue()");
		// Links 1 and 2 point at the next two entries; only the one whose condition holds on the
		// yes variable plays.
		ask.links = new[] { 1, 2 };
		Scene(ask,
			new DialogueEntry { actor = DialogueScene.Edna, text = "Sleep well.", conditions = "Variable[\"yes\"] == true", links = new int[0] },
			new DialogueEntry { actor = DialogueScene.Edna, text = "Suit yourself.", conditions = "Variable[\"yes\"] == false" });
		Play();
		Host.RunSeconds(1f);
		Assert.True(ui.response.activeSelf);
		Assert.Equal("Sure", ui.response.transform.Find("Yes").GetChild(0).GetComponent<UILabel>().text);
		Assert.Equal("Never", ui.response.transform.Find("No").GetChild(0).GetComponent<UILabel>().text);
		Assert.False(ui.endLineNotifier.activeSelf);
		DialogueScene.Click();
		Assert.Equal("Rest here?", ui.line.text);

		// No sets yes to false and hides the prompt, so the Suit yourself branch follows.
		ui.No();
		Host.RunSeconds(1.1f);
		Assert.False(DialogueLua.GetVariable("yes").AsBool);
		Assert.False(ui.response.activeSelf);
		Host.RunSeconds(1f);
		Assert.Equal("Suit yourself.", ui.line.text);
		Assert.True(ui.endLineNotifier.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SkipEndsTheConversationOnce() {
		Scene(DialogueScene.Line(DialogueScene.Edna, "One."), DialogueScene.Line(DialogueScene.Edna, "Two."));
		Play();
		// One Skip ends the two-line conversation, and the close sound plays once.
		ui.Skip();
		Host.RunSeconds(0.6f);
		Assert.False(DialogueManager.IsConversationActive);
		Assert.False(ui.dialoguePanel.activeSelf);
		Assert.Equal(new[] { DialogueScene.ShowClip, DialogueScene.CloseClip }, ui.GetComponent<AudioSource>().played);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BoxCommandsFadeBlockHoldAndEndTheConversation() {
		// Commands without @ run at once and @n delays them n seconds, so the panel stays hidden
		// until 1 second and skip stays off until 1.5.
		Scene(DialogueScene.Line(DialogueScene.Edna, "Look.", "Hide(); EnableBlocker(); BlockerOpacity(0.6,0.2); DisableSkip(); DisableContinue(); ShakeH(); "
				+ "Show()@1; EnableContinue()@1; EnableSkip()@1.5; DisableBlocker()@1.5"),
			DialogueScene.Line(DialogueScene.Edna, "Go on.", "OnContinue()@0.5"),
			DialogueScene.Line(DialogueScene.Edna, "The end.", "StopConversation()@0.5"));
		Play();
		// ShakeH moves the portrait sideways at the start; by 1.1 seconds it is back at x 0.
		Assert.NotEqual(0f, ui.portrait.transform.localPosition.x);
		Host.RunSeconds(0.5f);
		Assert.Equal(0f, ui.dialoguePanel.GetComponent<UIPanel>().alpha);
		Assert.True(ui.blocker.activeSelf);
		// After half a second the blocker's alpha is 0.6.
		Assert.Equal(0.6f, ui.blocker.GetComponent<UISprite>().alpha, 3);
		Assert.False(ui.skipBtn.activeSelf);
		DialogueScene.Click();
		Assert.Equal("Look.", ui.line.text);

		Host.RunSeconds(1.1f);
		Assert.Equal(1f, ui.dialoguePanel.GetComponent<UIPanel>().alpha);
		Assert.Equal(0f, ui.portrait.transform.localPosition.x, 3);
		Assert.True(ui.skipBtn.activeSelf);
		Assert.False(ui.blocker.activeSelf);
		DialogueScene.Click();
		Assert.StartsWith(ui.line.text, "Go on.");
		// OnContinue()@0.5 moves to the last line half a second in; StopConversation()@0.5 then
		// ends it, and the panel is gone after it closes.
		Host.RunSeconds(0.5f);
		Assert.StartsWith(ui.line.text, "The end.");
		Host.RunSeconds(0.6f);
		Assert.False(DialogueManager.IsConversationActive);
		Host.RunSeconds(0.5f);
		Assert.False(ui.dialoguePanel.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WorldCommandsGiveItemsPlaySoundsOpenPagesAndShakeTheCamera() {
		// The test expects AddItem(medred,2,3) to store medred with amount 3, and PlaySound() and
		// PlaySound(0) to play clips[2] then clips[0]. OpenUrl should record its argument in
		// Application.openedUrls, and Shake(1) should move the main camera and bring it back
		// within two seconds.
		Scene(DialogueScene.Line(DialogueScene.Edna, "Take these.", "AddItem(medred,2,3); PlaySound(); PlaySound(0); OpenUrl(https://example.com/news); Shake(1)"));
		var clips = new[] { new AudioClip(), new AudioClip(), new AudioClip() };
		GameDataManager.instance.conversation.clips = clips;
		var cam = new GameObject("Main Camera");
		// The MainCamera tag is what makes this the camera the shake finds.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Play();
		Host.RunSeconds(0.4f);
		Assert.NotEqual(Vector3.zero, cam.transform.position);
		string potion = Assert.Single(InventoryManager.instance.consumeData);
		Assert.Contains("\"id\":\"medred\"", potion);
		Assert.Contains("\"amount\":3,", potion);
		Assert.Equal(new[] { clips[2], clips[0] }, GameDataManager.instance.conversation.GetComponent<AudioSource>().played);
		Assert.Equal("https://example.com/news", Application.openedUrls[Application.openedUrls.Count - 1]);

		Host.RunSeconds(2f);
		Assert.InRange(cam.transform.position.magnitude, 0f, 0.001f);
		// The shake command's component is gone once it finishes.
		Assert.Null(Object.FindObjectOfType<PixelCrushers.DialogueSystem.SequencerCommands.SequencerCommandShake>());
		Assert.Contains("medred", PlayerPrefs.GetString("inventory"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void StageCommandsTurnTheCameraAndWalkAnActorThere() {
		// OnContinue()@Message(Arrived) waits for the Arrived message, so the line advances only
		// once the walk ends.
		Scene(DialogueScene.Line(DialogueScene.Edna, "Over there!", "ChangeCamTarget(Boss); MoveTowards(Villager,Spot,true,2); OnContinue()@Message(Arrived)"),
			DialogueScene.Line(DialogueScene.Edna, "Back to work.", "ReturnCam()"));
		// ChangeCamTarget turns the camera toward Boss at x 20, and ReturnCam brings it back near
		// the player at x 0.
		new GameObject("Player").AddComponent<ActivePlayer>();
		new GameObject("Boss").transform.position = new Vector3(20f, 0f, 0f);
		new GameObject("Spot").transform.position = new Vector3(4f, 0f, 0f);
		// MoveTowards(Villager,Spot,true,2) sets the animator id to 2 while walking and back to 0
		// on arrival; with Spot at x 4, the test expects a stop near x 3.
		Animator villager = new GameObject("Villager").AddComponent<Animator>();
		var camera = new GameObject("Camera").AddComponent<CombatCamera>();
		camera.smoothing = 5f;
		Play();
		Host.RunSeconds(0.5f);
		Assert.Equal(2, villager.GetInteger("id"));
		Assert.InRange(villager.transform.position.x, 0.5f, 1.5f);
		Host.RunSeconds(1.5f);
		Assert.Equal(0, villager.GetInteger("id"));
		Assert.Equal(3f, villager.transform.position.x, 1);
		Assert.InRange(camera.transform.position.x, 19f, 20f);
		Assert.Equal("Over there!", ui.line.text);

		Host.RunSeconds(1f);
		Assert.StartsWith(ui.line.text, "Back to work.");
		Host.RunSeconds(2f);
		Assert.InRange(camera.transform.position.x, 0f, 1f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AStageListenerAfterACutscenePlaysTheHerosOpeningWithItsSkipRuleAndLuaFunctions() {
		// This builder runs when the cutscene loads 1-0-1; the listener begins the opening with
		// skip off and registers SetHighlight as a Lua function.
		Host.RegisterScene("1-0-1", () => {
			DialogueScene.Build();
			var go = new GameObject("Listener");
			go.SetActive(false);
			var listener = go.AddComponent<GameConversationListener>();
			listener.begin = listener.disableSkip = true;
			listener.LuaFunctions = new[] { "SetHighlight" };
			go.SetActive(true);
		});
		TitleScene.BuildManagers();
		PlayerPrefs.SetString("selected", "edna");
		// With selected set to edna, the listener plays this conversation, titled by hero, scene
		// and index 0.
		DialogueScene.Write("edna/1-0-1/0", new DialogueEntry { actor = DialogueScene.Edna, text = "This way.", script = "SetHighlight(1)" },
			new DialogueEntry { actor = DialogueScene.Edna, text = "Done.", script = "SetHighlight(5)" });
		Host.RegisterScene("intro", () => CutsceneTests.Room("intro", "1-0-1", false, false));
		DialogueScene.Write("intro", DialogueScene.Line(DialogueScene.Narrator, "Years later."));
		UnityEngine.SceneManagement.SceneManager.LoadScene("intro");
		Host.RunSeconds(1f);
		ui.Skip();
		// RunUntil returns false if the scene has not switched within 3 seconds, which fails the
		// assert.
		Assert.True(Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "1-0-1", 3f));
		Host.RunSeconds(1f);
		Assert.Equal("This way.", ui.line.text);
		Assert.False(ui.skipBtn.activeSelf);
		Assert.False(ui.tutHighlight[0].activeSelf);
		// SetHighlight(1) shows only tutHighlight[1]; SetHighlight(5), beyond the two highlights,
		// leaves both hidden.
		Assert.True(ui.tutHighlight[1].activeSelf);

		DialogueScene.Click();
		Assert.StartsWith(ui.line.text, "Done.");
		Assert.False(ui.tutHighlight[1].activeSelf);
		Assert.Empty(Host.Errors);
	}
}
