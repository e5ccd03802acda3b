/*
 * Builds, in code, every object the menu components need, at the child paths they look up. It
 * returns a Parts handle to the pieces a test drives directly. Node, Add and Labels make children
 * by slash-separated path through Nodes.Child, so later calls can Find what earlier ones made.
 * SkillData, Costumes and the weapon tables fill the data fields. Gear turns an equipment database
 * item into save JSON. Build needs the persistent managers and the written conversations before
 * the scene objects, and it activates the root last.
 */
using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using UnityEngine;

// The menu scene ("menu") as its scene file would hold it, on top of the title scene's persistent managers: MainMenu with the
// objects it is given and Finds, the four hero models (PlayerStatus with its SkillDatabase, GearChanger), the skill windows
// (MenuSkill slots, PlayerMastery), the status window (PlayerEquip under "Equip"), the inventory window (empty tables: a test
// adds InventoryGUIButton slots before the first frame), the costume viewer, GearChangeManager, the stage select, the orbit
// camera, the tutorial buttons and the UI root the dialogue UI goes under. All is built under an inactive root, switched on at
// the end. The top-right windows (settings, prize box, attendance, ...) and the shops are plain objects: a test adds the
// components its job needs. The tutorial conversations replace DialogueManager.databaseToUse (add others after Build). No frame
// is run: a test may change the save before the first Host.Frame(). Build(null) keeps the saved hero (as a scene builder would).
public static class MenuScene {
	/// <summary>
	/// Index k names model k and its skill window, and the same k is cast to Character, so the
	/// order here ties each name to an enum value.
	/// </summary>
	public static readonly string[] heroes = { "alaster", "edna", "louisa", "soul" };
	/// <summary>
	/// Entry 0 is the one given no prefabs. Every id gets gear data for every hero.
	/// </summary>
	public static readonly string[] weapons = { "aweapon", "a01swordc", "a01swordr", "a10sworde", "e01staffc", "l01bowc", "s01scythec" };

	public class Parts {
		public MainMenu menu;
		public GameDataManager gdm;
		public GearChangeManager gear;
		public Menu_TutorialButton[] tutorial = new Menu_TutorialButton[3];	// the steps at progress 0, 1, 2
		public MouseOrbit orbit;
		public BtnCameraControl cameraArea;
		public DefTooltipBtn defButton;
		/// <summary>
		/// Slot fills this map, eight slots per hero.
		/// </summary>
		public readonly Dictionary<MenuSkillList, MenuSkill> skills = new Dictionary<MenuSkillList, MenuSkill>();
	}

