/*
 * One area hit. SetDamage stores the values and starts CommenceAttack through the Timing coroutine
 * runner. CommenceAttack damages enemies and opens chests within 5.5 units on layerMask. After 0.1
 * seconds it shakes the camera and sets the time scale to 0.1 to freeze the moment. Update then
 * restores the base time scale once hitting is set and count reaches 0.005.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

public class AlasterGroundSlam : MonoBehaviour
{
    public AudioClip sfx;

    Transform source;
    float damage;
    float critical;
    public LayerMask layerMask;
    bool hitting;
    /// <summary>
    /// Accumulates Time.deltaTime only while hitting is set, and is reset to 0 when the time scale
    /// is restored.
    /// </summary>
    float count = 0f;

    void Update()
    {
        if(hitting)
        {
            count += Time.deltaTime;
            if (count >= 0.005f)
            {
                GameManager.instance.SetTimeScale(GameManager.instance.baseTimeScale, true);
                count = 0f;
                hitting = false;
            }
        }
    }

    public void SetDamage(Transform src, float dmg, float crit)
    {
        damage = dmg;
        critical = crit;
        source = src;
        Timing.RunCoroutine(CommenceAttack());
    }

    IEnumerator<float> CommenceAttack()
    {
        // Damage and crit are rolled once per slam, so every victim takes the same amount and the
        // same crit result.
        float finDmg = UnityEngine.Random.Range(0.95f * damage, 1.05f * damage);
        float critRdm = UnityEngine.Random.Range(0, 100);
        bool critHit = critRdm < critical ? true : false;

        Collider[] victims = Physics.OverlapSphere(transform.position, 5.5f, layerMask);
        foreach (Collider c in victims)
        {
            if (c.CompareTag("Enemy"))
            {
                bool dead;
                c.GetComponent<EnemyHealth>().TakeDamage(source, finDmg, critHit, 0.8f, false, out dead);
                if (critHit)
                {
                    HudManager.instance.CritFx(c.transform, true, AttackType.blow);
                }
            }
            else if (c.CompareTag("Chest"))
            {
                c.GetComponent<TreasureChest>().Open();
            }
        }

        // The slowdown starts 0.1 seconds after the damage. Only from then does Update count
        // toward restoring the time scale.
        yield return Timing.WaitForSeconds(0.1f);
        CamShaker.instance.Shake(0.2f, 0.2f);
        hitting = true;
        GameManager.instance.SetTimeScale(0.1f, true);
    }
}
