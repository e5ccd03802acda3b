using UnityEngine;
using System.Collections;

// Savage Rend (Whirlwind animation event): a spin that hits everything around Alaster a few times.
public class AlasterHurricane : MonoBehaviour
{
    public int maxHit = 3;
    public float radius = 5f;
    public float interval = 0.15f;
    public float knockback = 0.3f;

    public void SetDamage(Transform src, float dmg, float crit)
    {
        StartCoroutine(CommenceAttack(src, dmg, crit));
    }

    IEnumerator CommenceAttack(Transform source, float damage, float critical)
    {
        for (int i = 0; i < maxHit; i++)
        {
            GameUtility.AreaHit(transform.position, radius, source, damage, critical, knockback, AttackType.slash);
            yield return new WaitForSeconds(interval);
        }
    }
}
