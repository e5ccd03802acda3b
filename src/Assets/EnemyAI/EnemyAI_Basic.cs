/*
 * Drives a melee enemy on each frame while the game is in the PLAYING state. It either gets
 * dragged toward a pull source, or chases the active player within vision range and starts an
 * attack at attack range. canMove gates movement and is changed by a one-second delay at start, by
 * the attack sequence and by SetMove. canAttack gates attacks, with a cooldown counted down in
 * Update and lengthened by Hit. Attack damages the first hero collider inside a sphere around
 * caster and adds a debuff, stun and effects, then restores movement after two seconds.
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;

public class EnemyAI_Basic : EnemyAI
{
    public Transform caster, hitFx;
    public float attackRadius, stunduration;
    public GameObject debuff;
    public float debuffDuration;

    #region special attack
    [Header("specials")]
    public bool instaAttack;
    public bool shakeOnHit;
    public GameObject specialFx;
    public Transform specialFxPos;
    #endregion

    #region private
    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private Animator anim;
    private float step, waitForNextAttack;
    private bool chasing, canMove, canAttack = true;
    private float chaseTimeOutsideVision;
    private Transform center;
    private float pullDistance, releaseDistance;
    private bool pulled;
    #endregion

    #region Override Functions
    void Start()
    {
        manager = GameManager.instance;
        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        // canMove starts false, so the enemy stands still for its first second unless SetMove
        // enables it earlier.
        Invoke("EnableMove", 1f);
    }

    void Update()
    {
        if (manager.state == GAME_STATE.PLAYING)
        {
            if (target == null)
            {
                target = ActivePlayer.instance.transform;
            }

            if (!canAttack)
            {
                // The cooldown only counts down while attacks are blocked, so Hit can lengthen it
                // by adding time.
                waitForNextAttack -= Time.deltaTime;
                if (waitForNextAttack <= 0)
                {
                    canAttack = true;
                }
            }

            if (pulled && center)
            {
                distanceToTarget = Vector3.Distance(transform.position, center.position);
                // Clearing pulled here does not stop the move below on this frame; the enemy goes
                // back to chasing from the next frame.
                if (distanceToTarget > releaseDistance)
                {
                    pulled = false;
                }
                if (distanceToTarget > pullDistance)
                {
                    // A pulled enemy is dragged at a fixed 20 units per second toward the source,
                    // at its own height, until it is within pullDistance.
                    step = 20f * Time.deltaTime;
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(center.position.x, 
                        transform.position.y,center.position.z), step);
                }
            }
            else
            {
                pulled = false;
                distanceToTarget = Vector3.Distance(transform.position, target.position);

                // Outside vision range the enemy neither moves nor turns, and the animation speed
                // keeps whatever value it had last.
                if (distanceToTarget <= status.visionRange)
                {
                    chasing = true;
                    if (canMove)
                    {
                        if (distanceToTarget > status.attackRange)
                        {
                            step = status.moveSpeed * Time.deltaTime;
                            anim.SetFloat("speed", 1f);
                            transform.position = Vector3.MoveTowards(transform.position,
                                new Vector3(target.position.x, transform.position.y, target.position.z), step);
                        }
                        else
                        {
                            anim.SetFloat("speed", 0f);
                            if (!canAttack)
                            {
                                // Returning here also skips the facing update below while the
                                // cooldown runs out.
                                return;
                            }
                            // The cooldown is set before the sequence starts, so Update begins
                            // counting it down once AttackSequence clears canAttack.
                            waitForNextAttack = status.attackDelay;
                            StartCoroutine(AttackSequence());

                        }
                        iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y,
                            target.position.z), 1f);
                    }
                }
            }
        }
        else
        {
            anim.SetFloat("speed", 0f);
        }
    }

    public override void Pull(Transform source, float distance, float maxDistance)
    {
        //ignore
        if (status.antipull)
        {
            pulled = false;
            center = null;
            return;
        }

        // A null source ends any current pull, just as an antipull enemy refuses one.
        if (source == null)
        {
            pulled = false;
            center = null;
            return;
        }

        //pulled
        pulled = true;
        center = source;
        pullDistance = distance;
        releaseDistance = maxDistance;
    }

    public override void Hit()
    {
        // Each hit blocks attacks and adds 0.2 s to the cooldown, but only while the cooldown is
        // under 0.8 s: 0.7 becomes 0.9, and a further hit adds nothing.
        if (waitForNextAttack < 0.8f)
        {
            canAttack = false;
            waitForNextAttack += 0.2f;
        }
    }

    public override void Dead()
    {
        // Stopping coroutines and disabling the component ends Update, so the enemy no longer
        // moves or starts attacks.
        StopAllCoroutines();
        enabled = false;
    }

    public override void SetTarget(Transform source)
    {
        chasing = true;
    }

    public override void SetMove(bool state)
    {
        canMove = state;
    }

    #endregion

    #region Personal

    private void Attack()
    {
        // Damage varies by up to 5% either way; for example, a base of 100 gives a value from 95
        // to 105.
        float rnd = UnityEngine.Random.Range(0.95f * status.damage, 1.05f * status.damage);
        Collider[] rangeChecks = Physics.OverlapSphere(caster.position, attackRadius, 1 << LayerMask.NameToLayer("Hero"));
        // If no hero is inside attackRadius, indexing the empty array throws. The catch then skips
        // damage, debuff, stun and hit effect, but the shake, special effect and movement restore
        // below still run.
        try
        {
            PlayerHealth player = rangeChecks[0].transform.GetComponent<PlayerHealth>();
            player.TakeDamage(transform, rnd);
            // The debuff applies only when the player is neither blocking nor guarding, while
            // damage and stun apply either way.
            if (player.block || player.guard)
            {

            }
            else
            {
                if (debuff)
                {
                    GameObject slw = Instantiate(debuff, Vector3.zero, Quaternion.identity);
                    slw.GetComponent<PlayerDebuff>().InflictDebuff(rangeChecks[0].transform, rnd, debuffDuration);
                }
            }
            rangeChecks[0].transform.GetComponent<PlayerHealth>().Stun(stunduration);
            if (hitFx)
            {
                EZ_PoolManager.Spawn(hitFx, rangeChecks[0].transform.position + Vector3.up * 2f, Quaternion.identity);
            }

        }
        catch
        {

        }

        if (shakeOnHit)
        {
            CamShaker.instance.ShakeWithParam(0.5f, 0.3f);
        }
        if (specialFx)
        {
            Instantiate(specialFx, specialFxPos.position, specialFx.transform.rotation);
        }

        Invoke("EnableMove", 2f);
    }

    private IEnumerator AttackSequence()
    {
        status.GetReady();
        DisableMove();
        canAttack = false;
        // instaAttack skips the 0.2 s wind-up before the enemy turns to the target and triggers
        // the attack animation.
        if (!instaAttack)
        {
            yield return new WaitForSeconds(0.2f);
        }
        iTween.LookUpdate(this.gameObject, new Vector3(target.position.x, this.transform.position.y,
            target.position.z), 0.5f);
        anim.SetTrigger("attack");
    }

    private void DisableMove()
    {
        canMove = false;
    }

    private void EnableMove()
    {
        canMove = true;
    }

    #endregion
}
