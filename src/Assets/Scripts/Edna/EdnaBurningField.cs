using System.Collections;
using UnityEngine;

public class EdnaBurningField : MonoBehaviour
{
    public float maxHit = 6;
    public float radius = 5f;
    public float interval = 0.5f;
    public float burnDuration = 3f;
    public float burnDamage = 0.3f;

    float damage;
    float critical;

    Transform source;

    public void SetDamage(Transform src, float dmg, float crit)
    {
        damage = dmg;
        critical = crit;
        source = src;
        StartCoroutine(CommenceAttack());
    }

    IEnumerator CommenceAttack()
    {
        int i = 0;
        float finDmg;
        float critRdm;
        bool critHit;
        bool dead;

        while (i < maxHit)
        {
            finDmg = Random.Range(0.95f * damage, 1.05f * damage);
            critRdm = Random.Range(0, 100);
            critHit = critRdm <= critical ? true : false;

            Collider[] victims = Physics.OverlapSphere(transform.position, radius, 1 << LayerMask.NameToLayer("Enemy")
                | 1 << LayerMask.NameToLayer("Chest"));

            foreach (Collider c in victims)
            {
                if (c.CompareTag("Enemy"))
                {
                    c.GetComponent<EnemyHealth>().TakeDamage(source, finDmg, critHit, 0, false, out dead);
                    //the field keeps its victims burning
                    DebuffManager.instance.InflictDebuff(c.transform, Debuff.burn, burnDuration, finDmg * burnDamage);

                    if (critHit)
                    {
                        HudManager.instance.CritFx(c.transform, true, AttackType.blow);
                    }
                }
                if (c.CompareTag("Chest"))
                {
                    c.GetComponent<TreasureChest>().Open();
                }
            }

            yield return new WaitForSeconds(interval);
            i++;
        }
    }
}
