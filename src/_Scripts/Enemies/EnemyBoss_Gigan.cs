/*
 * Drives a boss that walks toward the player inside its vision range, casts a ground blast near
 * them when in attack range, and keeps chasing for up to five seconds after losing sight. Update
 * runs the attack cooldown, movement and facing, and starts AttackSequence, which locks movement
 * and fires the attack trigger; Attack places the blast and restores movement four seconds later.
 * At the half and quarter ultimate thresholds, Summon places four units at fixed spawner slots and
 * forces the boss to guard, and OneMinionKilled counts them down until AllMinionsDead lifts the
 * guard and restores movement.
 */
using UnityEngine;

public class EnemyBoss_Gigan : EnemyAI
{
    public GameObject boom;
    public GameObject attackUnit;
    public GameObject spawnFx;
    /// <summary>
    /// Living summoned units; a float, but only changed in whole steps.
    /// </summary>
    float minionCount;

    private EnemyHealth health;
    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private Animator anim;
    private float step;
    /// <summary>
    /// Counts down from attackDelay; canAttack returns once it reaches 0.
    /// </summary>
    private float waitForNextAttack;
    private bool canAttack = true;
    private bool canMove;
    private bool attackSucceed;
    private float chaseTimeOutsideVision; //chase for 5 seconds outside attackRange before give up
    private bool chasing;
    private bool isSummoning;

    private void Start()
    {
        manager = GameManager.instance;
        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        // The boss stands still for its first second.
        Invoke("EnableMove", 1);
    }

    void Update()
    {
        // Zeroing speed stops the run animation while the game is not playing.
        if (manager.state != GAME_STATE.PLAYING)
        {
            anim.SetFloat("speed", 0f);
            return;
        }

        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        if (!canAttack)
        {
            waitForNextAttack -= Time.deltaTime;
            if (waitForNextAttack <= 0)
            {
                canAttack = true;
            }
        }

        distanceToTarget = Vector3.Distance(transform.position, target.position);
        if (distanceToTarget <= status.visionRange)
        {
            chasing = true;
            if (canMove)
            {
                if (distanceToTarget > status.attackRange)
                {
                    step = status.moveSpeed * Time.deltaTime;
                    anim.SetFloat("speed", 1f);
                    // Moves only on x and z, keeping the boss's own height.
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, transform.position.y, target.position.z), step);
                }
                else
                {
                    anim.SetFloat("speed", 0f);
                    if (!canAttack)
                    {
                        return;
                    }
                    // If AttackSequence skips the attack, canAttack stays true, so Update starts a
                    // new sequence on the next frame.
                    waitForNextAttack = status.attackDelay;

                    StartCoroutine(AttackSequence());
                }
                // Turns smoothly toward the target on the horizontal plane while movement is
                // allowed.
                iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1f);
            }

        }
        else
        {
            if (chasing)
            {
                chasing = true;

                // This is not reset when the target comes back into vision, so separate absences
                // add up toward the 5 s limit.
                chaseTimeOutsideVision += Time.deltaTime;
                if (chaseTimeOutsideVision >= 5)
                {
                    chaseTimeOutsideVision = 0;
                    chasing = false;
                    anim.SetFloat("speed", 0f);
                }
                else
                {
                    step = status.moveSpeed * Time.deltaTime;
                    anim.SetFloat("speed", 1f);
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, transform.position.y, target.position.z), step);
                }
            }
        }
    }

    private void Attack()
    {
        // Lands up to 3 units off the target on each axis, just above the ground.
        float x = target.position.x - UnityEngine.Random.Range(-1f, 1f) * 3;
        float z = target.position.z - UnityEngine.Random.Range(-1f, 1f) * 3;
        Vector3 position = new Vector3(x, 0.01f, z);
        GameObject burst = Instantiate(boom, position, boom.transform.rotation);
        burst.GetComponent<MageSpell>().Set(transform, status.damage);
        GetComponent<EnemyHealth>().SuperArmor(false);
        // Movement, turned off in AttackSequence, returns 4 s after the blast.
        Invoke("EnableMove", 4);
    }

    private void Summon()
    {
        isSummoning = false;

        MonsterSpawner spawner = MonsterSpawner.instance;
        // Fixed spawner slot indexes used for the four units.
        int[] spawnPos = { 5, 6, 13, 14 };

        for (int j = 0; j < 4; j++)
        {
            GameObject obj = Instantiate(attackUnit, spawner.spawnPos[spawnPos[j]].position, Quaternion.identity);
            obj.GetComponent<EnemyHealth>().SummonUnit(this);
            Instantiate(spawnFx, spawner.spawnPos[spawnPos[j]].position, spawnFx.transform.rotation);
        }

        // Set after spawning; a second Summon resets the count to 4.
        minionCount = 4;
        // The guard lasts until AllMinionsDead calls EndForcedGuard.
        GetComponent<EnemyHealth>().ForceGuard();
    }

    void AllMinionsDead()
    {
        anim.SetTrigger("idle");
        // The boss resumes moving 2 s after the last unit dies.
        Invoke("EnableMove", 2);
        GetComponent<EnemyHealth>().EndForcedGuard();
    }

    private System.Collections.IEnumerator AttackSequence()
    {
        //a workaround so it doesnt attack during summoning
        if (!health.canUseGuard && !isSummoning)
        {
            // Runs only when health.canUseGuard is false and no summon is in progress.
            status.GetReady();
            DisableMove();
            canAttack = false;
            // A 0.2 s pause, then a 0.5 s turn toward the target before the attack trigger.
            yield return new WaitForSeconds(0.2f);
            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 0.5f);
            anim.SetTrigger("attack");
        }
        else
        {
            // Nothing happens, and canAttack stays true.
            yield return null;
        }
    }

    private void DisableMove()
    {
        canMove = false;
    }

    private void EnableMove()
    {
        canMove = true;
    }

    #region EnemyAI

    public override void Pull(Transform source, float distance, float maxDistance)
    {
        //not effected by pull
    }

    public override void Hit()
    {
    }

    public override void Dead()
    {
        StopAllCoroutines();

        //disable this script so it doesnt attack after death
        this.enabled = false;
    }

    public override void SetTarget(Transform source)
    {
        // Only starts the chase; target still comes from ActivePlayer in Update.
        chasing = true;
    }

    public override void SetMove(bool state)
    {
        //not effected by debuffs
        canMove = state;
    }

    public override void OneMinionKilled()
    {
        minionCount -= 1;
        // The exact comparison holds because the count drops by whole steps from 4.
        if (minionCount == 0)
        {
            AllMinionsDead();
        }
    }

    public override void UltHalfThresholdBreached()
    {
        Summon();
    }

    public override void UltQuarterThresholdBreached()
    {
        Summon();
    }

    #endregion
}
