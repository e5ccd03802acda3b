using UnityEngine;

// Opening blow of the fury (Alaster, Louisa and Soul): one hit around the hero.
public class AlasterPowerStomp : MonoBehaviour
{
    public float radius = 7f;
    public float knockback = 2f;

    Transform source;
    float damage;
    float critical;

    public void SetDamage(Transform src, float dmg, float crit)
    {
        damage = dmg;
        critical = crit;
        source = src;

        float finDmg = UnityEngine.Random.Range(0.95f * damage, 1.05f * damage);
        float critRdm = UnityEngine.Random.Range(0, 100);
        bool critHit = critRdm <= critical ? true : false;

        Collider[] victims = Physics.OverlapSphere(transform.position, radius, 1 << LayerMask.NameToLayer("Enemy")
            | 1 << LayerMask.NameToLayer("Chest"));
        foreach (Collider c in victims)
        {
            if (c.CompareTag("Enemy"))
            {
                bool dead;
                c.GetComponent<EnemyHealth>().TakeDamage(source, finDmg, critHit, knockback, false, out dead);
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

        CamShaker.instance.EarthQuake(0.5f, 1f);
    }
}
