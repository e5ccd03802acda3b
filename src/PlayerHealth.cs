using UnityEngine;
using System.Collections;

// The hero's HP: damage from enemies, stun, heals, HP/MP regeneration and death.
public class PlayerHealth : MonoBehaviour {

	[HideInInspector]
	public bool invulnerable;		// rolls and Alaster's guard (InvulnerableState animation event)
	[HideInInspector]
	public bool block;				// the last hit was blocked (PlayerStatus.block % chance)
	[HideInInspector]
	public bool guard;				// the last hit came while invulnerable
	// enemies read block and guard right after TakeDamage: no debuff or stun on a blocked or guarded hit

	PlayerStatus status;
	CharacterControl control;
	GameManager manager;
	PlayerCombatStatusBar hpBar;

	float maxHp;
	float currentHp;
	bool dead;
	bool stunRes;
	bool fury;
	bool buffed;
	float buffDmg;
	Coroutine stunned;

	void Awake(){
		status = GetComponent<PlayerStatus>();
		control = GetComponent<CharacterControl>();
	}

	void Start(){
		InvokeRepeating("Regen", 1f, 1f);
	}

	void Update(){
		// NormalState (the controls' animation event) puts the hero back on the player layer: invulnerability ends
		if(invulnerable && gameObject.layer != 11){
			invulnerable = false;
		}
	}

	// PlayerStatus.Start, once the stats are built
	public void SetStatus(){
		manager = GameManager.instance;
		if(manager){
			hpBar = manager.playerHpBar.GetComponent<PlayerCombatStatusBar>();
		}
		// The fraction is dropped: 152.7 gives 152.
		maxHp = Mathf.FloorToInt(status.hp);
		currentHp = maxHp;
		UpdateHpBar();
	}

	/// <summary>
	/// Levelling up refills HP to the new maximum.
	/// </summary>
	public void LevelUp(){
		maxHp = Mathf.FloorToInt(status.hp);
		currentHp = maxHp;
		UpdateHpBar();
	}

	public void TakeDamage(Transform source, float dmg){
		block = false;
		// guard is written before the dead or invulnerable check, so enemies read a fresh value
		// even when the hit is ignored.
		guard = invulnerable;
		if(dead || invulnerable)
			return;

		// An int from 0 to 99, so block 25 is a 25% chance. A blocked hit returns before GetHit,
		// so it gives no hit feedback.
		if(Random.Range(0, 100) < status.block){
			block = true;
			return;
		}

		// defence: "x% damage reduction against enemy Lv" as PlayerStatusWindow shows it
		int enemyLvl = manager ? manager.averageLevel : 1;
		EnemyStatus enemy = source ? source.GetComponent<EnemyStatus>() : null;
		if(enemy){
			enemyLvl = enemy.level;
		}
		if(enemyLvl < 1){
			enemyLvl = 1;
		}
		// dr is a percent kept between 0 and 100. For example, defense 50 over a level point of
		// 200 gives 25%, so 100 damage becomes 75.
		float dr = Mathf.Clamp(status.defense / GameUtility.GetLevelPoint(enemyLvl), 0f, 100f);

		status.GetHit();
		if(manager){
			manager.GetHit();
		}
		LoseHp(dmg - dmg * dr / 100f);
	}

	// damage over time (PlayerDebuff): no defence, block or hit feedback
	public void DebuffDamage(float dmg){
		if(dead)
			return;
		LoseHp(dmg);
	}

	void LoseHp(float dmg){
		currentHp -= dmg;
		if(currentHp <= 0){
			// avoid_death is the % chance to survive a lethal hit with 1 HP.
			if(Random.Range(0, 100) < status.avoid_death){
				currentHp = 1;
			}
			else{
				currentHp = 0;
				Die();
			}
		}
		UpdateHpBar();
	}

	void Die(){
		dead = true;
		// This stops the repeating Regen.
		CancelInvoke();
		if(stunned != null){
			StopCoroutine(stunned);
		}
		control.Die();
		if(manager){
			manager.StageFailed();
		}
	}

	public void Stun(float sec){
		if(dead || invulnerable || stunRes)
			return;
		// Resist is capped at 100%. For example, 2 s with 30 resist gives 1.4 s. At 100 or more
		// the time is 0 and no stun happens.
		float time = sec - sec * Mathf.Min(status.stunResist, 100f) / 100f;
		if(time <= 0)
			return;
		// A new stun replaces the running one instead of stacking, and Stunned(true) is sent
		// again.
		if(stunned != null){
			StopCoroutine(stunned);
		}
		stunned = StartCoroutine(StunSeq(time));
	}

	IEnumerator StunSeq(float time){
		control.Stunned(true);
		yield return new WaitForSeconds(time);
		control.Stunned(false);
		stunned = null;
	}

	public void StunResOn(bool state){
		stunRes = state;
	}

	// animation event of rolls (and Alaster's guard); the controls' NormalState sets layer 8 back
	public void ChangeInvulnerableState(){
		invulnerable = true;
		gameObject.layer = 11;
	}

	public void Heal(float pct){
		HealByAmount(maxHp * pct / 100f);
	}

	public void HealByAmount(float amount){
		if(dead)
			return;
		currentHp += amount;
		if(currentHp > maxHp){
			currentHp = maxHp;
		}
		UpdateHpBar();
	}

	public void LifeOrbHeal(float amount){
		HealByAmount(amount);
	}

	// ends every debuff on the hero
	public void Cleanser(){
		foreach(PlayerDebuff debuff in FindObjectsOfType<PlayerDebuff>()){
			if(debuff.target == transform){
				debuff.EndDebuff();
			}
		}
	}

	// back to a plain state: no debuff, stun or invulnerability
	public void Refresh(){
		Cleanser();
		if(stunned != null){
			StopCoroutine(stunned);
			stunned = null;
			control.Stunned(false);
		}
		invulnerable = false;
		// Putting layer 8 back stops Update from reading the hero as invulnerable.
		if(gameObject.layer == 11){
			gameObject.layer = 8;
		}
	}

	public void SetFury(bool state){
		fury = state;
	}

	// end of Louisa's sprint after a roll
	public void SprintEnd(){
		status.moveSpeed = status.normalSpd;
		if(fury){
			status.moveSpeed += 2;
		}
		GetComponent<Animator>().SetFloat("mspdMod", 1);
	}

	void Regen(){
		// maxHp is 0 until SetStatus, so regeneration waits for the stats.
		if(dead || maxHp <= 0)
			return;
		if(currentHp < maxHp){
			HealByAmount(status.hpRegen);
		}
		status.RegenMp();
	}

	void UpdateHpBar(){
		if(hpBar){
			hpBar.SetMaxVal(Mathf.RoundToInt(maxHp));
			// Rounding up shows 0.3 HP as 1, so a living hero never shows 0.
			hpBar.UpdateVal(Mathf.CeilToInt(currentHp));
		}
		LastStand();
	}

	// Alaster's fourth passive: attack power +HLS_buff_pct% while HP is below HLS_hp_threshold%
	void LastStand(){
		// A dead hero never counts as low, so death removes the buff.
		bool low = !dead && maxHp > 0 && currentHp / maxHp * 100f < status.HLS_hp_threshold;
		if(low && !buffed){
			buffed = true;
			// The exact bonus is stored so that removing it takes back what was added. For
			// example, damage 100 at 20% adds 20 and later subtracts 20.
			buffDmg = status.damage * status.HLS_buff_pct / 100f;
			status.damage += buffDmg;
			control.StartBuff();
		}
		else if(!low && buffed){
			buffed = false;
			status.damage -= buffDmg;
			control.EndBuff();
		}
	}
}
