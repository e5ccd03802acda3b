using System.Collections;
using UnityEngine;

// Arrow rain (child 0 of the arrow rain prefab, at the target circle): hits everything under it a few times.
public class LouisaRain : MonoBehaviour
{
    public int maxHit = 5;
    public float radius = 5f;
    public float interval = 0.2f;

    public void SetDamage(float dmg, float crit)
    {
        StartCoroutine(CommenceAttack(dmg, crit));
    }

    IEnumerator CommenceAttack(float damage, float critical)
    {
        for (int i = 0; i < maxHit; i++)
        {
            //the rain itself is the source: no player is passed
            GameUtility.AreaHit(transform.position, radius, transform, damage, critical, 0, AttackType.blow);
            yield return new WaitForSeconds(interval);
        }
    }
}
