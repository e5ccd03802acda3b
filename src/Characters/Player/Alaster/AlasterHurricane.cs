using UnityEngine;
using System.Collections;

// Savage Rend (Whirlwind animation event): a spin that hits everything around Alaster a few times.
public class AlasterHurricane : MonoBehaviour
{
    public int maxHit = 3;
    public float radius = 5f;
    public float interval = 0.15f;
    public float knockback = 0.3f;

    Transform source;
    float damage;
    float critical;

    public void SetDamage(Transform src, float dmg, float crit)
    {
        damage = dmg;
        critical = crit;
        source = src;
        StartCoroutine(CommenceAttack());
    }

    IEnumerator CommenceAttack()
    {
        for (int i = 0; i < maxHit; i++)
        {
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
                        HudManager.instance.CritFx(c.transform, true, AttackType.slash);
                    }
                }
                else if (c.CompareTag("Chest"))
                {
                    c.GetComponent<TreasureChest>().Open();
                }
            }

            yield return new WaitForSeconds(interval);
        }
    }
}
