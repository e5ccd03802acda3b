/*
 * Setup arms the trap with damage, crit chance and a charge count, and takes its source and snare
 * time from the active hero. Each enemy that enters then spends one charge on a hit and a snare,
 * while chests open without using one. Until Setup runs, remaining is 0 and every trigger is
 * ignored.
 */
using UnityEngine;

// Louisa's trap (PlantTrap animation event): each enemy stepping on it is hit and ensnared,
// for the trap skill's duration (skill A's attribute, in seconds); it is spent after n enemies.
public class LouisaTrap : MonoBehaviour
{
    public AudioClip triggerSound;

    private Transform source;
    private float damage;
    private float critical;
    private float snareTime;
    private int remaining;

    public void Setup(float dmg, float crit, int n)
    {
        damage = dmg;
        critical = crit;
        remaining = n;

        PlayerStatus status = GameManager.instance.activeChr;
        source = status.transform;
        snareTime = status.skillA.attribute;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Destroy only takes effect at the end of the frame, so this guard also stops extra
        // triggers in that same frame once the last charge is gone.
        if (remaining <= 0) return;

        Transform victim = other.transform;

        if (victim.CompareTag("Enemy"))
        {
            float finDmg = Random.Range(0.95f * damage, 1.05f * damage);
            // The roll is an integer from 0 to 99, so a critical of 30 crits on 30 of the 100
            // values.
            bool critHit = Random.Range(0, 100) < critical;

            bool dead;
            victim.GetComponent<EnemyHealth>().TakeDamage(source, finDmg, critHit, 0, false, out dead);
            victim.GetComponent<EnemyStatus>().Ensnare(snareTime);

            if (critHit)
            {
                HudManager.instance.CritFx(victim, true, AttackType.blow);
            }

            if (triggerSound)
            {
                // PlayClipAtPoint plays on its own temporary object, so the sound outlives the
                // trap destroyed just below.
                AudioSource.PlayClipAtPoint(triggerSound, transform.position);
            }

            remaining--;
            if (remaining <= 0)
            {
                Destroy(gameObject);
            }
        }
        else if (victim.CompareTag("Chest"))
        {
            victim.GetComponent<TreasureChest>().Open();
        }
    }
}
