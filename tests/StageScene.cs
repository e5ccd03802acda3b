/*
 * Gives stage tests a builder whose option fields are set first: Load registers Build with Host
 * under the scene name and loads that scene, so Build runs inside the load and reads the options
 * as they stand then. While building, Build stores the objects it makes in gm, room, data or fort,
 * spawner and ui, which the reader properties and methods query once a frame has run. The private
 * helpers make the named children each component reads, and the hero and enemy prefabs come from
 * HeroPrefab and Enemy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// A stage scene as its scene file would hold it: the main camera (CombatCamera, CamShaker, MainCamSound), GameManager with its
// UI Root (HUD bars, fury button, pause menu, result panel, the four control UIs with their virtual buttons, D-pads, soul
// beads, consumable buttons, HudManager, BuffNotif, BattleLog, CriticalFX, HpBarManager, RadarSystem), RoomManager with
// StageData (rooms of waves) or EndlessFortress, MonsterSpawner, DebuffManager, ItemDropManager and GameConversationListener;
// the selected hero's prefab (PlayerStatus with SkillDatabase data, PlayerHealth, ActivePlayer, Animator, its control).
// Set the options, call Load() (it builds the persistent managers if absent, registers the scene and loads it), then read
// the built objects back. heroHook lets a test add the hero's skill prefabs to the prefab before it is instantiated.
public class StageScene {
	/// <summary>
	/// The default loads scene "1-1" with alaster; the room manager's next stage is "1-2".
	/// </summary>
	public string scene = "1-1", hero = "alaster", next = "1-2";
	/// <summary>
	/// perWave is the burst size: each wave spawns that many enemies at spawn numbers 1 to perWave.
	/// </summary>
	public int stageIndex = 1, perWave = 2;
	public int[] waves = { 2, 1 };			// waves of each room (one room per entry); floors for the endless fortress
	public bool endless, conversation;		// conversation: GameConversationListener.begin and spawn, with the dialogue UI (the database is the test's part)
	/// <summary>
	/// Normal stats: level 1, 10 damage, 100 hp, 0 defence, 20 EXP, 10 gold; Times scales them for
	/// the harder difficulties.
	/// </summary>
	public StageData.BaseStats stats = Stats(1, 10, 100, 0, 20, 10);
	public GameObject enemy;				// the wave enemy; Enemy() if none
	public Action<GameObject> heroHook;

	public GameManager gm;
	public RoomManager room;
	public StageData data;
	public EndlessFortress fort;
	public MonsterSpawner spawner;
	public Transform ui;
	/// <summary>
	/// Four skill buttons per hero; HeroPrefab takes a hero's position among these keys as its
	/// Character value.
	/// </summary>
	public static readonly Dictionary<string, string[]> skills = new Dictionary<string, string[]> {
		{ "alaster", new[] { "Btn_GU", "Btn_HS", "Btn_SR", "Btn_EB" } }, { "edna", new[] { "Btn_FS", "Btn_PW", "Btn_FP", "Btn_BF" } },
		{ "louisa", new[] { "Btn_TS", "Btn_RS", "Btn_SS", "Btn_DS" } }, { "soul", new[] { "Btn_SS", "Btn_VR", "Btn_DC", "Btn_SE" } } };

	public PlayerStatus Hero => gm.activeChr;
	public PlayerHealth Health => gm.activeChr.GetComponent<PlayerHealth>();
	public Animator Anim => gm.activeChr.GetComponent<Animator>();
	public string Text(string path) => ui.Find(path).GetComponent<UILabel>().text;
	public GameObject Find(string path) => ui.Find(path).gameObject;
	public static VCButtonBase Button(string name) => VCButtonBase.GetInstance(name);
	/// <summary>
	/// Lists the labels of active objects under HUD.
	/// </summary>
	public string[] Pops() => ui.Find("HUD").GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
	/// <summary>
	/// Only objects tagged Enemy count, so other EnemyHealth holders are skipped.
	/// </summary>
	public static EnemyHealth[] Enemies() => UnityEngine.Object.FindObjectsOfType<EnemyHealth>().Where(e => e.CompareTag("Enemy")).ToArray();

	public static StageData.BaseStats Stats(int level, int dmg, int hp, int def, int exp, int gold) {
		return new StageData.BaseStats { level = level, dmg = dmg, hp = hp, def = def, exp = exp, gold = gold };
	}

	// the stats times k, k levels up (harder difficulties, higher floors)
	StageData.BaseStats Times(int k) => Stats(stats.level + k - 1, stats.dmg * k, stats.hp * k, stats.def, stats.exp, stats.gold);

	// a hit of the hero's weapon on each enemy standing
	public void HitAll(float dmg) {
		foreach (EnemyHealth e in Enemies())
			e.TakeDamage(Hero.transform, dmg, false, 0, false, out bool dead);
	}

	public StageScene Load() {
		// Managers are built only when absent, so a later Load keeps the same game data.
		if (GameDataManager.instance == null)
			TitleScene.BuildManagers();
		// The hero name is saved before the load, and one frame runs after it so the scene's
		// components start.
		PlayerPrefs.SetString("selected", hero);
		Host.RegisterScene(scene, Build);
		SceneManager.LoadScene(scene);
		Host.Frame();
		return this;
	}

	/// <summary>
	/// Unlike Nodes.Child, this sets the active state either way, so a node found again by its path
	/// is turned back on when active is true.
	/// </summary>
	static GameObject Node(Transform parent, string path, bool active = true) {
		GameObject go = Nodes.Child(parent.gameObject, path);
		go.SetActive(active);
		return go;
	}

	static T Node<T>(Transform parent, string path, bool active = true) where T : Component {
		return Node(parent, path, active).AddComponent<T>();
	}

	static GameObject Prefab(string name, params Type[] types) {
		GameObject go = Host.Prefab(name);
		foreach (Type t in types)
			go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// A status bar with a slider, a value label and PlayerCombatStatusBar, used for hp and mp.
	/// </summary>
	static Transform Bar(Transform parent, string name) {
		GameObject go = Node(parent, name);
		Node<UILabel>(go.transform, "value");
		go.AddComponent<UISlider>();
		go.AddComponent<PlayerCombatStatusBar>();
		return go.transform;
	}

	void Build() {
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<CamShaker>();
		cam.AddComponent<CombatCamera>().smoothing = 5;
		Node<AudioSource>(cam.transform, "bgm");
		cam.AddComponent<MainCamSound>();

		GameObject root = new GameObject("GameManager");
		// Kept inactive until the hero prefabs are assigned, so GameManager is not woken with
		// fields unset; RoomManager and the conversation listener follow the same order.
		root.SetActive(false);
		root.AddComponent<AudioSource>();
		gm = root.AddComponent<GameManager>();
		ui = Node(root.transform, "UI Root").transform;
		gm.screenFade = Node<Animator>(ui, "fade");
		gm.hitFx = Node<Animator>(ui, "hitFx");
		gm.blink = Node<Animator>(ui, "blink", false);
		gm.playerLevel = Node<UILabel>(ui, "level");
		gm.playerHpBar = Bar(ui, "hp");
		gm.playerMpBar = Bar(ui, "mp");
		gm.playerExpBar = Node<UISlider>(ui, "exp").transform;
		gm.furyBar = Node<UISlider>(ui, "fury").transform;
		gm.portraitTex = Node<UITexture>(ui, "portrait");
		gm.waveText = Node<UILabel>(ui, "wave");
		gm.bossHpBar = Node(ui, "bossHp", false);
		Node<UILabel>(gm.bossHpBar.transform, "Label");
		// The boss bar starts hidden, with its label, a boss-flagged HpBarFollow and its own
		// slider.
		HpBarFollow bossBar = gm.bossHpBar.AddComponent<HpBarFollow>();
		bossBar.boss = true;
		bossBar.hpBar = gm.bossHpBar.AddComponent<UISlider>();
		gm.furyReady = Node(ui, "furyReady", false);
		gm.furyGlow = Node(ui, "furyGlow", false);
		gm.furyTweenColor = Node<UISprite>(ui, "furyBtn").gameObject.AddComponent<TweenColor>();
		gm.furyTweenColor.enabled = false;
		gm.furyAura = gm.furyAuraSoul = Prefab("furyAura", typeof(FollowObject));
		gm.stageClear = Node(ui, "stageClear", false);
		gm.stageClear.AddComponent<TweenPosition>();
		gm.stageClear.AddComponent<TweenPosition>();
		gm.clearBg = Node<TweenScale>(ui, "clearBg");
		gm.hitMat = new Material();
		gm.readyMat = new Material();
		gm.clearSfx = new AudioClip();
		gm.bossTheme = new AudioClip();
		gm.pauseBtn = Node(ui, "pause");
		gm.pauseMenu = Node(ui, "pauseMenu", false).transform;
		Node<UILabel>(gm.pauseMenu, "BtnExit/Label");
		Node<UILabel>(gm.pauseMenu, "BtnExit/confirm", false);

		Transform result = Node(ui, "result", false).transform;
		result.gameObject.AddComponent<UIWidget>();
		gm.m_result = result.gameObject.AddComponent<TweenAlpha>();
		result.gameObject.AddComponent<AudioSource>();
		Node(result, "win");
		Node(result, "lose");
		foreach (string val in new[] { "kill", "exp", "gold", "time" })
			Node<UILabel>(result, val + "/val", false);
		// double is made active, then its menu parent is turned off, so it shows only when menu is
		// shown.
		Node(result, "menu/double", true).transform.parent.gameObject.SetActive(false);
		Node(result, "next", false);
		Node(result, "bonus", false);

		// Each hero's control starts inactive; Btn_Atk gets only a VCButtonBase, while Btn_Roll
		// and the four skills also get a cooldown sprite, a collider and a skill button.
		foreach (var chr in skills) {
			GameObject control = Node(ui, chr.Key + "Control", false);
			Node<VCButtonBase>(control.transform, "Btn_Atk").vcName = "Btn_Atk";
			foreach (string name in chr.Value.Prepend("Btn_Roll")) {
				Transform b = Node(control.transform, name).transform;
				Node<UISprite>(b, "cooldown");
				b.gameObject.AddComponent<BoxCollider>();
				b.gameObject.AddComponent<VCButtonBase>().vcName = name;
				// Edna's skill buttons, not her roll, use SkillButtonEdna with a charge sprite and
				// level label.
				if (chr.Key == "edna" && name != "Btn_Roll") {
					Node<UILabel>(b, "charge/level");
					b.Find("charge").gameObject.AddComponent<UISprite>();
					b.gameObject.AddComponent<SkillButtonEdna>();
				} else
					b.gameObject.AddComponent<SkillButton>();
			}
		}
		gm.alasterControlUI = Find("alasterControl");
		gm.ednaControlUI = Find("ednaControl");
		gm.louisaControlUI = Find("louisaControl");
		gm.soulControlUI = Find("soulControl");
		gm.fixedDpad = Node(ui, "fixedDpad", false);
		gm.dynamicDpad = Node(ui, "dynamicDpad", false);
		// The chained assignment gives both pads the name DPad.
		gm.fixedDpad.AddComponent<VCAnalogJoystickBase>().vcName = gm.dynamicDpad.AddComponent<VCAnalogJoystickBase>().vcName = "DPad";
		gm.soulBeads = Node(ui, "soulBeads", false);
		// The inner Node makes slot i, a "bead" child is added under it, and .parent takes the
		// slot back, so the ten slots become the beads.
		gm.soulBeads.AddComponent<SoulBeads>().beads = Enumerable.Range(0, 10).Select(i => Node(Node(ui, "soulBeads/" + i).transform, "bead").transform.parent.gameObject).ToArray();
		foreach (ConsumeSlot slot in new[] { ConsumeSlot.A, ConsumeSlot.B }) {
			GameObject b = Node(ui, "GUI mid/Control GUI/BtnConsume" + slot);
			Node<UISprite>(b.transform, "icon");
			Node<UILabel>(b.transform, "Label");
			b.AddComponent<BoxCollider>();
			ConsumableGUIButton c = b.AddComponent<ConsumableGUIButton>();
			c.scene = SceneState.game;
			c.slot = slot;
		}

		Node<HudManager>(ui, "HUD").popText = Prefab("pop", typeof(UILabel));
		Node<UITable>(ui, "buffs/table");
		Find("buffs").AddComponent<BuffNotif>().notifPrefab = Prefab("notif", typeof(UISprite));
		Node<UILabel>(ui, "log/0/text");
		// BattleLog gets a single line, the TweenAlpha on log/0, with its text label below.
		Find("log").AddComponent<BattleLog>().logs = new[] { Find("log/0").AddComponent<TweenAlpha>() };
		CriticalFX crit = Node<CriticalFX>(ui, "crit");
		crit.m_parent = crit.gameObject;
		crit.critFlash = Node(ui, "crit/flash", false);
		crit.critLinePrefab = Prefab("critLine", typeof(UISprite));
		crit.timeBreak = true;
		crit.duration = 0.1f;
		crit.loopCount = 1;
		crit.delay = 0.05f;
		HpBarManager bars = Node<HpBarManager>(ui, "bars");
		bars.container = bars.gameObject;
		bars.hpBar = Prefab("hpBar", typeof(UI2DSprite), typeof(UISlider), typeof(HpBarFollow));
		bars.hpBar.GetComponent<HpBarFollow>().hpBar = bars.hpBar.GetComponent<UISlider>();
		bars.curseBar = Prefab("curse");
		bars.curseBar.AddComponent<SoulCurse>().curseIndicator = Enumerable.Range(0, 5).Select(i => Node(bars.curseBar.transform, "c" + i)).ToArray();
		GameObject pop = Prefab("damage");
		DamageHUD digits = pop.AddComponent<DamageHUD>();
		// The damage pop has five digit sprites and ten number sprites named after their index, 0
		// to 9.
		digits.digit = Enumerable.Range(0, 5).Select(i => Node<UI2DSprite>(pop.transform, "d" + i)).ToArray();
		digits.number = Enumerable.Range(0, 10).Select(i => new Sprite { name = i.ToString() }).ToArray();
		bars.damagePop = pop.transform;
		RadarSystem radar = Node<RadarSystem>(ui, "radar");
		radar.container = radar.gameObject;
		radar.enemyIcon = Prefab("enemyIcon", typeof(RadarIcon));
		radar.portalIcon = Prefab("portalIcon", typeof(RadarIcon));

		GameObject heroPrefab = HeroPrefab();
		// One prefab fills all four hero fields, so whichever GameManager picks is the hero built
		// for the hero option.
		gm.alaster = gm.edna = gm.louisa = gm.soul = heroPrefab;
		root.SetActive(true);

		// An enemy set before Load is kept; otherwise the basic imp from Enemy() is used.
		enemy = enemy ?? Enemy();
		GameObject rm = new GameObject("RoomManager");
		rm.SetActive(false);
		room = rm.AddComponent<RoomManager>();
		room.nextStageId = next;
		room.isEndlessFortress = endless;
		if (endless) {
			fort = room.fort = rm.AddComponent<EndlessFortress>();
			fort.center = rm.transform;
			// Endless: one floor per waves entry, floor i at Times(i + 1); the entry values are
			// not read. Example {2, 1}: Times(1) then Times(2).
			fort.floorStats = waves.Select((w, i) => Times(i + 1)).ToList();
			fort.normalMobs = new[] { enemy };
		} else {
			data = rm.AddComponent<StageData>();
			data.stageIndex = stageIndex;
			data.normal = stats;
			data.hard = Times(2);
			data.hell = Times(3);
			data.abyss = Times(4);
			// One room per entry with w waves of perWave enemies; only room 0 starts active, its
			// spawn at z = r and its portal hidden. Defaults: two waves, then one.
			data.roomData = waves.Select((w, r) => {
				GameObject go = new GameObject("Room" + r);
				go.SetActive(r == 0);
				Transform spawn = Node(go.transform, "spawn").transform;
				spawn.position = new Vector3(0, 0, r);
				return new StageData.Stage {
					room = go, portal = Node(go.transform, "portal", false), playerSpawn = spawn, possibleSpawn = new[] { enemy },
					waves = Enumerable.Range(0, w).Select(i => new StageData.Waves {
						burst = Enumerable.Range(1, perWave).Select(n => new StageData.BurstSpawn { enemyPrefab = enemy, spawnPosNumber = n }).ToArray()
					}).ToArray()
				};
			}).ToArray();
		}
		rm.SetActive(true);

		spawner = new GameObject("MonsterSpawner").AddComponent<MonsterSpawner>();
		// 23 spots on a circle of radius 3, 360/23, about 15.65 degrees apart; spot 0 is at (0, 0,
		// 3).
		spawner.spawnPos = Enumerable.Range(0, 23).Select(i => {
			Transform t = Node(spawner.transform, "spot" + i).transform;
			t.position = Quaternion.Euler(0, i * 360f / 23, 0) * Vector3.forward * 3;
			return t;
		}).ToArray();
		spawner.minRandom = -3;
		spawner.maxRandom = 3;
		new GameObject("DebuffManager").AddComponent<DebuffManager>().debuf = Prefab("burn", typeof(DebuffScript));
		ItemDropManager drops = new GameObject("ItemDropManager").AddComponent<ItemDropManager>();
		// Four drop prefabs, each with its DropItemType stored on the DropItem.
		drops.gold = Drop(DropItemType.gold);
		drops.ruby = Drop(DropItemType.ruby);
		drops.item = Drop(DropItemType.item);
		drops.lifeOrb = Drop(DropItemType.lifeorb);

		GameObject talk = new GameObject("GameConversationListener");
		talk.SetActive(false);
		GameConversationListener listener = talk.AddComponent<GameConversationListener>();
		// begin and spawn both follow the conversation option, which also decides whether
		// DialogueScene is built.
		listener.begin = listener.spawn = conversation;
		if (conversation)
			DialogueScene.Build();
		listener.LuaFunctions = new[] { "MaxFury" };
		talk.SetActive(true);
	}

	static Transform Drop(DropItemType type) {
		GameObject go = Prefab(type.ToString(), typeof(Rigidbody), typeof(SphereCollider), typeof(DropItem));
		go.GetComponent<DropItem>().type = type;
		return go.transform;
	}

	// the selected hero's prefab with the parts its control's Start reads; skill prefabs come from heroHook
	GameObject HeroPrefab() {
		// The hero's position among the skills keys becomes its Character; a name not found there
		// gives -1.
		Character chr = (Character)Array.IndexOf(skills.Keys.ToArray(), hero);
		GameObject go = Host.Prefab(hero);
		go.tag = "Hero";
		go.layer = 8;
		Transform t = go.transform;
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<Rigidbody>();
		go.AddComponent<Animator>();
		go.AddComponent<AudioSource>();
		SkillDatabase db = go.AddComponent<SkillDatabase>();
		// Damage modifiers base 150, delta 10, final 250; cooldown base cd, delta 0.2, final cd /
		// 2. Tier1: base 3, final 1.5, 10 MP.
		SkillDatabase.Skill Skill(string name, float cd, float mp) => new SkillDatabase.Skill {
			name = name, baseDamageModifier = 150, deltaDamagModifier = 10, finalDamageModifier = 250,
			baseCooldown = cd, deltaCooldown = 0.2f, finalCooldown = cd / 2, mpUsage = mp, baseCustomAttribute = 1, finalCustomAttribute = 2 };
		db.tier1 = Skill("A", 3, 10);
		db.tier2 = Skill("B", 6, 15);
		db.tier3 = Skill("C", 8, 20);
		db.tier4 = Skill("D", 12, 30);
		db.nextExp = new[] { 5, 10, 20, 40, 80, 160 };
		// All four passives get these values: A base 10, delta 1, final 40; B base 5, delta 0.5,
		// final 20.
		db.p1 = db.p2 = db.p3 = db.p4 = new SkillDatabase.Passive { baseAttributeA = 10, deltaAttributeA = 1, finalAttributeA = 40, baseAttributeB = 5, deltaAttributeB = 0.5f, finalAttributeB = 20 };
		PlayerStatus ps = go.AddComponent<PlayerStatus>();
		ps.character = chr;
		ps.skill = db;
		ps.hp = 200;
		ps.mp = 50;
		ps.damage = 20;
		ps.critical = 5;
		ps.moveSpeed = 5;
		ps.cd_Roll = 2;
		go.AddComponent<PlayerHealth>();
		go.AddComponent<ActivePlayer>();
		// Alaster, Louisa and Soul get this stomp prefab; every control gets the ten blank clips.
		GameObject stomp = Prefab("powerStomp", typeof(AlasterPowerStomp));
		AudioClip[] clips = Enumerable.Range(0, 10).Select(i => new AudioClip()).ToArray();
		switch (chr) {
		case Character.Alaster:
			XftWeapon.XWeaponTrail trail = Node<XftWeapon.XWeaponTrail>(t, "trail");
			AlasterControl a = go.AddComponent<AlasterControl>();
			a.buffTrail = trail;
			a.powerStomp = stomp;
			a.clips = clips;
			break;
		case Character.Edna:
			go.AddComponent<EdnaControl>().clips = clips;
			break;
		case Character.Louisa:
			// Louisa: composure particles, six projectile sources, fx under sources 0 and 1 and
			// arcs under source 2.
			foreach (string n in new[] { "Start", "Loop", "End" })
				Node<ParticleSystem>(t, "ComposureBuff/" + n);
			Transform[] src = Enumerable.Range(0, 6).Select(i => Node(t, "src" + i).transform).ToArray();
			Node<ParticleSystem>(src[0], "fx");
			Node<ParticleSystem>(src[1], "fx0");
			Node<ParticleSystem>(src[1], "fx1");
			Node(src[2], "Arc1/Arc2");
			foreach (string n in new[] { "Arc3", "Arc4", "Arc5" })
				Node(src[2], "Arc1/" + n);
			LouisaControl l = go.AddComponent<LouisaControl>();
			l.projectileSource = src;
			l.powerStomp = stomp;
			l.clips = clips;
			break;
		default:
			// Soul, and any other value: five hide objects, the last tweened, and a weapon mesh
			// that weaponHolder points to.
			GameObject[] hide = Enumerable.Range(0, 5).Select(i => Node(t, "hide" + i)).ToArray();
			hide[4].AddComponent<TweenScale>();
			Node<MeshRenderer>(t, "weapon/mesh").gameObject.AddComponent<MeshFilter>();
			go.AddComponent<DynamicBone>();
			SoulControl s = go.AddComponent<SoulControl>();
			s.objToHide = hide;
			s.weaponHolder = t.Find("weapon");
			s.vreapFollow = s.blackHoleSrc = t;
			s.powerStomp = stomp;
			s.clips = clips;
			break;
		}
		// Called last, after every part above is in place.
		heroHook?.Invoke(go);
		return go;
	}

	// an enemy prefab: EnemyStatus, EnemyHealth and the AI T, with its collider on the Enemy layer and a "body" renderer
	public static GameObject Enemy<T>(string name = "imp", float range = 4, float speed = 0) where T : EnemyAI {
		GameObject go = Host.Prefab(name);
		// Tagged Enemy so Enemies() finds its instances.
		go.tag = "Enemy";
		go.layer = 9;
		Node<MeshRenderer>(go.transform, "body").material = new Material();
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<Rigidbody>();
		go.AddComponent<AudioSource>();
		go.AddComponent<Animator>();
		EnemyStatus st = go.AddComponent<EnemyStatus>();
		st.m_name = name;
		st.attackRange = range;
		st.attackDelay = 2;
		// moveSpeed stays 0 unless a speed is passed.
		st.moveSpeed = speed;
		go.AddComponent<EnemyHealth>();
		T ai = go.AddComponent<T>();
		// Only EnemyAI_Basic gets caster and attackRadius; other AI types get just the status
		// range.
		if (ai is EnemyAI_Basic basic) {
			basic.caster = go.transform;
			basic.attackRadius = range;
		}
		return go;
	}

	/// <summary>
	/// The default enemy: an imp with EnemyAI_Basic and range 4.
	/// </summary>
	public static GameObject Enemy(string name = "imp", float range = 4) => Enemy<EnemyAI_Basic>(name, range);
}
