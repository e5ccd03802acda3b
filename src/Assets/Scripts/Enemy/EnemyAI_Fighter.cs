/*
 * Drives a melee enemy whose attack pattern depends on its health. The Update loop handles the
 * hold, cooldown, pull and chase the same way as the charger, then picks an attack command once in
 * range. Above 60 percent health it always uses the basic attack. Below that it uses a spin, then
 * two basic attacks, then spins again. Attack hits one hero in a sphere in front of the caster.
 * StartSpin runs the Spinning coroutine, which deals area damage every half second until EndSpin
 * clears the spinning flag and sets a 6 second cooldown.
 */
using UnityEngine;
using System.Collections;

public class EnemyAI_Fighter : EnemyAI {

    public Transform caster;
    public GameObject hitFx;
    public float attackRadius;
    public XftWeapon.XWeaponTrail wepTrail;

    private GameManager manager;

    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private EnemyHealth health;

    private Animator anim;

    float step;
    float waitForNextAttack;
    bool canMove;
    bool canAttack = true;
    /// <summary>
    /// Loop condition for Spinning; StartSpin sets it and EndSpin clears it.
    /// </summary>
    bool spinning;

    private float chaseTimeOutsideVision;
    private bool chasing;

    private Transform center;
    private float pullDistance;
    private float releaseDistance;
    private bool pulled;

    /// <summary>
    /// Spin rotation below 60 percent health: spinUsed marks that the spin has been used, and
    /// basicAtkCount counts basic attacks since then; after two, the spin is offered again.
    /// </summary>
    private bool spinUsed;
    private int basicAtkCount;

    // Use this for initialization
    void Start () {
        manager = GameManager.instance;

        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();
        if (wepTrail)
        {
            wepTrail.Init();
            wepTrail.Deactivate();
        }

        // Plays the taunt animation on spawn, during the first second in which movement is still
        // locked.
        anim.SetTrigger("taunt");

        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        Invoke("EnableMove", 1f);
    }
	
	// Update is called once per frame
	void Update () {
        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0f);
            return;
        }


        if(target == null)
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

        if (pulled && center)
        {
            distanceToTarget = Vector3.Distance(transform.position, center.position);

            if (distanceToTarget > releaseDistance)
            {
                pulled = false;
            }

            if (distanceToTarget > pullDistance)
            {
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
                        if (!canAttack)
                        {
                            return;
                        }
                        waitForNextAttack = status.attackDelay;


                        // Example below 60 percent: spin; basic attack (count 1); basic attack
                        // (count 2, which resets count and spinUsed); then spin again. At 60
                        // percent or above the counters do not change.
                        float hp = health.hpPercent();
                        if (hp >= 0.6f)
                        {
                            StartCoroutine(AttackSequence("attack"));
                        }
                        else if(hp < 0.6f)
                        {
                            if (!spinUsed)
                            {
                                spinUsed = true;
                                StartCoroutine(AttackSequence("spin"));
                            }
                            else
                            {
                                StartCoroutine(AttackSequence("attack"));
                                basicAtkCount += 1;
                                if (basicAtkCount == 2)
                                {
                                    basicAtkCount = 0;
                                    spinUsed = false;
                                }
                            }
                        }
                        
                    }

                    iTween.LookUpdate(this.gameObject, new Vector3(target.position.x, this.transform.position.y, target.position.z), 1f);

                }
            }
        }
    }

    /// <summary>
    /// Damages only the first collider on the Hero layer inside attackRadius around caster. When
    /// nothing is found, indexing throws, and the catch skips the damage and effect. Movement is
    /// restored 2 seconds later and super armor is dropped either way.
    /// </summary>
    void Attack()
    {
        // Damage varies by plus or minus 5 percent around status.damage.
        float randomDamage = Random.Range(0.95f*status.damage, 1.05f*status.damage);
        Collider[] victims = Physics.OverlapSphere(caster.position, attackRadius, 1 << LayerMask.NameToLayer("Hero"));
        try
        {    
            victims[0].transform.GetComponent<PlayerHealth>().TakeDamage(transform, randomDamage);

            Instantiate(hitFx, victims[0].transform.position + Vector3.up * 3, Quaternion.identity);
        }
        catch
        {
        }

        Invoke("EnableMove", 2f);

        GetComponent<EnemyHealth>().SuperArmor(false);
    }

    // SPIN
    void StartSpin()
    {
        health.SuperArmor(true);
        EnableMove();
        spinning = true;
        StartCoroutine(Spinning());
    }

    /// <summary>
    /// Clearing spinning ends the Spinning loop at its next check, after its current half-second
    /// wait. The 6 second cooldown replaces whatever AttackSequence or Hit had set.
    /// </summary>
    void EndSpin()
    {
        spinning = false;
        StopCoroutine(Spinning());
        health.SuperArmor(false);
        canAttack = false;
        waitForNextAttack = 6f;
    }

    /// <summary>
    /// Each pass hits at most one hero within twice attackRadius around the enemy itself, for plus
    /// or minus 10 percent damage. With damage 20 that is 18 to 22, twice a second.
    /// </summary>
    IEnumerator Spinning()
    {

        while (spinning)
        {
            float randomDamage = Random.Range(0.9f * status.damage, 1.1f * status.damage);

            // area damage
            Collider[] victims = Physics.OverlapSphere(transform.position, attackRadius * 2, 1 << LayerMask.NameToLayer("Hero"));
            if (victims.Length > 0)
            {
                victims[0].transform.GetComponent<PlayerHealth>().TakeDamage(transform, randomDamage);
                Instantiate(hitFx, victims[0].transform.position + Vector3.up * 3, Quaternion.identity);
            }

            yield return new WaitForSeconds(0.5f);
        }
        
    }

    // END SPIN
    IEnumerator AttackSequence(string command)
    {
        // The cooldown can run out mid-spin because StartSpin re-enables movement. A new attack
        // then ends the spin first, and EndSpin's 6 seconds overwrite the attackDelay just set in
        // Update.
        if (spinning)
        {
            EndSpin();
        }

        status.GetReady();

        DisableMove();

        canAttack = false;

        yield return new WaitForSeconds(0.2f);

        // Turns toward the player over 0.5 seconds as the attack animation is triggered.
        iTween.LookUpdate(this.gameObject, new Vector3(target.position.x, this.transform.position.y, target.position.z), 0.5f);
        anim.SetTrigger(command);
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
        if (wepTrail)
        {
            wepTrail.Activate();
        }
    }

    void DisableTrail()
    {
        if (wepTrail)
        {
            wepTrail.StopSmoothly(0.3f);
        }
    }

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
    /// Same cooldown extension as the charger but capped lower: only while under 0.5 seconds
    /// remain. Every hit also fades the weapon trail.
    /// </summary>
    public override void Hit()
    {
        if (waitForNextAttack < 0.5f)
        {
            canAttack = false;
            waitForNextAttack += 0.2f;
        }

        DisableTrail();
    }

    public override void Dead()
    {
        StopAllCoroutines();

        enabled = false;
    }

    /// <summary>
    /// Ignores the source. The flag is set, but this class's Update does not read chasing, so the
    /// call has no effect on movement here.
    /// </summary>
    public override void SetTarget(Transform source)
    {
        chasing = true;
    }
}
