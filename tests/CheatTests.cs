/*
 * Exercises the Cheat and ExampleItem debug tools on small hand-built scenes, checking both
 * on-screen labels and what lands in PlayerPrefs. StageHero sets up a HUD whose GameManager is
 * disabled and an Alaster hero to drive level-ups; the title scene is registered and loaded to
 * check the data reset; Menu builds the wallet labels the item giver updates. Each scene is
 * assembled while its root is inactive, so its components start only after all fields are set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CheatTests : GameTest {
	// A stage's combat HUD (GameManager's labels and bars, its stage flow switched off) and Alaster on it.
	static PlayerStatus StageHero() {
		var hud = new GameObject("GameManager");
		hud.SetActive(false);
		var gm = hud.AddComponent<GameManager>();
		gm.enabled = false;
		gm.screenFade = hud.AddComponent<Animator>();
		gm.pauseMenu = Nodes.Child(hud, "pause").transform;
		gm.playerLevel = Nodes.Child<UILabel>(hud, "level");
		foreach (string bar in new[] { "playerHpBar", "playerMpBar", "playerExpBar", "furyBar" }) {
			// each bar gets a slider, a "value" label and its status-bar component.
			Nodes.Field(gm, bar, Nodes.Child<UISlider>(hud, bar).transform);
			Nodes.Child<UILabel>(hud.transform.Find(bar).gameObject, "value");
			hud.transform.Find(bar).gameObject.AddComponent<PlayerCombatStatusBar>();
		}
		gm.furyReady = Nodes.Child(hud, "furyReady", false);
		gm.furyGlow = Nodes.Child(hud, "furyGlow", false);
		gm.furyTweenColor = Nodes.Child<TweenColor>(hud, "furyColor");
		hud.SetActive(true);

		// the hero is named Alaster, which is why its save key is "alaster_attributes".
		var hero = new GameObject("Alaster");
		hero.SetActive(false);
		hero.AddComponent<ActivePlayer>();
		var status = hero.AddComponent<PlayerStatus>();
		status.skill = hero.AddComponent<SkillDatabase>();
		hero.AddComponent<PlayerHealth>();
		hero.SetActive(true);
		return status;
	}

	[Fact]
	public void LevelUpRaisesTheHeroOnTheHudAndInTheSaveAndResetDeletesItsSave() {
		TitleScene.BuildManagers();
		PlayerStatus hero = StageHero();
		var cheat = new GameObject("Cheat").AddComponent<Cheat>();
		Host.Frame();
		UILabel hp = GameManager.instance.playerHpBar.Find("value").GetComponent<UILabel>();
		// level 1 with 100/100 HP before the cheat; level 2 shows 120/120 after 1.1 seconds.
		Assert.Equal("1", GameManager.instance.playerLevel.text);
		Assert.Equal("100/100", hp.text);

		cheat.LevelUp();
		Host.RunSeconds(1.1f);
		Assert.Equal("2", GameManager.instance.playerLevel.text);
		Assert.Equal("120/120", hp.text);
		// the saved attributes must now hold level 2.
		Assert.Contains("\"level\":2,", PlayerPrefs.GetString("alaster_attributes"));

		cheat.ResetCharaData();
		Assert.False(PlayerPrefs.HasKey("alaster_attributes"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ResetDataWipesTheSaveAndOpensTheTitleAndTheSecretButtonWorksOnTheTwentiethTap() {
		// the title scene is registered under "start" so ResetData can reload it.
		Host.RegisterScene("start", () => TitleScene.Build());
		SceneManager.LoadScene("start");
		Host.Frame();
		PlayerPrefs.SetString("selected", "soul");
		GameDataManager.instance.SaveData();
		var cheat = new GameObject("Cheat").AddComponent<Cheat>();
		// both saved keys must be gone, and the start screen must be loaded again.
		cheat.ResetData();
		Host.Frame();
		Assert.False(PlayerPrefs.HasKey("selected") || PlayerPrefs.HasKey("gamedata"));
		Assert.Equal("start", SceneManager.GetActiveScene().name);
		Assert.NotNull(Object.FindObjectOfType<StartScreen>());

		cheat = new GameObject("Secret").AddComponent<Cheat>();
		AudioSource audio = cheat.gameObject.AddComponent<AudioSource>();
		cheat.activeSound = new AudioClip();
		cheat.activateThese = new[] { new GameObject("debugPanel") };
		cheat.activateThese[0].SetActive(false);
		// 19 taps change nothing; after 5 more the panel is on, and the activation sound has
		// played exactly once over all 24 taps.
		for (int i = 0; i < 19; i++)
			cheat.SecretButtonClicked();
		Assert.False(cheat.activateThese[0].activeSelf);
		for (int i = 0; i < 5; i++)
			cheat.SecretButtonClicked();
		Assert.True(cheat.activateThese[0].activeSelf);
		Assert.Equal(new[] { cheat.activeSound }, audio.played);
		Assert.Empty(Host.Errors);
	}

	// The menu's wallet (MainMenu with the children its Start reads) and a test item button on it.
	static MainMenu Menu() {
		// every hero's costume list is the same empty array.
		new GameObject("GearChangeManager").AddComponent<GearChangeManager>().alasterCostume = new GearChangeManager.CostumeData[0];
		GearChangeManager.instance.ednaCostume = GearChangeManager.instance.louisaCostume = GearChangeManager.instance.soulCostume = GearChangeManager.instance.alasterCostume;
		var root = new GameObject("MainMenu");
		root.SetActive(false);
		root.AddComponent<AudioSource>();
		var menu = root.AddComponent<MainMenu>();
		menu.goldLabel = Nodes.Child<UILabel>(root, "gold");
		menu.rubyLabel = Nodes.Child<UILabel>(root, "ruby");
		menu.m_alaster = Nodes.Child(root, "m_alaster", false);
		menu.s_alaster = Nodes.Child(root, "s_alaster", false);
		menu.hideCosu = Nodes.Child<UIToggle>(root, "hideCostume");
		menu.boosters = Nodes.Child(root, "boosters", false);
		// both boosters get a claim button, an inactive Activated marker and a Time/time label.
		foreach (string b in new[] { "EXP", "LOOT" }) {
			GameObject booster = Nodes.Child(menu.boosters, b);
			Nodes.Child(booster, "ButtonClaim");
			Nodes.Child(booster, "Activated", false);
			Nodes.Child<UILabel>(Nodes.Child(booster, "Time"), "time");
		}
		root.SetActive(true);
		return menu;
	}

	static ExampleItem Giver(string id, ItemCategory category, int amount) {
		var giver = new GameObject("ExampleItem").AddComponent<ExampleItem>();
		giver.id = id;
		giver.category = category;
		giver.amount = amount;
		return giver;
	}

	[Fact]
	public void TheTestItemGiverGivesGoldRubyOrTheItemOfItsSprite() {
		TitleScene.BuildManagers();
		PlayerPrefs.SetInt("fromStart", 1);
		MainMenu menu = Menu();
		// an empty id with useSpriteName on takes the item id from the sprite name instead.
		ExampleItem gem = Giver("", ItemCategory.material, 3);
		gem.useSpriteName = true;
		gem.gameObject.AddComponent<UISprite>().spriteName = "radiant_gem";
		Host.Frame();
		// clicks arrive as OnClick messages; the labels are checked after 2.1 seconds.
		Giver("gold", ItemCategory.consume, 1500).SendMessage("OnClick");
		Giver("ruby", ItemCategory.consume, 20).SendMessage("OnClick");
		gem.SendMessage("OnClick");
		Host.RunSeconds(2.1f);
		// gold shows with a thousands separator, while the saved value is the plain number.
		Assert.Equal("1,500", menu.goldLabel.text);
		Assert.Equal("20", menu.rubyLabel.text);
		Assert.Equal(1500, GameDataManager.instance.gold);
		Assert.Equal(20, GameDataManager.instance.ruby);
		Assert.Contains("{\"id\":\"radiant_gem\",\"m_name\":\"Radiant Gem\",\"amount\":3,", PlayerPrefs.GetString("inventory"));
		Assert.Empty(Host.Errors);
	}
}
