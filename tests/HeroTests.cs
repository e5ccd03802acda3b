/*
 * Drives the hero inside a stage through the StageScene builder: a test edits the hero's save with
 * Save when it needs to, loads the stage, and then moves simulated time on with Host.Frame,
 * RunSeconds and RunUntil. It reads the results from HUD labels and sliders, the animator's
 * trigger log, pop-up texts and GameDataManager.mainData. Wherever a test edits the save, Save
 * runs before Load. Press gives a virtual button a full tap. Every test ends by requiring
 * Host.Errors to be empty, so any logged error fails it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 25: the hero in a stage (PlayerStatus, PlayerHealth, ActivePlayer, SkillButton(Edna), PlayerCombatStatusBar, HudManager, PlayerDebuff).
public class HeroTests : GameTest {
	/// <summary>
	/// Read on each use rather than kept in a field, so it is null until the managers are built and
	/// then follows whatever instance is current.
	/// </summary>
	static GameDataManager Gdm => GameDataManager.instance;

	// the hero's save as the menu leaves it
	static void Save(System.Action<PlayerAttributes> edit) {
		// Builds the managers only when none exist, so a second Save in one test edits the same
		// GameDataManager.
		if (Gdm == null)
			TitleScene.BuildManagers();
		PlayerAttributes a = Gdm.LoadAlasterData();
		edit(a);
		// Writes the edited attributes back, so the edits are in the save before the stage is
		// built.
		a.SaveAll();
	}

	/// <summary>
	/// A press followed at once by a release, which leaves the button up; LouisaSoulTests' Tap does
	/// the reverse and leaves it held.
	/// </summary>
	static void Press(string button) {
		VCButtonBase b = StageScene.Button(button);
		b.Press();
		b.Release();
	}

	/// <summary>
	/// Takes the current HP from the "current/max" label, e.g. "260/300" gives 260.
	/// </summary>
	static int Hp(StageScene s) => int.Parse(s.Text("hp/value").Split('/')[0]);

	[Fact]
	public void TheHerosStatsComeFromTheSaveTheGearThePassivesAndTheCostumes() {
		Save(a => {
			a.level = 3;
			a.exp = 150;
			a.passiveA = 1;
			a.weapon = InventoryManager.instance.equipDatabase.GetItem("a01swordc").GetJsonData();
		});
		PlayerPrefs.SetInt("costume_alaster_1", 1);
		var s = new StageScene().Load();
		Assert.Equal("3", s.Text("level"));
		// Exp 150 at level 3 fills half the bar.
		Assert.Equal(0.5f, s.Find("exp").GetComponent<UISlider>().value);
		Assert.Equal("700/700", s.Text("hp/value"));
		Assert.Equal("350/350", s.Text("mp/value"));
		// The expected damage is 20 + 10 + 20 + 20 × 10 / 100 = 52.
		Assert.Equal(20 + 10 + 20 + 20 * 10 / 100f, s.Hero.damage);
		Assert.Equal(15, s.Hero.block);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void KillsGiveExpThatLevelsTheHeroUpAndUnlocksSavageRendAtFive() {
		// Level 4 with 390 exp and one enemy per wave, so the kills below carry the hero over to
		// level 5.
		Save(a => { a.level = 4; a.exp = 390; });
		var s = new StageScene { perWave = 1 }.Load();
		Host.Frame();
		Assert.False(s.Find("alasterControl/Btn_HS").activeSelf);
		Host.RunSeconds(2);
		s.HitAll(1000);
		Assert.Equal("5", s.Text("level"));
		// After the level-up the bar holds 10 of 500 exp; the last argument compares to four
		// decimals.
		Assert.Equal(10 / 500f, s.Find("exp").GetComponent<UISlider>().value, 4);
		Assert.Equal("320/320", s.Text("hp/value"));
		Assert.True(s.Find("furyReady").activeSelf);
		Assert.Equal(5, Gdm.mainData.level);
		// Reaching level 5 sets skillB_lv to 1 and shows Btn_HS, which was hidden at level 4.
		Assert.Equal(1, Gdm.mainData.skillB_lv);
		Assert.True(s.Find("alasterControl/Btn_HS").activeSelf);
		Press("Btn_HS");
		Assert.Contains("hurricane", s.Anim.triggerLog);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LevelUpsUnlockShieldRushAtTenThePassivesAtFifteenAndEarthBreakAtTwenty() {
		Save(a => a.level = 9);
		var s = new StageScene().Load();
		Host.Frame();
		// InstaLevelUp raises one level per call: 9 → 10 here, and the loop's ten more calls reach
		// 20.
		s.Hero.InstaLevelUp();
		Assert.True(s.Find("alasterControl/Btn_SR").activeSelf);
		Assert.False(s.Find("alasterControl/Btn_EB").activeSelf);
		for (int i = 10; i < 20; i++)
			s.Hero.InstaLevelUp();
		Assert.Equal("20", s.Text("level"));
		Assert.True(s.Find("alasterControl/Btn_EB").activeSelf);
		// By level 20 all four passives are at 1.
		Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { Gdm.mainData.passiveA, Gdm.mainData.passiveB, Gdm.mainData.passiveC, Gdm.mainData.passiveD });
		Assert.Equal(1, Gdm.mainData.skillD_lv);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ASkillSpendsMpStaysOnCooldownForItsTimeAndIsRefusedWithTooLittleMp() {
		// heroHook runs on the hero before the stage starts; raising tier1's cost to 60 makes one
		// Btn_GU press take MP from 100 to 40.
		var s = new StageScene { heroHook = h => h.GetComponent<SkillDatabase>().tier1.mpUsage = 60 }.Load();
		Host.Frame();
		Press("Btn_GU");
		Assert.Equal("40/100", s.Text("mp/value"));
		// RunUntil reports whether the condition came true in time; the first regen tick lifts MP
		// by one, to 41.
		Assert.True(Host.RunUntil(() => s.Text("mp/value") != "40/100"));
		Assert.Equal("41/100", s.Text("mp/value"));

		Press("Btn_GU");
		// Assert.Single with a value checks that "guard" occurs exactly once, so the second press
		// during the cooldown fired no trigger.
		Assert.Single(s.Anim.triggerLog, "guard");
		Assert.StartsWith("Cooldown ", s.Pops().Last());
		// While time remains, the cooldown overlay is only part-filled, between 0.3 and 0.95.
		Assert.InRange(s.Find("alasterControl/Btn_GU/cooldown").GetComponent<UISprite>().fillAmount, 0.3f, 0.95f);
		Host.RunSeconds(2);
		// Two seconds later the cooldown no longer blocks the press, but MP is still under the 60
		// the skill costs, so the refusal names the MP missing.
		Press("Btn_GU");
		Assert.Single(s.Anim.triggerLog, "guard");
		Assert.StartsWith("Need 1", s.Pops().Last());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FuryChargesFromHitsAndDamageTakenIsFiredLastsAndEnds() {
		var s = new StageScene { stats = StageScene.Stats(1, 10, 1000, 0, 20, 10) }.Load();
		UISlider fury = s.Find("fury").GetComponent<UISlider>();
		// Block 0 lets every enemy attack land.
		s.Hero.block = 0;
		Host.RunSeconds(3);
		s.HitAll(1);
		// One hit brings fury to 0.026; the enemy attack on the next line adds 0.015 (to 0.041),
		// and a second hit adds another 0.026 (to 0.067).
		Assert.Equal(0.026f, fury.value, 4);
		StageScene.Enemies()[0].SendMessage("Attack");
		Assert.Equal(0.041f, fury.value, 4);
		Host.RunSeconds(3);
		s.HitAll(1);
		Assert.Equal(0.067f, fury.value, 4);

		// MaxFury fills the bar, so activation is tested without charging it.
		s.gm.MaxFury();
		Assert.True(s.Find("furyReady").activeSelf);
		s.gm.TriggerActivation();
		Assert.Contains("berserk", s.Anim.triggerLog);
		// PowerStomp turns fury on: critical goes from 10 to 40, moveSpeed from 5 to 7, and each
		// enemy loses between 1% and 5% of its HP.
		s.Hero.SendMessage("PowerStomp");
		Assert.True(s.Hero.furyActivated);
		Assert.Equal(40, s.Hero.critical);
		Assert.Equal(7, s.Hero.moveSpeed);
		Assert.All(StageScene.Enemies(), e => Assert.InRange(e.hpPercent(), 0.95f, 0.99f));
		Host.RunSeconds(15);
		// At 15 s fury still holds with Time.timeScale at 1.2; RunUntil then allows up to 5 s more
		// for it to end.
		Assert.Equal(1.2f, Time.timeScale);
		Assert.True(s.Hero.furyActivated);
		Assert.True(Host.RunUntil(() => !s.Hero.furyActivated, 5));
		// Once fury ends the stats are back at 10 and 5, the glow is hidden and no FollowObject is
		// left.
		Assert.Equal(10, s.Hero.critical);
		Assert.Equal(5, s.Hero.moveSpeed);
		Assert.False(s.Find("furyGlow").activeSelf);
		Assert.Empty(Object.FindObjectsOfType<FollowObject>());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DefenceBlockAndInvulnerabilityReduceTheDamageTaken() {
		// Defence 23 and no regen, so the HP lost to one attack can be read exactly.
		Save(a => { a.defense = 23; a.hpRegen = 0; });
		var s = new StageScene { stats = StageScene.Stats(1, 100, 1000, 0, 20, 10) }.Load();
		s.Hero.block = 0;
		Host.RunSeconds(3);
		EnemyHealth enemy = StageScene.Enemies()[0];
		enemy.SendMessage("Attack");
		int hp = Hp(s);
		// One attack takes between 85 and 94 of the 300 HP.
		Assert.InRange(300 - hp, 85, 94);
		// Block 100 turns the next attack into a block, seen on PlayerHealth.block; block goes
		// back to 0 before InvulnerableState, so only invulnerability can stop the third attack.
		s.Hero.block = 100;
		enemy.SendMessage("Attack");
		Assert.True(s.Health.block);
		s.Hero.block = 0;
		s.Hero.SendMessage("InvulnerableState");
		enemy.SendMessage("Attack");
		Assert.Equal(hp, Hp(s));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BurnFreezeAndSilenceActOnTheHeroAndEnd() {
		Save(a => a.hpRegen = 0);
		var s = new StageScene().Load();
		Host.Frame();
		// Each prefab gets its PlayerDebuff before Instantiate, so the copy carries the type; all
		// three are inflicted with the same arguments, 100 and 3.
		foreach (DebuffType t in new[] { DebuffType.burn, DebuffType.freeze, DebuffType.silence }) {
			GameObject prefab = Host.Prefab(t.ToString());
			prefab.AddComponent<PlayerDebuff>().type = t;
			Object.Instantiate(prefab, Vector3.zero, Quaternion.identity).GetComponent<PlayerDebuff>().InflictDebuff(s.Hero.transform, 100, 3);
		}
		// Freeze lowers moveSpeed from 5 to 4, and silence shows its icon in the buff table and
		// refuses Btn_GU with a "Silenced" pop.
		Assert.Equal(4, s.Hero.moveSpeed);
		Assert.Equal("silence", s.Find("buffs/table").GetComponentInChildren<UISprite>().spriteName);
		Press("Btn_GU");
		Assert.Equal("Silenced", s.Pops().Last());
		Host.RunSeconds(2.1f);
		// At 2.1 s the burn has taken 40 HP; one more second after the debuffs are gone still
		// leaves 260, so the burn stopped with them.
		Assert.Equal("260/300", s.Text("hp/value"));
		Host.RunSeconds(1);
		Assert.Empty(Object.FindObjectsOfType<PlayerDebuff>());
		Assert.Equal(5, s.Hero.moveSpeed);
		Assert.Empty(s.Find("buffs/table").GetComponentsInChildren<UISprite>());
		Host.RunSeconds(1);
		Assert.Equal("260/300", s.Text("hp/value"));
		Press("Btn_GU");
		// With silence gone, the guard fires again.
		Assert.Contains("guard", s.Anim.triggerLog);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnHpPotionHealsTheHero() {
		Save(a => a.hpRegen = 0);
		// Slot A holds three "medred" before the stage loads.
		Gdm.consume.ChangeItem(ConsumeSlot.A, InventoryManager.instance.consumeDatabase.GetItem("medred"), 3);
		var s = new StageScene { stats = StageScene.Stats(1, 200, 1000, 0, 20, 10) }.Load();
		s.Hero.block = 0;
		Host.RunSeconds(3);
		StageScene.Enemies()[0].SendMessage("Attack");
		int hp = Hp(s);
		// OnPress(true) goes to the slot button; the potion heals 90, and both the label and the
		// saved "consumable" string drop from 3 to 2.
		s.Find("GUI mid/Control GUI/BtnConsumeA").SendMessage("OnPress", true);
		Assert.Equal(hp + 90, Hp(s));
		Assert.Equal("2", s.Text("GUI mid/Control GUI/BtnConsumeA/Label"));
		Assert.Contains("\"amountA\":2", PlayerPrefs.GetString("consumable"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ABurnHurtsAnEnemyEachSecondAndItsLifeOrbsHealTheHero() {
		Save(a => a.hpRegen = 0);
		var s = new StageScene { stats = StageScene.Stats(1, 100, 1000, 0, 20, 10) }.Load();
		s.Hero.block = 0;
		Host.RunSeconds(3);
		EnemyHealth enemy = StageScene.Enemies()[0];
		enemy.SendMessage("Attack");
		int hp = Hp(s);
		// Sets the conversion to 0.5 before the burn.
		s.gm.SetEnergyLeechConversion(0.5f);
		// The burn turns the enemy's body red; two seconds later the enemy has lost 2% of 1000 HP
		// (20), the debuff is cleared and the body is white again.
		DebuffManager.instance.InflictDebuff(enemy.transform, Debuff.burn, 2, 10);
		Material body = enemy.transform.Find("body").GetComponent<Renderer>().material;
		Assert.Equal(Color.red, body.color);
		Host.RunSeconds(2);
		Assert.Equal(0.98f, enemy.hpPercent(), 4);
		Assert.Null(enemy.debuff);
		Assert.Equal(Color.white, body.color);
		Host.RunSeconds(3);
		// Three more seconds pass; the 10 HP healed equals the 20 HP the burn took times the 0.5
		// set above.
		Assert.Equal(hp + 10, Hp(s));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EdnasSkillButtonRegainsAChargeEachCooldownUpToThree() {
		// Edna's stage, whose Btn_FS carries SkillButtonEdna and starts at three charges.
		var s = new StageScene { hero = "edna" }.Load();
		Host.Frame();
		SkillButtonEdna fs = StageScene.Button("Btn_FS").GetComponent<SkillButtonEdna>();
		Assert.Equal("3", s.Text("ednaControl/Btn_FS/charge/level"));
		// Use leaves the button not ready with its collider off; 2.6 s later one charge is back
		// and the collider is on, and 5 s more bring it to the cap of three, about one charge each
		// 2.5 s.
		fs.Use();
		Assert.False(fs.IsReady());
		Assert.False(fs.GetComponent<Collider>().enabled);
		Host.RunSeconds(2.6f);
		Assert.Equal("1", s.Text("ednaControl/Btn_FS/charge/level"));
		Assert.True(fs.GetComponent<Collider>().enabled);
		Host.RunSeconds(5);
		Assert.Equal("3", s.Text("ednaControl/Btn_FS/charge/level"));
		Assert.Empty(Host.Errors);
	}
}
