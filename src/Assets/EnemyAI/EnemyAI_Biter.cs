/*
 * Drives an enemy that lunges at the player and latches on. On each PLAYING frame it does one of
 * four things: lunges forward, stays on the bitten player, is dragged toward a pull source, or
 * chases the player and starts an attack sequence at attack range. Attack begins a one-second
 * lunge. If the enemy collides with the hero during the lunge, OnCollisionEnter turns it into a
 * bite that parents the enemy to the player and deals damage three times before EndBite undoes it.
 * A missed lunge, or one cut short by Hit, ends through AttackEnd, and movement resumes two
 * seconds after either ending.
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;

public class EnemyAI_Biter : EnemyAI {

    public Transform caster;
    public float attackRadius;
    public AudioClip biteClip;

    #region private
    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private Animator anim;
    private float step, waitForNextAttack;
    private bool canMove, canAttack = true;
    private bool chasing;
    private Transform center;
    private float pullDistance, releaseDistance;
    private bool pulled;
    private bool biting;

    private HudManager hud;
    private bool ready;
    #endregion

    #region Override Functions
    void Start()
    {
        manager = GameManager.instance;
        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();
        hud = HudManager.instance;
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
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
                waitForNextAttack -= Time.deltaTime;
                if (waitForNextAttack <= 0)
                {
                    canAttack = true;
                }
            }

            // The lunge and the bite are checked before pulls and chasing, so a pull has no effect
            // until both have ended.
            if (ready)
            {
                // Translate works in local space, so the lunge goes straight along the enemy's
                // facing at 3.5 times its move speed; a move speed of 2 becomes 7 units per
                // second.
                transform.Translate(Vector3.forward * status.moveSpeed * 3.5f * Time.deltaTime);
            }
            else if (biting)
            {
                // While biting, the enemy is snapped to the player's position every frame as well
                // as being parented to it.
                transform.position = target.position;
                iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y,
                            target.position.z), 1f);
            }
            else
            {
                if (pulled && center)
                {
                    distanceToTarget = Vector3.Distance(transform.position, center.position);
                    if (distanceToTarget > releaseDistance)
                    {
                        pulled = false;
                    }
                    if (distanceToTarget > pullDistance)
                    {
                        step = 20f * Time.deltaTime;
                        transform.position = Vector3.MoveTowards(transform.position, new Vector3(center.position.x,
                            transform.position.y, center.position.z), step);
                    }
                }
                else
                {
                    pulled = false;
                    distanceToTarget = Vector3.Distance(transform.position, target.position);

                    // There is no vision range check here, so the player is chased from any
                    // distance once canMove is set.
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
                                return;
                            }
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

    private void Attack()
    {
        ready = true;
        // If no collision with the hero turns the lunge into a bite within one second, AttackEnd
        // stops it.
        Invoke("AttackEnd", 1f);
    }

    /// <summary>
    /// Ends a lunge that missed or was cut short by Hit; the two-second EnableMove delay keeps the
    /// enemy still afterwards.
    /// </summary>
    public void AttackEnd()
    {
        anim.SetTrigger("bitend");
        ready = false;
        Invoke("EnableMove", 2f);
    }
    private void EndBite()
    {
        biting = false;
        // Turns the collider back on and detaches from the player, undoing what OnCollisionEnter
        // set up when the bite began.
        GetComponent<Collider>().enabled = true;
        anim.SetTrigger("bitend");
        transform.parent = null;
        Invoke("EnableMove", 2f);
        waitForNextAttack = status.attackDelay;
    }
    #endregion

    #region IEnumerators

    private IEnumerator AttackSequence()
    {
        status.GetReady();
        DisableMove();
        canAttack = false;
        yield return new WaitForSeconds(0.2f);
        iTween.LookUpdate(this.gameObject, new Vector3(target.position.x, this.transform.position.y,
            target.position.z), 0.5f);
        anim.SetTrigger("attack");
    }

    private IEnumerator BiteSeq()
    {
        // Each of the three rounds waits 2 s, shows the bite popup, waits 0.2 s, plays the sound,
        // waits 0.2 s and deals damage, so a full bite deals status.damage three times over about
        // 7.2 s.
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForSeconds(2f);

            hud.PopBite(target);

            yield return new WaitForSeconds(0.2f);
            status.m_audio.PlayOneShot(biteClip);

            yield return new WaitForSeconds(0.2f);
            // If the target has no PlayerHealth, the call throws and the catch swallows it, so the
            // sequence still reaches EndBite.
            try
            {
                target.GetComponent<PlayerHealth>().TakeDamage(transform, status.damage);
            }
            catch
            {

            }
        }
        EndBite();
    }

    #endregion

    #region Functions
    private void DisableMove()
    {
        canMove = false;
    }

    private void EnableMove()
    {
        canMove = true;
    }

    private void OnCollisionEnter(Collision col)
    {
        if (!ready)
        {
            return;
        }
        // Any collision ends the lunge. If the collision was not with the hero, the pending
        // AttackEnd still fires later and restores movement.
        ready = false;
        if (col.transform.CompareTag("Hero"))
        {
            CancelInvoke("AttackEnd");
            biting = true;
            anim.SetTrigger("bite");
            // With the collider off, no further collisions reach this handler until EndBite turns
            // it back on.
            GetComponent<Collider>().enabled = false;
            StartCoroutine(BiteSeq());
            transform.parent = target;
            
        }
    }
    #endregion

    #region Override UOnly
    public override void Pull(Transform source, float distance, float maxDistance)
    {
        //ignore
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

        //pulled
        pulled = true;
        center = source;
        pullDistance = distance;
        releaseDistance = maxDistance;
    }

    public override void Hit()
    {
        // A hit during a lunge ends it at once; during a bite, AttackEnd has already been
        // cancelled, so the bite carries on.
        if (IsInvoking("AttackEnd"))
        {
            CancelInvoke("AttackEnd");
            AttackEnd();
        }

        if (waitForNextAttack < 0.8f)
        {
            canAttack = false;
            waitForNextAttack += 0.2f;
        }
    }

    public override void Dead()
    {
        // Detaching first keeps a dead biter from moving along with the player it was latched
        // onto.
        transform.parent = null;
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
}
