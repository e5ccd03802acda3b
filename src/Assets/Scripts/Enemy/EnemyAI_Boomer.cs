/*
 * Drives an enemy that wanders between random points inside the spawner's range and throws a
 * boomerang at the player every few seconds. Update does the per-frame work in order: it finds the
 * target, stops on hold, applies any pull, walks, and advances the attack timer. The canMove flag
 * gates walking. DestinationReached clears it and schedules EnableMove one second later, which
 * picks the next point. AttackSequence cancels pending invokes, stops movement and triggers the
 * attack animation. Attack then hides the weapon and launches the boomerang, and GetWeapon shows
 * it again and resumes walking unless the enemy is tagged Dead.
 */
using UnityEngine;
using System.Collections;

public class EnemyAI_Boomer : EnemyAI {

    public Transform caster;
    public GameObject projectile;
    public GameObject readyFx;
    public GameObject weapon;

    private GameManager manager;

    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;

    private Animator anim;

    private MonsterSpawner spawner;

    float step;
    private float atkTime;
    private bool canMove = false;

    private Transform center;
    private float pullDistance;
    private float releaseDistance;
    private bool pulled;

    private Vector3 newPosition;
    private float initialAtkTime;

    // Use this for initialization
    void Start () {
		// The int overload of Random.Range excludes its maximum, so the first attack comes after 1
		// or 2 seconds.
		initialAtkTime = Random.Range(1,3);
        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;

        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();

        if(!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        // Starting as if a destination were reached keeps the enemy standing for one second before
        // EnableMove chooses its first point.
        DestinationReached();
    }
	
	// Update is called once per frame
	void Update () {
        if(target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        // Returning here also freezes the attack timer while the game is held.
        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0f);
            return;
        }

        // The pull drags the enemy toward the center at 20 units per second, keeping its own
        // height. Past releaseDistance the pull ends, but this frame still moves it: with
        // pullDistance 2, releaseDistance 10 and a distance of 12, pulled is cleared and the step
        // still applies.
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

        Walk();

        atkTime += Time.deltaTime;
        // Later delays come from AttackSequence; with attackDelay 3 the next attack falls between
        // 2.4 and 3.3 seconds.
        if (atkTime >= initialAtkTime)
        {
            atkTime = 0;
            StartCoroutine(AttackSequence());
        }
    }

    private void Walk()
    {
        distanceToTarget = Vector3.Distance(transform.position, newPosition);

        if (canMove)
        {
            // Within one unit of the waypoint counts as arrived, which stops the enemy and starts
            // the one-second wait.
            if (distanceToTarget > 1)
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

    void DestinationReached()
    {
        canMove = false;
        anim.SetFloat("speed", 0f);

        Invoke("EnableMove", 1f);
    }

    void GetNewPosition()
    {
        // X and Z are drawn independently from the same range, and Y stays at the enemy's height
        // so movement stays level.
        float randomX = Random.Range(spawner.minRandom, spawner.maxRandom);
        float randomZ = Random.Range(spawner.minRandom, spawner.maxRandom);

        newPosition = new Vector3(randomX, transform.position.y, randomZ);
    }

    void Attack()
    {
        weapon.SetActive(false);

        GameObject projectileObj = Instantiate(projectile, caster.position, transform.rotation);
        // Damage varies by plus or minus 5%, and the aim point is the target raised by the
        // caster's world height.
        projectileObj.GetComponent<EnemyBoomerang>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage, target.position + Vector3.up * caster.transform.position.y);
    }

    IEnumerator AttackSequence()
    {
        initialAtkTime = status.attackDelay * Random.Range(0.8f, 1.1f);

        // Clearing pending invokes stops a scheduled EnableMove from restarting the walk during
        // the wind-up.
        CancelInvoke();
        status.GetReady();

        DisableMove();

        yield return new WaitForSeconds(0.5f);
        if (readyFx)
        {
            readyFx.SetActive(true);
        }
        iTween.LookUpdate(this.gameObject, new Vector3(target.position.x, this.transform.position.y, target.position.z), 0.2f);
        anim.SetTrigger("attack");
    }

    void DisableMove()
    {
        canMove = false;
        anim.SetFloat("speed", 0f);
    }

    void EnableMove()
    {
        GetNewPosition();
        pulled = false;
        canMove = true;
    }

    public void GetWeapon()
    {
        weapon.SetActive(true);
        if (CompareTag("Dead"))
        {
            return;
        }
        EnableMove();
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
    /// A resume is scheduled only while the weapon is visible; otherwise the enemy waits for
    /// GetWeapon.
    /// </summary>
    public override void Hit()
    {
        CancelInvoke();
        DisableMove();
        if (weapon.activeSelf)
        {
            Invoke("EnableMove", 2f);
        }
    }

    public override void Dead()
    {
        CancelInvoke();
        StopAllCoroutines();

        DisableMove();

        iTween.Stop(gameObject);

        // Disabling the component stops Update, so neither the attack timer nor walking runs
        // again.
        enabled = false;
    }

    public override void SetTarget(Transform source)
    {
    }

}
