/*
 * A pooled arrow does nothing until Shoot stores its source, damage and crit flag and sets it
 * traveling. Update then moves it along its local forward axis and returns it to the pool once
 * destroyTime passes. On a trigger it damages an enemy or opens a chest, then spawns hitFx and
 * despawns. A basic-attack hit also rolls lifesteal and manasteal. Any other collider is passed
 * through.
 */
using UnityEngine;
using EZ_Pooling;

// Louisa's arrows (pooled through EZ_PoolManager): fly forward and hit the first enemy or chest.
public class LouisaProjectile : MonoBehaviour
{
    public Transform hitFx;
    public float travelSpeed = 30f;
    public float destroyTime = 1f;
    public float knockback = 1f;
    public bool isBasicAttack;

    private bool traveling;
    private float time;
    private Transform projSource;
    private PlayerStatus status;
    private float damage;
    private bool critical;

    #region BUILT_IN_MEMBER

    void Update()
    {
        // Keeps an arrow that is spawned but not yet shot, or already despawned, from moving or
        // hitting.
        if (!traveling) return;

        transform.Translate(new Vector3(0f, 0f, travelSpeed * Time.deltaTime));

        time += Time.deltaTime;
        if (time > destroyTime)
        {
            DestroyProjectile();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!traveling) return;

        Transform victim = other.transform;

        if (victim.CompareTag("Enemy"))
        {
            bool dead;
            victim.GetComponent<EnemyHealth>().TakeDamage(projSource, damage, critical, knockback, false, out dead);

            if (critical)
            {
                HudManager.instance.CritFx(victim, true, AttackType.blow);
            }

            if (isBasicAttack)
            {
                if (!status) status = projSource.GetComponent<PlayerStatus>();

                // Random.Range(0, 100) returns an int from 0 to 99, so lifesteal 10 heals on 10%
                // of hits. The heal is 3 or 4 because the upper bound is excluded.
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
        else if (victim.CompareTag("Chest"))
        {
            victim.GetComponent<TreasureChest>().Open();
        }
        else
        {
            return;
        }

        if (hitFx)
        {
            EZ_PoolManager.Spawn(hitFx, transform.position, transform.rotation);
        }

        DestroyProjectile();
    }

    #endregion


    #region FOR_EXTERNAL_USE

    public void Shoot(Transform source, float dmg, bool crit)
    {
        projSource = source;
        damage = dmg;
        critical = crit;
        // Resets the timer so a reused pooled arrow gets its full lifetime.
        time = 0;
        traveling = true;
    }

    #endregion


    #region INTERNAL

    void DestroyProjectile()
    {
        time = 0;
        traveling = false;
        EZ_PoolManager.Despawn(transform);
    }

    #endregion
}