	public static Parts Build(string hero = "alaster") {
		// Passing null leaves the stored "selected" hero untouched.
		if (hero != null)
			PlayerPrefs.SetString("selected", hero);
		// Managers are built only when none exist, so a test that built them and changed the save
		// keeps that state.
		if (GameDataManager.instance == null)
			TitleScene.BuildManagers();
		var p = new Parts { gdm = GameDataManager.instance };
		// The four tutorial conversations are written before the dialogue UI is built.
		foreach (string title in new[] { "tutorial/status", "tutorial/skill", "tutorial/inventory", "tutorial/merchant" })
			DialogueScene.Write(title, DialogueScene.Line(new Actor { Name = "Lea" }, title));

		var root = new GameObject("menu");
		root.SetActive(false);
		Transform r = root.transform, ui = DialogueScene.Build().transform;
		// The dialogue UI goes under the inactive root, so it wakes together with the rest.
		ui.SetParent(r, false);
		GameObject main = Node(r, "MainMenu");
		main.AddComponent<AudioSource>();
		MainMenu m = p.menu = main.AddComponent<MainMenu>();
		m.spendMoneyClip = new AudioClip { name = "spend" };
		m.noMoneyClip = new AudioClip { name = "noMoney" };

		// gear data: every weapon id for every hero (a sword with two auras, a shield for Alaster, a staff that follows Edna's hand)
		p.gear = Node(r, "GearChangeManager").AddComponent<GearChangeManager>();
		// The three prefabs are shared by every weapon entry. Each gets aura children that switch
		// on from levels 5 and 10.
		GameObject sword = Host.Prefab("sword"), shield = Host.Prefab("shield"), staff = Host.Prefab("staff");
		foreach (GameObject w in new[] { sword, shield, staff }) {
			var aura = w.AddComponent<WeaponAura>();
			aura.auras = new[] { Node(w.transform, "aura5"), Node(w.transform, "aura10") };
			aura.fromLevel = new[] { 5, 10 };
		}
		staff.AddComponent<FollowObject>();
		GearChangeManager.GearData[] swords = new GearChangeManager.GearData[weapons.Length], staffs = new GearChangeManager.GearData[weapons.Length];
		var skins = new GearChangeManager.MeshSkinData[weapons.Length];
		for (int i = 0; i < weapons.Length; i++) {
			// i == 0 gives null prefabs, the hero holding no weapon.
			bool none = i == 0;
			swords[i] = new GearChangeManager.GearData { id = weapons[i], prefab1 = none ? null : sword, prefab2 = none ? null : shield };
			staffs[i] = new GearChangeManager.GearData { id = weapons[i], prefab1 = none ? null : staff };
			skins[i] = new GearChangeManager.MeshSkinData { id = weapons[i], mesh = new Mesh { name = weapons[i] }, material = new Material() };
		}
		// One swords array serves three fields. Louisa's weapon is a mesh skin, not a prefab.
		p.gear.alasterWeapon = p.gear.louisaAura = p.gear.soulWeapon = swords;
		p.gear.ednaWeapon = staffs;
		p.gear.louisaWeapon = skins;
		// Three heroes get five costumes each, and Soul gets two (ids 0–1).
		p.gear.alasterCostume = Costumes("alaster", 5);
		p.gear.ednaCostume = Costumes("edna", 5);
		p.gear.louisaCostume = Costumes("louisa", 5);
		p.gear.soulCostume = Costumes("soul", 2);

		// hero models and their skill windows
		var models = new GameObject[4];
		var windows = new GameObject[4];
		var masteries = new PlayerMastery[4];
		m.skillWindow = Node(ui, "Skills").AddComponent<UIWidget>();
		m.skillWindow.alpha = 0f;
		for (int k = 0; k < 4; k++) {
			GameObject go = models[k] = Node(r, "Models/" + heroes[k]);
			go.SetActive(false);
			var ps = go.AddComponent<PlayerStatus>();
			ps.character = (Character)k;
			ps.skill = SkillData(go.AddComponent<SkillDatabase>());
			var gc = go.AddComponent<GearChanger>();
			gc.hair = Skin(go, "hair");
			gc.face = Skin(go, "face");
			gc.body = Skin(go, "body");
			// Every model gets the renderer named "bow" as its weapon mesh, whatever the hero.
			gc.weaponMesh = Skin(go, "bow");
			gc.swordHolder = Node(go.transform, "hand_R").transform;
			gc.shieldHolder = Node(go.transform, "hand_L").transform;
			gc.book = Node(go.transform, "book");
			gc.tail = Node(go.transform, "tail");
			gc.alasterCape = Node(go.transform, "cape");
			gc.louisaQuiver = Node(go.transform, "quiver");
			gc.cnyOrnament = Node(go.transform, "ornament");
			gc.louisaDrill = Node(go.transform, "drill");
			gc.ednaScarf = Node(go.transform, "scarf");
			go.AddComponent<DynamicBone>();
			go.AddComponent<DynamicBone>();

			GameObject w = windows[k] = Node(m.skillWindow.transform, heroes[k]);
			w.SetActive(false);
			for (int j = 0; j < 4; j++)
				Slot(p, w.transform, "tier" + (j + 1), (MenuSkillList)(k * 8 + j));
			var mastery = masteries[k] = Node(w.transform, "Mastery").AddComponent<PlayerMastery>();
			Add<UILabel>(mastery, "MP/Label");
			Node(mastery.transform, "Reset").SetActive(false);
			for (int j = 0; j < 4; j++)
				Slot(p, mastery.transform, "skill" + "ABCD"[j], (MenuSkillList)(k * 8 + 4 + j));
			mastery.notif = new[] { Node(w.transform, "notif") };
			mastery.trainSuccess = new AudioClip { name = "trainSuccess" };
			mastery.trainFail = new AudioClip { name = "trainFail" };
		}
		m.m_alaster = models[0]; m.m_edna = models[1]; m.m_louisa = models[2]; m.m_soul = models[3];
		m.s_alaster = windows[0]; m.s_edna = windows[1]; m.s_louisa = windows[2]; m.s_soul = windows[3];
		m.mastery_alaster = masteries[0]; m.mastery_edna = masteries[1]; m.mastery_louisa = masteries[2]; m.mastery_soul = masteries[3];

		// status window with the equipment slots under "Equip"
		GameObject sw = Node(ui, "Status");
		sw.AddComponent<UIWidget>().alpha = 0f;
		PlayerStatusWindow psw = m.statusWindow = sw.AddComponent<PlayerStatusWindow>();
		PlayerEquip eq = psw.equip = Node(sw.transform, "Equip").AddComponent<PlayerEquip>();
		// The equipment panel reads the manager's main save data.
		eq.source = p.gdm.mainData;
		eq.t_armor = Add<UISprite>(eq, "armor");
		eq.t_glove = Add<UISprite>(eq, "glove");
		eq.t_shoes = Add<UISprite>(eq, "shoes");
		eq.t_weapon = Add<UISprite>(eq, "weapon");
		Labels(eq.transform, "armor/Label", "glove/Label", "shoes/Label", "weapon/Label");
		eq.viewer = Viewer(eq.transform, "viewer");
		Add<UISlider>(sw, "Main/level/exp");
		// Each path becomes a UILabel child, making the parent nodes along the way.
		Labels(sw.transform, "Main/level", "Main/level/exp/expLabel", "Main/SP", "Main/str/val", "Main/agi/val", "Main/int/val", "Main/vit/val", "Main/detail", "Main/ability");
		foreach (string b in new[] { "btnReset", "btnCancel", "btnConfirm" })
			Node(sw.transform, "Main/" + b);
		foreach (string d in new[] { "Damage", "Defense", "Critical", "AttackSpeed", "MaxHP", "MaxMP", "HpRegen", "MpRegen", "CdRed", "Stun", "Fire", "Ice", "Poison" })
			Add<UILabel>(sw, "Details/" + d + "/val");
		Node(sw.transform, "Details/combine");
		// Nine ability rows, Ability0 to Ability8, each with a stat and a desc label.
		for (int i = 0; i < 9; i++)
			Labels(sw.transform, "Abilities/sv/Table/Ability" + i + "/stat", "Abilities/sv/Table/Ability" + i + "/desc");
		psw.SpRemains = new[] { Node(ui, "SpNotif") };
		psw.defTooltip = Window(sw.transform, "defTooltip");
		psw.defLabel = Add<UILabel>(psw.defTooltip, "Label");
		// The tooltip button sits on the same Details/Defense node whose val label was added
		// above, and it points back to the status window.
		p.defButton = Node(sw.transform, "Details/Defense").AddComponent<DefTooltipBtn>();
		p.defButton.gui = psw;

		// inventory window
		GameObject inv = Node(ui, "Inventory");
		inv.AddComponent<UISprite>().alpha = 0f;
		InventoryGUI gui = m.inventory = inv.AddComponent<InventoryGUI>();
		// The inventory shares the status window's equipment slots instead of having its own.
		gui.equip = eq.transform;
		gui.equipTable = Node(inv.transform, "sv/Equipments").transform;
		gui.materialTable = Node(inv.transform, "sv/Materials").transform;
		gui.consumeTable = Node(inv.transform, "sv/Consumables").transform;
		// Find("sv") succeeds because the table paths above created "sv".
		gui.scrollView = inv.transform.Find("sv").gameObject.AddComponent<UIScrollView>();
		gui.equipViewer = Viewer(inv.transform, "EquipViewer");
		// The item viewer is the parent of the icon sprite, the "ItemViewer" node.
		gui.itemViewer = Add<UISprite>(inv, "ItemViewer/icon").transform.parent;
		Labels(inv.transform, "Label", "EquipViewer/price/Label", "ItemViewer/name", "ItemViewer/desc", "ItemViewer/price/val");
		Node(gui.itemViewer, "Sell");
		Node(gui.itemViewer, "Remove");
		gui.highlight = Node(inv.transform, "highlight").transform;
		gui.bulkSellBtn = Node(inv.transform, "BulkSell");
		foreach (ConsumeSlot s in new[] { ConsumeSlot.A, ConsumeSlot.B }) {
			// The enum name gives the node, "BringConsume/A" or "BringConsume/B".
			var c = Node(inv.transform, "BringConsume/" + s).AddComponent<ConsumableGUIButton>();
			c.slot = s;
			Add<UISprite>(c, "icon");
			Add<UILabel>(c, "Label");
			Node(c.transform, "fx");
		}

		// costume viewer, stage select, top-right windows, shops, notices, confirmation windows
		GameObject cv = Node(ui, "CostumeViewer");
		cv.SetActive(false);
		CostumeSelector cs = m.costumeViewer = cv.AddComponent<CostumeSelector>();
		cs.cosuName = Add<UILabel>(cv, "name");
		cs.unlocked = Node(cv.transform, "unlocked");
		cs.locked = Node(cv.transform, "locked");
		cs.priceRuby = Add<UILabel>(cs.locked, "price");

		m.stageSelect = Node(ui, "StageSelect");
		m.stageSelect.SetActive(false);
		var stm = m.stageSelect.AddComponent<StageSelectManager>();
		stm.stageName = Add<UILabel>(stm, "name");
		// This menu's stage select holds three entries, each a centering button whose mark starts
		// hidden.
		stm.stages = new StageSelectManager.StageEntry[3];
		for (int i = 0; i < 3; i++) {
			GameObject button = Node(m.stageSelect.transform, "stage" + (i + 1));
			button.AddComponent<UICenterOnClick>();
			stm.stages[i] = new StageSelectManager.StageEntry { stageName = "Stage " + (i + 1), button = button, selectNotif = Node(button.transform, "selected") };
			stm.stages[i].selectNotif.SetActive(false);
		}

		m.settings = Window(ui, "Settings");
		m.prizebox = Window(ui, "PrizeBox");
		m.attendance = Window(ui, "Attendance");
		m.redeem = Window(ui, "Redeem");
		m.cloudsave = Window(ui, "CloudSave");
		m.messageBoard = Window(ui, "MessageBoard");
		m.costumeOffer = Window(ui, "CostumeOffer");
		m.boosters = Window(ui, "Boosters");
		// Both boosters get a claim button, a time label and a hidden "Activated" node.
		foreach (string b in new[] { "EXP", "LOOT" }) {
			Node(m.boosters.transform, b + "/ButtonClaim");
			Add<UILabel>(m.boosters, b + "/Time/time");
			Node(m.boosters.transform, b + "/Activated").SetActive(false);
		}
		m.defaultBtnSet = Node(ui, "Buttons");
		m.topBtnSet = Node(ui, "TopButtons");
		m.costumeOfferBtn = Node(ui, "TopButtons/CostumeOffer");
		m.costumeOffer2btn = Node(ui, "TopButtons/CostumeOffer2");
		m.hideCosu = Node(ui, "CostumeViewerButtons/HideCostume").AddComponent<UIToggle>();
		m.buttons = Tween(m.defaultBtnSet);
		m.blacksmith = Tween(Node(ui, "BlacksmithPanel"));
		m.merchant = Tween(Node(ui, "MerchantPanel"));
		m.merchantText = Add<UILabel>(m.merchant, "title");
		// The four shops sit under merchantParent, inactive like every Window.
		m.merchantParent = Window(m.merchant.transform, "Shops");
		m.consumable = Window(m.merchantParent.transform, "Consumables");
		m.goldShop = Window(m.merchantParent.transform, "Gold");
		m.rubyShop = Window(m.merchantParent.transform, "Ruby");
		m.packageShop = Window(m.merchantParent.transform, "Packages");
		m.premiums = Window(m.merchant.transform, "Premiums");
		Add<UILabel>(m.premiums, "Buy/Label");
		m.premiums.transform.Find("Buy").gameObject.AddComponent<UIButton>();
		m.packageItems = new GameObject[12];
		for (int i = 0; i < 12; i++)
			m.packageItems[i] = Node(m.packageShop.transform, "pack" + i);
		m.lea = Node(r, "Lea").AddComponent<Animator>();
		m.goldLabel = Add<UILabel>(ui.gameObject, "TopButtons/gold");
		m.rubyLabel = Add<UILabel>(ui.gameObject, "TopButtons/ruby");
		m.noMoneyNotif = Notice(ui, "NoMoney");
		m.underLevel = Notice(ui, "UnderLevel");
		m.fullInven = Notice(ui, "FullInventory");
		m.wrongChara = Notice(ui, "WrongCharacter");
		m.itemAdded = Notice(ui, "ItemAdded");
		m.socketing = Notice(ui, "Socketing");
		m.sellingWindow = Window(ui, "SellWindow");
		m.resetStatWindow = Window(ui, "ResetStatWindow");
		m.resetSkillWindow = Window(ui, "ResetSkillWindow");
		m.buyingWindow = Window(ui, "BuyWindow");
		m.cantBuyWindow = Window(ui, "CantBuyWindow");
		m.quitPrompt = Window(ui, "QuitPrompt");
		foreach (GameObject w in new[] { m.resetStatWindow, m.resetSkillWindow, m.buyingWindow })
			Add<UILabel>(w, "Sprite/Label");

		// The loop runs from step 2 down, so step i + 1 already exists when step i links to it.
		// Step 2 links to nothing.
		for (int i = 2; i >= 0; i--) {
			p.tutorial[i] = Node(ui, "Tutorial/step" + i).AddComponent<Menu_TutorialButton>();
			p.tutorial[i].progressNum = i;
			p.tutorial[i].nextBtn = i < 2 ? p.tutorial[i + 1].gameObject : null;
		}
		GameObject cam = Node(r, "Main Camera");
		cam.AddComponent<AudioSource>();
		p.orbit = cam.AddComponent<MouseOrbit>();
		// "Models" exists because each model was made at "Models/<hero>".
		p.orbit.target = r.Find("Models");
		p.cameraArea = Node(ui, "CameraArea").AddComponent<BtnCameraControl>();
		p.cameraArea.cam = p.orbit;

		// Turning the root on runs every pending Awake and OnEnable at once, with all references
		// set.
		root.SetActive(true);
		return p;
	}

