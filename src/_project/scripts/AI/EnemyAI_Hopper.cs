/*
 * Drives an enemy that wanders between random points and, on a timer, leaps at the player, moving
 * the parent object (HopperParentObj) rather than its own transform. Update advances an attack
 * timer only while the parent isn't hopping; AttackSequence freezes walking, turns toward the
 * player and fires the "hop" trigger, after which Hop starts the jump and Smash resolves the
 * landing. Elite hoppers chain further hops from Smash via NextHop, then cool down through
 * EnableHop. Wandering alternates between walking to newPosition and a one-second pause scheduled
 * with Invoke("EnableMove").
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;

public class EnemyAI_Hopper : EnemyAI
{
    public Transform caster;
    public GameObject shockwave;
    public float shockwaveRadius;
    public bool eliteHopper;
    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private Animator anim;
    private MonsterSpawner spawner;
    private float step;
    /// <summary>
    /// Hops already chained in the current elite sequence; reset to 0 when the chain ends.
    /// </summary>
    private float eliteHopCount = 0;
    /// <summary>
    /// Chained hops allowed after the first: with 3, Smash chains at counts 0, 1 and 2, so an elite
    /// sequence is four hops in all.
    /// </summary>
    private float hopMax = 3;
    /// <summary>
    /// Elite-only gate, cleared when a sequence starts and restored by EnableHop after the chain's
    /// cooldown.
    /// </summary>
    private bool canHop = true;
    private bool canMove;
    private HopperParentObj hopper;
    private float initialAtkTime;
    private float atkTime;
    /// <summary>
    /// True while an elite chain is in progress, so the attack timer can't start a second sequence
    /// on top of it.
    /// </summary>
    private bool multiHop;
    private Vector3 newPosition;
    private Transform center;
    private float pullDistance;
    private float releaseDistance;
    private bool pulled;
    void Start()
    {
        // The integer overload excludes the maximum, so the first attack comes after 1 to 5 whole
        // seconds.
        initialAtkTime = Random.Range(1, 6);
        // Needs a HopperParentObj on the parent; every move, turn and hop below is applied to that
        // parent.
        hopper = transform.parent.GetComponent<HopperParentObj>();
        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;
        status = transform.GetComponent<EnemyStatus>();
        anim = transform.GetComponent<Animator>();
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        // Starts with the one-second pause, so the first destination is picked by EnableMove.
        DestinationReached();
    }
    void Update()
    {
        //Target chasing
        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }
        // While the game is on hold nothing advances, including the attack timer and any pull.
        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0);
            return;
        }
        if (pulled && center)
        {
            // Pull drags the parent toward the source at 20 units per second on its own height
            // until within pullDistance; beyond releaseDistance the flag clears, but this frame's
            // step still runs.
            distanceToTarget = Vector3.Distance(hopper.transform.position, center.position);
            if (distanceToTarget > releaseDistance)
            {
                pulled = false;
            }
            if (distanceToTarget > pullDistance)
            {
                step = 20 * Time.deltaTime;
                hopper.transform.position = Vector3.MoveTowards(hopper.transform.position, new Vector3(center.position.x, hopper.transform.position.y, center.position.z), step);
            }
        }
        Walk();
        if (!hopper.isHopping)
        {
            //Attack timer
            atkTime += Time.deltaTime;
            if (atkTime >= initialAtkTime && !multiHop)
            {
                atkTime = 0;
                // If the elite gate blocks the attack this value stands; otherwise AttackSequence
                // replaces it at once with a randomized one.
                initialAtkTime = status.attackDelay;
                if (eliteHopper)
                {
                    if (canHop)
                    {
                        StartCoroutine(AttackSequence());
                    }
                }
                else
                {
                    StartCoroutine(AttackSequence());
                }
            }
        }
    }
    void Walk()
    {
        // Within 1 unit of newPosition counts as arrived, which triggers the pause instead of
        // another step.
        distanceToTarget = Vector3.Distance(hopper.transform.position, newPosition);
        if (canMove)
        {
            if (distanceToTarget > 1)
            {
                step = status.moveSpeed * Time.deltaTime;
                anim.SetFloat("speed", 1);
                hopper.transform.position = Vector3.MoveTowards(hopper.transform.position, newPosition, step);
            }
            else
            {
                DestinationReached();
            }
            iTween.LookUpdate(hopper.gameObject, newPosition, 1);
        }
    }
    //Delay before starting to walk again
    void DestinationReached()
    {
        // Clearing canMove stops Walk from calling this again every frame while the EnableMove
        // invoke is pending.
        canMove = false;
        anim.SetFloat("speed", 0);
        Invoke("EnableMove", 1);
    }
    void GetNewPosition()
    {
        // Picks X and Z independently from the spawner's range, so destinations fall in a square
        // area.
        float randomX = Random.Range(spawner.minRandom, spawner.maxRandom);
        float randomZ = Random.Range(spawner.minRandom, spawner.maxRandom);
        newPosition = new Vector3(randomX, transform.position.y, randomZ);
    }
    //Attack sequence timing
    IEnumerator AttackSequence()
    {
        // Randomized to 80–110% of attackDelay; with attackDelay 4 the next attack waits 3.2 to
        // 4.4 seconds.
        initialAtkTime = status.attackDelay * Random.Range(0.8f, 1.1f);
        if (eliteHopper)
        {
            canHop = false;
        }
        // With no argument this cancels every pending invoke on this component, so a queued
        // EnableMove can't restart walking during the jump.
        CancelInvoke();
        status.GetReady();
        GetComponent<EnemyHealth>().SuperArmor(true);
        DisableMove();

        yield return new WaitForSeconds(0.2f);
        // Turns the parent to face the player at its own height after the 0.2-second wind-up.
        iTween.LookUpdate(hopper.gameObject, new Vector3(target.position.x, hopper.transform.position.y, target.position.z), 0.2f);
        anim.SetTrigger("hop");
    }
    //Attack animation event
    public void Hop()
    {
        // The player's position is read at this moment and handed to the parent, which performs
        // the jump.
        hopper.Hop(target.position);
    }
    //Animation event on hitting the ground
    public void Smash()
    {
        // Restarts the attack timer from landing rather than from the start of the attack.
        atkTime = 0;
        anim.SetTrigger("smash");
        CamShaker.instance.Shake(2, 0.6f);
        Instantiate(shockwave, caster.position, Quaternion.identity);
        // Only colliders on the "Hero" layer within shockwaveRadius count, and only the first one
        // found takes damage and a 1.5-second stun; any exception is caught and logged.
        Collider[] heroList = Physics.OverlapSphere(caster.position, shockwaveRadius, 1 << LayerMask.NameToLayer("Hero"));
        if (heroList.Length > 0)
        {
            try
            {
                heroList[0].GetComponent<PlayerHealth>().TakeDamage(transform, status.damage);
                heroList[0].GetComponent<PlayerHealth>().Stun(1.5f);
            }
            catch
            {
                Debug.Log("SMASH FAIL");
            }
        }
        if (!eliteHopper)
        {
            GetComponent<EnemyHealth>().SuperArmor(false);
            Invoke("EnableMove", 1);
        }
        else
        {
            // Trace with hopMax 3: Smash at counts 0, 1, 2 chains NextHop half a second later; at
            // count 3 the chain ends, armor drops and the count resets.
            if (eliteHopCount < hopMax)
            {
                multiHop = true;
                Invoke("NextHop", 0.5f);
                eliteHopCount++;
            }
            else
            {
                multiHop = false;
                GetComponent<EnemyHealth>().SuperArmor(false);
                eliteHopCount = 0;
                Invoke("EnableMove", 1);
                // EnableHop waits for the delay AttackSequence randomized, so the elite's next
                // sequence can't start earlier.
                Invoke("EnableHop", initialAtkTime);
            }
        }
    }

    /// <summary>
    /// Re-aims and re-triggers the hop without AttackSequence, so GetReady isn't called again and
    /// super armor stays on.
    /// </summary>
    void NextHop()
    {
        iTween.LookUpdate(hopper.gameObject, new Vector3(target.position.x, hopper.transform.position.y, target.position.z), 0.2f);
        anim.SetTrigger("hop");
    }

    void DisableMove()
    {
        canMove = false;
        anim.SetFloat("speed", 0);
    }

    void EnableMove()
    {
        GetNewPosition();
        pulled = false;
        canMove = true;
    }
    void EnableHop()
    {
        canHop = true;
    }
    override public void Pull(Transform source, float distance, float maxDistance)
    {
        // A hopper in mid-jump ignores pulls entirely.
        if (hopper.isHopping)
        {
            return;
        }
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
        // Staggers for half a second, then resumes walking toward a fresh destination.
        CancelInvoke("EnableMove");
        DisableMove();
        Invoke("EnableMove", 0.5f);
    }
    override public void Dead()
    {
        hopper.DestroyWarning();
        CancelInvoke();
        StopAllCoroutines();
        DisableMove();
        iTween.Stop(hopper.gameObject);
        enabled = false;
        // Snaps this object back onto its parent's origin.
        transform.localPosition = Vector3.zero;
    }
    override public void SetTarget(Transform source)
    {

    }
    override public void BerserkThresholdBreached()
    {
        // Raises the chain limit, making each elite sequence six hops instead of four.
        hopMax = 5;
    }
}
