/*
 * Drives a boss that moves only while charging and otherwise turns toward the player. Each time
 * attackTimer reaches attackDelay while the boss is free, it starts an attack: two shield charges,
 * then a barrage or, once a health threshold raises rageAmount, possibly a rage run of up to five
 * faster charges. ChargeSucceed and ChargeFailed are called from outside; they deal the bash
 * damage and decide what follows. isAttacking blocks new attacks and hit counting until AttackDone
 * clears it. A background loop puts the boss back at a fixed centre point and resets all attack
 * state if it strays more than 50 units.
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;
using System.Collections.Generic;

public class EnemyBoss_BoguChieftain : EnemyAI
{
    public Transform meleeCaster;
    public Transform projectileCaster;
    public Transform projectile;
    public Collider shield;
    public ParticleSystem chargeFx;
    public ParticleSystem bashFx;
    public Transform hitFx;
    public float attackRadius;
    public float meleeRadius;
    public float rotSpeed;

    public AudioClip[] clips;

	[Header("minions")]
    public GameObject[] minions;
    public Transform spawnFx;
    float minionCount;

    /// <summary>
    /// Forward speed while isCharging: moveSpeed normally, 1.35 times that during rage.
    /// </summary>
    float chargingSpeed;

    GameManager manager;
	Transform target;
	float distanceToTarget;
    float attackTimer;

	
	EnemyStatus status;
    EnemyHealth health;
    Animator anim;
	bool canMove;
    bool isAttacking;
    int hitcount;

    AudioSource bashSnd;
    AudioSource audio;

    /// <summary>
    /// Charges since the last barrage or rage choice: 0 and 1 start a charge, 2 picks between
    /// barrage and rage and resets.
    /// </summary>
    int chargeCount;
    bool isCharging;
    bool isRageCharge;
    /// <summary>
    /// Charges in the current rage run; RageMode sets it to 1 and each ContinueCharge adds one, up
    /// to 5.
    /// </summary>
    int rageChargecount;

    /// <summary>
    /// Minion cap compared by ChargeSucceed and HornPlayEnd; at or above it, the attack ends in
    /// AttackDone.
    /// </summary>
    int maxMinion = 4;
    /// <summary>
    /// Rage odds out of 99: 0 at first, 50 after the half threshold, 100 after the quarter
    /// threshold.
    /// </summary>
    int rageAmount;
    bool trackTarget = true; // Should keep looking at player
    Transform center;
    // Use this for initialization
    void Start()
    {
		manager = GameManager.instance;

		status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();
        bashSnd = bashFx.GetComponent<AudioSource>();
        audio = GetComponent<AudioSource>();

        chargingSpeed = status.moveSpeed;
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        // Spawn point 20 serves as the arena centre for CheckPosition.
        center = MonsterSpawner.instance.spawnPos[20];

        StartCoroutine(CheckPosition());
    }

	void Update()
	{
        // On hold nothing updates, including the attack timer and charge movement.
        if (manager.state == GAME_STATE.HOLD)
            return;
		if (target == null)
		{
			target = ActivePlayer.instance.transform;
		}
		UpdateAttack();
		distanceToTarget = Vector3.Distance(transform.position, target.position);
		
		if (trackTarget)
        {
            LookatEnemy();
        }

		// The charge moves along the boss's own forward axis, and tracking stays off so the
		// heading holds until a charge outcome clears isCharging.
		if (isCharging)
		{
			trackTarget = false;
			transform.Translate(new Vector3(0.0f, 0.0f, chargingSpeed * Time.deltaTime));
		}
   }

	/// <summary>
	/// Ticks only while the boss is free: rage and ongoing attacks freeze it, so the delay counts
	/// from when isAttacking is cleared.
	/// </summary>
	void UpdateAttack()
	{
       if (isRageCharge)
            return;

		if(isAttacking)
			return;
		
		attackTimer += Time.deltaTime;
		if(attackTimer >= status.attackDelay)
		{
			attackTimer = 0.0f;
			AttackReady();
		}
	}

	void AttackReady()
	{
		StartCoroutine(AttackSequence());
	}

	IEnumerator AttackSequence()
	{
        if(chargeCount<2)
        {
            audio.PlayOneShot(clips[1]);
            isAttacking = true;
            trackTarget = false;
            anim.SetTrigger("charge");
            yield return new WaitForSeconds(0.8f); // Just wait a bit for consistency
            chargeFx.gameObject.SetActive(true);
            chargeFx.Play();
            isCharging = true;
            shield.enabled = true;
            chargeCount++;
            // Clears outcome triggers left from an earlier charge so they cannot end this charge's
            // animation early.
            anim.ResetTrigger("chargeSucceed");
            anim.ResetTrigger("chargeFailed");
        }
        else
        {
            // The integer range gives 1 to 99: rageAmount 0 never rages, 50 rages on 1–49 (49 of
            // 99 values), 100 always rages.
            int rand = Random.Range(1, 100);
            if (rand<rageAmount)
            {
                StartCoroutine(RageMode());
                chargeCount = 0;
            }
            else
            {
                audio.PlayOneShot(clips[1]);
                isAttacking = true;
                trackTarget = true;
                anim.SetTrigger("barrage");
                health.EndForcedGuard();
                chargeCount = 0;
            }
        }
	}

    /// <summary>
    /// Runs until Dead stops all coroutines, checking the distance from the centre every 3 seconds.
    /// </summary>
    IEnumerator CheckPosition()
    {
        while (true)
        {
            yield return new WaitForSeconds(3.0f);
            float distanceToCenter = Vector3.Distance(transform.position, center.position);
            if (distanceToCenter > 50)
            {
                anim.SetTrigger("idle");
                attackTimer = 0;
                chargeFx.Stop();
                chargeFx.gameObject.SetActive(false);
                isCharging = false;
                shield.enabled = false;
                health.EndForcedGuard();
                isRageCharge = false;
                rageChargecount = 0;
                chargingSpeed = status.moveSpeed;
                anim.SetFloat("spd", 1);
                isAttacking = false;
                trackTarget = true;

                // Flags, effects and speed are reset before the jump back, so the boss resumes as
                // if idle with its timer at zero.
                transform.position = center.position;
            }
        }
    }
    #region Attack
    void LookatEnemy()
    {
        // Uses the full 3D direction, so a height difference tilts the boss; with rotSpeed 5 and
        // 0.02 s per frame, Slerp closes 10% of the remaining angle that frame.
        Vector3 direction = target.position - transform.position;
        Quaternion toRotation = Quaternion.LookRotation(direction);
        Vector3 finalRotation = Quaternion.Slerp(transform.rotation, toRotation, rotSpeed * Time.deltaTime).eulerAngles;
        transform.eulerAngles = finalRotation;
    }

    /// <summary>
    /// Chooses the close counter inside meleeRadius and the other one beyond it, using the distance
    /// from the latest Update.
    /// </summary>
    void Counter()
    {
        if(distanceToTarget < meleeRadius)
        {
            anim.SetTrigger("counter1");
        }
        else
        {
            anim.SetTrigger("counter2");
        }
    }

    /// <summary>
    /// Hurts only the first Hero-layer collider within attackRadius for 95–105% damage; with none
    /// in range, the index throws and the empty catch skips the hit.
    /// </summary>
    void Stab()
    {
        float dmg = Random.Range(0.95f * status.damage, 1.05f * status.damage);
        Collider[] hitted = Physics.OverlapSphere(meleeCaster.position, attackRadius, 1 << LayerMask.NameToLayer("Hero"));
        try
        {
            hitted[0].transform.GetComponent<PlayerHealth>().TakeDamage(transform, dmg);
        }
        catch { }
    }
    void Shoot()
    {
        Transform shot = EZ_PoolManager.Spawn(projectile, projectileCaster.position, transform.rotation);
        shot.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
    }
    /// <summary>
    /// Bash of 195–205% damage in double radius with a 5 second stun. During rage it chains
    /// charges: failures at counts 1 to 4 start another charge, and a failure at 5 ends the rage
    /// after five charges.
    /// </summary>
    public void ChargeFailed()
    {
        attackTimer = 0.0f;

        CamShaker.instance.ShakeWithParam(0.5f, 0.5f);
        chargeFx.Stop();
        chargeFx.gameObject.SetActive(false);
        bashFx.Play();
        bashSnd.Play();

        float dmg = Random.Range(1.95f * status.damage, 2.05f * status.damage);
        Collider[] hitted = Physics.OverlapSphere(meleeCaster.position, attackRadius * 2.0f, 1 << LayerMask.NameToLayer("Hero"));
        try
        {
            hitted[0].transform.GetComponent<PlayerHealth>().TakeDamage(transform, dmg);
            hitted[0].transform.GetComponent<PlayerHealth>().Stun(5.0f);
        }
        catch { }

        isCharging = false;
        shield.enabled = false;

        if (isRageCharge)
        {
            if (rageChargecount < 5)
            {
                anim.SetTrigger("idle");
                StartCoroutine(ContinueCharge());
                return;
            }
            else
            {
                anim.SetTrigger("chargeFailed");
                health.EndForcedGuard();
                isRageCharge = false;
                rageChargecount = 0;
                chargingSpeed = status.moveSpeed;
                anim.SetFloat("spd", 1);
            }
        }
        else
        {
            anim.SetTrigger("chargeFailed");
            health.EndForcedGuard();
        }        
    }

    /// <summary>
    /// Same bash as ChargeFailed plus a pooled hit effect; what follows depends on minionCount
    /// against maxMinion (4): below it, chargeSucceed plays; at or above it, the boss goes idle and
    /// the attack ends.
    /// </summary>
    public void ChargeSucceed()
    {
        attackTimer = 0.0f;

        CamShaker.instance.ShakeWithParam(0.5f, 0.5f);
        chargeFx.Stop();
        chargeFx.gameObject.SetActive(false);
        bashFx.Play();
        bashSnd.Play();

        float dmg = Random.Range(1.95f * status.damage, 2.05f * status.damage);
        Collider[] hitted = Physics.OverlapSphere(meleeCaster.position, attackRadius * 2.0f, 1 << LayerMask.NameToLayer("Hero"));
        try
        {
            hitted[0].transform.GetComponent<PlayerHealth>().TakeDamage(transform, dmg);
            hitted[0].transform.GetComponent<PlayerHealth>().Stun(5.0f);
        }
        catch { }

        isCharging = false;
        shield.enabled = false;

        if (hitFx)
        {
            EZ_PoolManager.Spawn(hitFx, transform.position, transform.rotation);
        }
        if (minionCount < maxMinion)
        {
            anim.SetTrigger("chargeSucceed");
            health.EndForcedGuard();
        }
        else
            anim.SetTrigger("idle");

        // isRageCharge must be cleared before AttackDone below, because AttackDone returns early
        // while it is set.
        if (isRageCharge)
        {
            isRageCharge = false;
            chargingSpeed = status.moveSpeed;
            anim.SetFloat("spd", 1);
        }
        if (minionCount >= maxMinion)
            AttackDone();
    }
    /// <summary>
    /// At the minion cap, the attack ends here; below it, nothing changes.
    /// </summary>
    void HornPlayEnd()
    {
        if(minionCount>=maxMinion)
        {
            anim.SetTrigger("idle");
            AttackDone();
        }
    }
    void Summon()
    {
        attackTimer = 0.0f;
        trackTarget = false;
        MonsterSpawner monsterSpawner = MonsterSpawner.instance;
        // The integer ranges give spawn points 1 to 21 and any minion prefab; each summon raises
        // minionCount toward maxMinion.
        int rand = Random.Range(1, 22);
        int randomMinion = Random.Range(0, minions.Length);
        GameObject go = Instantiate(minions[randomMinion], monsterSpawner.spawnPos[rand].position, monsterSpawner.spawnPos[rand].rotation);
        go.GetComponent<EnemyHealth>().SummonUnit(this);
        EZ_PoolManager.Spawn(spawnFx, monsterSpawner.spawnPos[rand].position, spawnFx.transform.rotation);
        minionCount++;
    }
    #endregion
    void AllMinionsDead()
    { }

    void EnableTrack()
    {
        // Ignored mid-attack, so tracking resumes only through AttackDone or the rage and reset
        // paths.
        if (isAttacking)
            return;
        trackTarget = true;
    }
    void DisableTrack()
    {
        trackTarget = false;
    }
    void DisableMove()
    {
        canMove = false;
    }
    void EnableMove()
    {
        canMove = true;
    }

    /// <summary>
    /// Returns while raging, so a rage run keeps isAttacking set; otherwise it frees the timer and
    /// tracking and forces the guard on again.
    /// </summary>
    void AttackDone()
    {
        if (isRageCharge)
            return;

        isAttacking = false;
        trackTarget = true;
        health.ForceGuard();
    }

    public override void Pull(Transform source, float distance, float maxDistance)
    {

    }

    /// <summary>
    /// Hits while attacking, raging or charging are ignored; otherwise hitcount 1 and 2 guard and
    /// hit 3 counters and resets to 0. The counter sets isAttacking, which stops further counting
    /// until AttackDone.
    /// </summary>
    public override void Hit()
    {
        if (isAttacking)
            return;


        if (isRageCharge)
            return;

        if(isCharging)
            return;

        hitcount++;
        if(hitcount >= 3)
        {
            isAttacking = true;
            hitcount = 0;
            Counter();
        }
        else
        {
            anim.SetTrigger("guard");
        }
    }

    public override void Dead()
    {
        StopAllCoroutines();
        enabled = false;
    }
    public override void SetTarget(Transform source)
    { 
    
    }
    /// <summary>
    /// Raises the rage odds to 50 and starts a rage at once.
    /// </summary>
    public override void UltHalfThresholdBreached()
    {
        rageAmount = 50;
        StartCoroutine(RageMode());
    }
    /// <summary>
    /// Only raises the odds to 100, so every later barrage-or-rage choice rages.
    /// </summary>
    public override void UltQuarterThresholdBreached()
    {
        rageAmount = 100;
    }
    public override void OneMinionKilled()
    {
        // Each kill frees room below maxMinion for later summons.
        minionCount--;
        if (minionCount == 0)
            AllMinionsDead();
    }

    /// <summary>
    /// Locks attacks, turns toward the player over a second and roars; 2 seconds later the first
    /// rage charge starts, counted as 1, at 1.35 times speed and animation speed 1.3. The raised
    /// speed lasts until a charge succeeds, the fifth charge fails or CheckPosition resets.
    /// </summary>
    IEnumerator RageMode()
    {
        isAttacking = true;
        isRageCharge = true;
        rageChargecount = 0;

        iTween.LookUpdate(gameObject,
            new Vector3(target.position.x, transform.position.y, target.position.z), 1.0f);
        anim.SetTrigger("roar");
        yield return new WaitForSeconds(2.0f);
        anim.SetTrigger("chargeRage");
        chargeFx.gameObject.SetActive(true);
        chargeFx.Play();
        isCharging = true;
        shield.enabled = true;
        rageChargecount++;
        health.ForceGuard();

        chargingSpeed = status.moveSpeed * 1.35f;
        anim.SetFloat("spd", 1.3f);
    }

    /// <summary>
    /// Follows a failed rage charge: pauses 0.8 seconds, turns, lets Update track for 0.5 seconds,
    /// then charges again, and setting isCharging makes Update switch tracking off.
    /// </summary>
    IEnumerator ContinueCharge()
    {
        isAttacking = true;
        trackTarget = false;
        if (rageChargecount < 5)
        {
       
            yield return new WaitForSeconds(0.8f);
            iTween.LookUpdate(gameObject,
                new Vector3(target.position.x, transform.position.y, target.position.z), 0.5f);

            trackTarget = true;

            yield return new WaitForSeconds(0.5f);
            anim.SetTrigger("chargeRage");
            chargeFx.gameObject.SetActive(true);
            chargeFx.Play();
            isCharging = true;
            shield.enabled = true;
            rageChargecount++;
        }
        else
        {
            isAttacking = false;
            anim.SetTrigger("idle");
            isRageCharge = false;
            rageChargecount = 0;
            isCharging = false;
            chargingSpeed = status.moveSpeed;
            anim.SetFloat("spd", 1);
        }
    }
}
