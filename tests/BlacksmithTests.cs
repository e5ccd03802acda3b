/*
 * Exercises the blacksmith's four services (upgrade, appraisal, dismantle with its bulk form,
 * crafting) and jewel socketing through BlacksmithMenu. Each test builds the menu scene, adds the
 * blacksmith parts with Smithy.Build, opens a service with Parts.Open, and clicks slots by sending
 * OnClick. It then reads the labels, sprites and prompts the menu fills in. Results that pass
 * through the anvil are driven by Parts.Hammer, which sends the hammer's Punch events by hand and
 * waits for the result icon. Gold, the gdm stat counters, inventory json and the saved PlayerPrefs
 * string are checked after each action.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 9: the blacksmith (BlacksmithMenu, Anvil, AnvilAnimatorListener, BlacksmithItemButton, CraftingGUIButton, BsJewels).
public class BlacksmithTests : GameTest {
	[Fact]
	public void UpgradeRaisesTheWornWeaponAndAStoredArmourWithAGemAndFailsWithoutRaising() {
		var p = MenuScene.Build();
		p.gdm.gold = 1000;
		PlayerAttributes a = p.gdm.LoadAlasterData();
		// The worn weapon starts at +2 and the stored armour at +3, so upgrades lead to +3 and +4.
		a.weapon = MenuScene.Gear("a01swordr", 2, Options.CRIT, 1);
		a.SaveAll();
		Smithy.Parts s = Smithy.Build(p, MenuScene.Gear("x01armorr", 3, Options.HP, 40));
		InventoryManager.instance.AddItem("shining_gem", ItemCategory.material, 1);
		Host.Frame();
		BlacksmithMenu bm = s.Open(p, b => b.OpenUpgrade());
		s.worn[EquipmentType.weapon].SendMessage("OnClick");
		// The upgrade inspector shows the rate and the price for the next level before anything is
		// spent.
		Assert.Equal(new[] { "100%", "260" }, s.Texts("Upgrade/BtnUpgrade/rate/val", "Upgrade/BtnUpgrade/price/val"));
		bm.Upgrade();
		s.hammer.SendMessage("Punch");	// a fourth blow before the anvil hides ends no second upgrade
		s.Hammer("Iron Sword + 3");
		Assert.Equal(new[] { "go" }, s.anvil.successLabel.triggerLog);
		Assert.Equal("+3", s.Text("equip/weapon/label"));
		Assert.Equal(3, p.gdm.LoadAlasterData().GetWeapon().enhanceLevel);
		s.anvil.Close();

		// The stored armour is chosen after closing the anvil, so the inspector now shows it.
		s.slots[0].SendMessage("OnClick");
		Assert.Equal("75%", s.Text("Upgrade/BtnUpgrade/rate/val"));
		// Browsing picks up the owned shining gem, which adds 10 to the 75% rate, shown in green.
		bm.BrowseBooster();
		Assert.Equal("75[00ff00](+10)[-]%", s.Text("Upgrade/BtnUpgrade/rate/val"));
		Random.InitState(4);	// the roll is 81: a hit with the gem only
		bm.Upgrade();
		s.Hammer("Cloth Armor + 4");
		Assert.Equal("+4", s.Label(s.slots[0]));
		Assert.Equal(0, InventoryManager.instance.materialDatabase.GetItem("shining_gem").amount);
		Assert.Empty(InventoryManager.instance.materialData);
		// The gem is used up, so the next level's 65% shows without a bonus.
		Assert.Equal("65%", s.Text("Upgrade/BtnUpgrade/rate/val"));
		s.anvil.Close();
		// Seeded the same as before: the roll of 81 now beats 65 with no gem left, so the upgrade
		// fails.
		Random.InitState(4);
		bm.Upgrade();
		s.Hammer("Cloth Armor + 4");
		Assert.Equal(new[] { "go" }, s.anvil.failLabel.triggerLog);
		Host.RunSeconds(2f, 0.1f);
		// The saved inventory keeps the armour at +4 after the failure.
		Assert.Contains("\"enhanceLevel\":4,", PlayerPrefs.GetString("inventory"));
		// Gold falls by each attempt's price, failure included: 1000 − 260 − 240 − 272 = 228.
		Assert.Equal(new[] { 1000 - 260 - 240 - 272, 2, 1 }, new[] { p.gdm.gold, p.gdm.stat_upSuccess, p.gdm.stat_upFail });
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void UpgradeCostAndRateFollowTheLevelUpToTheRaritysCeilingGemsCycleAndShortGoldStopsIt() {
		var p = MenuScene.Build();
		p.gdm.gold = 5000;
		// Five pieces cover the rarity ceilings: common and rare at +5, epic at +19 and +20, and a
		// rare at +0.
		Smithy.Parts s = Smithy.Build(p, MenuScene.Gear("a01swordc", 5, Options.None, 0), MenuScene.Gear("a01swordr", 5, Options.None, 0),
			MenuScene.Gear("x20armore", 19, Options.None, 0), MenuScene.Gear("x20armore", 20, Options.None, 0), MenuScene.Gear("a01swordr", 0, Options.None, 0));
		InventoryManager im = InventoryManager.instance;
		im.AddItem("dull_gem", ItemCategory.material, 1);
		im.AddItem("radiant_gem", ItemCategory.material, 1);
		Host.Frame();
		BlacksmithMenu bm = s.Open(p, b => b.OpenUpgrade());
		var seen = new List<string>();
		for (int i = 0; i < 5; i++) {
			s.slots[i].SendMessage("OnClick");
			// A maxed piece shows the MaxUpgrade node instead of a rate and price.
			seen.Add(s.Active("Upgrade/MaxUpgrade") ? "max" : string.Join(" ", s.Texts("Upgrade/BtnUpgrade/rate/val", "Upgrade/BtnUpgrade/price/val")));
		}
		Assert.Equal(new[] { "max", "5% 10,000", "50% 360", "100% 200", "max" }, seen);	// the blacksmith sorts by price
		// With no gem that suits the selected piece, the booster stays hidden.
		Assert.False(s.Active("Upgrade/Booster"));

		s.slots[1].SendMessage("OnClick");
		Assert.True(s.Active("Upgrade/Booster"));
		// Each browse steps through the gems and then none: the dull gem adds 5, the radiant gem
		// adds 20, then no bonus, then back to the dull gem.
		foreach (string rate in new[] { "5[00ff00](+5)[-]%", "5[00ff00](+20)[-]%", "5%", "5[00ff00](+5)[-]%" }) {
			bm.BrowseBooster();
			Assert.Equal(rate, s.Text("Upgrade/BtnUpgrade/rate/val"));
		}
		// The price of 10,000 exceeds the 5,000 gold, so the upgrade is refused before the hammer
		// moves or the gem is spent.
		bm.Upgrade();
		Assert.Empty(s.hammer.GetComponent<Animator>().triggerLog);
		Assert.Equal(new[] { "go" }, p.menu.noMoneyNotif.triggerLog);
		Assert.Equal(1, im.materialDatabase.GetItem("dull_gem").amount);
		Assert.Equal(new[] { 5000, 0, 0 }, new[] { p.gdm.gold, p.gdm.stat_upSuccess, p.gdm.stat_upFail });
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AppraisalRerollsTheUnlockedSubOptionsAtThePriceOfRarityAndLocks() {
		var p = MenuScene.Build();
		p.gdm.gold = 20000;
		Smithy.Parts s = Smithy.Build(p);
		InventoryManager im = InventoryManager.instance;
		// An id with amount −1 is passed to AddItem to put whole pieces into the stored gear.
		im.AddItem("x20armore", ItemCategory.equip, -1);
		im.AddItem("a01swordr", ItemCategory.equip, -1);
		Equipment before = Smithy.Stored(0);
		Host.Frame();
		BlacksmithMenu bm = s.Open(p, b => b.OpenAppraisal());
		s.slots[1].SendMessage("OnClick");
		// With no lock the appraisal costs 500 on this piece; one lock doubles it to 1,000, and
		// locking its second option shows All stat locked.
		Assert.Equal("500", s.Text("Upgrade/BtnAppraise/price/val"));
		bm.LockA();
		Assert.Equal("[00ff00]1,000[-]", s.Text("Upgrade/BtnAppraise/price/val"));
		bm.LockB();
		Assert.Equal("[ff5500]All stat locked[-]", s.Text("Upgrade/BtnAppraise/price/val"));

		s.slots[0].SendMessage("OnClick");
		var prices = new List<string> { s.Text("Upgrade/BtnAppraise/price/val") };
		foreach (System.Action lockOne in new System.Action[] { bm.LockA, bm.LockB, bm.LockC }) {
			lockOne();
			prices.Add(s.Text("Upgrade/BtnAppraise/price/val"));
		}
		// This piece has three sub-options, and each lock doubles the price: 6,000, 12,000,
		// 24,000, then All stat locked.
		Assert.Equal(new[] { "6,000", "[00ff00]12,000[-]", "[00ff00]24,000[-]", "[ff5500]All stat locked[-]" }, prices);
		Assert.Equal("Unlock C", bm.btnLock_subC.text);
		// With every option locked, the appraisal does nothing and the stat counter stays at 0.
		bm.Appraise();
		Assert.Equal(0, p.gdm.stat_appraise);
		bm.LockC();
		bm.LockB();
		// After unlocking C and B only A is locked, so the price is 12,000 and the gold falls from
		// 20,000 to 8,000.
		bm.Appraise();
		Host.RunSeconds(1.5f, 0.1f);
		Equipment after = Smithy.Stored(0);
		Assert.Equal(before.subOption1, after.subOption1);
		// The locked first option stays, and the two unlocked ones are rerolled.
		Assert.NotEqual((before.subOption2, before.subOption3), (after.subOption2, after.subOption3));
		Assert.Equal("[00ff00]" + p.menu.inventory.OptionLabel(after.subOption2.option, after.subOption2.value), s.Text("Upgrade/info/subB"));
		Assert.Equal(new[] { 8000, 1 }, new[] { p.gdm.gold, p.gdm.stat_appraise });
		Host.RunSeconds(2f, 0.1f);
		// The rerolled json is found in the saved inventory string.
		Assert.Contains(im.equipmentData[0], PlayerPrefs.GetString("inventory"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DismantlingCostsHalfThePriceAndGivesTheMaterialsOfTheTierAndLevelAskingFirstForEpicOrPlusFive() {
		var p = MenuScene.Build();
		p.gdm.gold = 3000;
		Smithy.Parts s = Smithy.Build(p, MenuScene.Gear("x01armorc", 0, Options.DEF, 2), MenuScene.Gear("x20armore", 0, Options.DEF, 9),
			MenuScene.Gear("a01swordr", 5, Options.ATK, 3), MenuScene.Gear("a01swordc", 0, Options.ATK, 2));
		InventoryManager im = InventoryManager.instance;
		Host.Frame();
		BlacksmithMenu bm = s.Open(p, b => b.OpenDismantle());
		// The slots are sorted by price, so the cloth armour is in the fourth slot here.
		s.slots[3].SendMessage("OnClick");	// sorted by price
		Assert.Equal(new[] { "Cloth Armor +0", "40" }, s.Texts("Dismantle/icon/Label", "Dismantle/BtnDismantle/price/val"));
		bm.Dismantle();
		s.slots[0].SendMessage("OnClick");	// ignored while the hammer works
		bm.OpenUpgrade();
		// Both the click and the service change made while the hammer works are ignored, so the
		// cloth armour and the Dismantle title remain.
		Assert.Equal(new[] { "Cloth Armor +0", "Dismantle" }, s.Texts("Dismantle/icon/Label", "Title/Label"));
		Host.RunSeconds(1.2f, 0.1f);
		Assert.Equal(new[] { "ironbar", "" }, s.Results());
		// Dismantling common gear gives ironbar in the range of 2 to 4, and the second result slot
		// stays empty.
		Assert.InRange(im.materialDatabase.GetItem("ironbar").amount, 2, 4);
		Assert.Equal(im.materialDatabase.GetItem("ironbar").amount.ToString(), s.Text("Dismantle/Result/1/amount"));
		Assert.Equal(3, im.equipmentData.Count);

		s.slots[0].SendMessage("OnClick");
		Assert.Equal("1,000", s.Text("Dismantle/BtnDismantle/price/val"));
		bm.Dismantle();
		// An epic piece opens a prompt first, and cancelling it spends nothing: the gold is still
		// 3000 − 40.
		Assert.True(bm.dismantleNotif.activeSelf);
		bm.CancelDismantle();
		Assert.Equal(2960, p.gdm.gold);
		bm.Dismantle();
		bm.ProceedDismantle();
		Host.RunSeconds(1.2f, 0.1f);
		Assert.Equal(new[] { "silverbar", "" }, s.Results());

		s.slots[0].SendMessage("OnClick");
		Assert.Equal("Iron Sword +5", s.Text("Dismantle/icon/Label"));
		bm.Dismantle();
		Assert.True(bm.dismantleNotif.activeSelf);
		// A +5 piece also asks first, and proceeding closes the prompt.
		bm.ProceedDismantle();
		Assert.False(bm.dismantleNotif.activeSelf);
		Host.RunSeconds(1.2f, 0.1f);
		Assert.Equal("dull_gem", s.Results()[0]);
		Assert.InRange(im.materialDatabase.GetItem("dull_gem").amount, 3, 5);
		// A +5 rare gives dull gems, 3 to 5 of them, first, then either ironbar or cloth.
		Assert.Contains(s.Results()[1], new[] { "ironbar", "cloth" });
		Assert.Equal(new[] { "a01swordc", "+0", "" }, new[] { Smithy.Stored(0).id, s.Label(s.slots[0]), s.Label(s.slots[1]) });
		// Each dismantle costs half its price: 3000 − 40 − 1000 − 100 = 1860, over three
		// dismantles.
		Assert.Equal(new[] { 3000 - 40 - 1000 - 100, 3 }, new[] { p.gdm.gold, p.gdm.stat_dismantle });
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BulkDismantleAsksThenTakesEveryCommonAndShowsItsMaterials() {
		var p = MenuScene.Build();
		p.gdm.gold = 1000;
		string plusOne = MenuScene.Gear("a01swordc", 1, Options.ATK, 2);
		// Four common +1 swords, a common +0 armour and one rare.
		Smithy.Parts s = Smithy.Build(p, plusOne, MenuScene.Gear("a01swordr", 0, Options.ATK, 2), plusOne, MenuScene.Gear("x01armorc", 0, Options.DEF, 2), plusOne, plusOne);
		InventoryManager im = InventoryManager.instance;
		Host.Frame();
		BlacksmithMenu bm = s.Open(p, b => b.OpenDismantle());
		Input.Press(KeyCode.H);	// no debug key in a release build
		Host.Frame();
		Assert.Equal(6, im.equipmentData.Count);
		s.slots[0].SendMessage("OnClick");
		Assert.Equal("Iron Sword +0", s.Text("Dismantle/icon/Label"));
		// The prompt names the total cost of 240, which is later taken from the gold, leaving 760.
		bm.DismantleAllCommon();
		Assert.Equal("Dismantle all Common gears?\n([ffff00]240 G[-])", bm.bulkDismantleNotif.transform.Find("Sprite/Label").GetComponent<UILabel>().text);
		bm.ProceedBulkDismantle();
		Assert.False(bm.bulkDismantleNotif.activeSelf);
		Assert.False(s.Active("Dismantle/BtnDismantle"));
		// Only the rare piece remains, and the dismantle button hides since nothing is selected.
		Assert.Equal(new[] { "a01swordr" }, im.equipmentData.ConvertAll(j => Smithy.Read<Equipment>(j).id));
		Assert.Equal(new[] { "+0", "" }, new[] { s.Label(s.slots[0]), s.Label(s.slots[1]) });
		// Each of the four +1 swords gives one dull gem.
		Assert.Equal(4, im.materialDatabase.GetItem("dull_gem").amount);	// +1 gives one gem each
		Assert.InRange(im.materialDatabase.GetItem("ironbar").amount, 2, 16);
		Host.RunSeconds(3f, 0.1f);
		Transform table = GetItemNotification.instance.transform.Find("Table");
		var shown = new List<string>();
		foreach (Transform entry in table)
			shown.Add(entry.GetComponent<GetItemPrefab>().item.spriteName);
		// The reward popup lists the gained materials in the same order as the inventory holds
		// them.
		Assert.Equal(im.materialData.ConvertAll(j => Smithy.Read<Item>(j).id), shown);
		Assert.Equal(760, p.gdm.gold);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CraftingSpendsTheBlueprintsMaterialsAndGoldAndTheAnvilHandsOverTheGearOrItem() {
		var p = MenuScene.Build();
		p.gdm.gold = 1000;
		Smithy.Parts s = Smithy.Build(p, MenuScene.Gear("a01swordc", 2, Options.ATK, 2));
		InventoryManager im = InventoryManager.instance;
		foreach (string m in new[] { "ironbar", "cloth", "dull_gem" })
			im.AddItem(m, ItemCategory.material, 3);
		// The blueprint needs one common gear: the stored common +2 sword is the one consumed.
		GameObject sword = s.Blueprint("a01swordr", 500, false, (CraftMaterials.common, 1), (CraftMaterials.ironbar, 3), (CraftMaterials.cloth, 2));
		GameObject gem = s.Blueprint("shining_gem", 100, true, (CraftMaterials.dull_gem, 3));
		Host.Frame();
		BlacksmithMenu bm = s.Open(p, b => b.OpenCrafting());
		sword.SendMessage("OnClick");
		// Each material label reads owned/needed: 3/2 means three cloth owned against two needed,
		// and the fourth need is empty.
		Assert.Equal(new[] { "Iron Sword", "500", "1/1", "3/3", "3/2", "" }, s.Texts("Craft/info/Label", "Craft/BtnCraft/price/val", "Craft/materials/1/Label",
			"Craft/materials/2/Label", "Craft/materials/3/Label", "Craft/materials/4/Label"));
		Assert.True(s.Active("Craft/BtnCraft"));
		bm.Craft();
		s.Hammer("Iron Sword");
		Assert.False(s.Active("Craft/BtnCraft"));
		Equipment made = Smithy.Stored(0);
		// The common sword is used up, so the only stored piece is the crafted rare at +0.
		Assert.Equal(new object[] { 1, "a01swordr", 0 }, new object[] { im.equipmentData.Count, made.id, made.enhanceLevel });
		Assert.Equal(new[] { "a01swordr", "+0" }, new[] { s.slots[0].transform.Find("icon").GetComponent<UISprite>().spriteName, s.Label(s.slots[0]) });
		Assert.Equal(1, im.materialDatabase.GetItem("cloth").amount);
		s.anvil.Close();

		gem.SendMessage("OnClick");
		bm.Craft();
		s.Hammer("Shining Gem");
		// The gem recipe uses all three dull gems. Materials at zero disappear from materialData,
		// leaving cloth and the shining gem.
		Assert.Equal(new[] { 0, 0, 1, 1 }, System.Array.ConvertAll(new[] { "ironbar", "dull_gem", "cloth", "shining_gem" }, m => im.materialDatabase.GetItem(m).amount));
		Assert.Equal(new[] { "cloth", "shining_gem" }, im.materialData.ConvertAll(j => Smithy.Read<Item>(j).id));
		// Gold: 1000 − 500 − 100 = 400 after two crafts.
		Assert.Equal(new[] { 400, 2 }, new[] { p.gdm.gold, p.gdm.stat_craft });
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CraftingIsRefusedWhenMaterialsGoldOrRoomAreShort() {
		var p = MenuScene.Build();
		p.gdm.gold = 50;
		Smithy.Parts s = Smithy.Build(p);
		InventoryManager im = InventoryManager.instance;
		im.AddItem("ironbar", ItemCategory.material, 2);
		im.AddItem("dull_gem", ItemCategory.material, 3);
		GameObject sword = s.Blueprint("a01swordc", 20, false, (CraftMaterials.ironbar, 3));
		GameObject armour = s.Blueprint("x01armorc", 20, false, (CraftMaterials.ironbar, 2));
		GameObject gem = s.Blueprint("shining_gem", 100, true, (CraftMaterials.dull_gem, 3));
		Host.Frame();
		BlacksmithMenu bm = s.Open(p, b => b.OpenCrafting());
		sword.SendMessage("OnClick");
		Assert.Equal("2/3", s.Text("Craft/materials/1/Label"));
		// The short material is shown in red, and the craft button is hidden.
		Assert.Equal(Color.red, bm.transform.Find("Craft/materials/1/Label").GetComponent<UILabel>().color);
		Assert.False(s.Active("Craft/BtnCraft"));

		gem.SendMessage("OnClick");
		Assert.True(s.Active("Craft/BtnCraft"));
		// The button shows for the gem even though its 100 gold exceeds the 50 owned; the
		// shortfall is caught only on Craft.
		bm.Craft();
		Assert.Equal(new[] { "go" }, p.menu.noMoneyNotif.triggerLog);

		// Sixty stored pieces fill the 60 gear slots, so crafting gear reports a full inventory.
		for (int i = 0; i < 60; i++)
			im.AddItem("a01swordc", ItemCategory.equip, -1);
		armour.SendMessage("OnClick");
		bm.Craft();
		Assert.Equal(new[] { "go" }, p.menu.fullInven.triggerLog);
		Assert.Empty(s.hammer.GetComponent<Animator>().triggerLog);
		// Neither refusal spends anything.
		Assert.Equal(new[] { 50, 0, 60, 2, 3 }, new[] { p.gdm.gold, p.gdm.stat_craft, im.equipmentData.Count,
			im.materialDatabase.GetItem("ironbar").amount, im.materialDatabase.GetItem("dull_gem").amount });
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ASocketedJewelGivesTheWornWeaponAnOptionOfItsKindInTheBandOfItsRarityAndIsUsedUp() {
		var p = MenuScene.Build();
		PlayerAttributes a = p.gdm.LoadAlasterData();
		a.weapon = MenuScene.Gear("a01swordr", 0, Options.CRIT, 1);
		a.SaveAll();
		Smithy.Parts s = Smithy.Build(p);
		InventoryManager.instance.AddItem("jewel_courage_e", ItemCategory.material, 1);
		Host.Frame();
		BlacksmithMenu bm = s.Open(p, b => b.OpenSocketing());
		s.worn[EquipmentType.weapon].SendMessage("OnClick");
		// The socket inspector shows the weapon and an empty first slot.
		Assert.Equal(new[] { "Iron Sword +0", "[888888]empty socket slot" }, s.Texts("Socket/icon/Label", "Socket/1/value"));
		bm.SelectSlotA();
		Assert.True(bm.socketingWindow.gameObject.activeSelf);
		// The window opens on the first jewel, which is not owned, so no socket button shows.
		Assert.False(bm.socketBtn.activeSelf);	// the first jewel, none owned
		// The third jewel is courage of the e rarity, the one added above.
		s.jewels[2].OnClick();
		Assert.True(bm.socketBtn.activeSelf);
		Assert.Equal(new[] { "[ff7700]Red Jewel", "grants the power to enhance skills" }, s.Texts("JewelWindow/Info/name", "JewelWindow/Info/desc"));
		Assert.True(s.Active("JewelWindow/Info/RedOpt"));
		bm.ConfirmSocket();
		Assert.False(bm.socketingWindow.gameObject.activeSelf);
		Host.RunSeconds(1f, 0.1f);
		Equipment.ItemOption socket = p.gdm.LoadAlasterData().GetWeapon().socket1;
		Assert.Contains(socket.option, new[] { Options.Burst, Options.Conserve, Options.Recharge });
		float top = socket.option == Options.Recharge ? 5 : 10;
		// An epic jewel gives 70 to 100% of the way from 1 to the option's top: 7.3 to 10 for
		// Burst or Conserve, and 3.8 to 5 for Recharge.
		Assert.InRange(socket.value, 1 + 0.7f * (top - 1) - 0.001f, top);	// an epic jewel: 70 to 100 % of the range
		Assert.Equal(p.menu.inventory.OptionLabel(socket.option, socket.value), s.Text("Socket/1/value"));
		// The jewel is used up: its amount shows 0, and no materials remain.
		Assert.Equal("0", s.jewels[2].transform.Find("amount").GetComponent<UILabel>().text);
		Assert.Empty(InventoryManager.instance.materialData);
		Assert.Empty(Host.Errors);
	}
}

// The blacksmith as the menu scene holds it, added to MenuScene.Build's parts before the first frame: BlacksmithMenu (shut until a
// service opens it) under the menu's BlacksmithPanel with its worn-gear and 60 stored-gear buttons, its four inspectors, prompts, jewel
// window (Jewel 1-9: courage, protection, endurance, each c, r, e) and blueprint list; the Anvil with its hammer (the Animator whose clip
// sends Punch to AnvilAnimatorListener); the reward popup (GetItemNotification); the inventory window's slots (60 gear, 24 materials,
// 7 consumables). Stored gear json (MenuScene.Gear) goes into the inventory as the save would hold it.
static class Smithy {
	/// <summary>
	/// References to the built pieces, kept so tests can click them and read them without searching
	/// the hierarchy.
	/// </summary>
	public class Parts {
		public BlacksmithMenu bm;
		public Anvil anvil;
		public GameObject hammer;
		public readonly BlacksmithItemButton[] slots = new BlacksmithItemButton[60];
		public readonly Dictionary<EquipmentType, BlacksmithItemButton> worn = new Dictionary<EquipmentType, BlacksmithItemButton>();
		public readonly BsJewels[] jewels = new BsJewels[9];

		// opens the panel as the menu button does, then a service as its button does
		public BlacksmithMenu Open(MenuScene.Parts p, System.Action<BlacksmithMenu> service) {
			// Shows the blacksmith panel first, since each service is opened on the menu built
			// here.
			p.menu.ShowBlacksmith();
			service(bm);
			return bm;
		}

		public string Text(string path) {
			// Paths are relative to the BlacksmithMenu object, and each one must exist with a
			// UILabel.
			return bm.transform.Find(path).GetComponent<UILabel>().text;
		}

		public string[] Texts(params string[] paths) {
			return System.Array.ConvertAll(paths, Text);
		}

		public bool Active(string path) {
			return bm.transform.Find(path).gameObject.activeSelf;
		}

		public string Label(BlacksmithItemButton b) {
			return b.transform.Find("label").GetComponent<UILabel>().text;
		}

		// what the dismantle inspector shows it gave
		public string[] Results() {
			return new[] { Sprite("Dismantle/Result/1/icon"), Sprite("Dismantle/Result/2/icon") };
		}

		string Sprite(string path) {
			return bm.transform.Find(path).GetComponent<UISprite>().spriteName;
		}

		// a blueprint button as the crafting list holds it: four material needs, the unused ones none
		public GameObject Blueprint(string id, float cost, bool isItem, params (CraftMaterials m, int n)[] needs) {
			// The buttons are created under bm.blueprint, so they belong to the crafting list.
			var b = Nodes.Child<CraftingGUIButton>(bm.blueprint, id);
			b.parent = bm;
			b.id = id;
			b.cost = cost;
			b.isItem = isItem;
			// Always four needs: the slots beyond the given ones are left null, which appear as
			// empty labels.
			b.materials = new CraftingGUIButton.MaterialNeed[4];
			for (int i = 0; i < needs.Length; i++)
				b.materials[i] = new CraftingGUIButton.MaterialNeed { material = needs[i].m, amount = needs[i].n };
			return b.gameObject;
		}

		// the hammer's three Punch events once the anvil was told to go, then the result
		public void Hammer(string result) {
			// The anvil must already have been told to go; the hammer's last trigger is checked
			// before the blows.
			Assert.Equal("go", hammer.GetComponent<Animator>().triggerLog[^1]);
			for (int i = 0; i < 3; i++)
				hammer.SendMessage("Punch");
			// The wait gives the anvil time to show its result icon, whose first child label names
			// the item.
			Host.RunSeconds(0.5f, 0.1f);
			Assert.Equal(result, anvil.icon.transform.GetChild(0).GetComponent<UILabel>().text);
		}
	}

	public static Parts Build(MenuScene.Parts p, params string[] stored) {
		// The stored gear json is added before any UI exists, as a loaded save would hold it.
		InventoryManager.instance.equipmentData.AddRange(stored);
		MainMenu m = p.menu;
		InventoryGUI gui = m.inventory;
		// Empty slots for the inventory window's three tables: 60 gear, 24 materials and 7
		// consumables.
		foreach ((Transform table, int n) in new[] { (gui.equipTable, 60), (gui.materialTable, 24), (gui.consumeTable, 7) })
			for (int i = 0; i < n; i++)
				Slot<InventoryGUIButton>(table.gameObject, "Slot (" + i + ")");

		var s = new Parts();
		// The blacksmith is built inactive, so it stays shut until a service opens it.
		GameObject go = Nodes.Child(m.blacksmith.gameObject, "Blacksmith", false);
		BlacksmithMenu bm = s.bm = m.blacksmithMenu = go.AddComponent<BlacksmithMenu>();
		bm.playerEquipReference = m.statusWindow.equip;
		bm.inventoryReference = gui;
		Labels(go, "Title/Label");
		bm.equip = Nodes.Child(go, "equip");
		foreach (EquipmentType t in new[] { EquipmentType.armor, EquipmentType.glove, EquipmentType.shoes, EquipmentType.weapon }) {
			// The worn-gear buttons are flagged as equipped and keyed by their type, so tests can
			// find them through worn.
			var b = s.worn[t] = Slot<BlacksmithItemButton>(bm.equip, t.ToString());
			b.parent = bm;
			b.isEquipGear = true;
			b.type = t;
		}
		bm.invetory = Nodes.Child(go, "inventory");
		bm.scrollView = bm.invetory.AddComponent<UIScrollView>();
		bm.inventoryTable = Nodes.Child(bm.invetory, "Table").transform;
		// The 60 stored-gear buttons mirror the gear table's size and report to the menu through
		// parent.
		for (int i = 0; i < 60; i++)
			(s.slots[i] = Slot<BlacksmithItemButton>(bm.inventoryTable.gameObject, "Slot (" + i + ")")).parent = bm;
		bm.blueprint = Nodes.Child(go, "blueprints");

		GameObject up = Nodes.Child(go, "Upgrade");
		bm.upgradeInspector = up.transform;
		Labels(up, "icon/Label", "info/mainA", "info/mainB", "info/subA", "info/subB", "info/subC", "BtnAppraise/price/val",
			"BtnUpgrade/rate/val", "BtnUpgrade/price/val", "Booster/Sprite/amount");
		Sprites(up, "icon/Sprite", "Booster/Sprite");
		Nodes.Child<UIButton>(up, "BtnAppraise");
		Nodes.Child<UIButton>(up, "Booster");
		Nodes.Child(up, "MaxUpgrade");
		Nodes.Child(up, "Booster/Label");
		bm.appraiseFlash = Nodes.Child<UISprite>(up, "flash");
		bm.btnLock_subA = Nodes.Child<UILabel>(up, "LockA/Label");
		bm.btnLock_subB = Nodes.Child<UILabel>(up, "LockB/Label");
		bm.btnLock_subC = Nodes.Child<UILabel>(up, "LockC/Label");
		// One lock icon for each sub-option, in the order A, B, C, as the lock buttons are.
		bm.lockIcons = Sprites(up, "info/subA/lock", "info/subB/lock", "info/subC/lock");

		GameObject dis = Nodes.Child(go, "Dismantle");
		bm.dismantleInspector = dis.transform;
		Labels(dis, "icon/Label", "Result/1/amount", "Result/2/amount", "BtnDismantle/price/val");
		Sprites(dis, "icon/Sprite", "Result/1/icon", "Result/2/icon");
		Nodes.Child<UIButton>(dis, "BtnDismantle");
		bm.dismantleNotif = Nodes.Child(go, "DismantlePrompt", false);
		bm.bulkDismantleNotif = Nodes.Child(go, "BulkDismantlePrompt", false);
		Labels(bm.bulkDismantleNotif, "Sprite/Label");

		GameObject craft = Nodes.Child(go, "Craft");
		bm.craftingInspector = craft.transform;
		Labels(craft, "info/Label", "info/mainA", "info/mainB", "info/setA", "info/setB", "BtnCraft/price/val");
		Sprites(craft, "info/icon");
		for (int x = 1; x <= 4; x++) {
			Sprites(craft, "materials/" + x + "/icon");
			Labels(craft, "materials/" + x + "/Label");
		}

		GameObject sock = Nodes.Child(go, "Socket");
		bm.socketingInspector = sock.transform;
		Labels(sock, "icon/Label", "1/value", "2/value");
		Sprites(sock, "icon/Sprite", "1/slot/icon", "1/flash", "2/slot/icon", "2/flash");
		// The socket trails start disabled.
		Nodes.Child<TweenPosition>(sock, "1/trail").enabled = false;
		Nodes.Child<TweenPosition>(sock, "2/trail").enabled = false;
		GameObject win = Nodes.Child(go, "JewelWindow", false);
		bm.socketingWindow = win.transform;
		bm.socketBtn = Nodes.Child(win, "BtnSocket");
		Labels(win, "Info/name", "Info/desc");
		foreach (string opt in new[] { "Info/RedOpt", "Info/OrangeOpt", "Info/PurpleOpt", "Jewels/highlight" })
			Nodes.Child(win, opt);
		string[] kinds = { "courage", "protection", "endurance" };
		for (int j = 0; j < 9; j++) {
			GameObject jewel = Nodes.Child(win, "Jewels/Jewel " + (j + 1));
			// The sprite names step through the kinds in threes: jewel 3 (j = 2) is
			// jewel_courage_e, and jewel 4 is jewel_protection_c.
			Nodes.Child<UISprite>(jewel, "Sprite").spriteName = "jewel_" + kinds[j / 3] + "_" + "cre"[j % 3];
			Labels(jewel, "amount");
			s.jewels[j] = jewel.AddComponent<BsJewels>();
		}

		// the anvil, built shut and switched on as the scene loads it
		GameObject av = Nodes.Child(m.blacksmith.gameObject, "Anvil", false);
		av.AddComponent<AudioSource>();
		Anvil anvil = s.anvil = bm.anvil = av.AddComponent<Anvil>();
		anvil.blocker = Nodes.Child(av, "blocker", false);
		anvil.spark = Nodes.Child<ParticleSystem>(av, "spark");
		anvil.resultFlash = Nodes.Child<ParticleSystem>(av, "resultFlash", false);
		anvil.whiteFlash = Nodes.Child<Animator>(av, "whiteFlash");
		s.hammer = Nodes.Child(av, "anvil", false);
		// This child is the hammer: its Animator receives go, and its listener receives Punch.
		anvil.anvil = s.hammer.AddComponent<Animator>();
		// Looked up by name from the assembly that holds Anvil.
		s.hammer.AddComponent(typeof(Anvil).Assembly.GetType("AnvilAnimatorListener"));	// internal to the game
		anvil.icon = Nodes.Child<UISprite>(av, "icon", false);
		Labels(anvil.icon.gameObject, "Label");
		anvil.closeBtn = Nodes.Child(av, "close", false);
		anvil.successLabel = Nodes.Child<Animator>(av, "success", false);
		anvil.failLabel = Nodes.Child<Animator>(av, "fail", false);
		// The anvil is switched on only after all its references are set.
		av.SetActive(true);

		// the reward popup and its entry prefab
		GameObject popup = Nodes.Child(m.blacksmith.gameObject, "GetItem", false);
		Nodes.Child<UITable>(popup, "Table");
		popup.AddComponent<TweenScale>().enabled = false;
		GameObject entry = Host.Prefab("GetItemPrefab");
		UISprite flash = Nodes.Child<UISprite>(entry, "flash"), item = Nodes.Child<UISprite>(entry, "item");
		UILabel info = Nodes.Child<UILabel>(entry, "info");
		ParticleSystem vfx = Nodes.Child<ParticleSystem>(entry, "vfx");
		entry.AddComponent<UISprite>();
		var pop = entry.AddComponent<GetItemPrefab>();
		pop.flash = flash; pop.item = item; pop.infoTxt = info; pop.vfx = vfx;
		// The popup adds a copy of this entry for each reward, and the flash, item, info and vfx
		// fields are wired before that.
		popup.AddComponent<GetItemNotification>().itemPrefab = entry;
		popup.SetActive(true);
		return s;
	}

	public static Equipment Stored(int i) {
		// Reads the json stored at index i of the inventory, not a slot's place in the sorted
		// list.
		return Read<Equipment>(InventoryManager.instance.equipmentData[i]);
	}

	public static T Read<T>(string json) where T : ScriptableObject {
		// JsonUtility can only fill an existing ScriptableObject, so an instance is created first
		// and then overwritten from the json.
		T o = ScriptableObject.CreateInstance<T>();
		JsonUtility.FromJsonOverwrite(json, o);
		return o;
	}

	// a slot button as NGUI lays it out: a collider, an icon and a label
	static T Slot<T>(GameObject parent, string name) where T : Component {
		GameObject b = Nodes.Child(parent, name);
		Nodes.Child<UISprite>(b, "icon");
		Nodes.Child<UILabel>(b, "label");
		b.AddComponent<BoxCollider>();
		// The BoxCollider lets the slot take clicks, and Label reads the child named label.
		return b.AddComponent<T>();
	}

	static void Labels(GameObject root, params string[] paths) {
		foreach (string path in paths)
			Nodes.Child<UILabel>(root, path);
	}

	static UISprite[] Sprites(GameObject root, params string[] paths) {
		return System.Array.ConvertAll(paths, path => Nodes.Child<UISprite>(root, path));
	}
}
