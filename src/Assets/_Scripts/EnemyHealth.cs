/*
 * Tracks one enemy's health, shield, forced guard, super armor and soul-curse stacks, and turns
 * hits into reactions, threshold events and the death sequence. TakeDamage scales a hit by crit,
 * the enemy's defence and the curse, applies knockback, then hands it to Damage, which
 * DebuffDamage also uses. Damage drains the shield first, updates the bar and fires the half and
 * quarter events once each. Die runs once, grants the rewards, reports the kill to the summoner,
 * the room or GameManager, and destroys the object two seconds later. Until SetHP is called, hp is
 * zero, so the first hit kills.
 */
using UnityEngine;

public class EnemyHealth : MonoBehaviour {
	[HideInInspector] public DebuffScript debuff;		// the burn on this enemy, set by DebuffScript
	[HideInInspector] public HpBarFollow hpBar;		// set by HpBarFollow.SetTarget
	[HideInInspector] public bool canUseGuard;		// forced guard: hits are blocked

	float maxHp;
	float hp;
	float shield;
	bool superArmor;
	bool dead;
	bool halfBreached;
	bool quarterBreached;

	EnemyStatus status;
	EnemyAI ai;
	EnemyAI owner;		// the boss that summoned this unit

	// soul curse
	SoulCurse curse;
	int curseLv;
	float curseTime;
	float curseDmg;

	void Awake () {
		status = GetComponent<EnemyStatus>();
		ai = GetComponent<EnemyAI>();
	}

	/// <summary>
	/// All stacks expire together; each ApplyCurse restarts the timer.
	/// </summary>
	void Update () {
		if (curseLv > 0) {
			curseTime -= Time.deltaTime;
			if (curseTime <= 0) RemoveCurse();
		}
	}

	public void SetHP (float amount) {
		maxHp = amount;
		hp = amount;

		// a boss uses the static bar of the stage, full again for each boss
		GameManager manager = GameManager.instance;
		// The stage's single boss bar is re-aimed at this boss and filled again, so a later boss
		// reuses it.
		if (status.boss && manager.bossHpBar) {
			manager.bossHpBar.SetActive(true);
			HpBarFollow bar = manager.bossHpBar.GetComponentInChildren<HpBarFollow>();
			if (bar) {
				bar.SetTarget(transform);
				bar.UpdateHpBar(1);
			}
			if (manager.bossNameLabel) manager.bossNameLabel.text = status.m_name;
		}
	}

	public float hpPercent () {
		// With maxHp still zero the enemy reads as full, avoiding a division by zero.
		return maxHp > 0 ? hp / maxHp : 1;
	}

	public void TakeDamage (Transform source, float dmg, bool crit, float knockback, bool showFx, out bool death) {
		// An enemy already dead reports death as true again and takes nothing.
		death = dead;
		if (dead) return;

		PlayerStatus hero = GameManager.instance.activeChr;
		if (hero) hero.HittingEnemy();

		// Forced guard shows a 0 and plays the hit reaction, but no damage, shield or threshold
		// check happens.
		if (canUseGuard) {
			HpBarManager.instance.PopDamage(transform, 0, false);
			ai.Hit();
			return;
		}

		if (crit) dmg *= 2;
		// defence works as the hero's: percent reduction = defence / level point of the attacker
		if (hero) dmg -= dmg * Mathf.Clamp01(status.defense / GameUtility.GetLevelPoint(hero.level) / 100);
		// Applied after defence: 3 stacks at 10 each add 30 percent, turning 75 into 97.5.
		dmg += dmg * curseLv * curseDmg / 100;

		status.GetHit();
		// Super armor skips only the reaction and knockback; the damage still lands.
		if (!superArmor) {
			ai.Hit();
			if (knockback > 0 && !status.antiKnockback) {
				// Pushed straight away from the source, or from the hero when there is none, with
				// y zeroed so the enemy stays on the ground.
				Transform from = source ? source : hero.transform;
				Vector3 dir = transform.position - from.position;
				dir.y = 0;
				transform.position += dir.normalized * knockback;
			}
		}

		Damage(dmg, crit);
		death = dead;
	}

