/*
 * Builds test enemies and the prefabs they fire or leave behind, and loads a stage around them.
 * Make assembles each kind from StageScene.Enemy and fills its AI fields from the helpers Bolt,
 * Spell, Pond, Bomb, Debuff and Fx, which wrap Host.Prefab and add the needed components. Stage
 * must run first for each test, since it builds the managers and resets the hero's data. Foe, Hp
 * and Count are the probes the tests read results through.
 */
using System;
using System.Linq;
using UnityEngine;

// The enemy prefabs of each behaviour as the project holds them (StageScene.Enemy plus the AI's fields), with their
// projectile, spell, bomb, pond and debuff prefabs; Stage() loads a stage whose one wave is the given foes, the first
// spawn point facing the hero's spawn, the hero without block, defence or HP regeneration, and the UI's button colliders away from
// the arena (NGUI's layer, which the world does not collide with).
public static class Foes {
	public static StageScene Stage(GameObject foe, int perWave = 1, int hp = 1000, int def = 0) {
		TitleScene.BuildManagers();
		// HP regeneration is zeroed and saved before the stage loads, so the hero's HP drops in
		// the tests stay fixed.
		PlayerAttributes a = GameDataManager.instance.LoadAlasterData();
		a.hpRegen = 0;
		a.SaveAll();
		// One wave of perWave foes; the stats pass hp and def, then 20 exp and 10 gold.
		var s = new StageScene { enemy = foe, waves = new[] { 1 }, perWave = perWave, stats = StageScene.Stats(1, 10, hp, def, 20, 10) }.Load();
		s.spawner.spawnPos[0].rotation = Quaternion.Euler(0, 180, 0);
		s.Hero.block = s.Hero.defense = 0;
		s.ui.position = Vector3.up * -100;
		return s;
	}

	public static EnemyHealth Foe(int i = 0) => StageScene.Enemies()[i];
	/// <summary>
	/// Parses the current HP from the "current/max" text.
	/// </summary>
	public static int Hp(StageScene s) => int.Parse(s.Text("hp/value").Split('/')[0]);
	/// <summary>
	/// Unity names instances with a "(Clone)" suffix; only active ones are counted, so pooled
	/// objects that have been put away drop out.
	/// </summary>
	public static int Count(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "(Clone)" && t.gameObject.activeInHierarchy);

	static GameObject Prefab(string name, params Type[] types) {
		GameObject go = Host.Prefab(name);
		foreach (Type t in types)
			go.AddComponent(t);
		return go;
	}

	static T Child<T>(GameObject go, string path) where T : Component => Nodes.Child<T>(go, path);

	static void Trigger(GameObject go, float radius) {
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.isTrigger = true;
		c.radius = radius;
	}

	public static GameObject Debuff(DebuffType type) {
		// The debuff prefab is named after its type, which the icon and the tests' lookups use.
		GameObject go = Host.Prefab(type.ToString());
		go.AddComponent<PlayerDebuff>().type = type;
		return go;
	}

	public static Transform Fx(string name = "hitFx") => Prefab(name, typeof(ParticleSystem)).transform;

	// a pooled projectile flying forward (a mine when it does not move)
	public static Transform Bolt(string name = "bolt", float speed = 10, DebuffType debuff = DebuffType.none, float stun = 0) {
		GameObject go = Host.Prefab(name);
		Trigger(go, 0.3f);
		EnemyProjectile p = go.AddComponent<EnemyProjectile>();
		p.travelSpeed = speed;
		// These projectiles last 10 seconds, and any debuff they carry lasts 3 seconds; with
		// DebuffType.none no debuff prefab is attached.
		p.destroyTime = 10;
		p.stunduration = stun;
		p.hitFx = Fx();
		p.debuff = debuff == DebuffType.none ? null : Debuff(debuff);
		p.debuffDuration = 3;
		return go.transform;
	}

	// a spell on the ground: a warning, then after a second a blast that hurts the hero within range
	public static GameObject Spell(float range, DebuffType debuff = DebuffType.none, float stun = 0) {
		MageSpell m = Prefab("spell", typeof(MageSpell)).GetComponent<MageSpell>();
		m.particle = Host.Prefab("blast");
		m.warningPrefab = Host.Prefab("warning");
		// A one-second delay between the warning and the blast, which the tests cover with
		// RunSeconds(1).
		m.delay = 1;
		m.range = range;
		m.stunDuration = stun;
		m.debuff = debuff == DebuffType.none ? null : Debuff(debuff);
		return m.gameObject;
	}

	// a pooled pond that puts its debuff on the hero who steps in
	public static Transform Pond(DebuffType debuff) {
		GameObject go = Host.Prefab("pond");
		Trigger(go, 1);
		ElementalPond p = go.AddComponent<ElementalPond>();
		// A 5-second lifetime; the wanderer test expects the pond to stay active at least 3.6
		// seconds after being reissued.
		p.lifetime = 5;
		p.debuff = Debuff(debuff);
		return go.transform;
	}

