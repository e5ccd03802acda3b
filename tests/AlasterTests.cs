/*
 * Drives Alaster's combat through a loaded stage and checks what it does to the near imp. Each
 * skill is cast the same way: press its virtual button, check the animator trigger it set, then
 * send the animation event its clip would send, since no clip plays. Damage is read back from the
 * imp's health bar. HeroSkills.Stage builds the managers, edits and saves the hero's data, loads a
 * two-imp stage and lets it settle for two seconds. Alaster and Edna are the heroHooks that hang
 * the skill prefabs onto the hero. Every test ends by asserting Host.Errors is empty.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Job 26: Alaster's combat (AlasterControl and his skill effects) on the D-pad and his virtual buttons.
public class AlasterTests : GameTest {
	[Fact]
	public void AlasterWalksSlashesAndEachSkillHitsTheEnemiesInItsReachAndRaisesItsExp() {
		var s = HeroSkills.Stage("alaster");
		EnemyHealth near = StageScene.Enemies()[0], far = StageScene.Enemies()[1];
		float dmg = s.Hero.damage, hp = 2000;
		// Each check measures only the loss since the previous check, then rebases hp, so the
		// checks chain. With damage 10, Lost(10) accepts a drop from 9.5 to 10.5.
		void Lost(float expected) {
			float now = near.hpPercent() * 2000;
			Assert.InRange(hp - now, expected * 0.95f, expected * 1.05f);
			hp = now;
		}
		VCAnalogJoystickBase dpad = VCAnalogJoystickBase.GetInstance("DPad");
		// Full forward on the stick drives both the animator's speed and the hero's z position.
		dpad.SetAxes(0, 1);
		Host.RunSeconds(0.2f);
		Assert.Equal(1, s.Anim.GetFloat("speed"));
		Assert.Equal(1.2f, s.Hero.transform.position.z, 3);		// 5 a second at the stage's time scale 1.2
		dpad.SetAxes(0, 0);
		Host.Frame();
		Assert.Equal(0, s.Anim.GetFloat("speed"));

		HeroSkills.Press("Btn_Atk");
		Assert.Equal(1, s.Anim.GetInteger("attack"));
		// The slash effect comes from this event alone, not from the button press.
		s.Hero.SendMessage("Slash1");
		Assert.NotNull(GameObject.Find("slashFx(Clone)"));
		Collider sword = s.Hero.GetComponentInChildren<PlayerSword>().GetComponent<Collider>();
		sword.enabled = true;		// the swing's curve
		Host.Frame();
		Lost(dmg);
		sword.enabled = false;
		// A second attack press counts only inside the command-input window opened by this event,
		// which moves the attack counter from 1 to 2.
		s.Hero.SendMessage("StartCommandInput");
		HeroSkills.Press("Btn_Atk");
		s.Hero.SendMessage("EndCommandInput");
		Assert.Equal(2, s.Anim.GetInteger("attack"));
		s.Hero.SendMessage("EnableMove");

		// The slam is expected to land within the 0.2 seconds that follow, for 1.5 times the
		// hero's damage.
		HeroSkills.Cast(s, "Btn_GU", "guard", "GroundSlam", 1);
		Assert.True(s.Hero.transform.Find("guardReady").gameObject.activeSelf);
		Host.RunSeconds(0.2f);
		Lost(dmg * 1.5f);
		HeroSkills.Cast(s, "Btn_HS", "hurricane", "Whirlwind");
		Host.RunSeconds(0.4f);
		// The whirlwind's expected loss is three hits of 1.5 times damage, all within 0.4 seconds.
		Lost(dmg * 1.5f * 3);

		VCButtonBase rush = StageScene.Button("Btn_SR");
		rush.Press();
		Assert.Equal("rush", s.Anim.triggerLog.Last());
		// Block is checked as 110 while rushing and as 10 after the shield blow, so the rush lends
		// 100 block only for its own length.
		Assert.Equal(110, s.Hero.block);
		Host.RunSeconds(0.3f);
		// The rush carries the hero past the near imp while hitting it.
		Assert.True(s.Hero.transform.position.z > near.transform.position.z);
		Lost(dmg * 1.5f);
		rush.Release();
		Assert.Equal("release", s.Anim.triggerLog.Last());
		s.Hero.SendMessage("ShieldBlow");
		// The shield blow is expected to deal three times damage.
		Lost(dmg * 3);
		Assert.Equal(10, s.Hero.block);

		HeroSkills.Cast(s, "Btn_EB", "cross", "GrandCross");
		Host.Frame();
		Lost(dmg * 1.5f);
		s.Hero.focus = 70;		// fury's critical rate is 30 + focus: every stomp is critical
		s.gm.MaxFury();
		s.gm.TriggerActivation();
		Assert.Equal("berserk", s.Anim.triggerLog.Last());
		s.Hero.SendMessage("PowerStomp");
		Assert.True(s.Hero.furyActivated);
		Assert.Equal(100, s.Hero.critical);
		// The stomp's expected loss is 0.6 of damage times two, and critical is already forced to
		// 100.
		Lost(dmg * 0.6f * 2);

		// The far imp was moved 20 away in Stage, so a full bar shows no skill reached it.
		Assert.Equal(1, far.hpPercent());
		// One use of each skill gives one exp, and skill D's exp is also written into the main
		// save data.
		Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { s.Hero.skillA.exp, s.Hero.skillB.exp, s.Hero.skillC.exp, s.Hero.skillD.exp });
		Assert.Equal(1, GameDataManager.instance.mainData.skillD_exp);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AShieldRushUnlockedInTheStageEndsOnReleaseAndAHeldOneStopsAtAWallAndEndsAfterASecond() {
		// At level 9, with skills C and D at 0, the rush button starts hidden. InstaLevelUp must
		// unlock it in the running stage.
		var s = HeroSkills.Stage("alaster", a => { a.level = 9; a.skillC_lv = a.skillD_lv = 0; });
		VCButtonBase rush = StageScene.Button("Btn_SR");
		Assert.False(rush.gameObject.activeSelf);
		s.Hero.InstaLevelUp();
		rush.Press();
		Host.RunSeconds(0.2f);
		rush.Release();
		Assert.Equal("release", s.Anim.triggerLog.Last());
		Transform hero = s.Hero.transform;
		Vector3 stop = hero.position;
		Host.RunSeconds(0.3f);
		// Once released, the rush leaves the hero where it was.
		Assert.Equal(stop, hero.position);
		Assert.False(rush.GetComponent<SkillButton>().IsReady());

		// Without refreshing the cooldown, the second press would be refused.
		s.Hero.GetComponent<AlasterControl>().RefreshCooldown();
		rush.Press();
		GameObject wall = new GameObject("wall");
		wall.layer = 15;
		wall.AddComponent<BoxCollider>();
		wall.transform.position = hero.position + hero.forward * 4;
		stop = hero.position;
		// The stun must not interrupt the rush: the trigger log still ends with rush after 0.8
		// seconds.
		s.Health.Stun(1);		// a rushing Alaster cannot be stunned
		Host.RunSeconds(0.8f);
		Assert.Equal("rush", s.Anim.triggerLog.Last());
		// The wall stands 4 ahead, yet the hero ends only about 1.5 from where it started, so it
		// halts short of the wall.
		Assert.InRange(Vector3.Distance(stop, hero.position), 1.4f, 1.6f);
		// The held rush is still going at 0.8 seconds and has been released by 0.9.
		Host.RunSeconds(0.1f);
		Assert.Equal("release", s.Anim.triggerLog.Last());
		Assert.Empty(Host.Errors);
	}

	[Theory]
	[InlineData(1, 1)]
	[InlineData(3, 3)]
	[InlineData(6, 7)]
	public void GroundSlamChainsTwoSlamsFromSkillLevelThreeAndTwoRowsOfThreeFromSix(int level, int slams) {
		// The number of slams rises by chaining: level 1 gives one slam; level 3 adds two for
		// three; level 6 adds two rows of three for seven.
		var s = HeroSkills.Stage("alaster", a => a.skillA_lv = level);
		HeroSkills.Cast(s, "Btn_GU", "guard", "GroundSlam", 1);
		// One second gives the chained slams time to spawn before they are counted.
		Host.RunSeconds(1);
		Assert.Equal(slams, Object.FindObjectsOfType<AlasterGroundSlam>().Length);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RollAndSkillsAreRefusedWhileStunnedOrRushingAndARollOnCooldownPopsItsTime() {
		var s = HeroSkills.Stage("alaster");
		// While stunned, neither the roll nor a skill press may set any trigger.
		s.Health.Stun(1);
		HeroSkills.Press("Btn_Roll");
		HeroSkills.Press("Btn_GU");
		Assert.Empty(s.Anim.triggerLog);
		Host.RunSeconds(1);
		HeroSkills.Press("Btn_Roll");
		Assert.Equal("roll", s.Anim.triggerLog.Last());
		// An immediate second roll is refused, and a floating text starting with Cooldown appears.
		HeroSkills.Press("Btn_Roll");
		Assert.StartsWith("Cooldown ", s.Pops().Last());

		s.Hero.GetComponent<AlasterControl>().RefreshCooldown();
		StageScene.Button("Btn_SR").Press();
		HeroSkills.Press("Btn_Roll");
		HeroSkills.Press("Btn_HS");
		// The roll and hurricane pressed while rushing add nothing after rush.
		Assert.Equal(new[] { "roll", "rush" }, s.Anim.triggerLog);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LastStandLightsTheSwordTrailInsteadOfTheSlashEffectsUntilTheHeroIsHealed() {
		var s = HeroSkills.Stage("alaster", a => a.passiveD = 1);
		XftWeapon.XWeaponTrail trail = s.Hero.GetComponentInChildren<XftWeapon.XWeaponTrail>();
		float dmg = s.Hero.damage;
		// The hp label reads current/max. Dealing current minus 10 leaves the hero at 10 hp, low
		// enough for the passive.
		s.Health.DebuffDamage(int.Parse(s.Text("hp/value").Split('/')[0]) - 10);
		Assert.True(trail.active);
		// The passive raises damage by 10%, shows a powerup icon in the buffs table, and replaces
		// the slash effect with the lit trail.
		Assert.Equal(dmg * 1.1f, s.Hero.damage, 3);
		Assert.Equal("powerup", s.Find("buffs/table").GetComponentInChildren<UISprite>().spriteName);
		s.Hero.SendMessage("Slash1");
		Assert.Null(GameObject.Find("slashFx(Clone)"));
		s.Health.Heal(100);
		// Half a second lets the trail turn off after healing; damage and the buff icon return as
		// well.
		Host.RunSeconds(0.5f);
		Assert.False(trail.active);
		Assert.Equal(dmg, s.Hero.damage, 3);
		Assert.Empty(s.Find("buffs/table").GetComponentsInChildren<UISprite>());
		Assert.Empty(Host.Errors);
	}
}

// The heroes' skill prefabs as their prefabs hold them (for StageScene.heroHook), and a stage to try them in.
public static partial class HeroSkills {
	// The hero at level 20 with all four skills (the save edited further by edit), after its first two seconds in a
	// stage of two sturdy imps that no blow pushes back: one 3 in front of it, the other moved 20 away; no critical hits.
	public static StageScene Stage(string hero, Action<PlayerAttributes> edit = null) {
		// The managers must exist before the hero's data is loaded and saved.
		TitleScene.BuildManagers();
		PlayerAttributes a = hero == "edna" ? GameDataManager.instance.LoadEdnaData() : GameDataManager.instance.LoadAlasterData();
		a.level = 20;
		// The edit runs after these defaults, so it can override them; a test that sets level 9
		// replaces the level 20 here.
		a.skillB_lv = a.skillC_lv = a.skillD_lv = 1;
		edit?.Invoke(a);
		// Saved so that the stage loads the edited values.
		a.SaveAll();
		GameObject imp = StageScene.Enemy();
		imp.GetComponent<EnemyStatus>().antiKnockback = true;
		var s = new StageScene { hero = hero, enemy = imp, stats = StageScene.Stats(1, 10, 2000, 0, 20, 10), heroHook = hero == "edna" ? Edna : Alaster }.Load();
		Host.RunSeconds(2);
		// The second enemy is moved only after the two seconds of settling, to (20, 0, 0).
		StageScene.Enemies()[1].transform.position = new Vector3(20, 0, 0);
		s.Hero.critical = 0;
		return s;
	}

	public static void Press(string button) {
		// Press and release happen in the same frame, so a skill that acts while held sees only
		// the press.
		StageScene.Button(button).Press();
		StageScene.Button(button).Release();
	}

	// a skill button pressed, the trigger it sets checked, then the animation event its clip sends
	public static void Cast(StageScene s, string button, string trigger, string evt, object arg = null) {
		Press(button);
		Assert.Equal(trigger, s.Anim.triggerLog.Last());
		// Invoked by SendMessage as the clip's event would be; arg is forwarded, null for events
		// without one.
		s.Hero.SendMessage(evt, arg);
	}

	static GameObject Fx(string name, params Type[] types) {
		GameObject go = Host.Prefab(name);
		foreach (Type t in types)
			go.AddComponent(t);
		return go;
	}

	static T Trigger<T>(GameObject go, float radius) where T : Component {
		// The trigger sphere is added before the component, so the collider already exists when
		// the component is added.
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.isTrigger = true;
		c.radius = radius;
		return go.AddComponent<T>();
	}

	public static void Alaster(GameObject hero) {
		AlasterControl a = hero.GetComponent<AlasterControl>();
		a.slashFx = Fx("slashFx");
		a.thrustFx = Fx("thrustFx");
		a.guardReady = Nodes.Child(hero, "guardReady", false);
		GameObject sword = Nodes.Child(hero, "sword");
		sword.transform.localPosition = new Vector3(0, 1, 1);
		// The sword's trigger starts disabled, and a test enables it to stand in for the swing.
		Trigger<PlayerSword>(sword, 0.6f).GetComponent<Collider>().enabled = false;
		a.groundSlam = Fx("groundSlam", typeof(AlasterGroundSlam));
		a.groundSlam.GetComponent<AlasterGroundSlam>().layerMask = 1 << 9 | 1 << 10;
		a.hurricaneSlash = Fx("hurricane", typeof(AlasterHurricane));
		a.shieldRush = Fx("shieldRush", typeof(AudioSource));
		// The rush's reach is a 1.5 trigger around its effect.
		Trigger<AlasterShieldRush>(a.shieldRush, 1.5f);
		a.shieldBlow = Fx("shieldBlow", typeof(AlasterShieldBlow));
		a.earthBreak = Fx("earthBreak");
		// Earth Break gets four arms, each 3 out along one axis, each with a trigger of radius 2.
		foreach (Vector3 d in new[] { Vector3.forward, -Vector3.forward, Vector3.right, -Vector3.right }) {
			GameObject arm = Nodes.Child(a.earthBreak, "arm" + d);
			arm.transform.localPosition = d * 3;
			arm.AddComponent<AudioSource>();
			Trigger<AlasterEarthBreak>(arm, 2);
		}
	}

	static GameObject Bolt(string name, float radius, bool flameStrike) {
		// A bolt is flagged as a basic attack exactly when it is not a flame strike.
		EdnaProjectile p = Trigger<EdnaProjectile>(Fx(name), 0.6f);
		p.travelSpeed = 20;
		p.explosionRadius = radius;
		p.burnDuration = 3;
		p.burnDamage = 0.2f;
		p.flameStrike = flameStrike;
		p.isBasicAttack = !flameStrike;
		p.layerMask = 1 << 9 | 1 << 10;
		return p.gameObject;
	}

	// Edna's hands and bolts sit above her collider (no layer matrix here to keep them apart); skill tiers 0..2 by charges
	public static void Edna(GameObject hero) {
		EdnaControl e = hero.GetComponent<EdnaControl>();
		// Both hands start inactive. mid also serves as the pyro wave's start point.
		e.left = Nodes.Child(hero, "left", false).transform;
		e.right = Nodes.Child(hero, "right", false).transform;
		e.mid = e.pyroWaveStart = Nodes.Child(hero, "mid").transform;
		e.left.localPosition = new Vector3(-0.5f, 1.5f, 1);
		e.right.localPosition = new Vector3(0.5f, 1.5f, 1);
		e.mid.localPosition = new Vector3(0, 1.5f, 1);
		e.normalAtk = Bolt("bolt", 1, false);
		e.finalAtk = Bolt("finalBolt", 2, false);
		e.flameStrike = new GameObject[3];
		e.pyroWave = new GameObject[3];
		e.flamePillar = new GameObject[3];
		e.burningField = new GameObject[3];
		// Each of the three tiers grows with i: the flame strike's blast radius is 2, 3, 4, and
		// the pillar's maxHit is 1, 3, 5.
		for (int i = 0; i < 3; i++) {
			e.flameStrike[i] = Bolt("flameStrike" + i, 2 + i, true);
			e.pyroWave[i] = Fx("pyroWave" + i, typeof(AnimationEventListener));
			GameObject wave = Nodes.Child(e.pyroWave[i], "collider");
			// The wave's trigger sits 5 ahead with radius 3.5, so it reaches from about 1.5 to 8.5
			// ahead.
			wave.transform.localPosition = new Vector3(0, 0, 5);
			Trigger<EdnaPyroWave>(wave, 3.5f);
			EdnaFlamePillar pillar = Fx("flamePillar" + i).AddComponent<EdnaFlamePillar>();
			pillar.maxHit = 2 * i + 1;
			pillar.radius = 3;
			pillar.burnDuration = 3;
			pillar.burnDamage = 0.3f;
			pillar.layermask = 1 << 9 | 1 << 10;
			e.flamePillar[i] = pillar.gameObject;
			e.burningField[i] = Fx("burningField" + i, typeof(EdnaBurningField));
		}
		e.pyroStorm = Fx("pyroStorm", typeof(EdnaPyroStorm));
		e.pyroStorm.GetComponent<EdnaPyroStorm>().layerMask = 1 << 9 | 1 << 10;
		e.targetCircle = Fx("targetCircle");
	}
}
