/*
 * SetDamage stores the hit values and the wind's offset from the hero, and LateUpdate restores
 * that offset every frame so the wind moves with the dash. Each enemy goes into the hit list and
 * is damaged once, however often its collider re-enters. Chests never go into the list, so they
 * can get Open on every entry.
 */
using UnityEngine;
using System.Collections.Generic;

// Wind of the shield rush: follows Alaster while he dashes (AlasterControl destroys it at RushEnd)
// and hits each enemy it runs into once.
public class AlasterShieldRush : MonoBehaviour
{
    public float knockback = 2f;
    public AudioClip hitSound;

    Transform source;
    Vector3 offset;
    AudioSource m_audio;
    float damage;
    float critical;
    List<Transform> hit = new List<Transform>();

    void LateUpdate()
    {
        if (source)
        {
            transform.position = source.position + offset;
        }
    }

    public void SetDamage(Transform src, float dmg, float crit)
    {
        m_audio = GetComponent<AudioSource>();
        damage = dmg;
        critical = crit;
        source = src;
        // The offset is kept in world space: a wind spawned 1 unit in front of the hero stays at
        // that world offset and does not turn with him.
        offset = transform.position - src.position;
    }

    void OnTriggerEnter(Collider other)
    {
        Transform temp = other.transform;
        // Before SetDamage runs, source is null and nothing is hit.
        if (!source || hit.Contains(temp))
        {
            return;
        }

        float finalDmg = UnityEngine.Random.Range(0.95f * damage, 1.05f * damage);
        float random = UnityEngine.Random.Range(0, 100);
        bool critHit = random < critical ? true : false;

        if (temp.CompareTag("Enemy"))
        {
            hit.Add(temp);
            bool dead;
            temp.GetComponent<EnemyHealth>().TakeDamage(source, finalDmg, critHit, knockback, false, out dead);
            if (critHit)
            {
                HudManager.instance.CritFx(temp, true, AttackType.blow);
            }
            if (hitSound && m_audio)
            {
                m_audio.PlayOneShot(hitSound);
            }
        }
        else if (temp.CompareTag("Chest"))
        {
            temp.GetComponent<TreasureChest>().Open();
        }
    }
}
