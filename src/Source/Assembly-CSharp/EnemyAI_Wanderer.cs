/*
 * Controls a wandering enemy whose behavior depends on its WandererType. Start launches
 * AttackCycle for every type except healer, plus DropAttackObjects for undefiend or HealAllyAround
 * for healer. FreeRoam hands each leg of movement to iTween and waits for DestinationReached to
 * set reached. DisableMove and EnableMove stop and restart that coroutine, and AttackCycle, Hit,
 * ForceSnare, Release and Dead all go through them. Update only handles target lookup and pulls.
 */
using System.Collections;
using UnityEngine;
using EZ_Pooling;

public class EnemyAI_Wanderer : EnemyAI
{

    public WandererType type;
    public Transform attackObj;
    public float radius;
    public bool isStatic;
    public ParticleSystem indicator;
    public GameObject deathAtk;
    public Transform deathAtkSrc;
    [HideInInspector]
    public bool bladeMail;
    private float distanceToTarget;
    private bool reached = true;
    private GameManager manager;
    private Transform target;
    private EnemyStatus status;
    private Animator anim;
    private MonsterSpawner spawner;
    private float step;
    private bool canMove;
    private bool attackActive;
    private Transform center;
    private float pullDistance;
    private float releaseDistance;
    private bool pulled;
    private Coroutine freeRoam;


    void Start()
    {
        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;
        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();

        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        // The first roam leg begins one second after spawn.
        Invoke("EnableMove", 1);

        if (type != WandererType.healer) StartCoroutine(AttackCycle());
        if (type == WandererType.undefiend) StartCoroutine(DropAttackObjects());
        if (type == WandererType.healer) StartCoroutine(HealAllyAround());
    }

    void Update()
    {
        // Static wanderers skip the target lookup and all pull handling.
        if (isStatic) return;

        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0);
            return;
        }

        // Uses the same pull rule as the mage: slide at 20 units per second toward the center
        // until within pullDistance, and release once beyond releaseDistance.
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
    }

    IEnumerator FreeRoam()
    {
        while (true)
        {
            // A leg starts only when the enemy is free, not pulled, not on HOLD, and the previous
            // leg has finished. Polling once a second leaves up to a second idle between legs.
            if (canMove && !pulled && reached && manager.state != GAME_STATE.HOLD)
            {
                reached = false;

                float randomX = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);
                float randomZ = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);

                Vector3 newPosition =
                    new Vector3(randomX, transform.position.y, randomZ);

                transform.LookAt(newPosition);

                // iTween moves at moveSpeed and calls DestinationReached on this object on
                // arrival, which lets the next poll start a new leg.
                iTween.MoveTo(gameObject, iTween.Hash("position", newPosition, "speed", status.moveSpeed,
                    "easetype", iTween.EaseType.linear, "oncomplete", "DestinationReached"));

                anim.SetFloat("speed", 1);
            }

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Each pass toggles attackActive. Activation adds a 0.8 second wind-up, so with attackDelay 3
    /// the attack stays on for 3 seconds and off for about 3.8.
    /// </summary>
    IEnumerator AttackCycle()
    {
        while (true)
        {
            yield return new WaitForSeconds(status.attackDelay);

            if (!attackActive)
            {
                status.GetReady();
                DisableMove();
                yield return new WaitForSeconds(0.8f);
                ActivateAttack();
                EnableMove();

                if (indicator) indicator.Play();

            }
            else
            {
                attackActive = false;

                if (indicator) indicator.Stop();
            }

            // Blademail mirrors attackActive onto attackObj and the public bladeMail flag on every
            // pass.
            if (type == WandererType.blademail) BladeMail(attackActive);
        }

    }

    void BladeMail(bool active)
    {
        if (attackObj) attackObj.gameObject.SetActive(active);
        this.bladeMail = active;
    }

    /// <summary>
    /// radius doubles as the interval in seconds between drops of a pooled attackObj. Nothing drops
    /// while the attack is inactive or the game is not PLAYING.
    /// </summary>
    IEnumerator DropAttackObjects()
    {
        while (true)
        {
            if (manager.state == GAME_STATE.PLAYING)
            {
                if (attackActive && attackObj)
                {
                    EZ_PoolManager.Spawn(attackObj, transform.position, Quaternion.identity);
                }
            }

            yield return new WaitForSeconds(radius);
        }

    }

    IEnumerator HealAllyAround()
    {
        while (true)
        {
            if (manager.state == GAME_STATE.PLAYING)
            {
                // Heals every collider on the Enemy layer within radius by 5 every 2 seconds,
                // skipping this enemy's own transform.
                Collider[] hitColliders = Physics.OverlapSphere(transform.position, radius,
                    1 << LayerMask.NameToLayer("Enemy"));
                if (hitColliders != null && hitColliders.Length > 0)
                {
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].transform != transform)
                        {
                            hitColliders[i].GetComponent<EnemyHealth>().Heal(5);
                        }
                    }
                }
            }

            yield return new WaitForSeconds(2);
        }
    }

    void ActivateAttack()
    {
        attackActive = true;
    }

    void DestinationReached()
    {
        reached = true;
        anim.SetFloat("speed", 0);
    }

    /// <summary>
    /// Clearing reached as well as canMove keeps a leftover FreeRoam check from starting a leg
    /// until EnableMove sets both again.
    /// </summary>
    void DisableMove()
    {
        if (freeRoam != null)
        {
            StopCoroutine(freeRoam);
            freeRoam = null;
        }
        iTween.Stop(gameObject);
        canMove = false;
        reached = false;
        anim.SetFloat("speed", 0);
    }

    /// <summary>
    /// Restarts FreeRoam from scratch so only one roam loop runs. Static wanderers instead fire the
    /// attack trigger, so each EnableMove from Start, AttackCycle, Hit or Release plays an attack.
    /// </summary>
    void EnableMove()
    {
        pulled = false;
        canMove = true;
        reached = true;

        if (!isStatic)
        {
            if (freeRoam != null) StopCoroutine(freeRoam);
            freeRoam = StartCoroutine(FreeRoam());
        }
        else anim.SetTrigger("attack");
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
    /// Stuns for one second, replacing any pending EnableMove.
    /// </summary>
    public override void Hit()
    {
        if (IsInvoking("EnableMove")) CancelInvoke("EnableMove");

        DisableMove();
        Invoke("EnableMove", 1f);
    }

    public override void Dead()
    {
        if (IsInvoking("EnableMove")) CancelInvoke("EnableMove");
        StopAllCoroutines();
        DisableMove();
        iTween.Stop(gameObject);
        enabled = false;
        // Invoke still fires after the component is disabled, so the death attack lands one second
        // after death.
        Invoke("DeathAttack", 1f);
    }

    /// <summary>
    /// Only when deathAtk is set does this spawn the spell and destroy the enemy 0.1 seconds later.
    /// </summary>
    void DeathAttack()
    {
        if (deathAtk)
        {
            GameObject bullet = Instantiate(deathAtk, deathAtkSrc.position, deathAtk.transform.rotation);
            bullet.GetComponent<MageSpell>().Set(transform, status.damage);
            Destroy(gameObject, 0.1f);
        }
    }

    public override void SetTarget(Transform source)
    {
        //do nothing    
    }

    public override void ForceSnare()
    {
        DisableMove();
    }

    public override void Release()
    {
        // Objects tagged Dead stay stopped when a snare ends.
        if (gameObject.CompareTag("Dead")) return;

        EnableMove();
    }
}
