/*
 * Creates an area fire storm around this object once SetDamage is called. It shakes the camera and
 * runs a coroutine that hits all colliders in radius 8 seven times, 0.12 seconds apart, and then a
 * final blast in radius 10. The final blast adds knockback 3 and a burn. Each pulse rolls one
 * damage value within ±5% and one crit result, and shares them among every victim of that pulse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class EdnaPyroStorm : MonoBehaviour
{
    public LayerMask layerMask;

    private float damage;
    /// <summary>
    /// A percent chance compared with a whole-number roll from 0 to 99, not a yes-or-no flag.
    /// </summary>
    private float critical;
    private Transform source;


    public void SetDamage (Transform src, float dmg, float crit)
    {
        damage = dmg;
        critical = crit;
        source = src;

        CamShaker.instance.EarthQuake(0.5f, 1f);

        Timing.RunCoroutine(CommenceAttack());
    }
    
    private IEnumerator<float> CommenceAttack()
    {
        int i = 0;

        while (i < 7)
        {
            float finDmg = Random.Range(0.95f * damage, 1.05f * damage);
            float critRdm = Random.Range(0, 100);
            // With critical 30, rolls 0 to 29 crit, which is a 30% chance per pulse.
            bool critHit = (critRdm < critical) ? true : false;

            Collider[] victims = Physics.OverlapSphere(transform.position, 8, layerMask);
            foreach (Collider h in victims)
            {
                if (h.CompareTag("Enemy"))
                {
                    bool dead = false;
                    h.GetComponent<EnemyHealth>().TakeDamage(source, finDmg, critHit, 0, false, out dead);
                }

                if (h.CompareTag("Chest"))
                {
                    h.GetComponent<TreasureChest>().Open();
                }

                // This sits outside the tag checks, so every collider caught in a critical pulse,
                // chests included, gets the crit effect.
                if (critHit)
                {
                    HudManager.instance.CritFx(h.transform, true, AttackType.blow);
                }
            }

            // Seven pulses take about 0.84 seconds before the final blast.
            yield return Timing.WaitForSeconds(0.12f);

            i++;
        }

        float finDmgBig = Random.Range(0.95f * damage, 1.05f * damage);
        float critRdmBig = Random.Range(0, 100);
        bool critHitBig = (critRdmBig < critical) ? true : false;

        Collider[] victimsBig = Physics.OverlapSphere(transform.position, 10, layerMask);
        foreach (Collider h in victimsBig)
        {
            if (h.CompareTag("Enemy"))
            {
                bool dead = false;
                h.GetComponent<EnemyHealth>().TakeDamage(source, finDmgBig, critHitBig, 3, false, out dead);

                // The burn uses half of the final blast's rolled damage and lasts 3 seconds.
                DebuffManager.instance.InflictDebuff(h.transform, Debuff.burn, 3f, finDmgBig * 0.5f);
            }

            if (h.CompareTag("Chest"))
            {
                h.GetComponent<TreasureChest>().Open();
            }
        }
    }
}
