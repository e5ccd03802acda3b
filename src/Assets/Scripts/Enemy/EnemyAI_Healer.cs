/*
 * Runs a stationary support enemy that never chases or attacks. Every attackDelay seconds it heals
 * other enemies within radius by 5. Its only movement comes from Pull, which drags it toward a
 * source just as in the melee enemies. Dead stops its particle indicator and audio along with the
 * component.
 */
using UnityEngine;

public class EnemyAI_Healer : EnemyAI {

    public float radius;
    public ParticleSystem indicator;

    private float distanceToTarget;
    private GameManager manager;
    
    private EnemyStatus status;

    private Animator anim;

    /// <summary>
    /// Seconds since the last heal; it is not advanced during a hold.
    /// </summary>
    float timer;

    private Transform center;
    private float pullDistance;
    private float releaseDistance;
    private float step;
    private bool pulled;

    // Use this for initialization
    void Start () {
        manager = GameManager.instance;

        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();

        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        timer += Time.deltaTime;
        // With attackDelay 3, HealAlly runs about every 3 seconds. Resetting to 0 drops the
        // overshoot of the last frame.
        if (timer >= status.attackDelay)
        {
            timer = 0;
            HealAlly();
        }
        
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
        else
        {
            pulled = false;
        }
        
    }

    void HealAlly()
    {
        // Only colliders on the Enemy layer are gathered, and each returned collider is handled on
        // its own.
        Collider[] cols = Physics.OverlapSphere(transform.position, radius, 1 << LayerMask.NameToLayer("Enemy"));
        if (cols != null && cols.Length > 0)
        {
            for(int i=0; i<cols.Length; i++)
            {
                // Skips a collider on the healer's own transform, so it does not heal itself
                // through its root collider.
                if(cols[i].transform != this.transform)
                {
                    // A collider whose object has no EnemyHealth throws here, and the catch lets
                    // the loop go on to the next one.
                    try
                    {
                        cols[i].GetComponent<EnemyHealth>().Heal(5);
                    }
                    catch
                    {

                    }
                }
            }
        }
    }

    /// <summary>
    /// An antipull enemy or a null source clears any pull; otherwise the source and the stop and
    /// release distances are stored for Update.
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

    public override void Dead()
    {
        // Halts the indicator particles and this object's audio before disabling the component, so
        // healing stops with it.
        indicator.Stop();
        GetComponent<AudioSource>().Stop();
        StopAllCoroutines();

        enabled = false;
    }
}