	public void DebuffDamage (float amount, out bool death) {
		death = dead;
		if (dead || canUseGuard) return;

		Damage(amount, false);
		death = dead;
	}

	void Damage (float dmg, bool crit) {
		// Shield 40 against 100 damage leaves 60 damage and a zero shield, which calls ShieldBreak
		// once.
		if (shield > 0) {
			float absorbed = Mathf.Min(shield, dmg);
			shield -= absorbed;
			dmg -= absorbed;
			if (shield <= 0) ai.ShieldBreak();
		}

		hp -= dmg;
		HpBarManager.instance.PopDamage(transform, dmg, crit);
		if (hpBar) hpBar.UpdateHpBar(hpPercent());

		// A killing hit returns before the threshold checks, so those events never fire on death.
		if (hp <= 0) {
			Die();
			return;
		}

		float pct = hpPercent();
		// The else means a hit going from above half to below a quarter fires only the half
		// events; the quarter event waits for the next hit.
		if (!halfBreached && pct <= 0.5f) {
			halfBreached = true;
			ai.BerserkThresholdBreached();
			ai.FiftyThresholdBreached();
			ai.UltHalfThresholdBreached();
			BossSummon summon = GetComponent<BossSummon>();
			if (summon) summon.BerserkStart();
		}
		else if (!quarterBreached && pct <= 0.25f) {
			quarterBreached = true;
			ai.UltQuarterThresholdBreached();
		}
	}

	public void Heal (float pct) {
		if (dead) return;
		// pct is a percent of max: Heal(20) at maxHp 500 adds 100, capped at max. The threshold
		// flags stay set, so healing never lets them fire again.
		hp = Mathf.Min(maxHp, hp + maxHp * pct / 100);
		if (hpBar) hpBar.UpdateHpBar(hpPercent());
	}

	public void SuperArmor (bool state) {
		superArmor = state;
	}

	public void ForceGuard () {
		canUseGuard = true;
	}

	public void EndForcedGuard () {
		canUseGuard = false;
		shield = 0;
	}

	// absorbs the given percent of max hp; EnemyAI.ShieldBreak when it is gone
	public void ActivateShield (float amount) {
		// Replaces any shield left rather than adding to it: 30 at maxHp 1000 gives 300.
		shield = maxHp * amount / 100;
	}

	public void ApplyCurse (float duration, float dmgPerStack) {
		if (dead || duration <= 0) return;
		if (!curse) curse = HpBarManager.instance.CreateCurse(transform);
		// Stacks stop at the number of indicators; the timer and the damage per stack always come
		// from the latest call.
		if (curseLv < curse.curseIndicator.Length) curseLv++;
		curseTime = duration;
		curseDmg = dmgPerStack;
		curse.DrawCurse(transform, curseLv);
	}

	void RemoveCurse () {
		curseLv = 0;
		if (curse) Destroy(curse.gameObject);
	}

	public void SummonUnit (EnemyAI summoner) {
		owner = summoner;
	}

	public void Die () {
		// The flag makes a second call, from another hit or a debuff, do nothing.
		if (dead) return;
		dead = true;
		hp = 0;
		gameObject.tag = "Dead";
		ai.Dead();

		GameManager manager = GameManager.instance;
		RoomManager room = RoomManager.instance;
		if (manager.activeChr) manager.activeChr.GainExp(status.exp);
		ItemDropManager.instance.GoldDrop(transform, status.gold);
		ItemDropManager.instance.LootDrop(transform);
		manager.Kill(transform);
		if (status.boss) manager.BossKill();

		// summoned units are not part of a wave
		if (owner) owner.OneMinionKilled();
		else if (status.boss && room.isBossRush) room.WaveCleared();
		else if (status.clearOnDie) manager.StageClear();
		else room.EnemyKill();

		// The boss bar is the stage's shared object, so it is only hidden; enemy bars are
		// destroyed.
		if (hpBar) {
			if (hpBar.boss) hpBar.gameObject.SetActive(false);
			else hpBar.DestroyHpBar();
		}
		if (status._radar) status._radar.Remove();
		RemoveCurse();

		// The dead flag keeps the body from taking damage or dying again during these two seconds.
		Destroy(gameObject, 2f);
	}
}
