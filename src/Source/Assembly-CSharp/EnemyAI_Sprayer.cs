/*
 * Drives a stationary sprayer enemy that turns toward the player and, on a timer, alternates
 * regular attacks with a burrow-and-strike move. Update counts up atkTime and starts either the
 * AttackSequence or the Burrow coroutine, tracking the cycle in attackCount. The animator's
 * triggers call back into Attack, Shoot and BurrowStrike, which deal the damage. Shoot, AttackEnd
 * and Hit adjust atkTime, so they change when the next attack starts. The burrowing flag stops
 * Update while a burrow runs.
 */
using System.Collections;
using UnityEngine;
using EZ_Pooling;

public class EnemyAI_Sprayer : EnemyAI
{

    public Transform projectile;
    public Transform projSource;
    public ParticleSystem spray;
    public GameObject debuff;
    public GameObject burrowStrikeWarning;
    public float lerpSpeed;
    public float rangedAttackThreshold;
    public bool isStatic = true;
    public bool minion;
    private Vector3 bodyRot;
    private GameManager manager;
    private Transform target;
    private GameObject shadow;
    private EnemyStatus status;
    private EnemyHealth health;
    private Animator anim;
    private MonsterSpawner spawner;
    private float step;
    private float atkTime;
    private bool canMove;
    private bool burrowing;
    private int attackCount = 0;
    private Vector3 newPosition;
    private float initialAtkTime;
    private bool isAttacking;


    void Start()
    {
        // The int overload of Random.Range excludes its maximum, so the first attack waits either
        // 1 or 2 seconds.
        initialAtkTime = UnityEngine.Random.Range(1, 3);

        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;
        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        bodyRot = transform.rotation.eulerAngles;
        shadow = transform.Find("shadow").gameObject;
        health = GetComponent<EnemyHealth>();
    }

    void Update()
    {
        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        if (manager.state == GAME_STATE.HOLD) return;

        // Turning and the attack timer both pause while underground, so atkTime stays where Burrow
        // left it.
        if (!burrowing)
        {
            Vector3 vectorToTarget = target.position - transform.position;
            Quaternion q = Quaternion.LookRotation(vectorToTarget);
            Vector3 lookRot = Quaternion.Slerp(transform.rotation, q, lerpSpeed * Time.deltaTime).eulerAngles;

            transform.eulerAngles = lookRot;

            atkTime += Time.deltaTime;
            // initialAtkTime is re-rolled by each AttackSequence and Burrow, so the gap between
            // attacks varies from one attack to the next.
            if (atkTime >= initialAtkTime)
            {
                atkTime = 0f;

                attackCount++;

                if (minion)
                {
                    if (attackCount == 3)
                    {
                        StartCoroutine(Burrow());
                        attackCount = 0;
                    }
                    else
                    {
                        StartCoroutine(AttackSequence());
                    }
                }
                else
                {
                    // Non-minions attack on counts 1 to 3 and burrow on count 4; minions burrow on
                    // count 3, after two attacks.
                    if (attackCount == 4)
                    {
                        StartCoroutine(Burrow());
                        attackCount = 0;
                    }
                    else
                    {
                        StartCoroutine(AttackSequence());
                    }
                }

            }
        }
    }

    void Shoot()
    {
        if (attackCount < 3)
        {
            atkTime = 0;
        }

        Transform midProj = EZ_PoolManager.Spawn(projectile, projSource.position,
            transform.rotation);
        midProj.GetComponent<EnemyProjectile>().Shoot(transform,
            UnityEngine.Random.Range(0.95f, 1.05f) * status.damage);

        if (minion)
        {
            if (attackCount == 2)
            {
                // This gives a head start on the next attack: with attackDelay 2, atkTime becomes
                // 1.4 against an initialAtkTime of 1.6 to 2.2, so the next attack comes 0.2 to 0.8
                // seconds later.
                atkTime = status.attackDelay * 0.7f;
            }

            Invoke("EnableMove", 1f);
        }
        else
        {
            if (attackCount == 2)
            {
                atkTime = status.attackDelay * 0.7f;
            }

            Invoke("EnableMove", 3f);
        }

    }

    void AttackBegin()
    {
        atkTime = 0f;
        spray.Play();
    }

    void AttackEnd()
    {
        if (attackCount < 3)
        {
            atkTime = 0;
        }

        EnableMove();
    }

