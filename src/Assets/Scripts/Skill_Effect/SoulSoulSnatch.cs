/*
 * Trigger-driven hit effect: each enemy or chest that enters the collider is damaged or opened,
 * and enemies are drawn toward the blackhole transform. On a finalHit effect, each struck enemy
 * also adds a soul to the caster's SoulControl and spawns hitFx at the blackhole. SetDamage must
 * run before anything enters, and with timeBreak on a hit slows time until Update or SkillEnd
 * restores it.
 */
using UnityEngine;


public class SoulSoulSnatch : MonoBehaviour
{
    public bool finalHit;
    public AudioClip hitSound;
    public Transform blackhole;
    public GameObject hitFx, soulHitFx;

    public bool timeBreak;
    public float duration;

    public LayerMask layerMask;

    private Transform source;
    private AudioSource m_audio;

    private GameManager manager;
    private float damage, critical, count;
    private bool hitting;

    private void Start()
    {
        manager = GameManager.instance;
    }

    void Update()
    {
        if (!timeBreak)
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

    private void OnTriggerEnter(Collider other)
    {
        string tag = other.transform.tag;

        if (tag == "Enemy" || tag == "Chest")
        {
            // Damage and crit are rolled per collider, as damage within plus or minus 5 percent
            // and an integer 0..99 compared against critical.
            float finalDmg = Random.Range(0.95f * damage, 1.05f * damage);
            float critRdm = Random.Range(0, 100);
            bool crit = critRdm < critical ? true : false;

            // An exception, such as a missing component or m_audio still null because SetDamage
            // has not run, is logged; steps after the failing call are skipped for that collider
            // only.
            try
            {
                Transform victim = other.transform;
                bool dead;

                if (victim.CompareTag("Enemy"))
                {
                    other.GetComponent<EnemyHealth>().TakeDamage(source, finalDmg, crit, 0.5f, true, out dead);

                    if (crit)
                    {
                        HudManager.instance.CritFx(other.transform, true, AttackType.blow);
                    }

                    other.GetComponent<EnemyAI>().Pull(blackhole, 3f, 10f);
                    
                    if(finalHit)
                    {
                        source.GetComponent<SoulControl>().AddSoul();
                    }

                    Instantiate(soulHitFx, victim.position + Vector3.up * 3, Quaternion.identity);
                }

                if (victim.CompareTag("Chest"))
                {
                    victim.GetComponent<TreasureChest>().Open();
                }

                CamShaker.instance.Shake(3f, .1f);
                hitting = true;

                if (hitting)
                {
                    if(hitFx)
                    {
                        if(finalHit)
                        {
                            Instantiate(hitFx, blackhole.position, Quaternion.identity);
                        }
                    }
                }

                m_audio.PlayOneShot(hitSound);

                if(timeBreak)
                {
                    manager.SetTimeScale(0.1f, true);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public void SetDamage(Transform src, float dmg, float crit)
    {
        manager = GameManager.instance;
        // The sound comes from the caster's AudioSource, not this object's.
        m_audio = src.GetComponent<AudioSource>();

        damage = dmg;
        critical = crit;
        source = src;
    }

    public void SkillEnd()
    {
        // Restores the base time scale only if a slowed hit is still pending, then destroys the
        // effect.
        if (timeBreak && hitting)
        {
            manager.SetTimeScale(manager.baseTimeScale, true);
        }

        Destroy(gameObject);
    }
}
