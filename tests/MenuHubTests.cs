using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

// Job 4: the menu hub (MainMenu): wallet, windows, tutorial steps, shop buy window, requirement notices, camera.
public class MenuHubTests : GameTest {
	[Fact]
	public void WalletSpendsOnlyWhatThePlayerHasAndCountsTheLabelsToTheNewSum() {
		var p = MenuScene.Build();
		p.gdm.gold = 1000;
		p.gdm.ruby = 50;
		Host.Frame();
		MainMenu m = p.menu;
		Assert.Equal("1,000", m.goldLabel.text);

		// A refused spend changes nothing, but it shows the notice and plays its clip.
		Assert.False(m.CanSpendGold(1200));
		Assert.True(m.noMoneyNotif.gameObject.activeSelf);
		Assert.Equal(new[] { "go" }, m.noMoneyNotif.triggerLog);
		Assert.Contains(m.noMoneyClip, m.GetComponent<AudioSource>().played);
		Assert.True(m.CanSpendGold(300));
		// Ruby goes 50 + 25 = 75, then -65 = 10; the 11 ruby spend is refused and fires the notice
		// a second time.
		m.AddRuby(25);
		Assert.True(m.CanSpendRuby(65));
		Assert.False(m.CanSpendRuby(11));
		m.AddGold(40);
		// The label counts toward 740 over about a second, so it is not there at 0.5 s.
		Host.RunSeconds(0.5f);
		Assert.NotEqual("740", m.goldLabel.text);
		Host.RunSeconds(0.6f);
		Assert.Equal("740", m.goldLabel.text);
		Assert.Equal("10", m.rubyLabel.text);
		// Spent and earned totals are kept apart from the wallet.
		Assert.Equal(new[] { 740, 10, 300, 40, 65, 25 }, new[] { p.gdm.gold, p.gdm.ruby, p.gdm.stat_goldSpent, p.gdm.stat_goldEarned, p.gdm.stat_rubySpent, p.gdm.stat_rubyEarned });
		Assert.Contains("\"gold\":740,\"ruby\":10", PlayerPrefs.GetString("gamedata"));
		Assert.Equal(2, m.noMoneyNotif.triggerLog.Count);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void OpeningOneWindowClosesTheOthersAndPlaysTheTutorialOfItsStep() {
		var p = MenuScene.Build();
		Host.Frame();
		MainMenu m = p.menu;
		Assert.False(p.tutorial[1].gameObject.activeSelf);
		m.TogglePrizeBox();
		Assert.True(m.prizebox.activeSelf);

		m.ToggleStatusWindow();
		Assert.False(m.prizebox.activeSelf);
		Assert.Equal(1f, m.statusWindow.GetComponent<UIWidget>().alpha);
		Assert.Equal("tutorial/status", Tutorial());
		// The status tutorial is marked as seen in PlayerPrefs.
		Assert.Equal(1, PlayerPrefs.GetInt("tutorial_status"));
		p.tutorial[0].SendMessage("OnClick");
		Assert.Equal(1, p.gdm.tutorialProgress);
		Assert.Contains("\"tutorialProgress\":1", PlayerPrefs.GetString("gamedata"));
		Assert.True(p.tutorial[1].gameObject.activeSelf);
		// A second click on step 0 does not advance progress again.
		p.tutorial[0].SendMessage("OnClick");
		Assert.Equal(1, p.gdm.tutorialProgress);

		m.ToggleSkillWindow();
		Assert.Equal(0f, m.statusWindow.GetComponent<UIWidget>().alpha);
		Assert.Equal(1f, m.skillWindow.alpha);
		Assert.Equal("tutorial/skill", Tutorial());
		p.tutorial[1].SendMessage("OnClick");

		m.ToggleInventory();
		Assert.Equal(0f, m.skillWindow.alpha);
		Assert.Equal(1f, m.inventory.GetComponent<UISprite>().alpha);
		Assert.Equal("tutorial/inventory", Tutorial());
		m.ToggleStatusWindow();
		Assert.Equal(0f, m.inventory.GetComponent<UISprite>().alpha);
		// A tutorial already seen does not play again.
		Assert.Null(Tutorial());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AShopItemsBuyWindowConfirmsSpendsAndGivesTheItem() {
		var p = MenuScene.Build();
		p.gdm.gold = 500;
		p.gdm.ruby = 10;
		p.gdm.tutorialProgress = 4;
		ShopItem potion = ShopItem(p, "medred", 150, false), elixir = ShopItem(p, "maxred", 20, true);
		Host.Frame();
		MainMenu m = p.menu;
		p.orbit.GoToShop();
		Assert.True(m.merchant.enabled);
		Assert.Equal("tutorial/merchant", Tutorial());
		// Opening the shop also plays Lea's "go" trigger.
		Assert.Equal(new[] { "go" }, m.lea.triggerLog);
		m.ToggleConsumables();
		Assert.Equal("Consumable Shop", m.merchantText.text);

		potion.SendMessage("OnClick");
		Assert.True(m.buyingWindow.activeSelf);
		Assert.Equal("Buying [ffff00]Red Potion[-] for [ffff00]150 Golds[-]?", m.buyingWindow.GetComponentInChildren<UILabel>().text);
		m.ConfirmBuy();
		Assert.False(m.buyingWindow.activeSelf);
		Assert.Equal(350, p.gdm.gold);
		Assert.Equal(new[] { "go" }, m.itemAdded.triggerLog);
		elixir.SendMessage("OnClick");
		Assert.Equal("Buying [ffff00]Red Elixir[-] for [ff0055]20 Ruby[-]?", m.buyingWindow.GetComponentInChildren<UILabel>().text);
		// With 10 ruby a 20 ruby buy is refused and shows the notice.
		m.ConfirmBuy();
		Assert.Equal(10, p.gdm.ruby);
		Assert.Equal(new[] { "go" }, m.noMoneyNotif.triggerLog);
		// The inventory is written to PlayerPrefs only after a delay.
		Host.RunSeconds(2.1f);
		string saved = PlayerPrefs.GetString("inventory");
		Assert.Contains("\"id\":\"medred\",\"m_name\":\"Red Potion\",\"amount\":5", saved);
		Assert.DoesNotContain("maxred", saved);

		// what the bag cannot take is refused before the buy window: nothing paid, nothing added; a buy up to the stack goes through
		InventoryManager im = InventoryManager.instance;
		// 95 potions, so a buy of 5 would reach 100, past the stack of 99.
		im.AddItem("medred", ItemCategory.consume, 90);
		ShopItem sword = ShopItem(p, "a10sworde", 2000, false);
		sword.category = ItemCategory.equip;
		// Sixty equipment items fill the bag, so the sword is refused.
		for (int i = 0; i < 60; i++)
			im.AddItem("x01glovec", ItemCategory.equip, -1);
		p.gdm.gold = 5000;
		potion.SendMessage("OnClick");
		sword.SendMessage("OnClick");
		Assert.False(m.buyingWindow.activeSelf);
		Assert.Equal(new[] { "go", "go" }, m.fullInven.triggerLog);
		Assert.Equal(new[] { 5000, 95, 60 }, new[] { p.gdm.gold, im.consumeDatabase.GetItem("medred").amount, im.equipmentData.Count });
		// 95 + 4 = 99 fits; 5000 - 150 = 4850.
		potion.amount = 4;
		potion.SendMessage("OnClick");
		m.ConfirmBuy();
		Assert.Equal(new[] { 4850, 99 }, new[] { p.gdm.gold, im.consumeDatabase.GetItem("medred").amount });
		Assert.Empty(Host.Errors);
	}

	static ShopItem ShopItem(MenuScene.Parts p, string id, int price, bool ruby) {
		var item = MenuScene.Add<ShopItem>(p.menu.consumable, id);
		item.id = id;
		item.category = ItemCategory.consume;
		item.amount = 5;
		item.price = price;
		item.isRuby = ruby;
		return item;
	}

	[Fact]
	public void RequirementNoticesCompareWithTheSelectedHero() {
		var p = MenuScene.Build("edna");
		PlayerAttributes edna = p.gdm.LoadEdnaData();
		edna.level = 10;
		edna.SaveAll();
		Host.Frame();
		MainMenu m = p.menu;
		Assert.True(m.LevelRequirementPassed(10, true));
		// With the flag off, a failed check shows no notice.
		Assert.False(m.LevelRequirementPassed(11, false));
		Assert.False(m.underLevel.gameObject.activeSelf);
		Assert.False(m.LevelRequirementPassed(11, true));
		Assert.Equal(new[] { "go" }, m.underLevel.triggerLog);
		Assert.True(m.CharacterRequirementPassed(Character.Edna));
		Assert.False(m.CharacterRequirementPassed(Character.Alaster));
		Assert.Equal(new[] { "go" }, m.wrongChara.triggerLog);
		m.InventoryFull();
		Assert.Equal(new[] { "go" }, m.fullInven.triggerLog);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheCameraTurnsOnlyWhileTheDragAreaIsPressedAndBackOpensTheQuitPrompt() {
		var p = MenuScene.Build();
		Host.Frame();
		Transform cam = p.orbit.transform;
		// A touch moving while the area is not pressed must not turn the camera.
		Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(10, 0) });
		Host.Frame();
		float y = cam.eulerAngles.y;
		p.cameraArea.SendMessage("OnPress", true);
		Host.Frame();
		Assert.NotEqual(y, cam.eulerAngles.y);
		p.cameraArea.SendMessage("OnPress", false);
		// Any turning that remains must have died down after release.
		Host.RunSeconds(5f);
		y = cam.eulerAngles.y;
		Host.Frame();
		Assert.Equal(y, cam.eulerAngles.y, 2);

		Input.Press(KeyCode.Escape);
		Host.Frame();
		Assert.True(p.menu.quitPrompt.activeSelf);
		Assert.Empty(Host.Errors);
	}

	// the line the dialogue UI shows once typed, then the player skips it; null if no conversation started
	static string Tutorial() {
		// Waits for the line to finish typing before reading it.
		Host.RunSeconds(1.5f);
		if (!DialogueManager.IsConversationActive)
			return null;
		string line = ECDialogueUI.instance.line.text;
		ECDialogueUI.instance.Skip();
		Host.RunSeconds(0.6f);
		Assert.False(GameDataManager.instance.conversation.IsConversationRunning());
		return line;
	}
}