	// a piece of the equipment sheet as a hero's save holds it, with one sub-option
	public static string Gear(string id, int enhance, Options sub, float value) {
		// InventoryManager.instance must exist, so managers must be built first. Gear("a01swordc",
		// 3, sub, 5f) yields that item's JSON at enhance 3, with sub at 5.
		Equipment e = InventoryManager.instance.equipDatabase.GetItem(id);
		e.enhanceLevel = enhance;
		e.subOption1.option = sub;
		e.subOption1.value = value;
		return e.GetJsonData();
	}

	// tier t: damage 100 + 50t % (+10 a level, 7: +80), cooldown 4 + 2t s (-0.5 a level), attribute t s (+0.5); exp per use 5, 10, 20, ...
	// passive n: A = 10n % (+0.5 a level, 20: 10n + 12), B = 2n (+1, 20: 2n + 25)
	static SkillDatabase SkillData(SkillDatabase db) {
		var tiers = new SkillDatabase.Skill[4];
		for (int t = 1; t <= 4; t++)
			tiers[t - 1] = new SkillDatabase.Skill { name = "Skill " + t, baseDamageModifier = 100 + 50 * t, deltaDamagModifier = 10, finalDamageModifier = 180 + 50 * t,
				baseCooldown = 4 + 2 * t, deltaCooldown = 0.5f, finalCooldown = 1 + 2 * t, baseCustomAttribute = t, deltaCustomAttribute = 0.5f, finalCustomAttribute = t + 4, mpUsage = 10 * t };
		var passives = new SkillDatabase.Passive[4];
		for (int n = 1; n <= 4; n++)
			passives[n - 1] = new SkillDatabase.Passive { name = "Passive " + n, baseAttributeA = 10 * n, deltaAttributeA = 0.5f, finalAttributeA = 10 * n + 12,
				baseAttributeB = 2 * n, deltaAttributeB = 1, finalAttributeB = 2 * n + 25 };
		db.tier1 = tiers[0]; db.tier2 = tiers[1]; db.tier3 = tiers[2]; db.tier4 = tiers[3];
		db.p1 = passives[0]; db.p2 = passives[1]; db.p3 = passives[2]; db.p4 = passives[3];
		// Six thresholds, each double the last.
		db.nextExp = new[] { 5, 10, 20, 40, 80, 160 };
		return db;
	}

