/*
 * Drives a ranged enemy that wanders between random points, or stands still when isStatic, and on
 * a randomized timer winds up and fires pooled projectiles in one of four HunterShootType
 * patterns. Update handles pull first, then facing, walking and the attack timer; AttackSequence
 * stops walking, waits 0.3 seconds, sets isAttacking and fires the "attack" trigger. Attack spawns
 * the shots for the chosen pattern, then either starts another sequence at once or resumes walking
 * two seconds later. A dummy hunter can only be pulled; it never turns, walks or attacks.
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;
/// <summary>
/// Projectile patterns fired by Attack; each shot is rotated about the Y axis from the hunter's
/// facing.
/// </summary>
public enum HunterShootType { Single, TriSpread, FiveSpread, Surround }
public class EnemyAI_Hunter : EnemyAI
{
    public Transform caster;
    public Transform projectile;
    public HunterShootType type;
    public GameObject warningLine;
    public float lineWidth = 1;
    /// <summary>
    /// Static hunters never pick a destination or walk, and turn toward the player while they could
    /// move.
    /// </summary>
    public bool isStatic;
    /// <summary>
    /// When set, Attack never chains a follow-up sequence.
    /// </summary>
    public bool oneShot;
    /// <summary>
    /// Stops Update right after pull handling, so a dummy only ever moves when pulled.
    /// </summary>
    public bool dummy;
    private GameObject warning;
    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private Animator anim;
    private MonsterSpawner spawner;
    private float step;
    private float atkTime;
    private bool canMove;
    private Transform center;
    private float pullDistance;
    private float releaseDistance;
    private bool pulled;
    private Vector3 newPosition;
    private float initialAtkTime;
    /// <summary>
    /// True from the end of the wind-up until EnableMove, keeping the hunter turned toward the
    /// player while it shoots.
    /// </summary>
    private bool isAttacking;
    void Start()
    {
        // Integer overload, so the first attack comes after 1 or 2 seconds.
        initialAtkTime = Random.Range(1, 3);
        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;
        status = transform.GetComponent<EnemyStatus>();
        anim = transform.GetComponent<Animator>();
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        DestinationReached();
    }
    void Update()
    {
        //Target chasing
        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }
        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0);
            return;
        }
        if (pulled && center)
        {
            // Drags toward the pull source at 20 units per second on the hunter's own height; once
            // past releaseDistance the flag clears, though this frame's step still runs.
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
        if (dummy)
        {
            return;
        }
        if (isStatic && canMove)
        {
            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
        }
        if (isAttacking)
        {
            // Both this and the static branch may call LookUpdate in the same frame; both aim at
            // the player at the hunter's height.
            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
        }
        Walk();
        //Attack timer
        atkTime += Time.deltaTime;
        if (atkTime >= initialAtkTime)
        {
            atkTime = 0;
            StartCoroutine(AttackSequence());
        }
    }
    void Walk()
    {
        // Static hunters skip distance checks too, so DestinationReached never fires for them from
        // here.
        if (isStatic)
        {
            return;
        }
        distanceToTarget = Vector3.Distance(transform.position, newPosition);
        if (canMove)
        {
            // Arrival within 1 unit starts the one-second pause; otherwise the hunter steps at
            // moveSpeed per second.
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
    //Delay before starting to walk again
    void DestinationReached()
    {
        canMove = false;
        anim.SetFloat("speed", 0);
        Invoke("EnableMove", 1);
    }
    void GetNewPosition()
    {
        // Static hunters keep their destination untouched; Walk ignores it anyway.
        if (isStatic)
        {
            return;
        }
        // X and Z are drawn independently from the spawner's range, so destinations fall in a
        // square.
        float randomX = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);
        float randomZ = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);
        newPosition = new Vector3(randomX, transform.position.y, randomZ);
    }
    void Attack()
    {
        switch (type)
        {
            case HunterShootType.Single:
                // Single fires one shot straight ahead along the hunter's facing.
                Transform proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation);
                // Every shot gets its own damage roll of 95–105% of status.damage; with damage 20
                // each projectile carries 19 to 21.
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                break;
            case HunterShootType.TriSpread:
                // Three shots: straight ahead and 30 degrees to each side.
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation);
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * -30));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 30));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                break;
            case HunterShootType.FiveSpread:
                // Four shots at −22.5, −7.5, 7.5 and 22.5 degrees, 15 degrees apart, with none
                // straight ahead.
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * -22.5f));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 22.5f));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * -7.5f));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 7.5f));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                break;
            case HunterShootType.Surround:
                // Eight shots at 45-degree steps, covering a full circle.
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation);
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 45));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 90));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 135));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 180));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 225));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 270));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 315));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
                break;
            default:
                break;
        }
        if (!oneShot)
        {
            // Integer range 0–99, so 30 of 100 values chain straight into another wind-up, a 30%
            // chance per volley.
            if (UnityEngine.Random.Range(0, 100) < 30)
            {
                StartCoroutine(AttackSequence());
            }
            else
            {
                // Otherwise walking resumes after two seconds with a new destination.
                Invoke("EnableMove", 2);
            }
        }
        else
        {
            Invoke("EnableMove", 2);
        }
    }
    //Attack sequence timing
    IEnumerator AttackSequence()
    {
        // The next timed attack waits 80–110% of attackDelay; with attackDelay 5 that is 4 to 5.5
        // seconds.
        initialAtkTime = status.attackDelay * UnityEngine.Random.Range(0.8f, 1.1f);
        // Drops any queued EnableMove so walking can't resume during the wind-up.
        if (IsInvoking("EnableMove"))
        {
            CancelInvoke("EnableMove");
        }
        status.GetReady();
        DisableMove();
        // Wind-up pause before the hunter locks onto the player and plays its attack.
        yield return new WaitForSeconds(0.3f);
        isAttacking = true;
        anim.SetTrigger("attack");
    }
    void DisableMove()
    {
        canMove = false;
        anim.SetFloat("speed", 0);
    }
    void EnableMove()
    {
        GetNewPosition();
        // Clears isAttacking and any pull, and picks a new destination before walking resumes.
        isAttacking = false;
        pulled = false;
        canMove = true;
    }
    override public void Pull(Transform source, float distance, float maxDistance)
    {
        // Enemies with antipull drop any current pull and ignore new ones.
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
    override public void Hit()
    {
        // Replacing the pending EnableMove restarts the one-second stagger on every hit.
        if (IsInvoking("EnableMove"))
        {
            CancelInvoke("EnableMove");
        }
        DisableMove();
        Invoke("EnableMove", 1);
        // Pushes the next timed attack 0.3 seconds further away per hit.
        atkTime -= 0.3f;
    }
    override public void Dead()
    {
        // Shutdown order: cancel the queued walk, end any wind-up, freeze, stop tweens, then
        // disable Update.
        if (IsInvoking("EnableMove"))
        {
            CancelInvoke("EnableMove");
        }
        StopAllCoroutines();
        DisableMove();
        iTween.Stop(gameObject);
        enabled = false;
    }
    override public void SetTarget(Transform source)
    {

    }
}
