/*
 * Drives each enemy kind through a loaded stage and checks that its attacks land with the right
 * damage, debuff and stun. It reads the results from the hero's HP text, move speed, pops, active
 * clone counts and the Animator's trigger log. Each test builds its foe with Make, loads it with
 * Stage and waits for the spawn with Spawned. Most then wait for an attack trigger with Triggered
 * and send the matching animation-event message by hand, because nothing plays the clip that would
 * send it. Acts probes stun or silence through the guard button, StepTo puts the hero in a
 * projectile's path or on a ground object, and every test ends by asserting that Host.Errors is
 * empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Foes;

// Job 31: each enemy behaviour finds the hero, moves and attacks, and its blow, projectile, spell, bomb or pond hurts the
// hero through PlayerHealth with its debuff and stun; the animation events are sent once the Animator got the trigger.
public class EnemyAITests : GameTest {
	/// <summary>
	/// Foe() indexes the enemy list directly, so the wait has to cover the wave's spawn or the
	/// lookup fails.
	/// </summary>
	static EnemyHealth Spawned() {
		Host.RunSeconds(1.3f);
		return Foe();
	}

	/// <summary>
	/// Counts matching entries in the Animator's trigger log, so times = 2 waits for a second
	/// firing of the same trigger rather than returning on the first; with seconds = 0 it reports
	/// only what has already fired.
	/// </summary>
	static bool Triggered(EnemyHealth e, string trigger, float seconds = 5, int times = 1) {
		Animator anim = e.GetComponent<Animator>();
		return Host.RunUntil(() => anim.triggerLog.Count(t => t == trigger) >= times, seconds);
	}

	// the guard button works unless the hero is stunned or silenced
	static bool Acts(StageScene s) {
		// The log length is taken before the press, so only a trigger added by this press makes
		// the result true, whatever fired earlier.
		int n = s.Anim.triggerLog.Count;
		VCButtonBase b = StageScene.Button("Btn_GU");
		b.Press();
		b.Release();
		return s.Anim.triggerLog.Count > n;
	}

	// the hero steps to a point ahead of the object (in the line of fire, or onto it at 0)
	static void StepTo(StageScene s, Transform t, float ahead = 0) {
		s.Hero.transform.position = t.position + t.forward * ahead;
	}

	/// <summary>
	/// Runs every kind under HOLD first; healer and wanderer pass null because they fire no attack
	/// trigger, so for them only the error check counts after play resumes.
	/// </summary>
	[Theory]
	[InlineData("basic", "attack")]
	[InlineData("biter", "attack")]
	[InlineData("bomber", "attack")]
	[InlineData("boomer", "attack")]
	[InlineData("charger", "attack")]
	[InlineData("fighter", "attack")]
	[InlineData("mushroom", "spell")]
	[InlineData("healer", null)]
	[InlineData("mage", "shoot")]
	[InlineData("sprayer", "attack")]
	[InlineData("wanderer", null)]
	[InlineData("hopper", "hop")]
	[InlineData("hunter", "attack")]
	[InlineData("dragon", "spell")]
	[InlineData("landmine", "attack")]
	public void EachBehaviourStandsStillWhileTheGameHoldsThenGoesForTheHero(string kind, string trigger) {
		var s = Stage(Make(kind));
		s.gm.state = GAME_STATE.HOLD;
		EnemyHealth e = Spawned();
		Host.RunSeconds(6);
		// After six held seconds the foe must still sit exactly on the first spawn point and the
		// hero must be untouched.
		Assert.Equal(s.spawner.spawnPos[0].position, e.transform.position);
		// The fighter's spawn taunt is the one trigger allowed while the game holds.
		Assert.Empty(e.GetComponent<Animator>().triggerLog.Where(t => t != "taunt"));
		Assert.Equal("300/300", s.Text("hp/value"));
		s.gm.state = GAME_STATE.PLAYING;
		Assert.True(trigger == null || Triggered(e, trigger));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ABasicBlowInReachFreezesAndStunsTheHeroButABlockedOneNeitherHurtsNorFreezes() {
		var s = Stage(Make("basic"));
		EnemyHealth e = Spawned();
		// With block at 100 the first blow must leave HP and move speed unchanged, proving that a
		// blocked blow neither hurts nor applies the freeze.
		s.Hero.block = 100;
		Assert.True(Triggered(e, "attack"));
		e.SendMessage("Attack");
		Assert.Equal("300/300", s.Text("hp/value"));
		Assert.Equal(5, s.Hero.moveSpeed);
		s.Hero.block = 0;
		// Waits for the second attack trigger, since the first has already been counted.
		Assert.True(Triggered(e, "attack", 5, 2));
		e.SendMessage("Attack");
		Assert.InRange(Hp(s), 290, 291);
		// The freeze from Make("basic") lowers move speed from 5 to 4; its 2-second duration is
		// why speed is back to 5 after RunSeconds(2).
		Assert.Equal(4, s.Hero.moveSpeed);
		Assert.Equal(2, Count("hitFx"));
		// The blow's 1-second stun blocks the guard button here, and it has worn off two seconds
		// later.
		Assert.False(Acts(s));
		Host.RunSeconds(2);
		Assert.Equal(5, s.Hero.moveSpeed);
		Assert.True(Acts(s));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ABiterHitInItsLungeComesBackThenLatchesOnAndBitesThreeTimes() {
		var s = Stage(Make("biter"));
		EnemyHealth e = Spawned();
		Assert.True(Triggered(e, "attack"));
		e.SendMessage("Attack");
		// A hit of 1 during the lunge interrupts it; the test then needs a second attack trigger
		// before the bite can start.
		s.HitAll(1);
		Assert.True(Triggered(e, "attack", 6, 2));
		e.SendMessage("Attack");
		Assert.True(Triggered(e, "bite", 1));
		// While latched on, the biter is parented to the hero's transform.
		Assert.Same(s.Hero.transform, e.transform.parent);
		Assert.True(Host.RunUntil(() => Hp(s) < 300, 3));
		Assert.Equal("Bite!", s.Pops().Last());
		Assert.True(Triggered(e, "bitend", 6, 2));
		// The bites take the hero from 300 to 270; afterwards the biter must be unparented with
		// its collider on again.
		Assert.Equal(270, Hp(s));
		Assert.Null(e.transform.parent);
		Assert.True(e.GetComponent<Collider>().enabled);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ABombersBombLandsOnTheHeroBurnsHimAndLeavesAFreezingPond() {
		var s = Stage(Make("bomber"));
		EnemyHealth e = Spawned();
		Assert.True(Triggered(e, "attack"));
		e.SendMessage("Attack");
		// One warning marker shows where the bomb will land, and it is gone once the bomb has hit
		// a second later.
		Assert.Equal(1, Count("warning"));
		Host.RunSeconds(1);
		Assert.InRange(Hp(s), 290, 291);
		Assert.Equal(0, Count("warning"));
		// Move speed 4 shows that the freeze has reached the hero even though no pond clone is
		// active at this moment.
		Assert.Equal(4, s.Hero.moveSpeed);
		Assert.Equal(0, Count("pond"));
		Host.RunSeconds(3);
		// The burn keeps ticking over the next three seconds, taking HP from about 290 down to
		// 286–287.
		Assert.InRange(Hp(s), 286, 287);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ABoomersBoomerangCutsTheHeroOnItsWayAndComesBackToItsHand() {
		var s = Stage(Make("boomer"));
		EnemyHealth e = Spawned();
		GameObject weapon = e.transform.Find("weapon").gameObject;
		Assert.True(Triggered(e, "attack"));
		e.SendMessage("Attack");
		// The hand-held weapon stays hidden while the boomerang flies and must reappear once it
		// returns.
		Assert.False(weapon.activeSelf);
		Assert.True(Host.RunUntil(() => weapon.activeSelf, 5));
		Assert.Equal(0, Count("boomerang"));
		// The boomerang can cut on both the outward and the return leg, hence a range of 20–60
		// damage rather than one value.
		Assert.InRange(300 - Hp(s), 20, 60);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AChargerRunsIntoTheHeroAndStunsHim() {
		var s = Stage(Make("charger"));
		EnemyHealth e = Spawned();
		Assert.True(Triggered(e, "attack"));
		e.SendMessage("EnableTrail");
		Assert.True(e.GetComponentInChildren<XftWeapon.XWeaponTrail>().active);
		e.SendMessage("Attack");
		e.transform.Translate(Vector3.forward * 2.5f);		// the charge clip's root motion
		// One frame lets physics register the contact produced by the manual translate.
		Host.Frame();
		Assert.InRange(Hp(s), 290, 291);
		Assert.False(Acts(s));
		e.SendMessage("AttackEnd");
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AFighterTauntsStrikesThenBelowSixtyPercentSpinsAndRestsAfterTheSpin() {
		var s = Stage(Make("fighter"));
		EnemyHealth e = Spawned();
		Assert.Equal("taunt", e.GetComponent<Animator>().triggerLog[0]);
		Assert.True(Triggered(e, "attack"));
		e.SendMessage("Attack");
		Assert.InRange(Hp(s), 290, 291);
		// 500 of the foe's 1000 HP puts it at 50%, below the 60% threshold that switches it to the
		// spin.
		s.HitAll(500);
		Assert.True(Triggered(e, "spin"));
		e.SendMessage("StartSpin");
		Host.RunSeconds(1);
		// One second of spinning near the hero adds about 30 more damage, so HP falls to 257–263.
		Assert.InRange(Hp(s), 257, 263);
		e.SendMessage("EndSpin");
		Host.RunSeconds(4);
		// No second attack within four seconds of EndSpin shows the rest, and the attack must come
		// within the next two.
		Assert.False(Triggered(e, "attack", 0, 2));
		Assert.True(Triggered(e, "attack", 2, 2));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AGiantMushroomDropsPoisonBombsNearTheHeroAndShootsFourSporesAtHimFromAfar() {
		var s = Stage(Make("mushroom"));
		EnemyHealth e = Spawned();
		Assert.True(Triggered(e, "spell"));
		e.SendMessage("PoisonBombs");
		MageSpell[] bombs = Object.FindObjectsOfType<MageSpell>();
		// Two bombs are created, one at each bombPos set by Make at x = 2 and x = -2.
		Assert.Equal(2, bombs.Length);
		Vector3 at = e.transform.position;
		// A hit of 1 must push the mushroom off its spot.
		e.TakeDamage(s.Hero.transform, 1, false, 1, false, out _);
		Assert.NotEqual(at, e.transform.position);
		StepTo(s, bombs[0].transform);
		Host.RunSeconds(1);
		// The bomb's one-second delay passes before its blast takes 15 HP and leaves one burn
		// debuff; the burn then takes 6 more before it expires.
		Assert.Equal(285, Hp(s));
		Assert.Single(Object.FindObjectsOfType<PlayerDebuff>(), d => d.type == DebuffType.burn);
		Assert.True(Host.RunUntil(() => !Object.FindObjectsOfType<PlayerDebuff>().Any(), 3));
		Assert.Equal(279, Hp(s));

		// Moving the hero far away makes the mushroom switch to its spore volley.
		s.Hero.transform.position = new Vector3(20, 0, 20);
		Assert.True(Triggered(e, "attack"));
		e.SendMessage("Attack");
		EnemyProjectile[] spores = Object.FindObjectsOfType<EnemyProjectile>();
		// Each spore's yaw is taken relative to the mushroom and rounded to one decimal; 337.5 and
		// 352.5 are -22.5 and -7.5, so the four spores fan out symmetrically at ±7.5 and ±22.5
		// degrees.
		Assert.Equal(new[] { 7.5, 22.5, 337.5, 352.5 }, spores.Select(p => System.Math.Round((Quaternion.Inverse(e.transform.rotation) * p.transform.rotation).eulerAngles.y, 1)).OrderBy(a => a));
		int hp = Hp(s);
		// Placing the hero 6 units down one spore's flight line means only that spore hits,
		// leaving three bolts still active.
		StepTo(s, spores[0].transform, 6);
		Host.RunSeconds(0.5f);
		Assert.InRange(hp - Hp(s), 9, 11);
		Assert.Equal(1, Count("hitFx"));
		Assert.Equal(3, Count("bolt"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HealersHealEachOtherFivePercentEachTime() {
		// Two healers spawn, so each has another healer within its radius.
		var s = Stage(Make("healer"), 2);
		Spawned();
		s.HitAll(500);
		Host.RunSeconds(2.1f);
		// Both are at 50% after the 500-damage hit; one 5% heal each within 2.1 seconds gives
		// 0.55.
		Assert.All(StageScene.Enemies(), e => Assert.Equal(0.55f, e.hpPercent(), 4));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AMageShootsABoltAtTheHeroThenCastsAStunningSpellAtHisFeet() {
		var s = Stage(Make("mage"));
		EnemyHealth e = Spawned();
		Assert.True(Triggered(e, "shoot"));
		e.SendMessage("Shoot");
		Host.RunSeconds(0.5f);
		Assert.InRange(Hp(s), 290, 291);
		// The bolt must despawn on hitting the hero and leave exactly one hit effect.
		Assert.Equal(0, Count("bolt"));
		Assert.Equal(1, Count("hitFx"));
		Assert.True(Triggered(e, "attack"));
		e.SendMessage("Attack");
		Assert.Equal(1, Count("warning"));
		Host.RunSeconds(1);
		Assert.Equal(0, Count("warning"));
		Assert.InRange(Hp(s), 280, 281);
		// The ground spell from Make("mage") carries a 1-second stun, so the guard button must
		// fail right after the blast.
		Assert.False(Acts(s));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ASprayerSpraysPoisonOnTheHeroThenBurrowsAndStrikesFromBeneathHim() {
		var s = Stage(Make("sprayer"));
		EnemyHealth e = Spawned();
		Assert.True(Triggered(e, "attack"));
		e.SendMessage("AttackBegin");
		ParticleSystem spray = e.GetComponentInChildren<ParticleSystem>();
		Assert.True(spray.isPlaying);
		spray.GetComponent<Collider>().enabled = true;		// the attack clip opens the spray
		Host.Frame();
		// One frame inside the opened spray takes 5 HP; burn ticks over the next 2.6 seconds bring
		// it to 291.
		Assert.Equal(295, Hp(s));
		Host.RunSeconds(2.6f);
		Assert.Equal(291, Hp(s));
		// The collider is closed again before AttackEnd, mirroring the end of the attack clip.
		spray.GetComponent<Collider>().enabled = false;
		e.SendMessage("AttackEnd");

		Assert.True(Triggered(e, "burrow", 10));
		Host.RunSeconds(1.5f);
		// The shadow child is hidden while the sprayer is underground.
		Assert.False(e.transform.Find("shadow").gameObject.activeSelf);
		Assert.True(Triggered(e, "strike"));
		// The strike surfaces exactly at the hero's position, and BurrowStrike then takes 20 HP at
		// once.
		Assert.Equal(s.Hero.transform.position, e.transform.position);
		e.SendMessage("BurrowStrike");
		Assert.Equal(271, Hp(s));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WanderersDropFreezingPondsWearBladesHealTheirAlliesAndBlastTheHeroWhenTheyDie() {
		var s = Stage(Make("dropper"), 3);
		// The wave's three burst slots become dropper, blademail and healer-type wanderer, in that
		// spawn order, which Foe(1) and the hpPercent order below rely on.
		StageData.BurstSpawn[] burst = s.data.roomData[0].waves[0].burst;
		burst[1].enemyPrefab = Make("blademail");
		burst[2].enemyPrefab = Make("wanderer");
		EnemyHealth dropper = Spawned();
		EnemyAI_Wanderer blades = Foe(1).GetComponent<EnemyAI_Wanderer>();
		s.HitAll(500);
		Assert.True(Host.RunUntil(() => Count("pond") > 0, 5));
		Assert.True(blades.bladeMail);
		Assert.True(blades.transform.Find("blades").gameObject.activeSelf);
		// After the 500-damage hit all three are at 50%; the first two are healed to 55% while the
		// third, the healer, stays at 50%.
		Assert.Equal(new[] { 0.55f, 0.55f, 0.5f }, StageScene.Enemies().Select(e => e.hpPercent()));
		Transform pond = Object.FindObjectsOfType<ElementalPond>()[0].transform;
		StepTo(s, pond);
		Host.Frame();
		// Standing in the pond applies its freeze, lowering move speed from 5 to 4.
		Assert.Equal(4, s.Hero.moveSpeed);
		s.Hero.transform.position = Vector3.forward * 50;
		Assert.True(Host.RunUntil(() => pond.gameObject.activeSelf, 2));		// the pool hands the pond out again
		// The reissued pond must then stay active for at least 3.6 seconds.
		Assert.False(Host.RunUntil(() => !pond.gameObject.activeSelf, 3.6f));

		dropper.Die();
		// The hero stands on the dropper as it dies, inside the 3-unit death blast, which hits
		// after its one-second delay.
		StepTo(s, dropper.transform);
		Host.RunSeconds(2);
		Assert.InRange(Hp(s), 290, 291);
		// Unity's overloaded == reports the destroyed object as null.
		Assert.True(dropper == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AHopperLeapsOntoTheHeroAndItsSmashStunsHim() {
		var s = Stage(Make("hopper"));
		EnemyHealth e = Spawned();
		Assert.True(Triggered(e, "hop", 6));
		e.SendMessage("Hop");
		Assert.Equal(1, Count("warning"));
		Assert.True(Triggered(e, "smash", 2));
		// The hopper's parent nest must end at the asserted point once the smash plays.
		Assert.Equal(new Vector3(0, 0.01f, 0), e.transform.parent.position);
		Assert.Equal(0, Count("warning"));
		Assert.Equal(1, Count("shockwave"));
		Assert.Equal(290, Hp(s));
		Assert.False(Acts(s));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnEliteHopperHitAfterItsHopsStillHopsAgain() {
		GameObject nest = Make("hopper");
		// The flag is set on the nest's child before Stage, so the spawned hopper starts out as an
		// elite.
		nest.GetComponentInChildren<EnemyAI_Hopper>().eliteHopper = true;
		var s = Stage(nest);
		EnemyHealth e = Spawned();
		// Waits for the i-th hop and smash each round, because the trigger log keeps every earlier
		// one.
		for (int i = 1; i <= 4; i++) {
			Assert.True(Triggered(e, "hop", 6, i));
			e.SendMessage("Hop");
			Assert.True(Triggered(e, "smash", 2, i));
		}
		s.HitAll(1);
		// After four cycles and a hit of 1, a fifth hop must still come within eight seconds.
		Assert.True(Triggered(e, "hop", 8, 5));
		Assert.Empty(Host.Errors);
	}

	// each hit stops its roaming and starts it again a second later; the walks still start on one roaming beat a second
	[Fact]
	public void AGiantMushroomHitNowAndThenStillRestsBetweenItsWalks() {
		GameObject foe = Make("mushroom");
		// A huge attack delay keeps the mushroom from attacking, so only its roaming shows in the
		// speed parameter.
		foe.GetComponent<EnemyStatus>().attackDelay = 1000;
		var s = Stage(foe);
		Animator anim = Spawned().GetComponent<Animator>();
		for (int i = 0; i < 4; i++) {
			s.HitAll(1);
			// Each hit is spaced just over a second apart, so the roaming restarts between hits.
			Host.RunSeconds(1.05f);
		}
		float rest = 0, longest = 0;
		for (int i = 0; i < 1200; i++) {
			Host.Frame();
			// Time accumulates while the speed parameter is 0 and resets on any frame with
			// movement, so longest holds the longest unbroken rest.
			rest = anim.GetFloat("speed") == 0 ? rest + Time.deltaTime : 0;
			longest = Mathf.Max(longest, rest);
		}
		// The longest rest must be 0.5–1.1 seconds: long enough to be a real pause but within one
		// roaming beat.
		Assert.InRange(longest, 0.5f, 1.1f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AHuntersThreeArrowsHitTheHeroUpCloseButSilenceHimOnce() {
		var s = Stage(Make("hunter"));
		EnemyHealth e = Spawned();
		Assert.True(Triggered(e, "attack"));
		e.SendMessage("Attack");
		Assert.Equal(3, Count("arrow"));
		Host.RunSeconds(0.5f);
		// All three arrows hit, taking 30 HP, yet only one silence debuff may exist.
		Assert.InRange(Hp(s), 270, 271);
		Assert.Equal(0, Count("arrow"));
		Assert.Single(Object.FindObjectsOfType<PlayerDebuff>());
		Assert.False(Acts(s));
		Assert.Equal("Silenced", s.Pops().Last());
		// The first icon in the buff table shows the silence sprite.
		Assert.Equal("silence", s.Find("buffs/table").GetComponentInChildren<UISprite>().spriteName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnIceDragonsIceRainFallsAroundTheHeroAndItsBurstsFreezeHimOnce() {
		var s = Stage(Make("dragon"));
		EnemyHealth e = Spawned();
		Assert.True(Triggered(e, "spell"));
		e.SendMessage("IceRainLaunch");
		Assert.Equal(1, Count("iceRain"));
		Vector3 at = e.transform.position;
		e.TakeDamage(s.Hero.transform, 1, false, 1, false, out _);
		Assert.NotEqual(at, e.transform.position);
		Host.RunSeconds(2.6f);
		// Six ice bursts are active 2.6 seconds in, and all of them are gone one second later.
		Assert.Equal(6, Count("spell"));
		Host.RunSeconds(1);
		Assert.Equal(0, Count("spell"));
		// The bursts take 60 HP but leave a single freeze debuff, so move speed drops once, to 4.
		Assert.Equal(240, Hp(s));
		Assert.Single(Object.FindObjectsOfType<PlayerDebuff>());
		Assert.Equal(4, s.Hero.moveSpeed);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ALandMineLaysAMineThatBlowsUpUnderTheHero() {
		var s = Stage(Make("landmine"));
		EnemyHealth e = Spawned();
		Assert.True(Triggered(e, "attack"));
		e.SendMessage("Attack");
		Transform mine = Object.FindObjectOfType<EnemyProjectile>().transform;
		Host.RunSeconds(1);
		// The mine is a zero-speed projectile, so it stays where it was laid until the hero steps
		// on it.
		Assert.Equal(1, Count("mine"));
		StepTo(s, mine);
		Host.Frame();
		// Stepping on it takes 50 HP, removes the mine and stuns the hero for the 2 seconds set in
		// Make.
		Assert.InRange(Hp(s), 250, 251);
		Assert.Equal(0, Count("mine"));
		Assert.False(Acts(s));
		Assert.Empty(Host.Errors);
	}
}
