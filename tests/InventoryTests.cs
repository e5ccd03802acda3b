/*
 * Tests the inventory window in the menu scene, and the consumable quick slots both in the menu
 * and in a stage. Items go in through InventoryManager.AddItem with a per-category amount.
 * InventoryWindow.Build adds the window's slots between MenuScene.Build and the first frame.
 * Results are read from slot icons and labels, gold, and the PlayerPrefs strings "inventory",
 * "consumable" and "alaster_attributes". Saved state is read after RunSeconds(2.1f), and in one
 * test after a Host.Reset and a rebuild of the managers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 8 and 10: the inventory (InventoryManager, InventoryGUI(+Button), InventorySeller, PlayerEquip) and the consumable quick slots
// (PlayerConsumable, ConsumableGUIButton) in the menu and in a stage.
public class InventoryTests : GameTest {
	/// <summary>
	/// Both read the current singleton on each use, because a test can reset the host and build the
	/// managers again.
	/// </summary>
	static InventoryManager Im => InventoryManager.instance;
	static GameDataManager Gdm => GameDataManager.instance;

	/// <summary>
	/// Adds each id once with the same category and amount; for gear, -1 gives a plain +0 piece and
	/// larger amounts give enhanced ones, as the tests below show.
	/// </summary>
	static void Add(ItemCategory cat, int amount, params string[] ids) {
		foreach (string id in ids)
			Im.AddItem(id, cat, amount);
	}

	// the hero's save as the status window leaves it
	static void Hero(int level, string weapon = null, string armor = null) {
		// Overwrites the level and both gear slots; null leaves a slot empty.
		PlayerAttributes a = Gdm.LoadAlasterData();
		a.level = level;
		a.weapon = weapon;
		a.armor = armor;
		a.SaveAll();
	}

	// what the first n slots of a table show: "icon label|..."
	static string Shown(Transform table, int n) => string.Join("|", Enumerable.Range(0, n).Select(i => table.GetChild(i))
		.Select(s => (s.Find("icon").GetComponent<UISprite>().spriteName + " " + s.Find("label").GetComponent<UILabel>().text).Trim()));

	/// <summary>
	/// Sends OnClick to the i-th slot of a table.
	/// </summary>
	static void Click(Transform table, int i) => table.GetChild(i).SendMessage("OnClick");

	static string Text(Component root, string path) => root.transform.Find(path).GetComponent<UILabel>().text;

	[Fact]
	public void TheWindowShowsTheItemsComparesThemWithTheGearEquipsUnequipsAndSavesThem() {
		TitleScene.BuildManagers();
		// A level-20 hero wearing a10sworde at +0 and x20armore at +3, each built by
		// MenuScene.Gear with one sub-option.
		Hero(20, MenuScene.Gear("a10sworde", 0, Options.CRIT, 1.5f), MenuScene.Gear("x20armore", 3, Options.HP, 40));
		var p = MenuScene.Build();
		InventoryGUI gui = InventoryWindow.Build(p);
		PlayerEquip eq = p.menu.statusWindow.equip;
		Add(ItemCategory.equip, -1, "x01armorc", "a01swordr");
		Add(ItemCategory.material, 12, "ironbar");
		Add(ItemCategory.consume, 4, "medred");
		// The copy is added while its object is inactive, so its materialDatabase is set before
		// activation runs its startup; the ironbar amount must still read 12 afterwards.
		var again = new GameObject("InventoryManager");	// the title scene again: its copy shares the item assets and goes
		again.SetActive(false);
		InventoryManager copy = again.AddComponent<InventoryManager>();
		(copy.materialDatabase = again.AddComponent<ItemDatabase>()).database = Im.materialDatabase.database;
		again.SetActive(true);
		Host.Frame();
		Assert.Equal(12, Im.materialDatabase.GetItem("ironbar").amount);
		p.menu.ToggleInventory();
		Assert.Equal("Equipments", Text(gui, "Label"));
		// The two pieces fill the first slots and the third is empty, shown as an empty entry
		// after the last '|'.
		Assert.Equal("a01swordr +0|x01armorc +0|", Shown(gui.equipTable, 3));
		gui.OpenMaterials();
		Assert.Equal("ironbar 12|", Shown(gui.materialTable, 2));
		gui.OpenConsumes();
		Assert.Equal("medred 4", Shown(gui.consumeTable, 1));

		gui.OpenEquipments();
		Click(gui.equipTable, 0);
		Assert.True(gui.equipViewer.gameObject.activeSelf);
		// Against the worn sword, each stat shows the difference in brackets, e.g. Damage 25 with
		// (-35).
		Assert.Equal(new[] { "Iron Sword", "2", "[ffff00]Damage + 25[-] [ff0000](-35)[-]", "[ffff00]Critical + 2.00%[-] [ff0000](-3.00%)[-]", "200" },
			new[] { "name", "level/val", "mainA", "mainB", "price/Label" }.Select(l => Text(gui.equipViewer, l)));
		// Equipping swaps the pieces: a10sworde moves into the table and the save now names
		// a01swordr.
		gui.EquipItem();
		Assert.Equal("a01swordr", eq.t_weapon.spriteName);
		Assert.Equal("+0", Text(eq.t_weapon, "Label"));
		Assert.Equal("a10sworde +0|x01armorc +0|", Shown(gui.equipTable, 3));
		Assert.Contains("a01swordr", PlayerPrefs.GetString("alaster_attributes"));

		eq.InspectArmor();
		Assert.Equal("Dragon Armor +3", Text(eq.viewer, "name"));
		// Unequipping shows the empty sprite "aarmor" with no label; the armour appears first in
		// the table after the window is closed and opened again.
		eq.Unequip();
		Assert.Equal("aarmor", eq.t_armor.spriteName);
		Assert.Equal("", Text(eq.t_armor, "Label"));
		p.menu.ToggleInventory();
		p.menu.ToggleInventory();
		Assert.Equal("x20armore +3|a10sworde +0|x01armorc +0", Shown(gui.equipTable, 3));
		Assert.Empty(Host.Errors);

		// The 2.1 s wait comes before Host.Reset; the managers rebuilt from PlayerPrefs must give
		// back the same gear, materials, consumables and worn items.
		Host.RunSeconds(2.1f);
		Host.Reset();
		TitleScene.BuildManagers();
		// Split('"')[3] takes the id from each gear JSON: {"id":"x20armore",... splits into {, id,
		// :, x20armore and so on.
		Assert.Equal(new[] { "x20armore", "a10sworde", "x01armorc" }, Im.equipmentData.Select(j => j.Split('"')[3]));
		Assert.Equal(12, Im.materialDatabase.GetItem("ironbar").amount);
		Assert.Equal(4, Im.consumeDatabase.GetItem("medred").amount);
		PlayerAttributes a = Gdm.LoadAlasterData();
		Assert.Equal(new[] { "aarmor", "a01swordr" }, new[] { a.GetArmor().id, a.GetWeapon().id });
	}

	[Fact]
	public void SellingGearWarnsForEpicOrPlusFiveAndBulkSellingSellsTheCommons() {
		var p = MenuScene.Build();
		InventoryGUI gui = InventoryWindow.Build(p);
		// Four pieces at +0 and a01swordr at +10 from amount 99.
		Add(ItemCategory.equip, -1, "x01glovec", "x01armorc", "a10sworde", "x01shoesc");
		Add(ItemCategory.equip, 99, "a01swordr");
		Host.Frame();
		MainMenu m = p.menu;
		m.ToggleInventory();
		// Table order: a10sworde, the +10 sword, then armour, gloves and shoes.
		Assert.Equal("a10sworde +0|a01swordr +10|x01armorc +0|x01glovec +0|x01shoesc +0", Shown(gui.equipTable, 5));
		Click(gui.equipTable, 2);
		// Selling the +0 armour opens the yes/no window, which pays 80 G.
		gui.SellItem();
		Assert.True(m.sellingWindow.activeSelf);
		m.YesButton();
		Assert.False(m.sellingWindow.activeSelf);
		Assert.Equal(80, p.gdm.gold);
		Assert.Equal("a10sworde +0|a01swordr +10|x01glovec +0|x01shoesc +0|", Shown(gui.equipTable, 5));

		// a10sworde and the +10 sword each raise the sell warning instead, and gold stays at 80.
		foreach (int slot in new[] { 0, 1 }) {
			Click(gui.equipTable, slot);
			gui.SellItem();
			m.YesButton();
			Assert.True(gui.sellWarning.activeSelf);
			Assert.Equal(80, p.gdm.gold);
		}
		// Cancel keeps both; SellProceed then sells the piece selected last, the +10 sword, for
		// 200 G: 80 + 200 = 280.
		gui.WarningSellCancel();
		Assert.Equal("a10sworde +0|a01swordr +10", Shown(gui.equipTable, 2));
		gui.SellProceed();
		Assert.False(gui.sellWarning.activeSelf);
		Assert.Equal(280, p.gdm.gold);

		// The two +0 pieces left, gloves and shoes, bring 120 G: 280 + 120 = 400 once the gold
		// label updates.
		gui.BulkSell();
		Assert.Equal("Selling all Common gears\nfor [ffff00]120 G[-]?", Text(gui.bulkSellWarning.transform, "Sprite/Label"));
		gui.BulkSellConfirm();
		Assert.False(gui.bulkSellWarning.activeSelf);
		Assert.Equal("a10sworde +0||", Shown(gui.equipTable, 3));
		Host.RunSeconds(2.1f);
		Assert.Equal("400", m.goldLabel.text);
		// The first '^' section of the saved inventory holds the gear; a single '|' entry means
		// only a10sworde is left.
		Assert.Single(PlayerPrefs.GetString("inventory").Split('^')[0].Split('|'));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheSellerSellsSomeOfAMaterialOrAllOfAConsumable() {
		var p = MenuScene.Build();
		InventoryGUI gui = InventoryWindow.Build(p);
		InventorySeller seller = gui.invSeller;
		Add(ItemCategory.material, 15, "ironbar");
		Add(ItemCategory.consume, 3, "medred");
		Host.Frame();
		p.menu.ToggleInventory();
		gui.OpenMaterials();
		Click(gui.materialTable, 0);
		Assert.Equal("Iron Bar", Text(gui.itemViewer, "name"));
		gui.SellItem();
		Assert.True(seller.gameObject.activeSelf);
		// Amount and money as one string, e.g. "1 10" for one Iron Bar at 10 G.
		string Seller() => seller.amountLabel.text + " " + seller.moneyLabel.text;
		Assert.Equal("1 10", Seller());
		// Dec10 stops at one; two Add10 calls go 1 → 11 → 15, capped at the 15 held, for 150 G;
		// Dec1 then sells 14 for 140 G and leaves one bar.
		seller.Dec10();
		Assert.Equal("1 10", Seller());
		seller.Add10();
		seller.Add10();
		Assert.Equal("15 150", Seller());
		seller.Dec1();
		seller.Confirm();
		Assert.False(seller.gameObject.activeSelf);
		Assert.Equal(140, p.gdm.gold);
		Assert.Equal("ironbar 1", Shown(gui.materialTable, 1));

		gui.OpenConsumes();
		Click(gui.consumeTable, 0);
		gui.SellItem();
		// Max picks all 3 medred for 75 G (25 each), taking gold from 140 to 215 and emptying the
		// consume table.
		seller.Max();
		Assert.Equal("3 75", Seller());
		seller.Confirm();
		Assert.Equal(215, p.gdm.gold);
		Assert.Equal("", Shown(gui.consumeTable, 1));
		Host.RunSeconds(2.1f);
		// The save has three '^' sections: gear, materials (one Iron Bar left) and consumables
		// (now empty).
		string[] saved = PlayerPrefs.GetString("inventory").Split('^');
		Assert.StartsWith("{\"id\":\"ironbar\",\"m_name\":\"Iron Bar\",\"amount\":1,", saved[1]);
		Assert.Equal("", saved[2]);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void NewGearGetsTheEnhancementOfItsCodeAndSubOptionsByRarityAndStacksStopAtTheirCap() {
		TitleScene.BuildManagers();
		// Amounts -1, -1, -1, 99 and 199 give enhancements 0, 0, 0, 10 and 20, checked below in
		// the order added.
		Add(ItemCategory.equip, -1, "x01armorc", "x01armorr", "x20armore");
		Add(ItemCategory.equip, 99, "a10sworde");
		Add(ItemCategory.equip, 199, "a01swordc");
		// Thirty pieces with amount 0 take a random enhancement from 0 to 5; with the fixed seed,
		// all six values appear.
		for (int i = 0; i < 15; i++)
			Add(ItemCategory.equip, 0, "x20armore", "a10sworde");
		Equipment[] gear = Im.equipmentData.Select(j => {
			var e = ScriptableObject.CreateInstance<Equipment>();
			JsonUtility.FromJsonOverwrite(j, e);
			return e;
		}).ToArray();
		Assert.Equal(new[] { 0, 0, 0, 10, 20 }, gear.Take(5).Select(e => e.enhanceLevel));
		Assert.All(gear.Skip(5), e => Assert.InRange(e.enhanceLevel, 0, 5));
		Assert.Equal(6, gear.Skip(5).Select(e => e.enhanceLevel).Distinct().Count());
		// Sub-options in use for the five pieces above are 1, 2, 3, 3 and 1; none is DEF on a
		// weapon or ATK on other gear, and each value is positive.
		Assert.Equal(new[] { 1, 2, 3, 3, 1 }, gear.Take(5).Select(e => new[] { e.subOption1, e.subOption2, e.subOption3 }.Count(o => o.option != Options.None)));
		Assert.All(gear, e => Assert.All(new[] { e.subOption1, e.subOption2, e.subOption3 }.Where(o => o.option != Options.None), o => {
			Assert.NotEqual(e.type == EquipmentType.weapon ? Options.DEF : Options.ATK, o.option);
			Assert.True(o.value > 0);
		}));
		// The +10 a10sworde has 60 as its first main option.
		Assert.Equal(60f, gear[3].mainOption1.value);

		// Materials stop at 999 (990 + 10 + 9 = 1009 is cut to 999), and consumables stop at 99 in
		// a single entry (60 + 40 + 39 = 139 is cut to 99).
		foreach (int n in new[] { 990, 10, 9 })
			Add(ItemCategory.material, n, "ironbar");
		foreach (int n in new[] { 60, 40, 39 })
			Add(ItemCategory.consume, n, "medred");
		Assert.Equal(999, Im.materialDatabase.GetItem("ironbar").amount);
		Assert.Contains("\"amount\":99,", Im.consumeData.Single());
	}

	[Fact]
	public void TheWindowRefusesGearAboveTheHerosLevelOrForAnotherHeroAndUnequippingIntoAFullInventory() {
		TitleScene.BuildManagers();
		// A level-1 hero with no weapon and x20armore at +0.
		Hero(1, null, MenuScene.Gear("x20armore", 0, Options.HP, 40));
		var p = MenuScene.Build();
		InventoryGUI gui = InventoryWindow.Build(p);
		PlayerEquip eq = p.menu.statusWindow.equip;
		Add(ItemCategory.equip, -1, "a10sworde", "e01staffc");
		// 2 + 58 = 60 pieces fill the inventory, so the shoes added next are dropped and the 60th
		// slot still shows gloves.
		for (int i = 0; i < 58; i++)
			Add(ItemCategory.equip, -1, "x01glovec");
		Assert.True(Im.equipmentFull);
		Add(ItemCategory.equip, -1, "x01shoesc");
		Host.Frame();
		MainMenu m = p.menu;
		m.ToggleInventory();
		Assert.Equal("a10sworde +0|e01staffc +0|x01glovec +0", Shown(gui.equipTable, 3));
		Assert.Equal("x01glovec +0", Shown(gui.equipTable, 60).Split('|').Last());
		Click(gui.equipTable, 0);
		// The level requirement shows in red; equipping plays underLevel, the staff plays
		// wrongChara, and the weapon slot stays "aweapon".
		Assert.Equal(Color.red, gui.equipViewer.Find("level/val").GetComponent<UILabel>().color);
		gui.EquipItem();
		Assert.Equal(new[] { "go" }, m.underLevel.triggerLog);
		Click(gui.equipTable, 1);
		gui.EquipItem();
		Assert.Equal(new[] { "go" }, m.wrongChara.triggerLog);
		Assert.Equal("aweapon", eq.t_weapon.spriteName);

		eq.InspectArmor();
		// Unequipping into the full inventory plays fullInven, keeps the armour worn and leaves
		// the gear count at 60.
		eq.Unequip();
		Assert.Equal(new[] { "go" }, m.fullInven.triggerLog);
		Assert.Equal("x20armore", eq.t_armor.spriteName);
		Assert.Equal(60, Im.equipmentData.Count);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnOldSaveOfMoreThanSixtyGearIsCutToSixtyWhenTheWindowOpens() {
		// 63 equal gear entries joined by '|', then two '^' that end empty material and consume
		// sections.
		PlayerPrefs.SetString("inventory", string.Join("|", Enumerable.Repeat("{\"id\":\"x01glovec\",\"levelReq\":1}", 63)) + "^^");
		var p = MenuScene.Build();
		InventoryGUI gui = InventoryWindow.Build(p);
		Host.Frame();
		Assert.Equal(60, Im.equipmentData.Count);
		Assert.Equal("x01glovec +0", Shown(gui.equipTable, 60).Split('|').Last());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AQuickSlotTakesUpToFiveOfTheInspectedConsumableAndGivesThemBack() {
		TitleScene.BuildManagers();
		// Slot B holds two medred before the menu is built.
		Gdm.consume.ChangeItem(ConsumeSlot.B, Im.consumeDatabase.GetItem("medred"), 2);
		var p = MenuScene.Build();
		InventoryGUI gui = InventoryWindow.Build(p);
		Add(ItemCategory.consume, 8, "medred");
		Add(ItemCategory.consume, 3, "apple");
		Transform table = gui.consumeTable, slots = gui.transform.Find("BringConsume");
		// Each slot as "icon label"; an empty slot gives " ".
		string Quick() => string.Join("|", new[] { "A", "B" }.Select(q => slots.Find(q)).Select(q => q.Find("icon").GetComponent<UISprite>().spriteName + " " + Text(q, "Label")));
		Host.Frame();
		p.menu.ToggleInventory();
		gui.OpenConsumes();
		Assert.True(slots.gameObject.activeSelf);
		Assert.Equal(" |medred 2", Quick());
		// Picking medred (8) and then slot A moves five: A shows 5, the table 3, and the saved
		// amounts become 5 and 2.
		Click(table, 0);
		slots.Find("A").SendMessage("OnClick");
		Assert.Equal("medred 5|medred 2", Quick());
		Assert.Equal("medred 3|apple 3", Shown(table, 2));
		Assert.Contains("\"amountA\":5,\"amountB\":2,", PlayerPrefs.GetString("consumable"));

		// Putting apple into A returns its five medred, so the table is back at 8; all 3 apples
		// move.
		Click(table, 1);
		slots.Find("A").SendMessage("OnClick");
		Assert.Equal("apple 3|medred 2", Quick());
		Assert.Equal("medred 8|", Shown(table, 2));
		// B already holds two medred and is topped up to five: 8 − 3 = 5 left in the table.
		Click(table, 0);
		slots.Find("B").SendMessage("OnClick");
		Assert.Equal("apple 3|medred 5", Quick());
		Assert.Equal("medred 5", Shown(table, 1));
		// RefreshConsume redraws the table after an item is added outside the window: 5 + 1 = 6.
		Add(ItemCategory.consume, 1, "medred");
		gui.RefreshConsume();
		Assert.Equal("medred 6", Shown(table, 1));

		// Clicking a filled slot inspects its item with Remove shown; removing returns the three
		// apples and saves amountA as 0.
		slots.Find("A").SendMessage("OnClick");
		Assert.Equal("Apple", Text(gui.itemViewer, "name"));
		Assert.True(gui.itemViewer.Find("Remove").gameObject.activeSelf);
		gui.RemoveConsumable();
		Assert.Equal(" |medred 5", Quick());
		Assert.Equal("medred 6|apple 3", Shown(table, 2));
		Assert.Contains("\"amountA\":0,\"amountB\":5,", PlayerPrefs.GetString("consumable"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void InAStageASlotUsesItsItemUnlessHeldEmptyOrJustUsedAndAClearRestocksIt() {
		TitleScene.BuildManagers();
		Add(ItemCategory.consume, 7, "apple");
		// Apple in A (2) and antidote in B (1), with seven apples in the inventory.
		Gdm.consume.ChangeItem(ConsumeSlot.A, Im.consumeDatabase.GetItem("apple"), 2);
		Gdm.consume.ChangeItem(ConsumeSlot.B, Im.consumeDatabase.GetItem("antidote"), 1);
		var s = new StageScene { waves = new[] { 1 }, perWave = 1 }.Load();
		Host.RunSeconds(3);
		// The empty body relies on each HaveEnoughMP call lowering MP, repeating until it reports
		// false; the MP left is the base for the +30 check.
		while (s.Hero.HaveEnoughMP(4)) { }
		string mp = s.Text("mp/value");
		void Use(string slot, string left) {
			s.Find("GUI mid/Control GUI/BtnConsume" + slot).SendMessage("OnPress", true);
			Assert.Equal(left, s.Text("GUI mid/Control GUI/BtnConsume" + slot + "/Label"));
		}
		// During an interaction the press is refused: the label stays 2 and MP is unchanged.
		s.gm.StartInteraction();
		Use("A", "2");
		s.gm.EndInteraction();
		Assert.Equal(mp, s.Text("mp/value"));
		Use("A", "1");
		Assert.Equal(int.Parse(mp.Split('/')[0]) + 30, int.Parse(s.Text("mp/value").Split('/')[0]));
		Assert.Contains("+30 MP", s.Pops());
		// A press right after a use is refused (still 1); 0.4 s later it works (0), and once the
		// slot is empty another press leaves 0.
		Use("A", "1");
		Host.RunSeconds(0.4f);
		Use("A", "0");
		Host.RunSeconds(0.5f);
		Use("A", "0");

		GameObject burn = Host.Prefab("burn");
		burn.AddComponent<PlayerDebuff>().type = DebuffType.burn;
		Object.Instantiate(burn, Vector3.zero, Quaternion.identity).GetComponent<PlayerDebuff>().InflictDebuff(s.Hero.transform, 100, 3);
		// The antidote in B removes every PlayerDebuff by the next frame.
		Use("B", "0");
		Host.Frame();
		Assert.Empty(Object.FindObjectsOfType<PlayerDebuff>());

		// Clearing the stage restocks A to five from the seven apples, leaving 7 − 5 = 2, while B,
		// with no antidote held, stays at 0.
		s.HitAll(1000);
		Assert.True(Host.RunUntil(() => s.Find("result/menu").activeSelf || s.Find("result/next").activeSelf));
		Assert.Contains("\"amountA\":5,\"amountB\":0,", PlayerPrefs.GetString("consumable"));
		Assert.Contains("\"id\":\"apple\",\"m_name\":\"Apple\",\"amount\":2,", PlayerPrefs.GetString("inventory"));
		Assert.Empty(Host.Errors);
	}
}

// The inventory window's parts the menu scene builder leaves to these tests: the slot buttons (60 for gear, 10 for materials and 10
// for consumables, named "<table> (n)" with an icon, a label and a collider, as InventoryGUIButton reads them), the sell warning,
// the bulk-sell warning and the seller of materials and consumables. Call after MenuScene.Build, before the first frame.
static class InventoryWindow {
	public static InventoryGUI Build(MenuScene.Parts p) {
		InventoryGUI gui = p.menu.inventory;
		foreach (Transform table in new[] { gui.equipTable, gui.materialTable, gui.consumeTable })
			for (int i = 0; i < (table == gui.equipTable ? 60 : 10); i++) {
				GameObject slot = Nodes.Child(table.gameObject, table.name + " (" + i + ")");
				Nodes.Child<UISprite>(slot, "icon");
				Nodes.Child<UILabel>(slot, "label");
				slot.AddComponent<BoxCollider>();
				slot.AddComponent<InventoryGUIButton>();
			}
		// The windows the tests watch open and close through activeSelf are made with false.
		gui.sellWarning = Nodes.Child(gui.gameObject, "SellWarning", false);
		gui.bulkSellWarning = Nodes.Child(gui.gameObject, "BulkSellWarning", false);
		Nodes.Child<UILabel>(gui.bulkSellWarning, "Sprite/Label");
		InventorySeller seller = gui.invSeller = Nodes.Child<InventorySeller>(gui.gameObject, "Seller", false);
		seller.amountLabel = Nodes.Child<UILabel>(seller.gameObject, "amount");
		seller.moneyLabel = Nodes.Child<UILabel>(seller.gameObject, "money");
		return gui;
	}
}
