/*
 * Drives a slow enemy that moves between random points with iTween tweens and, on a fixed
 * interval, either fires a fan of spores or drops poison bombs. Three loops share its state.
 * Update finds the target, respects hold and applies pulls. The FreeRoam coroutine checks once a
 * second whether to start a new tween. The AttackTimer coroutine starts attacks. The canMove and
 * reached flags gate roaming: DisableMove stops the roaming coroutine and any running tween, and
 * EnableMove restarts it. AttackSequence turns on super armor and picks a close or far attack.
 * Attack and PoisonBombs spawn their projectiles, turn super armor off and schedule EnableMove two
 * seconds later.
 */
using UnityEngine;
using System.Collections;

public class EnemyAI_GiantMushroom : EnemyAI {

    public Transform caster;
    public Transform projectile;
    public GameObject poisonBomb;
    public Transform[] bombPos;
    public float lineWidth = 1f;
    GameObject warning;

    private GameManager manager;

    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;

    private Animator anim;

    private MonsterSpawner spawner;

    float step;
    bool canMove = false;
    bool reached = true;

    private Transform center;
    private float pullDistance;
    private float releaseDistance;
    private bool pulled;
    private Coroutine freeRoam;

    // Use this for initialization
    void Start () {
        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;

        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();

        if(!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        // FreeRoam runs from the start but idles until EnableMove sets canMove a second later.
        Invoke("EnableMove", 1f);
        freeRoam = StartCoroutine(FreeRoam());
        StartCoroutine(AttackTimer());
    }
	
	// Update is called once per frame
	void Update () {
		if(target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0f);
            return;
        }

        // The pull uses the same rules as elsewhere: 20 units per second toward the center at the
        // enemy's own height, ending once it is farther than releaseDistance.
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
    }

    IEnumerator FreeRoam()
    {
        while (true)
        {
            if (canMove && !pulled)
            {
                // A new tween starts only after the previous one reports arrival, so with
                // one-second polling the enemy can pause up to a second at each point.
                if (reached && manager.state != GAME_STATE.HOLD)
                {
                    reached = false;
                    float randomX = Random.Range(spawner.minRandom, spawner.maxRandom);
                    float randomZ = Random.Range(spawner.minRandom, spawner.maxRandom);

                    Vector3 newPos = new Vector3(randomX, transform.position.y, randomZ);
                    this.transform.LookAt(newPos);

                    // In speed mode iTween derives the duration from distance divided by
                    // moveSpeed; on completion it calls DestinationReached on this object, which
                    // sets reached again.
                    iTween.MoveTo(this.gameObject, iTween.Hash("position", newPos, "speed", status.moveSpeed, "easetype", iTween.EaseType.linear, "oncomplete", "DestinationReached"));
                    anim.SetFloat("speed", 1f);
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator AttackTimer()
    {
        while (true)
        {
            // The timer keeps running whether or not an attack is still in progress, and during
            // hold it only skips the attack without resetting.
            yield return new WaitForSeconds(status.attackDelay);

            if (manager.state != GAME_STATE.HOLD) StartCoroutine(AttackSequence());
        }
    }

    void DestinationReached()
    {
        reached = true;
        anim.SetFloat("speed", 0f);
    }

    void Attack()
    {
        Transform spore;
        // main projectiles
        spore = EZ_Pooling.EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation*Quaternion.Euler(Vector3.up*-22.5f));
        spore.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
        spore = EZ_Pooling.EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 22.5f));
        spore.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);

        spore = EZ_Pooling.EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * -7.5f));
        spore.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
        spore = EZ_Pooling.EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 7.5f));
        spore.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);

        Invoke("EnableMove", 2f);

        GetComponent<EnemyHealth>().SuperArmor(false);
    }

    void PoisonBombs()
    {
        // One bomb spawns per bombPos entry at 1.5 times base damage. An empty array spawns none
        // but still resumes roaming and ends super armor.
        for (int i = 0; i < bombPos.Length; i ++)
        {
            GameObject bomb = Instantiate(poisonBomb, bombPos[i].position, Quaternion.identity);
            bomb.GetComponent<MageSpell>().Set(transform, status.damage * 1.5f);
        }

        Invoke("EnableMove", 2f);

        GetComponent<EnemyHealth>().SuperArmor(false);
    }

    IEnumerator AttackSequence()
    {
        // Cancelling a pending resume, such as the one Hit schedules, keeps the enemy from roaming
        // off during the wind-up.
        if (IsInvoking("EnableMove"))
        {
            CancelInvoke("EnableMove");
        }
        status.GetReady();
        GetComponent<EnemyHealth>().SuperArmor(true);
        DisableMove();

        yield return new WaitForSeconds(0.3f);

        iTween.LookUpdate(this.gameObject, new Vector3(target.position.x, this.transform.position.y, target.position.z), 0.2f);

        // A player within 6 units gets the "spell" trigger, and anyone farther gets "attack".
        if (Vector3.Distance(transform.position, target.position) <= 6)
        {
            anim.SetTrigger("spell");
        }
        else
        {
            anim.SetTrigger("attack");
        }
    }

    /// <summary>
    /// Clearing reached means a FreeRoam pass cannot start a tween until EnableMove sets it again.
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

        anim.SetFloat("speed", 0f);
    }

    /// <summary>
    /// The coroutine restarts fresh, and reached is true, so its first pass can choose a point at
    /// once.
    /// </summary>
    void EnableMove()
    {
        pulled = false;
        canMove = true;
        reached = true;

        if (freeRoam != null) StopCoroutine(freeRoam);
        freeRoam = StartCoroutine(FreeRoam());
    }

    /// <summary>
    /// Antipull enemies and a null source clear the pull; otherwise Update reads the stored center
    /// and distances.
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
    /// A hit halts roaming and its tween, and roaming resumes one second later; AttackTimer keeps
    /// running meanwhile.
    /// </summary>
    public override void Hit()
    {
        if (IsInvoking("EnableMove"))
        {
            CancelInvoke("EnableMove");
        }
        DisableMove();
        Invoke("EnableMove", 1f);
    }

    public override void Dead()
    {
        if (IsInvoking("EnableMove"))
        {
            CancelInvoke("EnableMove");
        }
        // StopAllCoroutines also ends AttackTimer, so no further attacks start.
        StopAllCoroutines();

        DisableMove();

        iTween.Stop(gameObject);

        enabled = false;
    }

    public override void SetTarget(Transform source)
    {
    }

}
