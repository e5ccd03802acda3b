/*
 * Drives a mage enemy that wanders between random points and periodically attacks the active
 * player. Update runs each frame: it idles on HOLD, drags the mage toward a pull center while
 * pulled, turns it toward the player, calls Walk, and starts AttackSequence once atkTime passes
 * initialAtkTime. AttackSequence freezes movement and then fires an animator trigger, or for a
 * boss runs Disaster, which drops spells at the player's feet in a timed loop. Movement resumes
 * through a delayed Invoke of EnableMove, which picks the next point; Hit, Shoot and Disaster
 * cancel any pending EnableMove before scheduling their own.
 */
using System.Collections;
using UnityEngine;
using EZ_Pooling;

public class EnemyAI_Mage : EnemyAI
{
    public GameObject projectile;

    public Transform shootProjectile;
    public Transform shootCaster;
    public bool isStatic;
    public bool rotatingAttack;
    public bool isBoss;
    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private Animator anim;
    private bool reached = true;
    private MonsterSpawner spawner;
    private float step;
    private float atkTime;
    private bool canMove;
    private bool isAttacking;
    private Transform center;
    private float pullDistance;
    private float releaseDistance;
    private bool pulled;
    private Vector3 newPosition;
    private float initialAtkTime;
    private int attackIdx = 1;
    private int disasterCount = 4;

    void Start()
    {
        // Both arguments are ints, so the int overload runs and the first attack comes after 1 or
        // 2 seconds, never 3.
        initialAtkTime = UnityEngine.Random.Range(1, 3);

        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;
        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();

        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        // Starts the pause-then-move cycle, so movement first begins one second after spawn.
        DestinationReached();
    }

