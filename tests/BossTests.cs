/*
 * Drives each boss through its fight in a stage whose one wave is that boss, checking the hero's
 * HP, the boss's animator triggers and the units it spawns. Each test shapes a boss template with
 * the Bosses helpers and loads it with Bosses.Fight, then alternates between Event, which waits
 * for a trigger, and hand-sent animation-event messages. HP is read from the HUD text; Lost
 * carries the last reading in a ref int, so each call measures only the damage since the previous
 * one. Every test ends by asserting that Host logged no errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 32: the bosses (EnemyBoss_BogBerserker, EnemyBoss_BoguChieftain, EnemyBoss_BoguWarlock, EnemyBoss_Gigan, BossSummon,
// EnemyBoss_SoulCollector) in a stage whose one wave is the boss; the host sends the animation events after each trigger.
public class BossTests : GameTest {
	/// <summary>
	/// waits until the newest entry in the animator's trigger log is the wanted trigger, with a
	/// limit of 10, then sends each event by name in the given order. Only the last trigger counts,
	/// so if the boss fires another trigger before the check, the wait fails. On failure the
	/// message is the whole log joined by commas.
	/// </summary>
	static void Event(Component boss, string trigger, params string[] events) {
		Assert.True(Host.RunUntil(() => boss.GetComponent<Animator>().triggerLog.LastOrDefault() == trigger, 10), string.Join(",", boss.GetComponent<Animator>().triggerLog));
		foreach (string e in events)
			boss.SendMessage(e);
	}

	[Fact]
	public void TheBerserkerTauntsStrikesLeapsThrowsAndJumpsAwayAtHalfAndQuarterHpUntilItsMinionsDie() {
		// range 15 with the default speed of 0.
		var b = Bosses.Boss<EnemyBoss_BogBerserker>(15);
		// children placed at local z offsets in front of the boss, for example the leap reference
		// 11 ahead.
		b.groundAttackRef = Bosses.At(b, "ground", 1.5f);
		b.leapAttackRef = Bosses.At(b, "leap", 11);
		b.axeBarrageSrc = b.whirlwindSrc = Bosses.At(b, "src", 2);
		b.slashFx = b.groundAtkFx = b.groundImpact = Bosses.Fx("fx");
		b.attackRadius = 2;
		EnemyBomb axe = Bosses.Shot<EnemyBomb>("axe");
		axe.core = Nodes.Child(axe.gameObject, "core");
		axe.travelSpeed = 0.5f;
		axe.explosionRadius = 2;
		b.throwingAxe = axe.transform;
		b.whirlwind = Bosses.Projectile();
		b.minions = new[] { Bosses.Minion() };
		b.spawnFx = Bosses.Fx("spawnFx").transform;
		// false: returns without waiting for the intro, so the intro itself can be checked below.
		var s = Bosses.Fight(b, false);
		// the stage spawns its own copy of the template, so from here on messages must go to the
		// spawned boss, not the template.
		b = Object.FindObjectOfType<EnemyBoss_BogBerserker>();
		Transform cam = Camera.main.transform;

		// the intro: the game holds, the camera turns to the boss and back, the boss theme plays
		Assert.Equal(GAME_STATE.HOLD, s.gm.state);
		Assert.False(s.gm.pauseBtn.activeSelf);
		Host.RunSeconds(2);
		// after 2 seconds the camera has moved forward toward the boss; by the time play starts it
		// is back below z 1.
		Assert.True(cam.position.z > 2.5f);
		Assert.Same(s.gm.bossTheme, cam.GetChild(0).GetComponent<AudioSource>().clip);
		Assert.True(Host.RunUntil(() => s.gm.state == GAME_STATE.PLAYING, 3));
		Assert.True(cam.position.z < 1);
		Assert.True(s.gm.pauseBtn.activeSelf);
		Assert.True(s.gm.bossHpBar.activeSelf);

		Host.RunSeconds(1);
		Event(b, "taunt", "SkillEnd");
		int hp = Bosses.Hp(s);
		// the taunt must end before the first attack; the strike should cost about 10 HP and leave
		// the hero stunned.
		Event(b, "attack", "Attack");
		Assert.InRange(Bosses.Lost(s, ref hp), 9, 11);
		Assert.True(Bosses.Stunned(s));
		// 12 ahead is well past the attack radius of 2, so the ranged skills get picked.
		s.Hero.transform.position = b.transform.position + b.transform.forward * 12;
		var log = b.GetComponent<Animator>().triggerLog;
		var seen = new System.Collections.Generic.HashSet<string>();
		// skills are picked by the boss, so up to 24 rounds are allowed for all three to appear.
		// Each round ends the current skill, waits for a new trigger and answers with its event:
		// leap gets LeapAttack, skillA gets Throw and anything else gets Whirlwind.
		for (int i = 0; i < 24 && seen.Count < 3; i++) {
			int n = log.Count;
			b.SendMessage("SkillEnd", 0f);
			Assert.True(Host.RunUntil(() => log.Count > n, 2));
			string skill = log.Last();
			seen.Add(skill);
			b.SendMessage(skill == "leap" ? "LeapAttack" : skill == "skillA" ? "Throw" : "Whirlwind");
			Host.RunSeconds(0.7f);
			// expected losses per skill: leap 9–11, skillA 14–16 and the whirlwind 12–14. For
			// example, a skillA round that drops the HUD from 250 to 235 passes.
			Assert.InRange(Bosses.Lost(s, ref hp), skill == "leap" ? 9 : skill == "skillA" ? 14 : 12, skill == "leap" ? 11 : skill == "skillA" ? 16 : 14);
		}
		// the sorted set must be exactly these three, so an unexpected trigger name also fails.
		Assert.Equal(new[] { "leap", "skillA", "skillB" }, seen.OrderBy(x => x));

		EnemyHealth health = b.GetComponent<EnemyHealth>();
		s.HitAll(500);
		Event(b, "jump", "HighJump");
		EnemyHealth[] minions = StageScene.Enemies().Where(e => e != health).ToArray();
		// sequence equality also checks the order, so minions[0] is the one at spawn point 5.
		Assert.Equal(new[] { 5, 6, 13, 14, 22 }.Select(i => s.spawner.spawnPos[i].position), minions.Select(m => m.transform.position));
		// the boss can't be hit while its minions live.
		Assert.False(b.GetComponent<Collider>().enabled);
		Host.RunSeconds(3);		// it runs after the hero while its minions live
		// all but the first minion die; no smash may start until the last one does.
		foreach (EnemyHealth m in minions.Skip(1))
			m.TakeDamage(s.Hero.transform, 10000, false, 0, false, out _);
		Assert.DoesNotContain("smash", b.GetComponent<Animator>().triggerLog);
		minions[0].TakeDamage(s.Hero.transform, 10000, false, 0, false, out _);
		Event(b, "smash", "GroundImpact");
		// the ground impact must cost exactly 20.
		Assert.InRange(Bosses.Lost(s, ref hp), 20, 20);
		Assert.True(b.GetComponent<Collider>().enabled);

		// 260 more reaches the quarter-HP mark, which starts another jump; the last 240 kills the
		// boss.
		health.TakeDamage(s.Hero.transform, 260, false, 0, false, out _);
		Assert.Equal("jump", b.GetComponent<Animator>().triggerLog.Last());
		health.TakeDamage(s.Hero.transform, 240, false, 0, false, out bool killed);
		Assert.True(killed);
		// the win panel must show and the boss count in the save data must reach 1.
		Assert.True(Host.RunUntil(() => s.Find("result/win").activeInHierarchy));
		Assert.Equal(1, GameDataManager.instance.stat_bossSlain);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheChieftainChargesIntoTheHeroOrAWallSummonsGuardsCountersAndRagesAtHalfHp() {
		// range 4 and speed 12.
		var c = Bosses.Boss<EnemyBoss_BoguChieftain>(4, 12);
		c.meleeCaster = Bosses.At(c, "front", 1);
		c.projectileCaster = Bosses.At(c, "src", 1.5f);
		c.projectile = Bosses.Projectile().transform;
		// the shield is a disabled trigger box reaching 1 unit in front of the chieftain.
		BoxCollider shield = Nodes.Child<BoxCollider>(c.gameObject, "shield");
		shield.gameObject.AddComponent<ChieftainShield>();
		shield.isTrigger = true;
		shield.enabled = false;
		shield.center = new Vector3(0, 0, 1);
		shield.size = new Vector3(2, 2, 1);
		c.shield = shield;
		c.chargeFx = Nodes.Child<ParticleSystem>(c.gameObject, "chargeFx");
		c.bashFx = Nodes.Child<ParticleSystem>(c.gameObject, "bashFx");
		c.bashFx.gameObject.AddComponent<AudioSource>();
		c.attackRadius = 2;
		c.meleeRadius = 3;
		c.rotSpeed = 10;
		c.clips = new[] { new AudioClip(), new AudioClip() };
		c.minions = new[] { Bosses.Minion() };
		c.spawnFx = Bosses.Fx("spawnFx").transform;
		var s = Bosses.Fight(c);
		c = Object.FindObjectOfType<EnemyBoss_BoguChieftain>();
		EnemyHealth health = c.GetComponent<EnemyHealth>();
		var log = c.GetComponent<Animator>().triggerLog;
		int hp = Bosses.Hp(s);

		Event(c, "charge");
		// a charge that reaches the hero is answered with the summon and horn events before the
		// attack ends.
		Event(c, "chargeSucceed", "Summon", "HornPlayEnd", "AttackDone");
		Assert.InRange(Bosses.Lost(s, ref hp), 19, 21);
		Assert.True(Bosses.Stunned(s));
		EnemyHealth minion = StageScene.Enemies().Single(e => e != health);
		// Skip(1).Take(21) accepts spawn points 1 through 21.
		Assert.Contains(minion.transform.position, s.spawner.spawnPos.Skip(1).Take(21).Select(p => p.position));
		// three hits of 100 are all blocked: HP stays full, and the log ends with two guards and a
		// counter.
		for (int i = 0; i < 3; i++)
			health.TakeDamage(s.Hero.transform, 100, false, 0, false, out _);
		Assert.Equal(1, health.hpPercent());
		Assert.Equal(new[] { "guard", "guard", "counter1" }, log.TakeLast(3));
		c.SendMessage("AttackDone");

		// with the hero 10 ahead and a wall 4 ahead, the charge hits the wall and costs the hero
		// nothing.
		s.Hero.transform.position = c.transform.position + c.transform.forward * 10;
		GameObject wall = Bosses.Wall(c.transform.position + c.transform.forward * 4);
		Event(c, "charge");
		Event(c, "chargeFailed", "AttackDone");
		Assert.Equal(0, Bosses.Lost(s, ref hp));
		// the wall goes before the barrage so that it can't block the shots.
		Object.Destroy(wall);
		s.Hero.transform.position = c.transform.position + c.transform.forward * 3;
		Event(c, "barrage", "Shoot", "Stab");
		Host.RunSeconds(0.5f);
		Assert.InRange(Bosses.Lost(s, ref hp), 18, 22);

		// 500 leaves exactly half, which is the rage point, so the boss's full HP is 1000.
		health.TakeDamage(s.Hero.transform, 500, false, 0, false, out _);
		Assert.Equal(0.5f, health.hpPercent());
		s.Hero.transform.position = c.transform.position + c.transform.forward * 10;
		wall = Bosses.Wall(c.transform.position + c.transform.forward * 4);
		Event(c, "roar");
		// a rage charge into the wall; by the time it fails, the log must hold five rage charges.
		Assert.True(Host.RunUntil(() => log.Last() == "chargeFailed", 15));
		Assert.Equal(5, log.Count(t => t == "chargeRage"));

		// with four minions alive a charge into the hero ends idle, and a charge far off is called back to the middle
		Object.Destroy(wall);
		// three more summons plus the first make the four minions.
		for (int i = 0; i < 3; i++)
			c.SendMessage("Summon");
		c.SendMessage("AttackDone");
		s.Hero.transform.position = c.transform.position + c.transform.forward * 3;
		Event(c, "charge");
		Assert.True(Host.RunUntil(() => log.Last() == "idle", 3));
		Event(c, "charge");
		s.Hero.transform.position = c.transform.position + c.transform.forward * 200;
		Assert.True(Host.RunUntil(() => log.Last() == "idle", 10));
		// the call-back ends at spawn point 20.
		Assert.Equal(s.spawner.spawnPos[20].position, c.transform.position);
		Assert.True(Host.RunUntil(() => log.Last() == "roar" || log.Last() == "barrage", 5));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheWarlockShootsTeleportsAndChannelsBehindAShieldThatAHitBreaksThenRagesAtHalfHp() {
		var s = Bosses.Fight(Bosses.Warlock());
		var w = Object.FindObjectOfType<EnemyBoss_BoguWarlock>();
		EnemyHealth health = w.GetComponent<EnemyHealth>();
		// the spawner's random range is widened to -10..10 for the minion it places.
		s.spawner.minRandom = -10;
		s.spawner.maxRandom = 10;
		int hp = Bosses.Hp(s);
		// the first shot costs 10, leaving 290.
		Assert.True(Host.RunUntil(() => Bosses.Lost(s, ref hp) > 0, 5));
		Assert.Equal(290, hp);
		Vector3 at = w.transform.position;
		Event(w, "teleport", "Teleport", "TeleportDone");
		// a teleport must move the warlock at least 6 units.
		Assert.True(Vector3.Distance(at, w.transform.position) >= 6);
		at = s.Hero.transform.position;
		s.Hero.transform.position = s.spawner.spawnPos[21].position * 5;		// 12 from the middle: the minion comes between them
		Event(w, "teleportMid", "TeleportMiddle", "TeleportMiddleDone");
		Assert.Equal(s.spawner.spawnPos[21].position, w.transform.position);
		Event(w, "channel");
		Assert.True(w.shield.activeSelf);
		// the minion stands on the ground (y 0.01 to three decimals) while the warlock channels.
		Assert.Equal(0.01f, StageScene.Enemies().Single(e => e != health).transform.position.y, 3);
		s.Hero.transform.position = at;
		health.TakeDamage(s.Hero.transform, 150, false, 0, false, out _);		// the shield takes 10 % of its HP
		// 150 damage leaves 0.95, and the shield is gone.
		Assert.Equal(0.95f, health.hpPercent(), 3);
		Assert.False(w.shield.activeSelf);
		Event(w, "break");
		Event(w, "teleport", "Teleport", "TeleportDone");
		// a broken channel leaves no orbs.
		Assert.Empty(Bosses.Orbs(w));

		// 450 more takes HP from 0.95 to 0.5, raising the attack delay from the 0.5 set in Warlock
		// to 1.5.
		health.TakeDamage(s.Hero.transform, 450, false, 0, false, out _);
		Assert.Equal(1.5f, w.GetComponent<EnemyStatus>().attackDelay);
		Event(w, "teleportMid", "TeleportMiddle", "TeleportMiddleDone");
		Event(w, "channel");
		// in rage no orb forms during 1.4 seconds of channelling; one appears on idle, and the
		// shield stays down.
		Host.RunSeconds(1.4f);
		Assert.Empty(Bosses.Orbs(w));
		Event(w, "idle");
		Assert.Single(Bosses.Orbs(w));
		Assert.False(w.shield.activeSelf);
		// 250 more reaches 0.25, and the attack delay becomes 1.
		health.TakeDamage(s.Hero.transform, 250, false, 0, false, out _);
		Assert.Equal(1, w.GetComponent<EnemyStatus>().attackDelay);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheWarlocksShotCarriesItsOrbsDebuffsAndItsSkillsFollowTheOrbs() {
		var s = Bosses.Fight(Bosses.Warlock());
		var w = Object.FindObjectOfType<EnemyBoss_BoguWarlock>();
		// five presses of Y, one per frame, leave the warlock holding four orbs.
		for (int i = 0; i < 5; i++) {
			Input.Press(KeyCode.Y);
			Host.Frame();
		}
		string[] orbs = Bosses.Orbs(w);
		Assert.Equal(4, orbs.Length);
		int none = orbs.Count(o => o.StartsWith("voidOrb"));
		int hp = Bosses.Hp(s);
		Assert.True(Host.RunUntil(() => Bosses.Lost(s, ref hp) > 0, 5));
		// the shot costs 10 plus 2 per void orb; with two void orbs that is 300 − 10 − 4 = 286.
		Assert.Equal(300 - 10 - 2 * none, hp);
		Assert.False(Bosses.Stunned(s));
		PlayerDebuff[] debuffs = Object.FindObjectsOfType<PlayerDebuff>();
		// one debuff per orb type held, flame before ice, mapped burn to flame and anything else
		// to ice.
		Assert.Equal(new[] { "flameOrb", "iceOrb" }.Where(o => orbs.Any(n => n.StartsWith(o))), debuffs.Select(d => d.type == DebuffType.burn ? "flameOrb" : "iceOrb"));

		// every 4th shot it teleports to the middle, where four orbs always make a skill: the laser, the icicles or the thunder
		Event(w, "teleport", "Teleport", "TeleportDone");
		Event(w, "teleportMid", "TeleportMiddle", "TeleportMiddleDone");
		Event(w, "skill");
		var seen = new System.Collections.Generic.HashSet<string>();
		// each round heals the hero fully, rereads HP and runs the three skill steps in order. The
		// skill is named by the first new object ending in "2(Clone)" or named "thunder(Clone)".
		for (int i = 0; i < 10 && seen.Count < 3; i++) {
			var before = Object.FindObjectsOfType<Transform>().ToList();
			s.Health.HealByAmount(1000);
			hp = Bosses.Hp(s);
			w.SendMessage("SelectSpecialAttack");
			w.SendMessage("ShowIndicator");
			w.SendMessage("CommenceSpecialAttack");
			Host.Frame();
			string skill = Object.FindObjectsOfType<Transform>().Except(before).Select(t => t.name).First(n => n.EndsWith("2(Clone)") || n == "thunder(Clone)");
			seen.Add(skill);
			// a skill does not use up the four orbs, and within 1.5 seconds it must cost at least
			// 10. The laser must also burn.
			Assert.Equal(4, Bosses.Orbs(w).Length);
			Host.RunSeconds(1.5f);
			Assert.True(Bosses.Lost(s, ref hp) >= 10, skill);
			Assert.True(skill != "flame2(Clone)" || Object.FindObjectsOfType<PlayerDebuff>().Any(d => d.type == DebuffType.burn));
		}
		Assert.Equal(3, seen.Count);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GiganStrikesThenSummonsAndGuardsAtHalfAndQuarterHpUntilFourOfItsUnitsDie() {
		var g = Bosses.Boss<EnemyBoss_Gigan>();
		// a spell of range 5 and delay 0.3.
		g.boom = Bosses.Spell(5, 0.3f, "boom");
		g.attackUnit = Bosses.Minion();
		g.spawnFx = Bosses.Fx("spawnFx");
		BossSummon summon = g.gameObject.AddComponent<BossSummon>();
		summon.spawnFx = Bosses.Fx("summonFx").transform;
		summon.randomSummonedUnit = new[] { Bosses.Minion() };
		// this summon is told to use spawn points 1 and 23.
		summon.spawnPos = new[] { 1, 23 };
		var s = Bosses.Fight(g);
		g = Object.FindObjectOfType<EnemyBoss_Gigan>();
		EnemyHealth health = g.GetComponent<EnemyHealth>();
		var log = g.GetComponent<Animator>().triggerLog;
		int hp = Bosses.Hp(s);
		Event(g, "attack", "Attack");
		Host.RunSeconds(0.5f);
		// the strike costs exactly 10 after half a second.
		Assert.Equal(10, Bosses.Lost(s, ref hp));

		void Hit(float dmg) => health.TakeDamage(s.Hero.transform, dmg, false, 0, false, out _);
		EnemyHealth[] Units() => StageScene.Enemies().Where(e => e != health).ToArray();
		// 500 brings the boss to half HP and calls six units to spawn points 5, 6, 13, 14, 0 and
		// 22, in that order.
		Hit(500);
		EnemyHealth[] units = Units();
		Assert.Equal(new[] { 5, 6, 13, 14, 0, 22 }.Select(i => s.spawner.spawnPos[i].position), units.Select(u => u.transform.position));
		// while Gigan guards, hits change nothing, and over 4 seconds it fires no new trigger.
		Hit(100);
		Assert.Equal(0.5f, health.hpPercent());
		int attacks = log.Count;
		Host.RunSeconds(4);
		Assert.Equal(attacks, log.Count);
		// three units die here and units[0] is the fourth; only then does the guard drop to idle.
		foreach (EnemyHealth u in units.Skip(3))
			u.Die();
		Hit(100);
		Assert.Equal(0.5f, health.hpPercent());
		units[0].Die();
		Assert.Equal("idle", log.Last());
		// 100 now takes HP to 0.4, and the two remaining units stay.
		Hit(100);
		Assert.Equal(0.4f, health.hpPercent(), 3);
		Assert.Equal(2, Units().Length);
		// 150 takes HP to the quarter mark; four new units join the two that are left, and the
		// next 100 is absorbed.
		Hit(150);
		Assert.Equal(6, Units().Length);
		Hit(100);
		Assert.Equal(0.25f, health.hpPercent());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheSoulCollectorsScytheHitsTheHeroAndItsThrownScytheComesBackToIt() {
		var c = Bosses.Boss<EnemyBoss_SoulCollector>();
		// the caster sits 1.5 ahead. The scythe is a trigger box from 0 to 3 units ahead, so it
		// reaches a hero standing close.
		c.caster = Bosses.At(c, "caster", 1.5f);
		c.weapon = Nodes.Child(c.gameObject, "weapon");
		BoxCollider scythe = Nodes.Child<BoxCollider>(c.gameObject, "scythe");
		scythe.gameObject.AddComponent<SoulCollectorScythe>();
		scythe.isTrigger = true;
		scythe.center = new Vector3(0, 0, 1.5f);
		scythe.size = new Vector3(3, 2, 3);
		c.scythe = scythe;
		// the thrown scythe has a trigger radius of 3, moves at speed 15 and stays put for 0.5
		// seconds.
		EnemyBoomerang thrown = Bosses.Shot<EnemyBoomerang>("thrownScythe", 3);
		thrown.travelSpeed = 15;
		thrown.stationaryTime = 0.5f;
		thrown.soulScythe = true;
		c.projectile = thrown.gameObject;
		var s = Bosses.Fight(c);
		c = Object.FindObjectOfType<EnemyBoss_SoulCollector>();
		int hp = Bosses.Hp(s);
		Event(c, "attack", "Attack");
		Host.Frame();
		// one frame after the attack event, the hero should have lost about 10.
		Assert.InRange(Bosses.Lost(s, ref hp), 9, 11);
		// ending the attack turns the scythe's collider off.
		c.SendMessage("AttackEnd");
		Assert.False(c.scythe.enabled);

		// the throw hides the held weapon; it shows again once the scythe comes back. A frame
		// later, no thrown scythe may remain.
		s.Hero.transform.position = c.transform.position + c.transform.forward * 10;
		Event(c, "throw", "Throw");
		Assert.False(c.weapon.activeSelf);
		Assert.True(Host.RunUntil(() => c.weapon.activeSelf, 5));
		Assert.True(Bosses.Lost(s, ref hp) >= 9);
		Host.Frame();
		Assert.Empty(Object.FindObjectsOfType<EnemyBoomerang>());
		Assert.Empty(Host.Errors);
	}
}

// Boss prefabs as their prefab files hold them, and the stage whose only wave is the boss.
static class Bosses {
	/// <summary>
	/// marks the object as a boss whose death clears the stage, and returns the requested AI.
	/// </summary>
	public static T Boss<T>(float range = 4, float speed = 0) where T : EnemyAI {
		GameObject go = StageScene.Enemy<T>(typeof(T).Name, range, speed);
		EnemyStatus st = go.GetComponent<EnemyStatus>();
		st.boss = st.clearOnDie = true;
		return go.GetComponent<T>();
	}

	/// <summary>
	/// makes or finds a child at the given path and puts it z units in front of its parent.
	/// </summary>
	public static Transform At(Component parent, string path, float z) {
		Transform t = Nodes.Child(parent.gameObject, path).transform;
		t.localPosition = new Vector3(0, 0, z);
		return t;
	}

	public static GameObject Fx(string name) => Host.Prefab(name);
	public static GameObject Minion() => StageScene.Enemy("minion");

	/// <summary>
	/// a prefab with a sphere trigger collider of the given radius and the requested component
	/// added.
	/// </summary>
	public static T Shot<T>(string name, float radius = 0.5f) where T : Component {
		GameObject go = Host.Prefab(name);
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.isTrigger = true;
		c.radius = radius;
		return go.AddComponent<T>();
	}

	public static GameObject Projectile() {
		EnemyProjectile p = Shot<EnemyProjectile>("projectile");
		p.travelSpeed = 20;
		p.destroyTime = 2;
		return p.gameObject;
	}

	/// <summary>
	/// a spell with its own burst effect, range and delay.
	/// </summary>
	public static GameObject Spell(float range, float delay = 0.5f, string name = "spell") {
		MageSpell m = Fx(name).AddComponent<MageSpell>();
		m.particle = Fx("burst");
		m.range = range;
		m.delay = delay;
		return m.gameObject;
	}

	// loads the stage; the boss is spawned and has started (its intro has ended if wait)
	public static StageScene Fight(EnemyAI boss, bool wait = true) {
		// the stage's only wave holds one enemy, the boss template.
		var s = new StageScene { enemy = boss.gameObject, waves = new[] { 1 }, perWave = 1, stats = StageScene.Stats(1, 10, 1000, 0, 0, 10) }.Load();
		// block, defense and regeneration are zeroed, so each HP drop equals the raw damage and
		// nothing heals between readings.
		s.Hero.block = s.Hero.defense = s.Hero.hpRegen = 0;
		Assert.True(Host.RunUntil(() => StageScene.Enemies().Length > 0));
		// one more frame after the spawn before returning or waiting for play.
		Host.Frame();
		if (wait)
			Assert.True(Host.RunUntil(() => s.gm.state == GAME_STATE.PLAYING));
		return s;
	}

	public static EnemyBoss_BoguWarlock Warlock() {
		var w = Boss<EnemyBoss_BoguWarlock>();
		// the attack delay of 0.5 is the base the rage checks compare against (1.5 and 1).
		w.GetComponent<EnemyStatus>().attackDelay = 0.5f;
		w.rotationSpeed = 10;
		w.orbParent = Fx("orbs");
		w.orbParent.AddComponent<FollowObject>();
		// four empty slots, Orb1 to Orb4, under the orb holder that follows the warlock.
		foreach (string orb in new[] { "Orb1", "Orb2", "Orb3", "Orb4" })
			Nodes.Child(w.orbParent, orb);
		w.shield = Nodes.Child(w.gameObject, "shield", false);
		w.magCircle = Nodes.Child<ParticleSystem>(w.gameObject, "circle");
		w.orbPopFx = Nodes.Child(w.gameObject, "pop");
		w.skillIndicator = Nodes.Child(w.gameObject, "skill");
		// each element gets a circle child, a pop effect and an indicator named with "II".
		foreach (string fx in new[] { "Flame", "Ice", "Thunder" }) {
			Nodes.Child(w.magCircle.gameObject, fx);
			Nodes.Child<ParticleSystem>(w.orbPopFx, fx);
			Nodes.Child<ParticleSystem>(w.skillIndicator, fx + "II");
		}
		Nodes.Child<ParticleSystem>(w.orbPopFx, "Void");
		w.shieldBreak = Nodes.Child<ParticleSystem>(w.gameObject, "break");
		w.energyCharge = Nodes.Child<ParticleSystem>(w.gameObject, "charge");
		// the bolt shares this order of orb prefabs (flame, ice, void).
		w.orbsPrefab = new[] { Fx("flameOrb"), Fx("iceOrb"), Fx("voidOrb") };
		w.projectileSource = At(w, "src", 1.5f);
		BoguWarlockProjectile bolt = Shot<BoguWarlockProjectile>("bolt");
		bolt.travelSpeed = 20;
		bolt.destroyTime = 2;
		bolt.orbPrefab = w.orbsPrefab;
		bolt.orbPos = Enumerable.Range(0, 4).Select(i => Nodes.Child(bolt.gameObject, "orb" + i).transform).ToArray();
		// burn comes first, and the laser below uses that entry.
		bolt.debuffList = new[] { Debuff(DebuffType.burn), Debuff(DebuffType.freeze) };
		w.projectile = bolt.gameObject;
		BoxCollider beam = Fx("flame2").AddComponent<BoxCollider>();
		beam.isTrigger = true;
		// the laser box of 30 × 8 × 30 covers the hero anywhere nearby.
		beam.size = new Vector3(30, 8, 30);
		BoguWarlockLaser laser = beam.gameObject.AddComponent<BoguWarlockLaser>();
		laser.debuff = bolt.debuffList[0];
		laser.debuffDuration = 3;
		w.flame2 = beam.gameObject;
		w.ice2 = Fx("ice2");
		BoguWarlockIcicleShower ice = Nodes.Child<BoguWarlockIcicleShower>(w.ice2, "shower");
		ice.iceDrop = Fx("icicle");
		ice.iceBurst = Spell(2, 0.3f);
		w.thunder2 = Spell(2, 0.3f, "thunder");
		ice.smoothing = 5;
		w.minions = new[] { Minion() };
		w.spawnFx = Fx("spawnFx").transform;
		w.magicCircleClip = w.gatherOrbClip = w.shieldBreakClip = new AudioClip();
		return w;
	}

	static GameObject Debuff(DebuffType type) {
		GameObject go = Fx(type.ToString());
		go.AddComponent<PlayerDebuff>().type = type;
		return go;
	}

	// the orbs the warlock holds, by prefab name
	public static string[] Orbs(EnemyBoss_BoguWarlock w) =>
		Object.FindObjectsOfType<FollowObject>().Single(f => f.name.StartsWith("orbs")).GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("Orb(Clone)")).Select(t => t.name).ToArray();

	public static GameObject Wall(Vector3 at) {
		GameObject wall = new GameObject("wall");
		wall.tag = "Wall";
		wall.layer = 15;
		wall.transform.position = at;
		// a thin box 20 wide and 0.5 deep.
		wall.AddComponent<BoxCollider>().size = new Vector3(20, 2, 0.5f);
		return wall;
	}

	/// <summary>
	/// the part before the slash in the HUD's HP text, for example "290/300" gives 290.
	/// </summary>
	public static int Hp(StageScene s) => int.Parse(s.Text("hp/value").Split('/')[0]);

	/// <summary>
	/// returns the drop since the last reading and stores the new one; for example, hp 300 with the
	/// HUD at 290 returns 10 and leaves hp at 290. A heal gives a negative result.
	/// </summary>
	public static int Lost(StageScene s, ref int hp) {
		int was = hp;
		hp = Hp(s);
		return was - hp;
	}

	// the guard button does nothing while the hero is stunned
	public static bool Stunned(StageScene s) {
		// counts guard triggers before and after one press and release of the guard button; an
		// unchanged count means stunned.
		int guards = s.Anim.triggerLog.Count(t => t == "guard");
		StageScene.Button("Btn_GU").Press();
		StageScene.Button("Btn_GU").Release();
		return s.Anim.triggerLog.Count(t => t == "guard") == guards;
	}
}
