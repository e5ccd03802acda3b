/*
 * Drives Edna in a built stage with two enemies and reads the near one's health after each attack.
 * Lost compares health with the last reading and moves the reading on, so each check measures only
 * the damage since the previous one. The tests cover her bolts, each skill's damage, burns and
 * pull, how charges pick the flame strike tier and cooldown, life and mana steal, and fury against
 * silence.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 27: Edna's combat (EdnaControl, EdnaProjectile, EdnaPyroWave, EdnaFlamePillar, EdnaBurningField, EdnaPyroStorm) with
// her charge buttons (SkillButtonEdna): the charges a skill is cast with pick its tier.
public class EdnaTests : GameTest {
	[Fact]
	public void EdnasBoltsAndSkillsHitTheEnemiesInTheirReachAndLeaveBurns() {
		var s = HeroSkills.Stage("edna");
		EnemyHealth near = StageScene.Enemies()[0], far = StageScene.Enemies()[1];
		// hp tracks the near enemy's health on a base of 2000; skill damage is 1.5 times the
		// hero's damage.
		float dmg = s.Hero.damage, skill = dmg * 1.5f, hp = 2000;
		void Lost(float min, float max = 2000) {		// no max once a burn ticks too
			// hpPercent is scaled back to the 2000 base, e.g. 0.9 gives 1800, and the loss is read
			// against the stored hp.
			float now = near.hpPercent() * 2000;
			Assert.InRange(hp - now, min, max);
			hp = now;
		}
		HeroSkills.Press("Btn_Atk");
		Assert.Equal(1, s.Anim.GetInteger("attack"));
		// Animation events are sent by name here to step the attack by hand.
		s.Hero.SendMessage("LeftFlameLit");
		Assert.True(s.Hero.transform.Find("left").gameObject.activeSelf);
		s.Hero.SendMessage("LeftAttack");
		Assert.False(s.Hero.transform.Find("left").gameObject.activeSelf);
		Host.RunSeconds(0.2f);
		Lost(dmg * 0.95f, dmg * 1.05f);
		s.Hero.SendMessage("MidAttack");
		Host.RunSeconds(0.2f);
		// The mid bolt must hit for 1.25 to 1.35 times dmg, and neither bolt leaves a burn.
		Lost(dmg * 1.25f, dmg * 1.35f);
		Assert.Null(near.debuff);

		HeroSkills.Cast(s, "Btn_FS", "flamestrike", "FlameStrike");
		Assert.Equal("0", s.Text("ednaControl/Btn_FS/charge/level"));
		Host.RunSeconds(0.2f);
		Lost(skill * 1.2f * 0.95f, skill * 1.2f * 1.05f);		// three charges: the third tier, +20%
		Assert.NotNull(near.debuff);
		Assert.Equal(Color.red, near.transform.Find("body").GetComponent<Renderer>().material.color);

		HeroSkills.Cast(s, "Btn_PW", "pyrowave", "PyroWave");
		// Burn is sent to the wave's clone by hand; the clone's name carries the tier number.
		GameObject.Find("pyroWave2(Clone)").SendMessage("Burn");
		Host.RunSeconds(0.3f);
		Lost(skill * 0.95f);
		Assert.Equal(5, near.transform.position.z, 1);		// pulled to 2 from the wave's collider at 6

		VCButtonBase pillar = StageScene.Button("Btn_FP");
		VCAnalogJoystickBase dpad = VCAnalogJoystickBase.GetInstance("DPad");
		pillar.Press();
		Assert.True(s.Anim.GetBool("flamepillar"));
		// The joystick pushes the target circle forward for 0.1 seconds.
		dpad.SetAxes(0, 1);
		Host.RunSeconds(0.1f);
		dpad.SetAxes(0, 0);
		Assert.Equal(2.4f, GameObject.Find("targetCircle(Clone)").transform.position.z, 3);		// 20 a second; Edna stays
		Assert.Equal(Vector3.zero, s.Hero.transform.position);
		s.Hero.SendMessage("FlamePillarCamera");
		pillar.Release();
		Assert.False(s.Anim.GetBool("flamepillar"));
		// Releasing ends the hold and fires fptrigger; the FlamePillar event then casts, and the
		// circle is gone a second later.
		Assert.Equal("fptrigger", s.Anim.triggerLog.Last());
		s.Hero.SendMessage("FlamePillar");
		Host.RunSeconds(1);
		Assert.Null(GameObject.Find("targetCircle(Clone)"));
		// The pillar must deal at least 5 times the skill damage, less 5%.
		Lost(skill * 5 * 0.95f);

		HeroSkills.Cast(s, "Btn_BF", "burningfield", "BurningField");
		Host.RunSeconds(3);
		Lost(skill * 6 * 0.95f);
		// Full fury lets TriggerActivation start pyrostorm, and the PyroStorm event turns fury on.
		s.gm.MaxFury();
		s.gm.TriggerActivation();
		Assert.Equal("pyrostorm", s.Anim.triggerLog.Last());
		s.Hero.SendMessage("PyroStorm");
		Assert.True(s.Hero.furyActivated);
		Host.RunSeconds(1.5f);
		// Within 1.5 seconds the storm must deal at least 8 hits of 0.4 dmg, less 5%; the next two
		// seconds add at least 0.4 dmg more.
		Lost(dmg * 0.4f * 8 * 0.95f);
		Assert.NotNull(near.debuff);		// the storm's last blast burns again an enemy still burning
		Host.RunSeconds(2);
		Lost(dmg * 0.4f * 0.5f * 2);
		Assert.True(Host.RunUntil(() => near.debuff == null, 1));
		Assert.Equal(Color.white, near.transform.Find("body").GetComponent<Renderer>().material.color);

		// The far enemy is still at full health after every attack above, and each of the four
		// skills gained one exp.
		Assert.Equal(1, far.hpPercent());
		Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { s.Hero.skillA.exp, s.Hero.skillB.exp, s.Hero.skillC.exp, s.Hero.skillD.exp });
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheChargesPickTheFlameStrikesTierAndAButtonWithNoneLeftPopsItsCooldown() {
		var s = HeroSkills.Stage("edna");
		HeroSkills.Cast(s, "Btn_FS", "flamestrike", "FlameStrike");
		// Three starting charges give flameStrike2; with none left, the button pops its cooldown
		// text and adds no trigger.
		Assert.NotNull(GameObject.Find("flameStrike2(Clone)"));
		HeroSkills.Press("Btn_FS");
		Assert.StartsWith("Cooldown ", s.Pops().Last());
		Assert.Single(s.Anim.triggerLog);
		// Waits up to 3 seconds for one charge to return; casting with it gives flameStrike0.
		Assert.True(Host.RunUntil(() => s.Text("ednaControl/Btn_FS/charge/level") == "1", 3));
		HeroSkills.Cast(s, "Btn_FS", "flamestrike", "FlameStrike");
		Assert.NotNull(GameObject.Find("flameStrike0(Clone)"));
		Assert.Equal("0", s.Text("ednaControl/Btn_FS/charge/level"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AOneChargeFlamePillarsSingleBlastBurnsEveryEnemyInReachEvenWithAChestThere() {
		var s = HeroSkills.Stage("edna");
		VCButtonBase pillar = StageScene.Button("Btn_FP");
		HeroSkills.Press("Btn_FP");
		s.Hero.SendMessage("FlamePillar");
		// After RefreshCooldown, one charge is ready a second later.
		s.Hero.GetComponent<EdnaControl>().RefreshCooldown();
		Host.RunSeconds(1);
		Assert.Equal("1", s.Text("ednaControl/Btn_FP/charge/level"));

		GameObject chest = new GameObject("chest");
		chest.tag = "Chest";
		chest.layer = 10;
		chest.AddComponent<BoxCollider>();
		chest.AddComponent<TreasureChest>();
		// The chest and the imp sit together at z -8, the chest on layer 10, where the pillar
		// aimed backward lands.
		chest.transform.position = new Vector3(0, 0, -8);
		EnemyHealth imp = Object.Instantiate(s.enemy, new Vector3(1, 0, -8), Quaternion.identity).GetComponent<EnemyHealth>();
		pillar.Press();
		VCAnalogJoystickBase.GetInstance("DPad").SetAxes(0, -1);
		Host.RunSeconds(1 / 3f);
		pillar.Release();
		s.Hero.SendMessage("FlamePillar");
		// The single blast takes 1 to 3% of the imp's health and burns it, even with the chest in
		// the same reach.
		Assert.InRange(imp.hpPercent(), 0.97f, 0.99f);
		Assert.NotNull(imp.debuff);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EdnasBasicBoltsStealLifeAndManaButHerFlameStrikeDoesNot() {
		// Regeneration is off, so hp and mp change only through the hit, the skill's cost and the
		// steal.
		var s = HeroSkills.Stage("edna", a => a.hpRegen = a.mpRegen = 0);
		s.Hero.lifesteal = s.Hero.manasteal = 100;
		s.Health.DebuffDamage(100);
		HeroSkills.Cast(s, "Btn_FS", "flamestrike", "FlameStrike");
		Host.RunSeconds(0.2f);
		// 100 damage leaves 200 of 300; flame strike costs 10 mana and steals neither.
		Assert.Equal("200/300", s.Text("hp/value"));
		Assert.Equal("90/100", s.Text("mp/value"));
		s.Hero.SendMessage("MidAttack");
		Host.RunSeconds(0.2f);
		Assert.InRange(int.Parse(s.Text("hp/value").Split('/')[0]), 209, 212);		// 3 or 4% of each
		Assert.InRange(int.Parse(s.Text("mp/value").Split('/')[0]), 93, 94);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void InFuryEdnaShrugsOffSilence() {
		var s = HeroSkills.Stage("edna");
		s.gm.MaxFury();
		s.gm.TriggerActivation();
		s.Hero.SendMessage("PyroStorm");
		GameObject silence = Host.Prefab("silence");
		silence.AddComponent<PlayerDebuff>().type = DebuffType.silence;
		// Silence is put on the hero during fury, yet the next press still triggers flamestrike.
		Object.Instantiate(silence).GetComponent<PlayerDebuff>().InflictDebuff(s.Hero.transform, 0, 3);
		HeroSkills.Press("Btn_FS");
		Assert.Equal("flamestrike", s.Anim.triggerLog.Last());
		Assert.Empty(Host.Errors);
	}
}