    void Update()
    {
        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0);
            return;
        }

        // While pulled, the mage slides on the horizontal plane toward the center at 20 units per
        // second until within pullDistance. Drifting beyond releaseDistance ends the pull, and the
        // distance is full 3D, so height differences count.
        if (pulled && center)
        {
            distanceToTarget = Vector3.Distance(transform.position, center.position);
            if (distanceToTarget > releaseDistance) pulled = false;

            if (distanceToTarget > pullDistance)
            {
                step = 20f * Time.deltaTime;
                transform.position = Vector3.MoveTowards(transform.position,
                    new Vector3(center.position.x, transform.position.y, center.position.z), step);
            }
        }

        // Static mages face the player only while canMove is set, because Walk returns before its
        // own turning.
        if (isStatic && canMove)
        {
            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
        }

        if (isAttacking)
        {
            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
        }

        Walk();

        // The timer also runs during an attack, so the next delay counts from when the previous
        // sequence started, not from when it ended.
        atkTime += Time.deltaTime;
        if (atkTime >= initialAtkTime)
        {
            atkTime = 0f;
            StartCoroutine(AttackSequence());
        }
    }

    /// <summary>
    /// Heads for newPosition at moveSpeed. Within 1 unit it counts as arrived, and
    /// DestinationReached pauses a second before EnableMove picks another point.
    /// </summary>
    void Walk()
    {
        if (isStatic) return;

        distanceToTarget = Vector3.Distance(transform.position, newPosition);

        if (canMove)
        {
            if (distanceToTarget > 1)
            {
                step = status.moveSpeed * Time.deltaTime;
                anim.SetFloat("speed", 1);
                transform.position = Vector3.MoveTowards(transform.position, newPosition, step);
            }
            else
            {
                DestinationReached();
            }

            iTween.LookUpdate(gameObject, newPosition, 1);
        }
    }

    void DestinationReached()
    {
        canMove = false;
        anim.SetFloat("speed", 0);
        Invoke("EnableMove", 1);
    }

    /// <summary>
    /// Picks X and Z independently in the spawner's random range and keeps the current height.
    /// Static mages leave newPosition unchanged.
    /// </summary>
    void GetNewPosition()
    {
        if (isStatic) return;

        float randomX = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);
        float randomZ = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);

        newPosition =
            new Vector3(randomX, transform.position.y, randomZ);
    }

    /// <summary>
    /// Unlike Shoot, this schedules EnableMove without cancelling a pending one.
    /// </summary>
    void Attack()
    {
        float targetX = target.position.x;
        float targetZ = target.position.z;

        Vector3 targetPos = new Vector3(targetX, 0.01f, targetZ);

        GameObject bullet = Instantiate(projectile, targetPos, projectile.transform.rotation);
        bullet.GetComponent<MageSpell>().Set(transform, status.damage);

        Invoke("EnableMove", 2f);
    }

    void Shoot()
    {
        // Damage varies by plus or minus 5 percent: damage 100 gives between 95 and 105.
        Transform midProj = EZ_PoolManager.Spawn(shootProjectile, shootCaster.position,
            transform.rotation);
        midProj.GetComponent<EnemyProjectile>().Shoot(transform,
            UnityEngine.Random.Range(0.95f, 1.05f) * status.damage);

        if (IsInvoking("EnableMove")) CancelInvoke("EnableMove");

        Invoke("EnableMove", 2f);
    }

    IEnumerator AttackSequence()
    {
        // Re-rolls the next delay: attackDelay 5 gives between 4 and 5.5 seconds.
        initialAtkTime = status.attackDelay * UnityEngine.Random.Range(0.8f, 1.1f);

        if (IsInvoking("EnableMove")) CancelInvoke("EnableMove");

        status.GetReady();
        if (!isStatic) DisableMove();
        yield return new WaitForSeconds(0.3f);

        // Keeps the mage turning toward the player in Update until EnableMove clears this.
        isAttacking = true;

        if (!isBoss)
        {
            if (rotatingAttack)
            {

                // attackIdx starts at 1, so the first rotating attack is a shoot, then attack and
                // shoot alternate.
                if (attackIdx == 0)
                {
                    anim.SetTrigger("attack");
                    attackIdx = 1;
                }
                else
                {
                    anim.SetTrigger("shoot");
                    attackIdx = 0;
                }
            }
            else
            {
                anim.SetTrigger("attack");

            }
        }
        else
        {
            // The ult bool stays set until Disaster finishes its barrage, or until Dead clears it.
            anim.SetBool("ult", true);
            StartCoroutine(Disaster());
        }
    }

    /// <summary>
    /// Re-reads the player's position before each spell, so every drop tracks the player. Four
    /// spells with 0.55 second gaps last about 2.2 seconds; six after berserk last about 3.3.
    /// </summary>
    IEnumerator Disaster()
    {
        for (int i = 0; i < disasterCount; i++)
        {
            float targetX = target.position.x;
            float targetZ = target.position.z;
            Vector3 targetPos = new Vector3(targetX, 0.01f, targetZ);
            GameObject bullet = Instantiate(projectile, targetPos, projectile.transform.rotation);
            bullet.GetComponent<MageSpell>().Set(transform, status.damage);
            yield return new WaitForSeconds(0.55f);
        }

        initialAtkTime = status.attackDelay * UnityEngine.Random.Range(0.8f, 1.1f);

        anim.SetBool("ult", false);

        if (IsInvoking("EnableMove")) CancelInvoke("EnableMove");

        Invoke("EnableMove", 2f);
    }

    void DisableMove()
    {
        canMove = false;
        anim.SetFloat("speed", 0);
    }

    /// <summary>
    /// Choosing the new point first means Walk never heads for a stale destination. This also ends
    /// any pull and the face-the-player state of an attack.
    /// </summary>
    void EnableMove()
    {
        GetNewPosition();
        isAttacking = false;
        pulled = false;
        canMove = true;
    }

    /// <summary>
    /// Antipull enemies and a null source both clear the pull, so Update's pull branch stops.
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
    /// Stuns for one second and pushes the next attack back by 0.3 seconds. atkTime can go below
    /// zero, which only lengthens the wait.
    /// </summary>
    public override void Hit()
    {
        if (IsInvoking("EnableMove")) CancelInvoke("EnableMove");

        DisableMove();
        Invoke("EnableMove", 1f);
        atkTime -= 0.3f;
    }

    /// <summary>
    /// Disabling the component stops Update, and with it further attacks and pulls.
    /// </summary>
    public override void Dead()
    {
        anim.SetBool("ult", false);
        if (IsInvoking("EnableMove")) CancelInvoke("EnableMove");
        StopAllCoroutines();
        DisableMove();
        iTween.Stop(gameObject);
        enabled = false;
    }

    public override void SetTarget(Transform source)
    {
        //do nothing
    }

    /// <summary>
    /// Raises the boss barrage from four spells to six.
    /// </summary>
    public override void BerserkThresholdBreached()
    {
        disasterCount = 6;
    }
}
