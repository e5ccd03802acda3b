/*
 * Area skill that damages everything in a sphere in repeated pulses and then finishes with one
 * heavier blast. SetDamage stores the caster's stats and starts the CommenceAttack coroutine. That
 * coroutine fires maxHit pulses 0.3 seconds apart within radius, drawing enemies toward the
 * effect, then waits 0.6 seconds and fires a triple-damage hit within finalRadius. When timeBreak
 * is on, the final blast slows time, and Update puts the base time scale back once duration has
 * passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoulSoulEruption : MonoBehaviour
{
    public int maxHit;
    public float radius;
    public float finalRadius;

    public bool timeBreak;
    public float duration;

    public LayerMask layerMask;
  
    public AudioClip[] clips;

    private Transform source;
    private AudioSource m_audio;

    private GameManager manager;
    private float damage, critical, count;
    private bool hitting;

    void Start()
    {
        manager = GameManager.instance;
    }

    /// <summary>
    /// The timer starts when any pulse hits, not only the final blast, so it may run out and reset
    /// the time scale before the blast slows time again.
    /// </summary>
    void Update()
    {
        if(!timeBreak)
        {
            return;
        }

        if (hitting)
        {
            count += Time.deltaTime;

            if (count >= duration)
            {
                manager.SetTimeScale(manager.baseTimeScale, true);
                count = 0;
                hitting = false;
            }
        }
    }

    /// <summary>
    /// Must be called before the effect does anything: it starts the attack and needs an
    /// AudioSource on this object and at least two clips.
    /// </summary>
    public void SetDamage(Transform src, float dmg, float crit)
    {
        manager = GameManager.instance;
        m_audio = GetComponent<AudioSource>();

        damage = dmg;
        critical = crit;
        source = src;

        m_audio.PlayOneShot(clips[0]);
        CamShaker.instance.EarthQuake(0.5f, 1f);

        StartCoroutine(CommenceAttack());
    }

    IEnumerator CommenceAttack()
    {
        for (int i = 0; i < maxHit; i++ )
        {
            // Each pulse rolls one damage and one crit shared by all its victims: damage 100 gives
            // 95 to 105, and the integer roll 0..99 falls under critical 25 one time in four.
            float finDmg = Random.Range(0.95f * damage, 1.05f * damage);
            float critRdm = Random.Range(0, 100);
            bool critHit = critRdm < critical ? true : false;

            Collider[] victims = Physics.OverlapSphere(transform.position, radius, layerMask);

            foreach (Collider vic in victims)
            {
                if (vic.CompareTag("Enemy"))
                {
                    bool dead;
                    vic.GetComponent<EnemyHealth>().TakeDamage(source, finDmg, critHit, 0f, true, out dead);

                    if (critHit)
                    {
                        HudManager.instance.CritFx(vic.transform, true, AttackType.blow);
                    }

                    // The last pulse passes null instead of this transform, so enemies are no
                    // longer drawn toward the effect.
                    if(i == maxHit - 1)
                    {
                        vic.GetComponent<EnemyAI>().Pull(null, 4f, 100f);
                    }                    
                    else
                    {
                        vic.GetComponent<EnemyAI>().Pull(transform, 4f, 100f);
                    }
                }


                if (vic.CompareTag("Chest"))
                {
                    vic.GetComponent<TreasureChest>().Open();
                }

            }

            if(victims.Length > 0)
            {
                CamShaker.instance.Shake(3f, .1f);
                hitting = true;
            }
            
            yield return new WaitForSeconds(0.3f);
        }

        yield return new WaitForSeconds(.6f);

        float finDmg2 = Random.Range(0.95f * damage, 1.05f * damage);
        float critRdm2 = Random.Range(0, 100);
        bool critHit2 = critRdm2 < critical ? true : false;

        Collider[] victims2 = Physics.OverlapSphere(transform.position, finalRadius, layerMask);

        foreach (Collider vic in victims2)
        {
            if (vic.CompareTag("Enemy"))
            {
                bool dead;
                // The final blast deals three times a fresh roll, e.g. 300 for a roll of 100.
                vic.GetComponent<EnemyHealth>().TakeDamage(source, finDmg2 * 3, critHit2, 0f, true, out dead);

                if (critHit2)
                {
                    HudManager.instance.CritFx(vic.transform, true, AttackType.blow);
                }
            }


            if (vic.CompareTag("Chest"))
            {
                vic.GetComponent<TreasureChest>().Open();
            }
        }

        if (victims2.Length > 0)
        {
            CamShaker.instance.ShakeWithParam(5f, 0.4f);
            hitting = true;

            if (timeBreak)
            {
                manager.SetTimeScale(0.1f, true);
            }
        }

        m_audio.PlayOneShot(clips[1]);
    }

    public void SkillEnd()
    {
        Destroy(gameObject);
    }
}
