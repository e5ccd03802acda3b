/*
 * Travelling flame projectile. Shoot sets its damage, crit and knockback and starts it moving
 * forward each frame, and it destroys itself after 2 seconds if it hits nothing. On its first
 * collision it disables its collider, then damages either the enemy struck (knockback 0, burn by
 * chance) or every enemy within 5 units (always burns). It opens chests, plays its hit effect and
 * sound, and destroys itself.
 */
using UnityEngine;

public class EdnaFlameStrike : MonoBehaviour
{
    public GameObject hitFx;
    public AudioClip hitClip;
    public float travelSpeed;
    public LayerMask layerMask;

    bool traveling = false;
    Transform projSource;
    float damage;
    bool critical;
    float knockback;

    // Use this for initialization
    void Start()
    {
        Destroy(this.gameObject, 2f);
    }

    // Update is called once per frame
    void Update()
    {
        if (!traveling)
        {
            return;
        }

        transform.Translate(new Vector3(0, 0, travelSpeed * Time.deltaTime));
    }

    public void Shoot(Transform source, float dmg, bool crit, float knock)
    {
        projSource = source;
        damage = dmg;
        critical = crit;
        knockback = knock;
        traveling = true;
    }

    void OnCollisionEnter(Collision other)
    {
        // Disabling the collider first keeps a second contact from running this again before
        // Destroy takes effect.
        GetComponent<Collider>().enabled = false;
        bool dead = false;

        if (knockback == 0)
        {
            if (other.transform.CompareTag("Enemy"))
            {
                // With knockback 0 only the struck object is damaged, and burn depends on the
                // caster's burnChance. Burn lasts 3 seconds at a fifth of the hit damage.
                other.transform.GetComponent<EnemyHealth>().TakeDamage(projSource, damage, critical, knockback, false, out dead);
                
                if (BurnProc())
                {
                    DebuffManager.instance.InflictDebuff(other.transform, Debuff.burn, 3, damage / 5f);
                }
            }

            if (other.transform.CompareTag("Chest"))
            {
                other.transform.GetComponent<TreasureChest>().Open();
            }
        }
        else
        {
            Collider[] survivors = Physics.OverlapSphere(transform.position, 5, layerMask);

            foreach (Collider c in survivors)
            {
                if (c.CompareTag("Enemy"))
                {
                    // The area hit uses this projectile as the damage source rather than
                    // projSource, and burn is applied to every enemy in range.
                    c.GetComponent<EnemyHealth>().TakeDamage(transform, damage, critical, knockback, false, out dead);
                    DebuffManager.instance.InflictDebuff(c.transform, Debuff.burn, 3, damage / 5f);
                }

                if (c.CompareTag("Chest"))
                {
                    c.GetComponent<TreasureChest>().Open();
                }
            }
        }

        if (hitFx)
        {
            Instantiate(hitFx, transform.position, transform.rotation);
        }
        if (hitClip)
        {
            AudioSource.PlayClipAtPoint(hitClip, transform.position);
        }
        Destroy(this.gameObject);
    }

    bool BurnProc()
    {
        float roll = Random.Range(0, 100);

        // Reads burnChance from the caster's EdnaControl. With burnChance 30, integer rolls 0 to
        // 29 burn, 30 of 100.
        if (roll < projSource.GetComponent<EdnaControl>().burnChance)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
