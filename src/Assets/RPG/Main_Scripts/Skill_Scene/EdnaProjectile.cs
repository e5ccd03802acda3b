/*
 * Fires a projectile that flies forward once Shoot is called. On its first trigger contact it
 * waits the explosion delay and then damages every Enemy-tagged collider within explosionRadius on
 * layerMask. It also opens chests in that radius, may apply burn, and for basic attacks may
 * restore the active character's health or mana. Shoot fills in the damage data, the delay and the
 * burn chance, and SetLockedTarget can turn the projectile toward a target. The object destroys
 * itself after the explosion, or when its lifetime timer set in Start runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class EdnaProjectile : MonoBehaviour
{
    public GameObject hitFx;
    public float travelSpeed;
    public float explosionRadius;
    public float burnDuration;
    public float burnDamage;
    /// <summary>
    /// When true, Shoot forces burnChance to 100, so every enemy in the blast gets burned, and
    /// plays sound 5 on the shooter's EdnaControl.
    /// </summary>
    public bool flameStrike;
    /// <summary>
    /// Chooses which transform TakeDamage receives as the source: the projectile itself when true,
    /// or the shooter passed to Shoot when false.
    /// </summary>
    public bool explosionAsSource;
    public LayerMask layerMask;

    private bool traveling;
    private float delay;
    private int count;
    private Transform projSource;

    // Basic Attack NORMAL STATE DATA
    public bool isBasicAttack;
    private PlayerStatus status;
    private float damage;
    private bool critical;
    private float knockback;

    // Elemental AOE Damage
    private float burnChance;

    /// <summary>
    /// Latch that lets only the first trigger contact start an explosion; every later contact
    /// returns at once.
    /// </summary>
    private bool alreadyHit;

    // TRACKING DATA
    private float turnRate = 0.5f;
    private float maxTurn = 30f;
    private Transform lockedTarget;

    #region BUILT_IN_MEMBER

    private void Start()
    {
        // The lifetime is 2 seconds plus delay, so a 0.5 delay gives 2.5 seconds. Start reads
        // delay, so it only counts if Shoot has run before the object's first frame.
        Destroy(gameObject, 2 + delay);
    }

    private void Update()
    {
        if (!traveling) return;

        // Translate works in local space by default, so the projectile moves along the way it
        // faces at travelSpeed units per second.
        transform.Translate(new Vector3(0f, 0f, travelSpeed * Time.deltaTime));
    }

    private void OnTriggerEnter (Collider other)
    {
        if (alreadyHit) return;

        alreadyHit = true;

        Timing.RunCoroutine(CommenceAttack());
    }

    #endregion


    #region FOR_EXTERNAL_USE


    public void Shoot(Transform source, float dmg, bool crit, float knock, float explosionDelay)
    {
        projSource = source;
        damage = dmg;
        critical = crit;
        knockback = knock;
        traveling = true;
        delay = explosionDelay;

        // A shooter without EdnaControl makes GetComponent return null, and reading burnChance
        // then throws; the catch turns that into a burn chance of 0.
        try
        {
            burnChance = projSource.GetComponent<EdnaControl>().burnChance;
        }
        catch
        {
            burnChance = 0;
        }

        // BurnProc draws whole numbers 0 to 99, so a chance of 100 always passes.
        if (flameStrike)
        {
            burnChance = 100;
            source.GetComponent<EdnaControl>().PlaySoundFromThisObject(5);
        }
    }

    public void SetLockedTarget (Transform x)
    {
        lockedTarget = x;
        // The turn happens only around the y axis, so pitch is left alone, and it is spread over
        // turnRate seconds.
        iTween.LookTo(gameObject, iTween.Hash("looktarget", lockedTarget, "axis", "y", "time", turnRate));
    }

    #endregion


    #region INTERNAL

    private IEnumerator<float> CommenceAttack ()
    {
        // traveling stays true during this wait, so the blast centre is wherever the projectile
        // has moved by the time the delay ends.
        yield return Timing.WaitForSeconds(delay);

        bool dead = false;
        Transform forceSource = (explosionAsSource) ? transform : projSource;

        Collider[] victims = Physics.OverlapSphere(transform.position, explosionRadius, layerMask);
        foreach (Collider h in victims)
        {
            if (h.CompareTag("Enemy"))
            {
                // Each enemy is damaged once per explosion with the same damage, crit and
                // knockback values taken from Shoot.
                h.GetComponent<EnemyHealth>().TakeDamage(forceSource, damage, critical, knockback, false, out dead);

                if (BurnProc())
                {
                    // Burn ticks are scaled from the hit: damage 100 with burnDamage 0.2 passes 20
                    // for burnDuration seconds.
                    DebuffManager.instance.InflictDebuff(h.transform, Debuff.burn, burnDuration, damage * burnDamage);
                }

                if (critical)
                {
                    HudManager.instance.CritFx(h.transform, true, AttackType.blow);
                }

                if (isBasicAttack)
                {
                    // The active character's status is looked up only on the first basic-attack
                    // hit and then cached.
                    if (!status) status = GameManager.instance.activeChr;

                    // The int overload gives 0 to 99, so lifesteal 10 means a 10% chance, and
                    // Range(3, 5) heals 3 or 4.
                    if (Random.Range(0, 100) < status.lifesteal)
                    {
                        status.health.Heal(Random.Range(3, 5));
                    }

                    if (Random.Range(0, 100) < status.manasteal)
                    {
                        status.RecoverMP(Random.Range(3, 5));
                    }
                }
            }

            // This is a separate check, not an else, so chests in the radius open whatever the
            // enemy branch did.
            if (h.CompareTag("Chest"))
            {
                h.GetComponent<TreasureChest>().Open();
            }
        }

        if (hitFx)
        {
            Instantiate(hitFx, transform.position, transform.rotation);
        }

        Destroy(gameObject);
    }

    private bool BurnProc ()
    {
        // The int overload of Random.Range returns 0 to 99; with burnChance 25, the values 0 to 24
        // pass, which is a 25% chance.
        float rand = Random.Range(0, 100);

        if (rand < burnChance)
        {
            return true;
        }

        return false;
    }

    #endregion
}