    IEnumerator AttackSequence()
    {
        // The attack waits about 0.8 to 1.1 times the status attackDelay.
        initialAtkTime = status.attackDelay * UnityEngine.Random.Range(0.8f, 1.1f);

        DisableMove();
        yield return new WaitForSeconds(0.3f);
        isAttacking = true;

        if (minion)
        {
            anim.SetTrigger("attack");
        }
        else
        {
            float distance = Vector3.Distance(transform.position, target.position);

            // Non-minions switch on range: melee "attack" when near the player, the ranged "shoot"
            // animation when farther than rangedAttackThreshold.
            if (distance < rangedAttackThreshold)
            {
                anim.SetTrigger("attack");
            }
            else
            {
                anim.SetTrigger("shoot");
            }
        }
    }

    //called in animation
    public void Attack()
    {
        // Any exception from a missing PlayerHealth or debuff component is swallowed, so a failed
        // hit does nothing.
        PlayerHealth ph = target.GetComponent<PlayerHealth>();
        try
        {
            // The melee hit deals half the status damage, and the debuff is only applied when the
            // player is neither blocking nor guarding.
            ph.TakeDamage(transform, status.damage / 2);
            if (debuff && ph.block == false && ph.guard == false)
            {
                GameObject pd = Instantiate(debuff, Vector3.zero, Quaternion.identity);
                pd.GetComponent<PlayerDebuff>().InflictDebuff(target, status.damage, 3);
            }
        }
        catch
        {
        }
    }

    IEnumerator Burrow()
    {
        burrowing = true;
        initialAtkTime = status.attackDelay * UnityEngine.Random.Range(0.8f, 1.1f);

        DisableMove();
        anim.SetTrigger("burrow");

        if (minion)
        {
            // Minions get super armor for the whole burrow, cleared after the strike.
            health.SuperArmor(true);

            yield return new WaitForSeconds(1f);
            shadow.SetActive(false);
            // Turning off the collider and the shadow keeps the enemy from being hit while it is
            // underground.
            GetComponent<Collider>().enabled = false;
            yield return new WaitForSeconds(1f);

            // Minions come up at a random x and z within the spawner's range, keeping their
            // height.
            float randomX = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);
            float randomZ = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);

          
            newPosition =
                new Vector3(randomX, transform.position.y, randomZ);
            transform.position = newPosition;

            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return new WaitForSeconds(1f);
            shadow.SetActive(false);
            GetComponent<Collider>().enabled = false;

            yield return new WaitForSeconds(4f);
            // Non-minions come up under the player's position as it is after the 4-second wait,
            // with a 0.3-second warning before the strike.
            transform.position = target.position;
            if (burrowStrikeWarning)
            {
                Instantiate(burrowStrikeWarning, transform.position, burrowStrikeWarning.transform.rotation);
            }
            yield return new WaitForSeconds(0.3f);
        }

        shadow.SetActive(true);
        anim.SetTrigger("strike");
        GetComponent<Collider>().enabled = true;
        yield return new WaitForSeconds(1f);

        if (minion)
        {
            health.SuperArmor(false);
        }

        // attackCount is already 0, and Update left atkTime untouched while burrowing, so setting
        // the threshold to 0 starts a regular attack on the first frame after the burrow.
        initialAtkTime = 0;
        burrowing = false;
    }

    // called from animation
    public void BurrowStrike()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, 4f,
            1 << LayerMask.NameToLayer("Hero"));
        foreach (Collider hitCollider in hitColliders)
        {
            try
            {
                PlayerHealth hp = hitCollider.GetComponent<PlayerHealth>();
                hp.TakeDamage(transform, status.damage * 2);
            }
            catch
            {
            }
        }

        CamShaker.instance.ShakeWithParam(0.3f, 0.3f);
    }

    void DisableMove()
    {
        canMove = false;
        anim.SetFloat("speed", 0);
    }

    void EnableMove()
    {
        isAttacking = false;
        canMove = true;
    }

    public override void Pull(Transform source, float distance, float maxDistance)
    {
    }

    public override void Hit()
    {
        // Cancelling any pending EnableMove first means a hit always restarts the 1-second
        // stagger. The -0.3 on atkTime delays the next attack by that much.
        if (IsInvoking("EnableMove")) CancelInvoke("EnableMove");
        DisableMove();
        Invoke("EnableMove", 1f);
        atkTime -= 0.3f;
    }

    public override void Dead()
    {
        if (IsInvoking("EnableMove")) CancelInvoke("EnableMove");
        // Stopping the coroutines keeps a running burrow from moving or re-enabling the body.
        // Disabling the component stops Update.
        StopAllCoroutines();
        DisableMove();
        iTween.Stop(gameObject);
        enabled = false;
    }

    public override void SetTarget(Transform source)
    {
        //do nothing
    }
}
