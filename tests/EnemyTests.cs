/*
 * Checks an enemy's damage, death and loot path on a loaded stage, reading results from the damage
 * HUD digits, the HP bar, the enemy's material, hero data in GameDataManager and pops. The first
 * test traces one foe's HP through a normal hit, a critical hit and a hit under super armour, with
 * knockback and the one-time HP threshold. The second kills a foe with ruby and item drops forced
 * to 100% and checks that the rewards come once and are picked up. The third opens a chest with
 * the fury stomp under double loot.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Foes;

// Job 30: enemies take damage, die and drop loot (EnemyHealth, EnemyStatus, HpBarManager, HpBarFollow, DamageHUD,
// ItemDropManager, DropItem, TreasureChest).
public class EnemyTests : GameTest {
	static GameDataManager Gdm => GameDataManager.instance;

	/// <summary>
	/// Concatenates the sprite names of the newest damage HUD's digits, so the shown number can be
	/// compared as a string; string.Concat skips null names.
	/// </summary>
	static string Digits(StageScene s) => string.Concat(s.ui.Find("bars").GetComponentsInChildren<DamageHUD>().Last().digit.Select(d => d.sprite2D?.name));

	[Fact]
	public void AHitLowersHpByDefencePopsItFlashesTheBodyMovesTheHpBarKnocksBackUnlessSuperArmouredAndTheThresholdFiresOnce() {
		// Stats of 1000 HP and 23 defence, as echoed by the assertion below, with 20 exp and 10
		// gold.
		var s = Stage(Make("bomber"), 1, 1000, 23);
		Host.RunSeconds(1.3f);
		EnemyHealth e = Foe();
		EnemyStatus st = e.GetComponent<EnemyStatus>();
		Assert.Equal(new[] { 1000f, 23, 20, 10 }, new[] { st.hp, st.defense, st.exp, st.gold });
		float delay = st.attackDelay;
		HpBarFollow bar = s.ui.Find("bars").GetComponentInChildren<HpBarFollow>();
		Assert.Equal(Color.clear, bar.GetComponent<UI2DSprite>().color);

		s.HitAll(100);
		// A 100 hit shows 90 and leaves 910 of 1000 HP, hence 0.91.
		Assert.Equal("90", Digits(s));
		Assert.Equal(0.91f, e.hpPercent(), 4);
		Renderer body = e.transform.Find("body").GetComponent<Renderer>();
		Assert.Same(s.gm.hitMat, body.material);
		Assert.Equal(Color.white, bar.GetComponent<UI2DSprite>().color);
		// The hit material reverts to the enemy's own after 0.6 seconds, and the bar fades to
		// clear three seconds later.
		Host.RunSeconds(0.6f);
		Assert.Same(st.thisMat, body.material);
		Assert.Equal(0.91f, bar.hpBar.value, 4);
		Host.RunSeconds(3);
		Assert.Equal(Color.clear, bar.GetComponent<UI2DSprite>().color);

		e.TakeDamage(s.Hero.transform, 250, true, 1, false, out bool dead);
		// A critical 250 shows 450, taking HP to 460; the foe is knocked back to z = 4 and its
		// attack delay is halved.
		Assert.Equal("450", Digits(s));
		Assert.Equal(4, e.transform.position.z, 3);
		Assert.Equal(delay / 2, st.attackDelay);
		// StartLock turns on super armour, so the next hit must neither move the foe nor halve the
		// delay a second time.
		e.SendMessage("StartLock");
		e.TakeDamage(s.Hero.transform, 100, false, 1, false, out dead);
		// 460 - 90 = 370 of 1000, hence 0.37.
		Assert.Equal(0.37f, e.hpPercent(), 4);
		Assert.Equal(4, e.transform.position.z, 3);
		Assert.Equal(delay / 2, st.attackDelay);
		Assert.False(dead);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ADeathGivesExpCountsTheKillAndDropsGoldRubyAndItemsThatTheHeroPicksUpOnce() {
		var s = Stage(Make("basic"));
		ItemDropManager.instance.rubyChance = 100;
		ItemDropManager.instance.loot = new[] { new ItemDropManager.Loot { id = "ironbar", category = ItemCategory.material, chance = 100, amount = 2 } };
		Host.RunSeconds(1.3f);
		EnemyHealth e = Foe();
		s.HitAll(1000);
		Assert.True(e.CompareTag("Dead"));
		Assert.Equal(20, Gdm.mainData.exp);
		Host.Frame();
		Assert.Empty(s.ui.Find("radar").GetComponentsInChildren<RadarIcon>().Where(i => i.name.StartsWith("enemy")));
		Assert.Null(s.ui.Find("bars").GetComponentInChildren<HpBarFollow>());
		// Three drops: gold, a ruby and the iron bars.
		Assert.Equal(3, Object.FindObjectsOfType<DropItem>().Length);

		// Hitting and killing the dead foe again must give no extra exp and no extra drops.
		e.TakeDamage(s.Hero.transform, 1000, false, 0, false, out bool dead);
		e.Die();
		Assert.True(dead);
		Assert.Equal(20, Gdm.mainData.exp);
		Assert.Equal(3, Object.FindObjectsOfType<DropItem>().Length);
		Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<DropItem>().Length == 0, 3));
		// 8 to 12 brackets the stage's gold stat of 10 with a fifth either way.
		Assert.InRange(Gdm.gold, 8, 12);
		Assert.Equal(1, Gdm.ruby);
		Assert.Equal(2, InventoryManager.instance.materialDatabase.GetItem("ironbar").amount);
		Assert.Equal(new[] { "+" + Gdm.gold + " Gold", "+1 Ruby", "Iron Bar x2" }.OrderBy(p => p), s.Pops().OrderBy(p => p));
		Assert.True(e == null);
		// The kill counter updates later than the drops, so the test waits up to ten seconds for
		// it.
		Assert.True(Host.RunUntil(() => Gdm.stat_demonSlain == 1, 10));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AChestOpensOnceToTheFuryStompAndItsDoubledGoldGoesToTheWallet() {
		// Set before Stage loads.
		PlayerPrefs.SetInt("double_loot", 1);
		var s = Stage(Make("basic"));
		GameObject chest = new GameObject("chest") { tag = "Chest", layer = 10 };
		chest.transform.position = new Vector3(3, 0, 0);
		chest.AddComponent<BoxCollider>();
		Animator lid = chest.AddComponent<Animator>();
		chest.AddComponent<TreasureChest>().goldModifier = 2;
		s.gm.MaxFury();
		// Maxing fury and activating it puts the hero in berserk, which the power stomp needs.
		s.gm.TriggerActivation();
		Assert.Contains("berserk", s.Anim.triggerLog);
		s.Hero.SendMessage("PowerStomp");
		Assert.Equal(new[] { "open" }, lid.triggerLog);
		Assert.False(chest.GetComponent<Collider>().enabled);
		// A second Open must not add a drop, so exactly one DropItem remains.
		chest.GetComponent<TreasureChest>().Open();
		Assert.Single(Object.FindObjectsOfType<DropItem>());
		Host.RunSeconds(2.5f);
		// The range is 40 with a fifth either way.
		Assert.InRange(Gdm.gold, 32, 48);
		Assert.Equal("+" + Gdm.gold + " Gold", s.Pops().Single());
		Assert.Empty(Host.Errors);
	}
}