	static GearChangeManager.CostumeData[] Costumes(string hero, int count) {
		var list = new GearChangeManager.CostumeData[count];
		// Ids run 0 to count-1, and meshes are named hero + id + part, for example "soul1body".
		for (int i = 0; i < count; i++)
			list[i] = new GearChangeManager.CostumeData { id = i, mesh_hair = new Mesh { name = hero + i + "hair" }, mesh_face = new Mesh { name = hero + i + "face" },
				mesh_body = new Mesh { name = hero + i + "body" }, mat_hair = new Material(), mat_face = new Material(), mat_body = new Material() };
		return list;
	}

	static void Slot(Parts p, Transform parent, string name, MenuSkillList skill) {
		Transform t = Node(parent, name).transform;
		// The indexer replaces an existing key. Each call in Build passes a distinct k*8 + j, so
		// every slot stays in the map.
		var s = p.skills[skill] = t.gameObject.AddComponent<MenuSkill>();
		s.skill = skill;
		s.level = Add<UILabel>(s, "level");
		s.exp = Add<UILabel>(s, "exp");
		s.currentA = Add<UILabel>(s, "a");
		s.currentB = Add<UILabel>(s, "b");
		s.currentCd = Add<UILabel>(s, "cd");
		s.addLabel = Add<UILabel>(s, "add");
		s.trainButton = Node(t, "train");
	}

