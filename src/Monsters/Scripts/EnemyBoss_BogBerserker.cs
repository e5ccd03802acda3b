/*
 * Drives a boss that taunts, then walks toward the player on the ground plane and, once within
 * attack range, picks attacks from a repeating cycle of two basic strikes (close slam or leap)
 * followed by one of two skills. Update handles movement and facing, while AttackReady and
 * AttackSequence only fire animation triggers and lock movement and attacking. The strike methods
 * and SkillEnd are reached from outside this class; SkillEnd restores speed and range and
 * re-enables moving and attacking after a delay. Either health threshold starts a high jump: the
 * jump trigger repeats until HighJump runs, five minions are summoned, and a smash follows once
 * all of them are killed.
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;
using System.Collections.Generic;

public class EnemyBoss_BogBerserker : EnemyAI
{
    public Transform groundAttackRef;
    public Transform leapAttackRef;
    public Transform axeBarrageSrc;
    public Transform whirlwindSrc;

    public GameObject slashFx;
    public GameObject groundAtkFx;
    public GameObject whirlwind;
    public GameObject groundImpact;
    public Transform throwingAxe;

    public Vector3 slashPos;
    public Vector3 slashRot;

    public float attackRadius;

	[Header("minions")]
    public GameObject[] minions;
    public Transform spawnFx;
    /// <summary>
    /// Set to 5 by Summon and lowered by OneMinionKilled; reaching exactly 0 fires the smash.
    /// </summary>
    float minionCount;

    GameObject warning;

    GameManager manager;
	Transform target;
	float distanceToTarget;
	
	EnemyStatus status;
    EnemyHealth health;
    Animator anim;

    float step;
    /// <summary>
    /// Speed and range read in Start; SkillEnd copies them back after HighJump overrides them.
    /// </summary>
    float tempRange;
    float tempSpd;

	bool canMove; // Can enemy Approach to player
    bool trackTarget; // Should keep looking at player

    /// <summary>
    /// Basic attacks since the last skill: at 0 or 1 a basic attack starts, at 2 a skill starts and
    /// the count resets.
    /// </summary>
    int basicAtkCount;
    /// <summary>
    /// True from StartHighJump until GroundImpact; while set, AttackReady starts nothing, so the
    /// boss can run at the player without attacking.
    /// </summary>
    bool highJump;
    /// <summary>
    /// Keeps MakeSureHeJumps re-firing the jump trigger; only HighJump clears it.
    /// </summary>
    bool youShouldJump;
    bool canAttack = true; // Can Attack
    // Use this for initialization
    void Start()
    {
        // Both stay false through the taunt; moving returns after 2 seconds via Invoke, but
        // attacking only returns through EnableAttack, which this class reaches through SkillEnd.
        canAttack = canMove = false;
		
		manager = GameManager.instance;

		status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();

        tempSpd = status.moveSpeed;
        tempRange = status.attackRange;

        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        anim.SetTrigger("taunt");
        Invoke("EnableMove", 2.0f);
    }

	void Update()
	{
        // While the game is on hold, the run animation is zeroed and no movement or facing happens
        // this frame.
        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0.0f);
            return;
        }
		if (target == null)
		{
			target = ActivePlayer.instance.transform;
		}
		distanceToTarget = Vector3.Distance(transform.position, target.position);
		
		if (canMove)
		{
			if (distanceToTarget > status.attackRange)
			{
				step = status.moveSpeed * Time.deltaTime;
				anim.SetFloat("speed", 1.0f);
				// Aims at the player's x and z at the boss's own height, so it moves only on the
				// ground plane; with moveSpeed 4 and 0.02 s per frame, a step is 0.08 units.
				transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, transform.position.y, target.position.z), step);
			}
			else // Get Ready to Attack
			{
                // Reached every frame while in range; AttackSequence clears canMove and canAttack
                // before its first yield, so the next frame's call starts nothing.
                AttackReady();
                anim.SetFloat("speed", 0.0f);
            }
			iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1.0f);
		}
		else //Stop Moving, for other animation
		{
			anim.SetFloat("speed", 0.0f);
		}
		
		// Facing driven by trackTarget is independent of canMove, so the boss can keep turning
		// while an attack has stopped its movement.
		if (trackTarget)
        {
            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1.0f);
        }
	}
    /// <summary>
    /// Trace: count 0 gives a basic attack, count 1 another, count 2 a 50/50 skill and the count
    /// returns to 0. A basic attack is the slam when under 10 units and the leap otherwise.
    /// </summary>
    void AttackReady()
    {
        if(highJump)
        {
            return;
        }
        if (canAttack)
        {
            if(basicAtkCount<2)
            {
                if(distanceToTarget<10)
                {
                    StartCoroutine(AttackSequence("attack"));
                }
                else
                {
                    StartCoroutine(AttackSequence("leap"));
                }
                basicAtkCount++;
            }
            else
            { 
                // The integer overload returns 0 to 99, so the 50 values 0–49 choose skillA.
                float atk = Random.Range(0, 100);
                if(atk<50)
                {
                    StartCoroutine(AttackSequence("skillA"));
                }
                else
                {
                    StartCoroutine(AttackSequence("skillB"));
                }
                basicAtkCount = 0;
            }
        }
    }

    /// <summary>
    /// Everything before the yield runs inside StartCoroutine, so movement and attacking lock at
    /// once; the trigger fires 0.3 seconds later, after the boss starts turning toward the player.
    /// </summary>
    IEnumerator AttackSequence(string command)
    {
        status.GetReady(); // Warning for melee Attack
        DisableMove(); // Stop Moving 
        canAttack = false; 
        
        yield return new WaitForSeconds(0.3f); // Just wait a bit for consistency

        iTween.LookUpdate(gameObject, 
            new Vector3(target.position.x, transform.position.y, target.position.z), 0.5f);

        anim.SetTrigger(command);
    }

    /// <summary>
    /// Restores the speed and range saved in Start; moving and attacking both come back together
    /// after the given delay in seconds.
    /// </summary>
    void SkillEnd(float timeToRegainMovement)
    {
        status.moveSpeed = tempSpd;
        status.attackRange = tempRange;
        Invoke("EnableMove", timeToRegainMovement);
        Invoke("EnableAttack", timeToRegainMovement);
    }

    #region Attack
    void LookatEnemy()
    {
        iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 0.5f);
    }

    void Attack()
    {
        Instantiate(slashFx, transform.position + transform.TransformDirection(slashPos), transform.rotation * Quaternion.Euler(slashRot));
        Instantiate(groundAtkFx, groundAttackRef.position, Quaternion.identity);

        // Damage varies by ±5%: with damage 100 the hit deals 95 to 105.
        float dmg = Random.Range(0.95f * status.damage, 1.05f * status.damage);
        Collider[] hitted = Physics.OverlapSphere(groundAttackRef.position, attackRadius, 1 << LayerMask.NameToLayer("Hero"));

        // Only the first collider found is hurt and stunned for 2 seconds; when nothing is in
        // range the array is empty, indexing it throws, and the empty catch turns the miss into a
        // no-op.
        try
        {
            hitted[0].transform.GetComponent<PlayerHealth>().TakeDamage(transform, dmg);
            hitted[0].transform.GetComponent<PlayerHealth>().Stun(2.0f);
        }
        catch { }

        CamShaker.instance.EarthQuake(0.2f, 0.7f);
    }
    
    /// <summary>
    /// Same strike as Attack but centred on leapAttackRef.
    /// </summary>
    void LeapAttack()
    {
        Instantiate(slashFx, transform.position + transform.TransformDirection(slashPos), transform.rotation * Quaternion.Euler(slashRot));
        Instantiate(groundAtkFx, leapAttackRef.position, Quaternion.identity);

        float dmg = Random.Range(0.95f * status.damage, 1.05f * status.damage);
        Collider[] hitted = Physics.OverlapSphere(leapAttackRef.position, attackRadius, 1 << LayerMask.NameToLayer("Hero"));

        try
        {
            hitted[0].transform.GetComponent<PlayerHealth>().TakeDamage(transform, dmg);
            hitted[0].transform.GetComponent<PlayerHealth>().Stun(2.0f);
        }
        catch { }

        CamShaker.instance.EarthQuake(0.2f, 0.7f);
    }
    void Throw()
    {
        // Turns instantly to face the player at its own height so the pooled axe starts along that
        // heading; the axe carries 1.5 times damage.
        transform.LookAt(new Vector3(target.position.x, transform.position.y, target.position.z));
        Transform axe = EZ_PoolManager.Spawn(throwingAxe, axeBarrageSrc.position, transform.rotation);
        axe.GetComponent<EnemyBomb>().Shoot(transform, 1.5f * status.damage, target.position);
    }
    void Whirlwind()
    {
        GameObject s = Instantiate(whirlwind, whirlwindSrc.position, transform.rotation);
        s.GetComponent<EnemyProjectile>().Shoot(transform, 1.3f * status.damage);
    }
    /// <summary>
    /// Clears youShouldJump to end MakeSureHeJumps, then lets the boss run at speed 5 until within
    /// 2 units with its collider off; highJump still blocks AttackReady, and these values hold
    /// until SkillEnd runs again.
    /// </summary>
    void HighJump()
    {
        youShouldJump = false;
        EnableMove();
        status.moveSpeed = 5.0f;
        status.attackRange = 2.0f;
        GetComponent<Collider>().enabled = false ;

        Summon();
    }
    /// <summary>
    /// Lands the jump with double radius, double damage and a 5 second stun, then restores the
    /// collider and clears highJump so attacks can resume.
    /// </summary>
    void GroundImpact()
    {
        Instantiate(groundImpact, groundAttackRef.position, Quaternion.identity);

        float dmg = 2.0f*status.damage;
        Collider[] hitted = Physics.OverlapSphere(groundAttackRef.position, attackRadius*2, 1 << LayerMask.NameToLayer("Hero"));

        try
        {
            hitted[0].transform.GetComponent<PlayerHealth>().TakeDamage(transform, dmg);
            hitted[0].transform.GetComponent<PlayerHealth>().Stun(5.0f);
        }
        catch { }

        CamShaker.instance.EarthQuake(0.3f, 1.3f);
        GetComponent<Collider>().enabled = true;
        highJump=false;
    }
    #endregion
    void Summon()
    {
        // With no minion prefabs, the smash fires at once instead of waiting for kills.
        if (minions.Length == 0)
        {
            AllMinionsDead();
            return;
        }

        MonsterSpawner monsterSpawner = MonsterSpawner.instance;

        // Fixed indices into MonsterSpawner.spawnPos, so that array needs at least 23 entries.
        int[] spawnPoints = new int[5] { 5, 6, 13, 14, 22 };
        for (int i = 0; i < 5; i++)
        {
            int randInd = Random.Range(0, minions.Length);
            GameObject go = Instantiate(minions[randInd], monsterSpawner.spawnPos[spawnPoints[i]].position, Quaternion.identity);
            // Registers this boss with the minion so that minion's death can reach
            // OneMinionKilled.
            go.GetComponent<EnemyHealth>().SummonUnit(this);
            EZ_PoolManager.Spawn(spawnFx, monsterSpawner.spawnPos[spawnPoints[i]].position, spawnFx.transform.rotation);
        }
        minionCount = 5;
    }

    void AllMinionsDead()
    {
        anim.SetTrigger("smash");
    }

    void EnableTrack()
    {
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
    void DisableAttack()
    {
        canAttack = false;
    }
    void EnableAttack()
    {
        canAttack = true;
    }
    /// <summary>
    /// Locks movement and attacks; SkillEnd restores speed and range now but pushes re-enabling 999
    /// seconds out, and MakeSureHeJumps keeps repeating the trigger until HighJump runs.
    /// </summary>
    void StartHighJump()
    {
        youShouldJump = true;
        highJump = true;
        DisableMove();
        DisableAttack();
        anim.SetTrigger("jump");
        SkillEnd(999.0f);
        StartCoroutine(MakeSureHeJumps());
    }

    /// <summary>
    /// After one second, re-fires the trigger and relocks movement and attacks every second while
    /// youShouldJump stays true.
    /// </summary>
    IEnumerator MakeSureHeJumps()
    {
        yield return new WaitForSeconds(1.0f);

        while(youShouldJump)
        {
            highJump = true;
            DisableMove();
            DisableAttack();
            anim.SetTrigger("jump");
            yield return new WaitForSeconds(1.0f);
        }
    }

    public override void Pull(Transform source, float distance, float maxDistance)
    {

    }

    public override void Hit()
    {
        
    }

    /// <summary>
    /// Stops the jump and attack coroutines and disables the component so Update no longer runs.
    /// </summary>
    public override void Dead()
    {
        StopAllCoroutines();
        enabled = false;
    }
    public override void SetTarget(Transform source)
    { 
    
    }
    /// <summary>
    /// Both health thresholds start the same high-jump sequence.
    /// </summary>
    public override void UltHalfThresholdBreached()
    {
        StartHighJump();
    }
    public override void UltQuarterThresholdBreached()
    {
        StartHighJump();
    }
    public override void OneMinionKilled()
    {
        // The count is a float but only moves in whole steps, so the equality test is exact;
        // further kills take it below zero and fire nothing.
        minionCount--;
        if (minionCount == 0)
            AllMinionsDead();
    }

}
