/*
 * Drives a melee enemy that chases the player and damages them by body contact during an attack.
 * Each frame Update stops for a game hold, counts down the attack cooldown, then either drags the
 * enemy toward a pull source or chases the player and starts AttackSequence once in attack range.
 * AttackSequence freezes movement and turns on super armor. AttackEnd drops the armor and restores
 * movement 2.5 seconds later. OnCollisionEnter deals damage and stun only while the attacking flag
 * set by Attack is true.
 */
using UnityEngine;
using System.Collections;

public class EnemyAI_Charger : EnemyAI {

    public XftWeapon.XWeaponTrail wepTrail1;
    public XftWeapon.XWeaponTrail wepTrail2;
    public Transform hitFx;

    private GameObject readyFx;

    private GameManager manager;

    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;

    private Animator anim;

    /// <summary>
    /// Distance moved this frame, recomputed before every MoveTowards call.
    /// </summary>
    float step;
    /// <summary>
    /// Seconds of cooldown left; it only counts down while canAttack is false, and Hit can extend
    /// it.
    /// </summary>
    float waitForNextAttack;
    /// <summary>
    /// Starts false, so the enemy cannot chase or attack until EnableMove runs.
    /// </summary>
    bool canMove;
    bool canAttack = true;
    bool attacking;
    public float stunduration;

    /// <summary>
    /// Seconds spent chasing with the player out of vision; reset only when the chase gives up, so
    /// separate absences add up toward the 5 second limit.
    /// </summary>
    private float chaseTimeOutsideVision;
    private bool chasing;

    /// <summary>
    /// Pull state set by Pull: the source to be dragged toward, the distance at which dragging
    /// stops, and the distance beyond which the pull ends.
    /// </summary>
    private Transform center;
    private float pullDistance;
    private float releaseDistance;
    private bool pulled;

    // Use this for initialization
    void Start () {
        manager = GameManager.instance;

        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();

        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        // The enemy stands still for its first second after spawning.
        Invoke("EnableMove", 1f);
        DisableTrail();
    }
	
