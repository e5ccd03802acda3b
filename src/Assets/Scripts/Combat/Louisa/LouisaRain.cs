using System.Collections;
using UnityEngine;

// Arrow rain (child 0 of the arrow rain prefab, at the target circle): hits everything under it a few times.
public class LouisaRain : MonoBehaviour
{
    public int maxHit = 5;
    public float radius = 5f;
    public float interval = 0.2f;

    private float damage;
    private float critical;

    public void SetDamage(float dmg, float crit)
    {
        damage = dmg;
        critical = crit;
        StartCoroutine(CommenceAttack());
    }

    IEnumerator CommenceAttack()
    {
        for (int i = 0; i < maxHit; i++)
        {
            float finDmg = Random.Range(0.95f * damage, 1.05f * damage);
            float critRdm = Random.Range(0, 100);
            bool critHit = critRdm <= critical ? true : false;

            Collider[] victims = Physics.OverlapSphere(transform.position, radius, 1 << LayerMask.NameToLayer("Enemy")
                | 1 << LayerMask.NameToLayer("Chest"));

            foreach (Collider vic in victims)
            {
                if (vic.CompareTag("Enemy"))
                {
                    bool dead;
                    //the rain itself is the source: no player is passed
                    vic.GetComponent<EnemyHealth>().TakeDamage(transform, finDmg, critHit, 0, false, out dead);

                    if (critHit)
                    {
                        HudManager.instance.CritFx(vic.transform, true, AttackType.blow);
                    }
                }

                if (vic.CompareTag("Chest"))
                {
                    vic.GetComponent<TreasureChest>().Open();
                }
            }

            yield return new WaitForSeconds(interval);
        }
    }
}
