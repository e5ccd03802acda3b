using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

/// <summary>
/// Channelled area skill. It repeats hit cycles while the soul gauge allows, then spawns the end
/// effect and removes itself.
/// </summary>
public class SoulDreadChasm : MonoBehaviour
{
    public float radius;
    public float delayTime;    
    public LayerMask layermask;
    public GameObject dreadchasmEnd;
    public AudioClip attackClip;
    public GameObject attackFx;

    private float damage, critical;
    private Transform source;
    private SoulControl sc;
    private PlayerStatus ps;

    private bool forceEnd;

    private AudioSource m_audio;

    public void SetDamage (Transform src, float dmg, float crit)
    {
        damage = dmg;
        critical = crit;
        source = src;
        sc = source.GetComponent<SoulControl>();
        ps = source.GetComponent<PlayerStatus>();
        m_audio = GetComponent<AudioSource>();
        CamShaker.instance.EarthQuake(0.5f, 2f);
        Timing.RunCoroutine(CommenceAttack());
    }

    IEnumerator <float> CommenceAttack()
    {
        bool active = true;
        float finDmg = damage;
        
        while(active)
        {            
            m_audio.PlayOneShot(attackClip);

            if(attackFx)
            {
                Instantiate(attackFx, transform.position - Vector3.up * 2, attackFx.transform.rotation);
            }
                        
            // Each cycle has three hits (i = 0, 1, 2) 0.1s apart. The clip and fx also play once
            // before this loop, so they play four times per cycle.
            for (int i = 0; i <= 2;i++ )
            {
                m_audio.PlayOneShot(attackClip);
                if (attackFx)
                {
                    Instantiate(attackFx, transform.position - Vector3.up * 2, attackFx.transform.rotation);
                }

                Collider[] victims = Physics.OverlapSphere(transform.position, radius, layermask);

                foreach (Collider vic in victims)
                {
                    if (vic.CompareTag("Enemy"))
                    {
                        EnemyHealth eHealth = vic.GetComponent<EnemyHealth>();

                        bool dead;
                        // Every hit uses the set damage unchanged, with no variance or crit roll.
                        eHealth.TakeDamage(source, finDmg, false, 0, true, out dead);

                        // The curse is applied only on the third hit of each cycle, using the
                        // caster's curse values.
                        if (i == 2)
                        {
                            eHealth.ApplyCurse(ps.curse_duration, ps.curse_dmgPerStack);
                        }
                    }

                    if (vic.CompareTag("Chest"))
                    {
                        vic.GetComponent<TreasureChest>().Open();
                    }
                }

                yield return Timing.WaitForSeconds(0.1f);
            }

            // Fury halves the pause between cycles, so a delayTime of 2 gives 1s.
            float rTime = ps.furyActivated ? delayTime / 2 : delayTime;

            yield return Timing.WaitForSeconds(rTime);

            if (forceEnd)
            {
                active = false;
            }
            else
            {
                // Another cycle runs only while CanUseSoul(1) holds.
                active = sc.CanUseSoul(1);
            }
        }
        
        Instantiate(dreadchasmEnd, transform.position, dreadchasmEnd.transform.rotation);
        // DreadChasmEnd is skipped when the skill was stopped through ForceEnd.
        if (!forceEnd) sc.DreadChasmEnd();
        
        Destroy(gameObject);
        
    }

    /// <summary>
    /// The flag is checked only after the current cycle's pause, so the cycle in progress still
    /// finishes.
    /// </summary>
    public void ForceEnd()
    {
        forceEnd = true;
    }
}
