/*
 * xUnit tests that build the map selector and the stage select in code, run simulated frames
 * through Host, and check four things: which stage buttons are active, which selection mark shows,
 * where the scroll view sits and what the name label reads. Stages fills the shared static stages
 * and view, which Marked and the asserts then read. Map sets the saved stage progress first, then
 * wires the selector while its object is inactive, and switches it on only when every field is
 * set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MapSelectTests : GameTest {
	/// <summary>
	/// Both fields are overwritten by each Stages call, so every test reads only the buttons it
	/// built itself.
	/// </summary>
	static GameObject[] stages;
	static Transform view;

	// A scroll view of four stage buttons (UICenterOnClick, each with its selection mark), as the map scene holds them.
	static void Stages(System.Action<int, GameObject> add) {
		view = new GameObject("Map").transform;
		view.gameObject.AddComponent<UIScrollView>();
		stages = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			GameObject go = stages[i] = Nodes.Child(view.gameObject, "Stage" + (i + 1));
			// Buttons stand 100 units apart, so centering stage n moves the view to x = -100(n-1):
			// stage 2 gives -100, stage 1 gives 0 and stage 4 gives -300, as the tests assert.
			go.transform.localPosition = new Vector3(100f * i, 0f, 0f);
			go.AddComponent<UICenterOnClick>();
			Nodes.Child(go, "Selected").SetActive(false);
			// The callback runs after the "Selected" child exists, so it can Find that child.
			add(i, go);
		}
	}

	static UILabel NameLabel() {
		var label = new GameObject("StageName").AddComponent<UILabel>();
		label.gameObject.AddComponent<TypewriterEffect>();
		return label;
	}

	static bool Marked(int stageNumber) {
		// stageNumber counts from 1, so Marked(2) reads stages[1].
		return stages[stageNumber - 1].transform.Find("Selected").gameObject.activeSelf;
	}

	static MapSelector Map(int progress) {
		TitleScene.BuildManagers();
		GameDataManager.instance.stageProgress = progress;
		var go = new GameObject("MapSelector");
		// While the object is inactive, Unity holds back Awake and OnEnable of the added selector
		// until go.SetActive(true), when all fields below are assigned.
		go.SetActive(false);
		var selector = go.AddComponent<MapSelector>();
		Stages((i, stage) => {
			MapStage s = stage.AddComponent<MapStage>();
			s.stageNumber = i + 1;
			s.stageName = "Stage " + (i + 1);
			s.selectNotif = stage.transform.Find("Selected").gameObject;
		});
		selector.mapRoot = view.gameObject;
		selector.stageName = NameLabel();
		selector.fader = new GameObject("Fader").AddComponent<TweenAlpha>();
		selector.fader.enabled = false;
		go.SetActive(true);
		return selector;
	}

	[Fact]
	public void TheMapShowsTheOpenStagesFocusesTheNextAndSendsTheChoiceToTheLoadingScene() {
		// With progress 2, the asserts expect stages 1 and 2 shown and stage 2 marked, centered
		// and named.
		MapSelector selector = Map(2);
		Host.RunSeconds(1f);
		Assert.Equal(new[] { true, true, false, false }, System.Array.ConvertAll(stages, s => s.activeSelf));
		Assert.True(Marked(2));
		Assert.Equal(-100f, view.position.x, 3);
		Assert.Equal("Stage 2", selector.stageName.text);

		// This reaches UICenterOnClick and MapStage on the same button, which move the mark and
		// the view to stage 1.
		stages[0].SendMessage("OnClick");
		Host.RunSeconds(1f);
		Assert.False(Marked(2));
		Assert.True(Marked(1));
		Assert.Equal(0f, view.position.x, 3);
		Assert.Equal("Stage 1", selector.stageName.text);

		// The "load" scene builds LoadLevel inactive, wires it, then activates it. The test
		// expects "load" 0.6 s after the call, then scene "1" (the clicked stage) within 4 s.
		Host.RegisterScene("load", () => {
			var loading = new GameObject("Loading");
			loading.SetActive(false);
			var load = loading.AddComponent<LoadLevel>();
			load.progressBar = Nodes.Child(loading, "Bar").AddComponent<UISlider>();
			load.tap = Nodes.Child(loading, "Tap");
			load.chara = new[] { Nodes.Child(loading, "Hero").AddComponent<Animator>() };
			loading.SetActive(true);
		});
		selector.GoToLoadingScreen();
		Host.RunSeconds(0.6f);
		Assert.Equal("load", SceneManager.GetActiveScene().name);
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "1", 4f));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheMapFocusesItsLastStageOncePastItAndCanGoBackToTheMenu() {
		// Progress 7 is past maxStage 4, and the asserts expect the focus to rest on stage 4.
		MapSelector selector = Map(7);
		selector.maxStage = 4;
		Host.RunSeconds(1f);
		Assert.True(Marked(4));
		Assert.Equal("Stage 4", selector.stageName.text);
		selector.GoToMainMenu();
		Host.RunSeconds(0.6f);
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void StageSelectShowsTheOpenStagesAndNamesTheOneSelected() {
		TitleScene.BuildManagers();
		GameDataManager.instance.stageProgress = 3;
		var go = new GameObject("StageSelect");
		go.SetActive(false);
		var select = go.AddComponent<StageSelectManager>();
		select.stageName = NameLabel();
		select.stages = new StageSelectManager.StageEntry[4];
		Stages((i, stage) => select.stages[i] = new StageSelectManager.StageEntry {
			stageName = "Stage " + (i + 1), button = stage, selectNotif = stage.transform.Find("Selected").gameObject });
		go.SetActive(true);
		Host.Frame();
		Assert.Equal(new[] { true, true, true, false }, System.Array.ConvertAll(stages, s => s.activeSelf));

		// Index 1 marks stage 2 first. Index 9 lies past the four entries, and the asserts expect
		// it to end on stage 4, with stage 2's mark cleared.
		select.SelectByIndex(1);
		select.SelectByIndex(9);
		Host.RunSeconds(1f);
		Assert.False(Marked(2));
		Assert.True(Marked(4));
		Assert.Equal(-300f, view.position.x, 3);
		Assert.Equal("Stage 4", select.stageName.text);
		Assert.Empty(Host.Errors);
	}
}
