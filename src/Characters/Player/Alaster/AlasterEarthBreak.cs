/*
 * One damaging part of the earth break effect. SetDamage stores the attacker, damage and crit
 * chance, shakes the camera and schedules cleanup after 5 seconds. After that, every collider
 * entering the trigger gets its own damage and crit roll, hits an enemy or opens a chest, and gets
 * a sound and hit effect.
 */
using UnityEngine;
using System;

public class AlasterEarthBreak : MonoBehaviour
{
    public AudioClip hitSound;
    public GameObject hitFx;

    Transform source;
    AudioSource m_audio;
    float damage;
    float critical;

    public void SetDamage(Transform src, float dmg, float crit)
    {
        m_audio = GetComponent<AudioSource>();
        damage = dmg;
        critical = crit;
        source = src;
        CamShaker.instance.EarthQuake(0.5f, 2f);
        Invoke("Destroy", 5f);
    }

    /// <summary>
    /// Invoke calls this private method by name. Only the root object destroys itself, and child
    /// parts go away with it.
    /// </summary>
    void Destroy()
    {
        if (transform == transform.root)
        {
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        bool dead;
        // Damage is rolled again for every contact, within ±5%: 100 gives 95 to 105. With int
        // arguments, Random.Range(0, 100) returns 0 to 99, so a critical of 30 gives a 30% crit
        // chance.
        float finalDmg = UnityEngine.Random.Range(0.95f * damage, 1.05f * damage);
        float random = UnityEngine.Random.Range(0, 100);
        bool critHit = random < critical ? true : false;
        try
        {
            Transform temp = other.transform;
            if (temp.CompareTag("Enemy"))
            {
                temp.GetComponent<EnemyHealth>().TakeDamage(source, finalDmg, critHit, 0, false, out dead);
                if (critHit)
                {
                    HudManager.instance.CritFx(other.transform, true, AttackType.blow);
                }
            }
            else if (temp.CompareTag("Chest"))
            {
                temp.GetComponent<TreasureChest>().Open();
            }

            // The sound and the hit effect play for any collider that enters, not only enemies and
            // chests. The effect uses the target's x and z and this object's height.
            if (hitSound)
                m_audio.PlayOneShot(hitSound);

            if (hitFx)
                Instantiate(hitFx, new Vector3(temp.position.x, transform.position.y, temp.position.z), hitFx.transform.rotation);
        }
        catch (Exception e) { Debug.LogException(e); }
    }
}
