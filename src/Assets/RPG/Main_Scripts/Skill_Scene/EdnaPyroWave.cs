/*
 * Acts as a moving trigger wave that hits each collider as it enters. Every contact rolls damage
 * within ±5% of the value from SetDamage and a percent crit chance. Enemies are damaged and pulled
 * toward the wave, and chests are opened. Burn turns on a 3-second burn for later hits.
 */
using UnityEngine;

public class EdnaPyroWave : MonoBehaviour
{
    private float damage;
    private float critical;
    private Transform source;
    private bool burn;

    public void SetDamage(Transform src, float dmg, float crit)
    {
        damage = dmg;
        critical = crit;
        source = src;
    }

    private void OnTriggerEnter (Collider other)
    {
        float finDmg = Random.Range(0.95f * damage, 1.05f * damage);
        float critRdm = Random.Range(0, 100);
        // The int roll runs 0 to 99, so crit 20 gives a 20% chance.
        bool critHit = (critRdm < critical) ? true : false;

        // An exception, such as an enemy lacking EnemyHealth or EnemyAI, is logged, and the rest
        // of that collider's steps are skipped.
        try
        {
            if (other.transform.CompareTag("Enemy"))
            {
                bool dead = false;
                other.transform.GetComponent<EnemyHealth>().TakeDamage(source, finDmg, critHit, 0, false, out dead);

                other.transform.GetComponent<EnemyAI>().Pull(transform, 2, 10f);


                if (burn)
                {
                    // The burn is based on the unrolled base damage: damage 100 gives 30.
                    DebuffManager.instance.InflictDebuff(other.transform, Debuff.burn, 3f, damage * 0.3f);
                }
                
                if (critHit)
                {
                    HudManager.instance.CritFx(other.transform, true, AttackType.blow);
                }
            }

            if (other.transform.CompareTag("Chest"))
            {
                other.transform.GetComponent<TreasureChest>().Open();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void Burn()
    {
        burn = true;
    }
}
