/*
 * Damages a PlayerHealth that enters its trigger with the caster's damage and, unless it blocks or
 * guards, gives a hero the debuff. With swapCollider set, the collider toggles every 0.2 s, so a
 * target staying inside is entered and hit again each time the collider is re-enabled.
 */
using UnityEngine;

public class BoguWarlockLaser : MonoBehaviour
{
    public GameObject debuff;
    public float debuffDuration;
    public bool swapCollider;

    Transform projSource;
    Collider col;
    float damage;
    float timer = 0;
    float interval = 0.2f;

    void Update()
    {
        if (swapCollider)
        {
            timer += Time.deltaTime;
            if (timer >= interval)
            {
                col.enabled = !col.enabled;
                timer = 0;
            }
        }
    }

    public void StartAttack(Transform source, float dmg)
    {
        projSource = source;
        damage = dmg;
        // The toggling in Update uses the collider cached here.
        col = GetComponent<Collider>();
    }

    void OnTriggerEnter(Collider other)
    {
        Transform target = other.transform;
        PlayerHealth targetHealth = target.GetComponent<PlayerHealth>();

        try
        {
            // A contact without PlayerHealth throws here and is silently ignored.
            targetHealth.TakeDamage(projSource, damage);
            if(targetHealth.block || targetHealth.guard)
            {}else if (debuff && target.CompareTag("Hero"))
            {
                if (targetHealth.block || targetHealth.guard)
                { return; }
                GameObject debuffObj = Instantiate(debuff, Vector3.zero, Quaternion.identity);
                debuffObj.GetComponent<PlayerDebuff>().InflictDebuff(target, damage, debuffDuration);
            }
        }
        catch { }
    }
}