	// an equipment viewer as PlayerEquip and InventoryGUI Find it
	static Transform Viewer(Transform parent, string name) {
		Transform v = Node(parent, name).transform;
		foreach (string s in new[] { "icon", "socketA/isi", "socketB/isi" })
			Add<UISprite>(v, s);
		Labels(v, "name", "level/val", "desc", "mainA", "mainB", "subA", "subB", "subC", "socketA/Label", "socketB/Label");
		// The viewer starts hidden, after all its sprites and labels are made.
		v.gameObject.SetActive(false);
		return v;
	}

	static SkinnedMeshRenderer Skin(GameObject go, string name) {
		var skin = Add<SkinnedMeshRenderer>(go, name);
		// Each renderer gets its own new material instead of a shared one.
		skin.sharedMaterial = new Material();
		return skin;
	}

	static GameObject Window(Transform parent, string name) {
		GameObject go = Node(parent, name);
		// Windows start inactive, the closed state.
		go.SetActive(false);
		return go;
	}

	static Animator Notice(Transform parent, string name) {
		// Notices live under "Notices/", each an inactive node with an Animator.
		return Window(parent, "Notices/" + name).AddComponent<Animator>();
	}

	static TweenPosition Tween(GameObject go) {
		var t = go.AddComponent<TweenPosition>();
		// The tween is added disabled, so it stays idle when the root activates.
		t.enabled = false;
		return t;
	}

	static void Labels(Transform root, params string[] paths) {
		foreach (string path in paths)
			Add<UILabel>(root, path);
	}

	/// <summary>
	/// Both Add overloads forward to Nodes.Child&lt;T&gt;. This one starts from the component's
	/// GameObject.
	/// </summary>
	public static T Add<T>(Component root, string path) where T : Component {
		return Nodes.Child<T>(root.gameObject, path);
	}

	public static T Add<T>(GameObject root, string path) where T : Component {
		return Nodes.Child<T>(root, path);
	}

	public static GameObject Node(Transform root, string path) {
		// Returns the GameObject at the end of the path under root.
		return Nodes.Child(root.gameObject, path);
	}
}
