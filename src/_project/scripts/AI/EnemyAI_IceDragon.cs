/*
 * Drives a spellcasting enemy that roams by iTween tweens and casts ice rain at the player on a
 * fixed interval. FreeRoam polls once a second and starts a linear MoveTo toward a random point
 * when canMove, reached and not pulled all hold; the tween's oncomplete sets reached again.
 * AttackTimer starts AttackSequence every attackDelay seconds, which stops roaming and fires the
 * "spell" trigger; IceRainLaunch then sends a visual upward and schedules IceRain, which drops six
 * ice bursts around the player. DisableMove and EnableMove stop and restart the roaming coroutine
 * and its tween.
 */
using UnityEngine;
using System.Collections;

public class EnemyAI_IceDragon : EnemyAI
{
    public Transform caster;
    public Transform iceRainCaster;
    public GameObject iceRain;
    public GameObject iceBurst;
    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private Animator anim;
    private MonsterSpawner spawner;
    private float step;
    private bool canMove;
    private Transform center;
    private float pullDistance;
    private float releaseDistance;
    private bool pulled;
    /// <summary>
    /// Starts true so the first FreeRoam pass can choose a destination; cleared while a tween runs
    /// or movement is disabled.
    /// </summary>
    private bool reached = true;
    /// <summary>
    /// Handle to the running FreeRoam loop, kept so DisableMove and EnableMove can stop it.
    /// </summary>
    private Coroutine freeRoam;
    void Start()
    {
        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;
        status = transform.GetComponent<EnemyStatus>();
        anim = transform.GetComponent<Animator>();
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        // canMove stays false until this fires; EnableMove then replaces the FreeRoam loop started
        // on the next line with a fresh one.
        Invoke("EnableMove", 1);
        freeRoam = StartCoroutine(FreeRoam());
        StartCoroutine(AttackTimer());
    }

    void Update()
    {
        // On hold the target lookup and pull are skipped; the coroutines keep running but check
        // the state themselves.
        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0);
            return;
        }
        //Target chasing
        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }
        if (pulled && center)
        {
            // Drags toward the pull source at 20 units per second on the dragon's own height;
            // beyond releaseDistance the flag clears, though this frame's step still runs.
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
    //Free roaming status
    IEnumerator FreeRoam()
    {
        while (true)
        {
            // While pulled no new tween starts, but one already running isn't stopped here.
            if (canMove && !pulled && reached && manager.state != GAME_STATE.HOLD)
            {
                reached = false;
                float randomX = Random.Range(spawner.minRandom, spawner.maxRandom);
                float randomZ = Random.Range(spawner.minRandom, spawner.maxRandom);
                Vector3 newPosition = new Vector3(randomX, transform.position.y, randomZ);
                // Faces the destination instantly; the tween then moves at moveSpeed units per
                // second and calls DestinationReached on arrival.
                transform.LookAt(newPosition);
                iTween.MoveTo(gameObject, iTween.Hash(
                    "position", newPosition,
                    "speed", status.moveSpeed,
                    "easetype", iTween.EaseType.linear,
                    "oncomplete", "DestinationReached"
                    ));
                anim.SetFloat("speed", 1);
            }
            yield return new WaitForSeconds(1);
        }
    }
    //Attack timer
    IEnumerator AttackTimer()
    {
        while (true)
        {
            // attackDelay is read on every pass, so changes to it apply from the next wait; a cast
            // falling on hold is skipped, not postponed.
            yield return new WaitForSeconds(status.attackDelay);
            if (manager.state != GAME_STATE.HOLD) StartCoroutine(AttackSequence());
        }
    }
    void DestinationReached()
    {
        reached = true;
        anim.SetFloat("speed", 0);
    }
    //Attack animation events - Ice Rain
    void IceRainLaunch()
    {
        // Roaming restarts one second after launch, and super armor ends here rather than when the
        // rain lands.
        Invoke("EnableMove", 1);
        GameObject iceRainObj = Instantiate(iceRain, iceRainCaster.position, Quaternion.identity);
        // Raises the visual 20 units above the dragon over 3 seconds; it is destroyed a second
        // after the rain begins.
        iTween.MoveTo(iceRainObj, iTween.Hash(
            "y", transform.position.y + 20f,
            "time", 3,
            "easetype", iTween.EaseType.easeOutQuad
            ));
        Invoke("IceRain", 3);
        Destroy(iceRainObj, 4);
        transform.GetComponent<EnemyHealth>().SuperArmor(false);
    }
    void IceRain()
    {

        for (int i = 0; i < 6; i++)
        {
            // Each drop lands up to 8 units from the player on each axis; a roll of 0.5 puts it 4
            // units toward negative X from the player.
            float randomX = target.position.x - Random.Range(-1f, 1f) * 8;
            float randomZ = target.position.z - Random.Range(-1f, 1f) * 8;
            Vector3 landPos = new Vector3(randomX, 0.01f, randomZ);
            Vector3 abovePos = new Vector3(randomX, 20f, randomZ);
            // The falling visual drops from height 20 to 0 in one second, while the burst below is
            // created at once at its landing point.
            GameObject obj = Instantiate(iceRain, abovePos, Quaternion.identity);
            iTween.MoveTo(obj, iTween.Hash(
            "y", 0,
            "time", 1,
            "easetype", iTween.EaseType.easeOutQuad
            ));
            Destroy(obj, 1);
            GameObject objSpell = Instantiate(iceBurst, landPos, Quaternion.identity);
            // Each burst gets the dragon as source and full status.damage.
            objSpell.GetComponent<MageSpell>().Set(transform, status.damage);
        }
    }
    //Attack sequence timing
    IEnumerator AttackSequence()
    {
        // Cancels a queued EnableMove so roaming can't restart during the cast.
        if (IsInvoking("EnableMove"))
        {
            CancelInvoke("EnableMove");
        }
        status.GetReady();
        // Super armor lasts from wind-up until IceRainLaunch.
        transform.GetComponent<EnemyHealth>().SuperArmor(true);
        DisableMove();
        yield return new WaitForSeconds(0.3f);
        // After a 0.3-second wind-up, turns toward the player over 0.2 seconds and casts.
        iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 0.2f);
        anim.SetTrigger("spell");
    }
    //Enable/Disable the Free Roaming status
    void DisableMove()
    {
        // Stopping the loop and its tween together leaves nothing to move the dragon until
        // EnableMove.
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
    void EnableMove()
    {
        pulled = false;
        canMove = true;
        reached = true;
        // Stops any running loop first so two FreeRoam loops never run together.
        if (freeRoam != null) StopCoroutine(freeRoam);
        freeRoam = StartCoroutine(FreeRoam());
    }
    override public void Pull(Transform source, float distance, float maxDistance)
    {
        // status.antipull isn't checked here, and a null source clears only the flag, keeping the
        // old center.
        if (source == null)
        {
            pulled = false;
            return;
        }
        pulled = true;
        center = source;
        pullDistance = distance;
        releaseDistance = maxDistance;
    }
    override public void Hit()
    {
        if (IsInvoking("EnableMove"))
        {
            CancelInvoke("EnableMove");
        }
        DisableMove();
        // Staggers for one second before roaming resumes.
        Invoke("EnableMove", 1);
    }
    override public void Dead()
    {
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