	// Update is called once per frame
	void Update () {
        
        // During a hold the walk animation is zeroed and nothing else runs, including the cooldown
        // countdown.
        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0f);
            return;
        }

        if(target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        // Cooldown tick: with attackDelay 2 at 60 frames per second, attacks unlock after about
        // 120 frames.
        if (!canAttack)
        {
            waitForNextAttack -= Time.deltaTime;
            if(waitForNextAttack <= 0)
            {
                canAttack = true;
            }
        }

        // The pull overrides chasing. A destroyed source makes center test false and falls through
        // to the else branch, which clears pulled.
        if (pulled && center)
        {
            distanceToTarget = Vector3.Distance(transform.position, center.position);

            // Passing releaseDistance ends the pull from the next frame, but this frame can still
            // drag the enemy.
            if (distanceToTarget > releaseDistance)
            {
                pulled = false;
            }

            if (distanceToTarget > pullDistance)
            {
                // Dragging runs at a fixed 20 units per second at the enemy's own height. At 60
                // fps that is about 0.33 units per frame, until it is within pullDistance.
                step = 20 * Time.deltaTime;
                transform.position = Vector3.MoveTowards(transform.position, new Vector3(center.position.x, transform.position.y, center.position.z), step);
            }
        }
        else
        {
            pulled = false;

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
                        transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, transform.position.y, target.position.z), step);
                    }
                    else
                    {
                        anim.SetFloat("speed", 0f);
                        // Returning here skips the LookUpdate, so the enemy does not turn to face
                        // the player while it waits in range for the cooldown.
                        if (!canAttack)
                        {
                            return;
                        }
                        // The cooldown is set first. AttackSequence runs up to its first yield
                        // inside StartCoroutine and clears canAttack and canMove, so the next
                        // frame cannot start a second attack.
                        waitForNextAttack = status.attackDelay;

                        StartCoroutine(AttackSequence());
                    }

                    iTween.LookUpdate(this.gameObject, new Vector3(target.position.x, this.transform.position.y, target.position.z), 1f);

                }
            }
            else
            {
                // Outside vision the enemy keeps walking toward the player until 5 seconds of
                // out-of-vision time have built up, then stops and idles.
                if (chasing)
                {
                    chasing = true;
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
    }

    void Attack()
    {        
        attacking = true;
    }

    /// <summary>
    /// Sets readiness, super armor, no movement and no new attacks at once. After 0.1 seconds it
    /// snaps to face the player horizontally and fires the attack animation. Movement stays off
    /// until AttackEnd's delayed EnableMove.
    /// </summary>
    IEnumerator AttackSequence()
    {
        status.GetReady();
        GetComponent<EnemyHealth>().SuperArmor(true);
        DisableMove();

        canAttack = false;

        yield return new WaitForSeconds(0.1f);
        if (readyFx)
        {
            readyFx.SetActive(true);
        }
        transform.LookAt(new Vector3(target.position.x, this.transform.position.y, target.position.z));
        anim.SetTrigger("attack");
    }

    void DisableMove()
    {
        canMove = false;
    }

    void EnableMove()
    {
        canMove = true;
    }

    void EnableTrail()
    {
        if (wepTrail1)
        {
            wepTrail1.Activate();
        }
        if (wepTrail2)
        {
            wepTrail2.Activate();
        }
    }

    void DisableTrail()
    {
        if (wepTrail1)
        {
            wepTrail1.StopSmoothly(0.3f);
        }
        if (wepTrail2)
        {
            wepTrail2.StopSmoothly(0.3f);
        }
    }

    /// <summary>
    /// Ends the damage window and super armor. Movement returns 2.5 seconds later, so the enemy
    /// holds still after each attack.
    /// </summary>
    void AttackEnd()
    {
        attacking = false;
        GetComponent<EnemyHealth>().SuperArmor(false);

        Invoke("EnableMove", 2.5f); 
    }

    /// <summary>
    /// Contact only counts during the attacking window. It also needs the other object to carry the
    /// Hero tag and a PlayerHealth.
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        if (!attacking)
        {
            return;
        }

        if (other.transform.CompareTag("Hero"))
        {
            // Damage varies by plus or minus 5 percent; with damage 20 the hit falls between 19
            // and 21.
            float randomDamage = Random.Range(0.95f * status.damage, 1.05f * status.damage);
            other.transform.GetComponent<PlayerHealth>().TakeDamage(transform, randomDamage);
            other.transform.GetComponent<PlayerHealth>().Stun(stunduration);

            if (hitFx)
            {
                EZ_Pooling.EZ_PoolManager.Spawn(hitFx, other.transform.position + Vector3.up * 2f, Quaternion.identity);
            }

            CamShaker.instance.ShakeWithParam(0.6f, 0.3f);

        }

    }

    /// <summary>
    /// An antipull enemy or a null source cancels any pull in progress instead of starting one.
    /// </summary>
    public override void Pull(Transform source, float distance, float maxDistance)
    {
        if (status.antipull)
        {
            pulled = false;
            center = null;
            return;
        }

        if (source == null)
        {
            pulled = false;
            center = null;
            return;
        }

        pulled = true;
        center = source;
        pullDistance = distance;
        releaseDistance = maxDistance;
    }

    /// <summary>
    /// Each hit blocks attacks and adds 0.2 seconds of cooldown, but only while under 0.8 seconds
    /// remain. For example, 0.7 becomes 0.9, and later hits add nothing.
    /// </summary>
    public override void Hit()
    {
        if (waitForNextAttack < 0.8f)
        {
            canAttack = false;
            waitForNextAttack += 0.2f;
        }

        
    }

    /// <summary>
    /// Stopping coroutines cancels a pending attack trigger, and disabling the component halts
    /// Update.
    /// </summary>
    public override void Dead()
    {
        StopAllCoroutines();

        enabled = false;
    }

    /// <summary>
    /// The source is ignored. Setting chasing makes the enemy walk toward the player even outside
    /// vision range, for up to 5 seconds.
    /// </summary>
    public override void SetTarget(Transform source)
    {
        chasing = true;
    }

}
