/*
 * Plays Louisa and Soul in a stage through their skill buttons and the messages the tests send by
 * hand (Shoot, ArcShot, SoulSnatch and so on). Results are the damage each 1000-HP enemy took, MP,
 * trigger logs, soul counts and the time scale. Stage saves a hero with skills B to D unlocked and
 * builds the stage with HeroSkills as heroHook, so the skill prefabs are there. It then waits two
 * seconds before handing over. Place moves enemies along z to put them in or out of a skill's
 * reach, and Near allows 5% either side of an expected damage.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Jobs 28 and 29: Louisa's and Soul's combat (LouisaControl, LouisaProjectile, LouisaTrap, LouisaRain, LouisaAssassinate;
// SoulControl, PlayerSword, SoulBeads, SoulSoulSnatch, SoulViolentReap, SoulDreadChasm, SoulCurse, SoulSoulEruption).
public class LouisaSoulTests : GameTest {
	// the hero with every skill, against enemies of 1000 HP; crit is kept below zero so that hits are plain
	static StageScene Stage(string hero, Action<PlayerAttributes> edit = null, int perWave = 1) {
		TitleScene.BuildManagers();
		PlayerAttributes a = hero == "louisa" ? GameDataManager.instance.LoadLouisaData() : GameDataManager.instance.LoadSoulData();
		a.skillB_lv = a.skillC_lv = a.skillD_lv = 1;
		a.critical = -30;
		edit?.Invoke(a);
		a.SaveAll();
		// heroHook adds the chosen hero's skill prefabs before the stage starts.
		var s = new StageScene { hero = hero, perWave = perWave, stats = StageScene.Stats(1, 10, 1000, 0, 20, 10), heroHook = hero == "louisa" ? HeroSkills.Louisa : HeroSkills.Soul }.Load();
		Host.RunSeconds(2);
		return s;
	}

	// the damage each enemy has taken
	static float[] Lost() => StageScene.Enemies().Select(e => 1000 * (1 - e.hpPercent())).ToArray();

	/// <summary>
	/// Enemy i goes to z[i] on the line x = 0; enemies past the array keep their places.
	/// </summary>
	static void Place(params float[] z) {
		EnemyHealth[] e = StageScene.Enemies();
		for (int i = 0; i < z.Length; i++)
			e[i].transform.position = new Vector3(0, 0, z[i]);
	}

	/// <summary>
	/// Releases before pressing and leaves the button held, unlike HeroTests' Press; the tests
	/// release Btn_SS and Btn_VR by hand.
	/// </summary>
	static void Tap(string button) {
		StageScene.Button(button).Release();
		StageScene.Button(button).Press();
	}

	static bool Ready(string button) => StageScene.Button(button).GetComponent<SkillButton>().IsReady();

	/// <summary>
	/// Passes when actual is within 5% of expected, e.g. 95 to 105 for 100.
	/// </summary>
	static void Near(float expected, float actual) => Assert.InRange(actual, 0.95f * expected, 1.05f * expected);

	[Fact]
	public void LouisasPooledArrowsHitTheEnemyAheadThePowerShotHarderAndComposureAndTheSprintComeAndGo() {
		var s = Stage("louisa", a => a.passiveD = 1);
		float dmg = s.Hero.damage;
		Tap("Btn_Atk");
		// The tap starts the first attack; Shoot sends the arrow that hits the enemy ahead for one
		// damage.
		Assert.Equal(1, s.Anim.GetInteger("attack"));
		s.Hero.SendMessage("Shoot", 0);
		LouisaProjectile arrow = Object.FindObjectOfType<LouisaProjectile>();
		Host.RunSeconds(0.2f);
		Near(dmg, Lost()[0]);
		// After the hit the arrow object is deactivated, and the next Shoot reuses that same
		// object.
		Assert.False(arrow.gameObject.activeSelf);
		s.Hero.SendMessage("Shoot", 0);
		Assert.Same(arrow, Object.FindObjectOfType<LouisaProjectile>());
		Host.RunSeconds(0.2f);
		float two = Lost()[0];
		Near(2 * dmg, two);
		// FinalShoot adds 1.2 × damage on top of the two basic hits.
		s.Hero.SendMessage("FinalShoot");
		Host.RunSeconds(0.2f);
		Near(1.2f * dmg, Lost()[0] - two);

		// two seconds standing still gave composure's crit; a roll ends it and sprints for 2.3 s
		GameObject composure = s.Hero.transform.Find("ComposureBuff/Loop").gameObject;
		Assert.True(composure.activeSelf);
		float crit = s.Hero.critical;
		// The roll ends composure: crit drops by composure_crit, and moveSpeed rises from 5 to 6.5
		// with mspdMod at 1.1; they still hold at 1.8 s and are all back by 2.0 s.
		Tap("Btn_Roll");
		Assert.Contains("roll", s.Anim.triggerLog);
		Assert.Equal(crit - s.Hero.composure_crit, s.Hero.critical);
		Assert.False(composure.activeSelf);
		Assert.Equal(6.5f, s.Hero.moveSpeed);
		Assert.Equal(1.1f, s.Anim.GetFloat("mspdMod"));
		Host.RunSeconds(1.8f);
		Assert.Equal(6.5f, s.Hero.moveSpeed);
		Host.RunSeconds(0.2f);
		Assert.Equal(5, s.Hero.moveSpeed);
		Assert.Equal(1, s.Anim.GetFloat("mspdMod"));
		Assert.Equal(crit, s.Hero.critical);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TrapArcShotArrowRainAndDecisiveShotHitOnlyTheEnemiesInTheirReach() {
		var s = Stage("louisa", null, 2);
		float dmg = s.Hero.damage, seen = 0;
		// Damage to the first enemy since the last call; each call adds what it returns to seen.
		float Taken() { float t = Lost()[0] - seen; seen += t; return t; }
		// The first enemy is 3 ahead and the second 8 behind, out of every reach here; the second
		// is checked untouched at the end.
		Place(3, -8);
		// The trap skill costs 10 MP (100 → 90); PlantTrap snares the enemy for one damage, and
		// ArcShot adds 5 × 1.5 × damage = 7.5 × damage.
		Tap("Btn_TS");
		Assert.Contains("arcShot", s.Anim.triggerLog);
		Assert.Equal("90/100", s.Text("mp/value"));
		s.Hero.SendMessage("PlantTrap");
		Host.Frame();
		Assert.True(StageScene.Enemies()[0].GetComponent<EnemyStatus>().snared);
		Near(dmg, Taken());
		s.Hero.SendMessage("ArcShot");
		Host.RunSeconds(0.2f);
		Assert.Equal(5 * 1.5f * dmg, Taken(), 2);

		// the target circle follows the D-pad while the button is held; the rain falls there on release
		Place(4.5f, -8);
		Tap("Btn_SS");
		Assert.True(s.Anim.GetBool("arrowrain"));
		// Holding the D-pad up for 0.13 s moves the target circle to z 3 to 3.5, within reach of
		// the enemy at 4.5.
		VCAnalogJoystickBase.GetInstance("DPad").SetAxes(0, 1);
		Host.RunSeconds(0.13f);
		VCAnalogJoystickBase.GetInstance("DPad").SetAxes(0, 0);
		Assert.InRange(GameObject.Find("circle(Clone)").transform.position.z, 3, 3.5f);
		StageScene.Button("Btn_SS").Release();
		Assert.False(s.Anim.GetBool("arrowrain"));
		Assert.Equal(2, s.Anim.triggerLog.Count(t => t == "rainshot"));
		// ArrowRain slows time to 0.1, and 1.5 s later it is back at 1.2; the rain deals damage +
		// 7.5 × damage, and the circle is removed.
		s.Hero.SendMessage("ArrowRain");
		Assert.Equal(0.1f, Time.timeScale);
		Host.RunSeconds(1.5f);
		Assert.Equal(1.2f, Time.timeScale);
		Near(dmg + 5 * 1.5f * dmg, Taken());
		Assert.Null(GameObject.Find("circle(Clone)"));

		Place(4.5f, -8);
		// The damage allowed runs from 1.5 to 3.375 (1.5³) times damage, 5% either way; the enemy
		// behind takes nothing.
		Tap("Btn_DS");
		Assert.Contains("ult", s.Anim.triggerLog);
		s.Hero.SendMessage("UltStart");
		s.Hero.SendMessage("DecisiveShot");
		Host.Frame();
		s.Hero.SendMessage("UltEnd");
		Assert.InRange(Taken(), 1.5f * 0.95f * dmg, 3.375f * 1.05f * dmg);
		Assert.Equal(0, Lost()[1]);
		// All three skills used are now on cooldown.
		Assert.False(Ready("Btn_TS") || Ready("Btn_SS") || Ready("Btn_DS"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RapidShotSpendsMpOnEachArrowWhileHeldAndStopsWithoutMpOrAfterTwentyThenWaitsItsCooldown() {
		var s = Stage("louisa");
		VCButtonBase rs = StageScene.Button("Btn_RS");
		// While the button is held, each RapidShot spends MP for one arrow: six arrows take 100 MP
		// to 10 (15 each), and the seventh needs 5 more, so the hold ends after 6 × 1.5 × damage.
		rs.Press();
		Assert.True(s.Anim.GetBool("rapidHold"));
		for (int i = 0; i < 7; i++)
			s.Hero.SendMessage("RapidShot");
		Assert.Equal("10/100", s.Text("mp/value"));
		Assert.Equal("Need 5 more MP", s.Pops().Last());
		Assert.False(s.Anim.GetBool("rapidHold"));
		// A tap during the cooldown is refused with a Cooldown pop.
		Tap("Btn_RS");
		Assert.StartsWith("Cooldown ", s.Pops().Last());
		Host.RunSeconds(0.5f);
		Near(6 * 1.5f * s.Hero.damage, Lost()[0]);

		rs.Release();
		Host.RunSeconds(5);
		// At 0.5 MP an arrow, 20 arrows cost 10 MP; the hold survives the twentieth and ends on
		// the twenty-first.
		s.Hero.skillB.mp = 0.5f;
		rs.Press();
		string mp = s.Text("mp/value");
		for (int i = 0; i < 20; i++)
			s.Hero.SendMessage("RapidShot");
		Assert.True(s.Anim.GetBool("rapidHold"));
		s.Hero.SendMessage("RapidShot");
		Assert.False(s.Anim.GetBool("rapidHold"));
		Assert.Equal(int.Parse(mp.Split('/')[0]) - 10 + "/100", s.Text("mp/value"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ADeadLouisaStopsHerRapidShotAndCanNeitherMoveNorRollNorShoot() {
		var s = Stage("louisa");
		VCAnalogJoystickBase dpad = VCAnalogJoystickBase.GetInstance("DPad");
		// EnableMove and one frame with the D-pad right move the hero; that position is the
		// reference afterwards.
		s.Hero.SendMessage("EnableMove");
		dpad.SetAxes(1, 0);
		Host.Frame();
		dpad.SetAxes(0, 0);
		Vector3 at = s.Hero.transform.position;
		Assert.True(at.x > 0);
		s.Hero.block = 0;
		EnemyHealth enemy = StageScene.Enemies()[0];
		// Damage 10000 kills the hero in one attack while Btn_RS is held: the game is lost and the
		// rapid hold ends.
		enemy.GetComponent<EnemyStatus>().damage = 10000;
		StageScene.Button("Btn_RS").Press();
		enemy.SendMessage("Attack");
		Assert.True(s.gm.lose);
		Assert.False(s.Anim.GetBool("rapidHold"));
		Tap("Btn_TS");
		Tap("Btn_Roll");
		dpad.SetAxes(1, 0);
		// Half a second later the hero has not moved, and neither arcShot nor roll was triggered.
		Host.RunSeconds(0.5f);
		Assert.Equal(at, s.Hero.transform.position);
		Assert.DoesNotContain("arcShot", s.Anim.triggerLog);
		Assert.DoesNotContain("roll", s.Anim.triggerLog);
		Assert.Empty(Host.Errors);
	}

	static SoulControl Soul(StageScene s, int souls) {
		// Sets the soul count directly, so each test starts from a known number.
		SoulControl soul = s.Hero.GetComponent<SoulControl>();
		soul.soulAmount = souls;
		return soul;
	}

	// the weapon's swing: its hitbox is on for a frame, as the clip turns it
	static void Swing(StageScene s) {
		Collider blade = s.Hero.transform.Find("weapon/blade").GetComponent<Collider>();
		blade.enabled = true;
		Host.Frame();
		blade.enabled = false;
	}

	/// <summary>
	/// True for each of the ten beads that is shown.
	/// </summary>
	static bool[] Beads(StageScene s) => Enumerable.Range(0, 10).Select(i => s.Find("soulBeads/" + i + "/bead").activeSelf).ToArray();

	[Fact]
	public void SoulsSlashesHitWhatHerWeaponReachesAndEmpoweredOnesGatherSoulsShownOnTheBeads() {
		var s = Stage("soul", null, 2);
		SoulControl soul = Soul(s, 0);
		float dmg = s.Hero.damage;
		// Chance 0 keeps the first slash plain: both enemies take one damage and no soul comes.
		s.Hero.soulAtk_chance = 0;
		Tap("Btn_Atk");
		Assert.Equal(1, s.Anim.GetInteger("attack"));
		s.Hero.SendMessage("Slash1");
		Assert.NotNull(GameObject.Find("slash1(Clone)"));
		Swing(s);
		Assert.All(Lost(), l => Near(dmg, l));
		Host.RunSeconds(0.3f);
		Assert.Equal(0, soul.soulAmount);

		// the next step of the combo rolls soulAtk_chance: an empowered slash gathers a soul from each enemy hit
		s.Hero.soulAtk_chance = 100;
		// The tap between StartCommandInput and EndCommandInput moves the combo to step 2.
		s.Hero.SendMessage("StartCommandInput");
		Tap("Btn_Atk");
		s.Hero.SendMessage("EndCommandInput");
		Assert.Equal(2, s.Anim.GetInteger("attack"));
		s.Hero.SendMessage("Slash2");
		Assert.NotNull(GameObject.Find("slash2Up(Clone)"));
		Swing(s);
		Assert.All(Lost(), l => Near(2 * dmg, l));
		// Souls come late: none at once, then two (one per enemy hit) 0.2 s later, lighting the
		// first two beads.
		Assert.Equal(0, soul.soulAmount);
		Host.RunSeconds(0.2f);
		Assert.Equal(2, soul.soulAmount);
		Assert.Equal(new[] { true, true, false }, Beads(s).Take(3));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SoulsGatheredComeAtMostThreeEachFifthOfASecondAndStopAtTen() {
		var s = Stage("soul");
		SoulControl soul = Soul(s, 5);
		// Five added to five: after 0.25 s there are 8; three more added reach the cap of 10, with
		// all beads lit.
		for (int i = 0; i < 5; i++)
			soul.AddSoul();
		Host.RunSeconds(0.25f);
		Assert.Equal(8, soul.soulAmount);
		for (int i = 0; i < 3; i++)
			soul.AddSoul();
		Host.RunSeconds(0.25f);
		Assert.Equal(10, soul.soulAmount);
		Assert.All(Beads(s), Assert.True);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SoulSnatchHitsTwiceAsHardFromFiveSoulsAndViolentReapHeldTurnsSoulsAndMpIntoPowerUntilTheyRunOut() {
		var s = Stage("soul", null, 2);
		SoulControl soul = Soul(s, 4);
		float dmg = s.Hero.damage, seen = 0;
		float Taken() { float t = Lost()[0] - seen; seen += t; return t; }
		Tap("Btn_SS");
		Assert.Contains("soulsnatch", s.Anim.triggerLog);
		// With 4 souls the snatch hits at 1.5 × damage, and the count goes from 4 to 6.
		s.Hero.SendMessage("SoulSnatch");
		Host.RunSeconds(0.25f);
		Near(1.5f * dmg, Taken());
		Assert.Equal(6, soul.soulAmount);
		// SkillEnd closes the first snatch, so the second one starts fresh.
		Object.FindObjectOfType<SoulSoulSnatch>().SendMessage("SkillEnd");
		Host.RunSeconds(3);
		Tap("Btn_SS");
		s.Hero.SendMessage("SoulSnatch");
		SoulSoulSnatch snatch = Object.FindObjectOfType<SoulSoulSnatch>();
		// timeBreak and a 9 s duration keep the second snatch running with time at 0.1 until
		// SkillEnd; from 6 souls it hits twice as hard, 3 × damage.
		snatch.timeBreak = true;
		snatch.duration = 9;
		Host.RunSeconds(0.25f);
		Near(3 * dmg, Taken());
		// the skill ends while its time break is on: time goes back to normal
		Assert.Equal(0.1f, Time.timeScale);
		snatch.SendMessage("SkillEnd");
		Assert.Equal(s.gm.baseTimeScale, Time.timeScale);
		Host.RunSeconds(0.25f);

		// each 0.3 s held takes a soul and the skill's MP for a soul level (+10% damage); with none left it lets go
		soul.soulAmount = 2;
		// Both enemies at z 3, inside the reap's radius of 4.
		Place(3, 3);
		Tap("Btn_VR");
		Assert.Contains("reap", s.Anim.triggerLog);
		// 0.6 s of holding takes both souls, one each 0.3 s; the next 0.3 s finds none, and the
		// skill lets go.
		Host.RunSeconds(0.6f);
		Assert.Equal(0, soul.soulAmount);
		Assert.DoesNotContain("release", s.Anim.triggerLog);
		Host.RunSeconds(0.3f);
		Assert.Contains("release", s.Anim.triggerLog);
		Taken();
		s.Hero.SendMessage("ViolentReap");
		Host.RunSeconds(0.5f);
		s.Hero.SendMessage("ViolentReapEnd");
		// Three hits (maxHit 3) at two soul levels: 3 × 1.2 × 1.5 × damage = 5.4 × damage.
		Near(3 * 1.2f * 1.5f * dmg, Taken());
		Assert.False(Ready("Btn_VR"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DreadChasmHitsThriceACycleAndCursesEachTimeTakingASoulPerCycleUntilNoneOrCancelled() {
		var s = Stage("soul", a => a.passiveC = 1, 2);
		SoulControl soul = Soul(s, 2);
		// One chasm strike is 1.5 × damage.
		float hit = 1.5f * s.Hero.damage;
		Tap("Btn_DC");
		Assert.Contains("chasm", s.Anim.triggerLog);
		s.Hero.SendMessage("DreadChasm");
		Host.RunSeconds(3.5f);
		// Expected loss per enemy is 3 × hit × (1 + 1.05 + 1.1) = 9.45 × hit; each curse shows
		// three marks, both souls are spent, the chasm is gone and on cooldown.
		Assert.All(Lost(), l => Assert.Equal(3 * hit * (1 + 1.05f + 1.1f), l, 1));
		Assert.All(Object.FindObjectsOfType<SoulCurse>(), c => Assert.Equal(3, c.curseIndicator.Count(i => i.activeSelf)));
		Assert.Equal(0, soul.soulAmount);
		Assert.Null(Object.FindObjectOfType<SoulDreadChasm>());
		Assert.False(Ready("Btn_DC"));

		// pressed again while it works, it ends after the cycle with one cooldown
		Host.RunSeconds(8);
		Assert.Empty(Object.FindObjectsOfType<SoulCurse>());
		// With 5 souls, a second press 0.5 s in ends the chasm: a second later it is gone, all 5
		// souls are kept and 6.5 to 7 s of cooldown remain.
		soul.soulAmount = 5;
		Tap("Btn_DC");
		s.Hero.SendMessage("DreadChasm");
		Host.RunSeconds(0.5f);
		Tap("Btn_DC");
		SkillButton dc = StageScene.Button("Btn_DC").GetComponent<SkillButton>();
		Host.RunSeconds(1);
		Assert.Null(Object.FindObjectOfType<SoulDreadChasm>());
		Assert.Equal(5, soul.soulAmount);
		Assert.InRange(dc.remainingTime, 6.5f, 7);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SoulEruptionHitsAroundTheBlackHoleThenHarderFurtherAndFurySpreadsTheWingsAndMakesSoulsFree() {
		var s = Stage("soul", null, 2);
		SoulControl soul = Soul(s, 0);
		float hit = 1.5f * s.Hero.damage;
		// Enemies at z 3 and 7, against radius 4 and finalRadius 8: the near one takes 6 × hit and
		// the far one 3 × hit.
		Place(3, 7);
		Tap("Btn_SE");
		Assert.Contains("erupt", s.Anim.triggerLog);
		s.Hero.SendMessage("SoulEruption");
		Host.RunSeconds(2);
		Near(6 * hit, Lost()[0]);
		Near(3 * hit, Lost()[1]);

		s.gm.MaxFury();
		s.gm.TriggerActivation();
		Assert.Contains("berserk", s.Anim.triggerLog);
		float[] seen = Lost();
		// StartWings, then PowerStomp turns fury on and takes 0.6 × damage from each enemy.
		s.Hero.SendMessage("StartWings");
		s.Hero.SendMessage("PowerStomp");
		Assert.True(s.Hero.furyActivated);
		Assert.All(Lost().Zip(seen, (a, b) => a - b), l => Near(0.6f * s.Hero.damage, l));
		Transform wings = s.Hero.transform.Find("hide4");
		// A second later the wings are at full scale and DynamicBone is on.
		Host.RunSeconds(1);
		Assert.Equal(1, wings.localScale.x, 3);
		Assert.True(s.Hero.GetComponent<DynamicBone>().enabled);
		// Held 0.8 s with no souls, the reap does not let go while fury is on.
		Tap("Btn_VR");
		Host.RunSeconds(0.8f);
		Assert.DoesNotContain("release", s.Anim.triggerLog);
		Assert.Equal(0, soul.soulAmount);
		StageScene.Button("Btn_VR").Release();

		// Allows up to 25 s for fury to end; a second later the wings are back at zero and
		// DynamicBone is off.
		Assert.True(Host.RunUntil(() => !s.Hero.furyActivated, 25));
		Host.RunSeconds(1);
		Assert.Equal(0, wings.localScale.x, 3);
		Assert.False(s.Hero.GetComponent<DynamicBone>().enabled);
		Assert.Empty(Host.Errors);
	}
}

// Louisa's and Soul's skill prefabs as their hero prefabs hold them (given to the stage builder's heroHook).
public static partial class HeroSkills {
	/// <summary>
	/// Layers 9 and 10, 512 | 1024 = 1536, used by the reap, the chasm and the eruption.
	/// </summary>
	const int Mask = 1 << 9 | 1 << 10;

	/// <summary>
	/// A trigger box of the given size and centre on go.
	/// </summary>
	static BoxCollider Box(GameObject go, Vector3 size, Vector3 center = default) {
		BoxCollider c = go.AddComponent<BoxCollider>();
		c.isTrigger = true;
		c.size = size;
		c.center = center;
		return c;
	}

	/// <summary>
	/// A named prefab with an AudioSource and a T; a size above 0 adds a trigger cube of that side.
	/// </summary>
	static T Fx<T>(string name, float size = 0) where T : Component {
		GameObject go = Host.Prefab(name);
		if (size > 0)
			Box(go, Vector3.one * size);
		go.AddComponent<AudioSource>();
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Each arrow prefab is a trigger sphere; only the one named "arrow" is a basic attack.
	/// </summary>
	static Transform Arrow(string name) {
		GameObject go = Host.Prefab(name);
		go.AddComponent<SphereCollider>().isTrigger = true;
		go.AddComponent<LouisaProjectile>().isBasicAttack = name == "arrow";
		return go.transform;
	}

	public static void Louisa(GameObject hero) {
		LouisaControl l = hero.GetComponent<LouisaControl>();
		l.normalAtk = Arrow("arrow");
		l.finalAtk = Arrow("power");
		l.rapidArrow = Arrow("rapid");
		l.arcArrow = Arrow("arc");
		l.arrowRainInit = Arrow("rainInit");
		l.arrowRain = Host.Prefab("rain");
		Nodes.Child<LouisaRain>(l.arrowRain, "area");
		l.trapObject = Fx<LouisaTrap>("trap", 1).gameObject;
		l.targetCircle = Host.Prefab("circle");
		l.ultLine = Host.Prefab("ultLine");
		l.ultVfx = Fx<LouisaAssassinate>("ult").gameObject;
		// The ult's box starts off, 20 long and centred 10 ahead of its object.
		Box(l.ultVfx, new Vector3(1, 2, 20), new Vector3(0, 0, 10)).enabled = false;
		l.ultPosition = Nodes.Child(hero, "ultPos").transform;
		l.ultTimeBreak = true;
		// Puts src3 3 ahead of the hero.
		hero.transform.Find("src3").localPosition = new Vector3(0, 0, 3);
		hero.GetComponent<SkillDatabase>().tier4.baseCustomAttribute = 300;
	}

	public static void Soul(GameObject hero) {
		SoulControl s = hero.GetComponent<SoulControl>();
		Transform wings = hero.transform.Find("hide4");
		// The wings start at zero scale with their tween off, so the test sees them grow to 1 in
		// fury and return to 0 after.
		wings.localScale = wings.GetComponent<TweenScale>().from = Vector3.zero;
		wings.GetComponent<TweenScale>().enabled = false;
		s.slash1 = Host.Prefab("slash1");
		s.slash1Up = Host.Prefab("slash1Up");
		s.slash2 = Host.Prefab("slash2");
		s.slash2Up = Host.Prefab("slash2Up");
		s.scratchFx = Host.Prefab("scratch");
		GameObject soulFx = Host.Prefab("soulFx");
		PlayerSword sword = Nodes.Child<PlayerSword>(hero, "weapon/blade");
		sword.isSoul = true;
		sword.soulHitFx = soulFx;
		// The blade's box starts off; Swing turns it on for one frame.
		Box(sword.gameObject, new Vector3(2, 2, 4), new Vector3(0, 0, 2)).enabled = false;
		s.ssPivot.relativePos = new Vector3(0, 0, 3);
		SoulSoulSnatch snatch = Fx<SoulSoulSnatch>("snatch", 4);
		s.soulSnatch = snatch.gameObject;
		snatch.blackhole = Nodes.Child(s.soulSnatch, "hole").transform;
		snatch.finalHit = true;
		snatch.soulHitFx = soulFx;
		SoulViolentReap reap = Fx<SoulViolentReap>("reap");
		s.violentReap = reap.gameObject;
		reap.meshRenderer = Nodes.Child<MeshRenderer>(s.violentReap, "mesh");
		reap.meshRenderer.gameObject.AddComponent<MeshFilter>();
		reap.secondStage = Nodes.Child(s.violentReap, "second", false);
		// Three hits within radius 4, on the layers in Mask.
		reap.maxHit = 3;
		reap.radius = 4;
		reap.layerMask = Mask;
		s.vreapChargeFx2 = Nodes.Child<ParticleSystem>(hero, "charge2");
		s.vreapAddFx = Nodes.Child<ParticleSystem>(hero, "add");
		s.vreapAddFx2 = Nodes.Child<ParticleSystem>(hero, "add2");
		SoulDreadChasm chasm = Fx<SoulDreadChasm>("chasm");
		s.dreadChasm = chasm.gameObject;
		chasm.radius = 5;
		chasm.delayTime = 1;
		chasm.layermask = Mask;
		chasm.dreadchasmEnd = Host.Prefab("chasmEnd");
		SoulSoulEruption erupt = Fx<SoulSoulEruption>("erupt");
		s.soulEruption = erupt.gameObject;
		erupt.maxHit = 3;
		erupt.radius = 4;
		erupt.finalRadius = 8;
		erupt.layerMask = Mask;
		erupt.clips = new[] { new AudioClip(), new AudioClip() };
	}
}
