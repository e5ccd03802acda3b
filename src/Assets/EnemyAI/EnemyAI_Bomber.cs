/*
 * Drives a ranged enemy that wanders between random points in the spawner's range, pausing a
 * second at each, and periodically faces the player to trigger its attack animation. Update
 * handles an external pull first, then walking, then the attack timer. Static bombers never walk
 * and keep turning toward the player instead.
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;

public class EnemyAI_Bomber : EnemyAI
{

    public Transform caster, projectile;
    public bool isStatic;

    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private Animator anim;
    private MonsterSpawner spawner;
    private float step, atkTime;
    private bool canMove = false;
    private EnemyHealth health;
    private bool reached = true;
    private Transform center;
    private float pullDistance, releaseDistance;
    private bool pulled;
    private float initialAtkTime;
    private Vector3 newPosition;
    private bool lockTarget;

    void Start()
    {
        // The int overload yields 1 or 2, so the first attack comes one or two seconds in; later
        // intervals are rolled in AttackSequence.
        initialAtkTime = UnityEngine.Random.Range(1, 3);
        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;
        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        DestinationReached();
    }

    void Update()
    {
        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        // Returning here also pauses the attack timer, so no attack builds up during a hold.
        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0f);
            return;
        }

        if (pulled && center)
        {
            distanceToTarget = Vector3.Distance(transform.position, center.position);
            // Release is checked before the move. Between pullDistance and releaseDistance the
            // bomber is dragged toward the center at 20 units per second at its own height.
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

        if (isStatic)
        {
            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y,
                            target.position.z), 1f);
        }

        if (lockTarget)
        {
            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y,
                target.position.z), 1f);
        }

        Walk();
        atkTime += Time.deltaTime;
        if (atkTime >= initialAtkTime)
        {
            atkTime = 0;
            StartCoroutine(AttackSequence());
        }
    }

    #region walk - static
    private void Walk()
    {
        if (isStatic)
        {
            return;
        }

        distanceToTarget = Vector3.Distance(transform.position, newPosition);
        if (canMove)
        {
            if (distanceToTarget > 1f)
            {
                step = status.moveSpeed * Time.deltaTime;
                anim.SetFloat("speed", 1f);
                transform.position = Vector3.MoveTowards(transform.position, newPosition, step);
            }
            else
            {
                DestinationReached();
            }
            iTween.LookUpdate(gameObject, newPosition, 1f);
        }
    }

    /// <summary>
    /// Locking makes Update face the target every frame and grants super armor until EndLock.
    /// </summary>
    private void StartLock()
    {
        lockTarget = true;
        health.SuperArmor(true);
    }

    private void EndLock()
    {
        lockTarget = false;
        health.SuperArmor(false);
    }

    /// <summary>
    /// Each arrival starts a one-second pause; EnableMove then picks the next point and resumes
    /// walking.
    /// </summary>
    private void DestinationReached()
    {
        //decide wait time
        canMove = false;
        anim.SetFloat("speed", 0f);
        Invoke("EnableMove", 1f);
    }

    private void GetNewPosition()
    {
        if (isStatic)
        {
            return;
        }
        float rndX = Random.Range(spawner.minRandom, spawner.maxRandom);
        float rndZ = Random.Range(spawner.minRandom, spawner.maxRandom);
        
        newPosition = new Vector3(rndX, transform.position.y, rndZ);
    }
    #endregion

    private void Attack()
    {
        Transform rocketClone = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation);
        // Damage varies by up to 5% either way, so 100 damage gives 95 to 105. The shot is aimed
        // at the target's position at the moment of firing.
        rocketClone.GetComponent<EnemyBomb>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage, target.position);
    }

    private IEnumerator AttackSequence()
    {
        // Rerolls the next interval: an attackDelay of 2 gives 1.6 to 2.2 seconds.
        initialAtkTime = status.attackDelay * Random.Range(0.8f, 1.1f);

        // Cancelling a pending EnableMove keeps a paused bomber from setting off toward a new
        // point during the wind-up.
        if (IsInvoking("EnableMove"))
        {
            CancelInvoke("EnableMove");
        }
        status.GetReady();
        yield return new WaitForSeconds(0.3f);
        iTween.LookUpdate(this.gameObject, new Vector3(target.position.x, this.transform.position.y,
            target.position.z), 0.2f);
        anim.SetTrigger("attack");
    }

    private void DisableMove()
    {
        canMove = false;
        anim.SetFloat("speed", 0f);
    }

    private void EnableMove()
    {
        GetNewPosition();
        //reset
        pulled = false;
        //enable move
        canMove = true;
    }

    /// <summary>
    /// Setting antipull, or passing a null source, clears any pull in progress; EnableMove also
    /// ends a pull when the next walk leg starts.
    /// </summary>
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
        if (IsInvoking("EnableMove"))
        {
            CancelInvoke("EnableMove");
        }
        DisableMove();
        Invoke("EnableMove", 1f);
        // Lowering atkTime pushes the next attack back by 0.3 seconds per hit.
        atkTime -= 0.3f;
    }

    public override void Dead()
    {
        // Cancelling invokes and coroutines stops pending moves or wind-ups, and disabling the
        // component stops Update entirely.
        CancelInvoke();
        StopAllCoroutines();
        DisableMove();
        iTween.Stop(gameObject);
        enabled = false;
    }

    public override void SetTarget(Transform source)
    {

    }

    /// <summary>
    /// Each call halves attackDelay again, so 4 becomes 2 and then 1; the change takes effect from
    /// the next interval rolled in AttackSequence.
    /// </summary>
    public override void BerserkThresholdBreached()
    {
        //attack delay half
        status.attackDelay /= 2f;
    }
}