	// a lobbed bomb that burns, leaving a freezing pond
	public static Transform Bomb() {
		EnemyBomb b = Prefab("bomb", typeof(EnemyBomb)).GetComponent<EnemyBomb>();
		// The bomb needs a child named "core", which Nodes.Child supplies.
		b.core = Nodes.Child(b.gameObject, "core");
		b.travelSpeed = 1;
		b.explosionRadius = 2;
		b.destroyTime = 1;
		b.debuff = Debuff(DebuffType.burn);
		b.debuffDuration = 3;
		b.warningArea = Fx("warning");
		b.hitFx = Fx();
		b.pond = Pond(DebuffType.freeze);
		return b.transform;
	}

	public static GameObject Make(string kind) {
		GameObject go;
		switch (kind) {
		case "basic":
			go = StageScene.Enemy("basic", 4);
			EnemyAI_Basic basic = go.GetComponent<EnemyAI_Basic>();
			basic.debuff = Debuff(DebuffType.freeze);
			basic.debuffDuration = 2;
			basic.stunduration = 1;
			basic.hitFx = Fx();
			return go;
		case "biter":
			go = StageScene.Enemy<EnemyAI_Biter>(kind, 4, 2);
			EnemyAI_Biter biter = go.GetComponent<EnemyAI_Biter>();
			// Several AIs cast from their own transform, so caster is set to the enemy root.
			biter.caster = go.transform;
			biter.biteClip = new AudioClip();
			return go;
		case "bomber":
			go = StageScene.Enemy<EnemyAI_Bomber>(kind);
			EnemyAI_Bomber bomber = go.GetComponent<EnemyAI_Bomber>();
			bomber.isStatic = true;
			bomber.caster = go.transform;
			bomber.projectile = Bomb();
			return go;
		case "boomer":
			go = StageScene.Enemy<EnemyAI_Boomer>(kind, 4, 2);
			EnemyAI_Boomer boomer = go.GetComponent<EnemyAI_Boomer>();
			boomer.caster = go.transform;
			// The weapon child is the one the boomer hides while its boomerang flies.
			boomer.weapon = Nodes.Child(go, "weapon");
			boomer.projectile = Host.Prefab("boomerang");
			Trigger(boomer.projectile, 0.5f);
			EnemyBoomerang rang = boomer.projectile.AddComponent<EnemyBoomerang>();
			rang.travelSpeed = 10;
			rang.stationaryTime = 1;
			return go;
		case "charger":
			go = StageScene.Enemy<EnemyAI_Charger>(kind, 4, 2);
			EnemyAI_Charger charger = go.GetComponent<EnemyAI_Charger>();
			charger.stunduration = 1;
			charger.hitFx = Fx();
			charger.wepTrail1 = Child<XftWeapon.XWeaponTrail>(go, "trail");
			return go;
		case "fighter":
			go = StageScene.Enemy<EnemyAI_Fighter>(kind, 4, 2);
			EnemyAI_Fighter fighter = go.GetComponent<EnemyAI_Fighter>();
			fighter.caster = go.transform;
			fighter.attackRadius = 3.5f;
			fighter.hitFx = Host.Prefab("slash");
			fighter.wepTrail = Child<XftWeapon.XWeaponTrail>(go, "trail");
			return go;
		case "mushroom":
			go = StageScene.Enemy<EnemyAI_GiantMushroom>(kind, 0, 2);
			EnemyAI_GiantMushroom mushroom = go.GetComponent<EnemyAI_GiantMushroom>();
			mushroom.caster = Nodes.Child(go, "caster").transform;
			mushroom.caster.localPosition = new Vector3(0, 1, 1.5f);
			mushroom.projectile = Bolt();
			mushroom.poisonBomb = Spell(1.5f, DebuffType.burn);
			// One bomb point 2 units to each side, giving the two poison bombs.
			mushroom.bombPos = new[] { 2, -2 }.Select(x => {
				Transform t = Nodes.Child(go, "bomb" + x).transform;
				t.localPosition = new Vector3(x, 0, 0);
				return t;
			}).ToArray();
			return go;
		case "healer":
			go = StageScene.Enemy<EnemyAI_Healer>(kind);
			EnemyAI_Healer healer = go.GetComponent<EnemyAI_Healer>();
			healer.radius = 5;
			healer.indicator = Child<ParticleSystem>(go, "indicator");
			return go;
		case "mage":
			go = StageScene.Enemy<EnemyAI_Mage>(kind);
			EnemyAI_Mage mage = go.GetComponent<EnemyAI_Mage>();
			// The mage stands still and turns to attack; its ground spell stuns for 1 second and
			// carries no debuff.
			mage.isStatic = mage.rotatingAttack = true;
			mage.projectile = Spell(1, DebuffType.none, 1);
			mage.shootProjectile = Bolt();
			mage.shootCaster = Nodes.Child(go, "caster").transform;
			mage.shootCaster.localPosition = new Vector3(0, 1, 1);
			return go;
		case "sprayer":
			go = StageScene.Enemy<EnemyAI_Sprayer>(kind);
			Nodes.Child(go, "shadow");
			EnemyAI_Sprayer sprayer = go.GetComponent<EnemyAI_Sprayer>();
			sprayer.projectile = Bolt();
			sprayer.projSource = go.transform;
			sprayer.spray = Child<ParticleSystem>(go, "spray");
			sprayer.spray.gameObject.AddComponent<SprayerChild>().parent = sprayer;
			Trigger(sprayer.spray.gameObject, 2);
			// The spray collider starts off; the test turns it on to stand in for the attack clip.
			sprayer.spray.GetComponent<Collider>().enabled = false;
			sprayer.spray.transform.localPosition = Vector3.forward * 2;
			sprayer.debuff = Debuff(DebuffType.burn);
			sprayer.lerpSpeed = 5;
			sprayer.rangedAttackThreshold = 5;
			return go;
		case "wanderer":
		case "blademail":
		case "dropper":
			go = StageScene.Enemy<EnemyAI_Wanderer>(kind, 0, 2);
			EnemyAI_Wanderer w = go.GetComponent<EnemyAI_Wanderer>();
			// Kind selects the wanderer type: dropper gets undefiend, blademail gets blademail,
			// and plain wanderer gets healer.
			w.type = kind == "dropper" ? WandererType.undefiend : kind == "blademail" ? WandererType.blademail : WandererType.healer;
			w.radius = kind == "dropper" ? 1 : 5;
			// The dropper leaves freezing ponds within radius 1; the others use a blades child and
			// radius 5.
			w.attackObj = kind == "dropper" ? Pond(DebuffType.freeze) : Nodes.Child(go, "blades", false).transform;
			// Every wanderer carries the 3-unit death spell cast from its own position.
			w.deathAtk = Spell(3);
			w.deathAtkSrc = go.transform;
			return go;
		case "hopper":
			// The hopper is a child of a nest that carries HopperParentObj; the nest is returned,
			// so tests reach the AI with GetComponentInChildren.
			go = Prefab("nest", typeof(HopperParentObj));
			GameObject hop = StageScene.Enemy<EnemyAI_Hopper>(kind, 0, 2);
			hop.transform.SetParent(go.transform);
			EnemyAI_Hopper hopper = hop.GetComponent<EnemyAI_Hopper>();
			hopper.caster = hop.transform;
			hopper.shockwave = Host.Prefab("shockwave");
			hopper.shockwaveRadius = 2;
			HopperParentObj nest = go.GetComponent<HopperParentObj>();
			nest.core = hop;
			nest.travelSpeed = 1;
			nest.warningArea = Host.Prefab("warning");
			return go;
		case "hunter":
			go = StageScene.Enemy<EnemyAI_Hunter>(kind);
			EnemyAI_Hunter hunter = go.GetComponent<EnemyAI_Hunter>();
			// One-shot tri-spread fires three arrows at once, each carrying silence.
			hunter.isStatic = hunter.oneShot = true;
			hunter.type = HunterShootType.TriSpread;
			hunter.caster = Nodes.Child(go, "caster").transform;
			hunter.caster.localPosition = new Vector3(0, 1, 1.2f);
			hunter.projectile = Bolt("arrow", 10, DebuffType.silence);
			return go;
		case "dragon":
			go = StageScene.Enemy<EnemyAI_IceDragon>(kind, 0, 2);
			EnemyAI_IceDragon dragon = go.GetComponent<EnemyAI_IceDragon>();
			dragon.iceRainCaster = go.transform;
			dragon.iceRain = Host.Prefab("iceRain");
			dragon.iceBurst = Spell(10, DebuffType.freeze);
			return go;
		// Any unlisted kind, "landmine" included, builds a land mine.
		default:
			go = StageScene.Enemy<EnemyAI_LandMine>(kind, 0, 2);
			EnemyAI_LandMine mine = go.GetComponent<EnemyAI_LandMine>();
			mine.caster = Nodes.Child(go, "caster").transform;
			// The mine is laid 1.5 units behind the enemy as a projectile with zero speed and a
			// 2-second stun.
			mine.caster.localPosition = Vector3.forward * -1.5f;
			mine.mine = Bolt("mine", 0, DebuffType.none, 2);
			return go;
		}
	}
}
