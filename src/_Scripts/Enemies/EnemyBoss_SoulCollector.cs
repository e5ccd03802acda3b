/*
 * Boss AI that chases the active hero and, once the attack delay has passed, swings when within
 * attack range or throws its scythe otherwise. Update counts atkTime and starts AttackSequence,
 * which stops movement and fires the animation trigger after 0.3 s. Animation events then toggle
 * the hitbox (Attack, AttackEnd) or spawn the boomerang (Throw). Movement resumes one second after
 * a swing, or when the boomerang calls GetWeapon.
 */
using UnityEngine;
using System.Collections;

public class EnemyBoss_SoulCollector : EnemyAI
{
    public Transform caster;
    public GameObject projectile; //the thrown scythe, EnemyBoomerang with soulScythe
    public GameObject weapon; //the scythe in hand
    public Collider scythe; //SoulCollectorScythe hitbox

    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private Animator anim;
    private float step;
    private float atkTime;
    private bool canMove;

    private void Start()
    {
        manager = GameManager.instance;
        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        scythe.enabled = false;
        Invoke("EnableMove", 1);
    }

    void Update()
    {
        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0f);
            return;
        }

        if (target == null)
        {
            // Target is read again whenever it is lost, for example after the hero object is
            // destroyed. This needs ActivePlayer.instance to be set.
            target = ActivePlayer.instance.transform;
        }

        if (!canMove)
        {
            anim.SetFloat("speed", 0f);
            return;
        }

        distanceToTarget = Vector3.Distance(transform.position, target.position);
        // atkTime grows even while the boss walks, so a hero who keeps away gets a throw as soon
        // as attackDelay has passed.
        atkTime += Time.deltaTime;

        //swing when close, throw the scythe when the player keeps away
        if (distanceToTarget > status.attackRange)
        {
            step = status.moveSpeed * Time.deltaTime;
            anim.SetFloat("speed", 1f);
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, transform.position.y, target.position.z), step);

            if (atkTime >= status.attackDelay)
            {
                StartCoroutine(AttackSequence("throw"));
            }
        }
        else
        {
            anim.SetFloat("speed", 0f);

            if (atkTime >= status.attackDelay)
            {
                StartCoroutine(AttackSequence("attack"));
            }
        }

        iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1f);
    }

    IEnumerator AttackSequence(string trigger)
    {
        // These lines run inside StartCoroutine, before the first yield. The next Update therefore
        // already sees canMove false and atkTime 0, and starts no second sequence.
        atkTime = 0;
        DisableMove();
        status.GetReady();

        yield return new WaitForSeconds(0.3f);
        iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 0.2f);
        anim.SetTrigger(trigger);
    }

    //animation event: the swing
    void Attack()
    {
        scythe.enabled = true;
    }

    //animation event: the swing ends
    void AttackEnd()
    {
        scythe.enabled = false;
        Invoke("EnableMove", 1);
    }

    //animation event: the scythe leaves the hand
    void Throw()
    {
        weapon.SetActive(false);

        GameObject projectileObj = Instantiate(projectile, caster.position, transform.rotation);
        // Damage varies by ±5%. The aim point is the hero's position raised by the caster's world
        // height.
        projectileObj.GetComponent<EnemyBoomerang>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage, target.position + Vector3.up * caster.position.y);
    }

    //the scythe came back (EnemyBoomerang)
    public void GetWeapon()
    {
        weapon.SetActive(true);
        // The scythe reappears even on a dead boss, but movement returns only if the boss is not
        // tagged Dead.
        if (CompareTag("Dead"))
        {
            return;
        }
        EnableMove();
    }

    private void DisableMove()
    {
        canMove = false;
    }

    private void EnableMove()
    {
        canMove = true;
    }

    #region EnemyAI

    public override void Pull(Transform source, float distance, float maxDistance)
    {
        //not effected by pull
    }

    public override void Dead()
    {
        // This clears any pending EnableMove and any sequence still waiting to fire its trigger,
        // so nothing moves or attacks after death.
        CancelInvoke();
        StopAllCoroutines();
        scythe.enabled = false;
        iTween.Stop(gameObject);

        //disable this script so it doesnt attack after death
        enabled = false;
    }

    public override void SetTarget(Transform source)
    {
    }

    #endregion
}
