/*
 * Flame pillar damage area. SetDamage stores the caster, damage and crit chance, then starts a
 * MovementEffects coroutine. The coroutine hits everything on layermask within radius every 0.15
 * seconds for maxHit - 1 ticks, each tick rolling damage ±5% and a crit separately. A final hit
 * then also applies a burn.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class EdnaFlamePillar : MonoBehaviour
{
    public float maxHit;
    public float radius;
    public float burnDuration;
    public float burnDamage;
    public LayerMask layermask;

    float damage;
    float critical;

    Transform source;

    public void SetDamage(Transform src, float dmg, float crit)
    {
        damage = dmg;
        critical = crit;
        source = src;
        Timing.RunCoroutine(CommenceAttack());
    }

    IEnumerator<float> CommenceAttack()
    {
        int i = 0;
        float finDmg;
        float critRdm;
        bool critHit;
        bool dead;

        // With maxHit 5 there are 4 ticks here plus the final hit, 5 in total. Chests are opened
        // only during ticks.
        while (i < maxHit - 1)
        {
            finDmg = Random.Range(0.95f * damage, 1.05f * damage);
            critRdm = Random.Range(0, 100);
            critHit = critRdm < critical ? true : false;

            Collider[] victims = Physics.OverlapSphere(transform.position, radius, layermask);

            foreach (Collider c in victims)
            {
                if (c.CompareTag("Enemy"))
                {
                    c.GetComponent<EnemyHealth>().TakeDamage(source, finDmg, critHit, 0, false, out dead);

                    if (critHit)
                    {
                        HudManager.instance.CritFx(c.transform, true, AttackType.blow);
                    }
                }
                if (c.CompareTag("Chest"))
                {
                    c.GetComponent<TreasureChest>().Open();
                }
            }
            
            yield return Timing.WaitForSeconds(.15f);
            i++;
        }

        finDmg = Random.Range(0.95f * damage, 1.05f * damage);
        critRdm = Random.Range(0, 100);
        critHit = critRdm < critical ? true : false;

        // The final pass re-queries the area, so only enemies still inside take the hit. Burn per
        // tick is finDmg times burnDamage.
        Collider[] survivors = Physics.OverlapSphere(transform.position, radius, layermask);

        foreach (Collider c in survivors)
        {
            if (!c.CompareTag("Enemy")) continue;
            c.GetComponent<EnemyHealth>().TakeDamage(source, finDmg, critHit, 0, false, out dead);
            DebuffManager.instance.InflictDebuff(c.transform, Debuff.burn, burnDuration, finDmg * burnDamage);
        }
    }
}
