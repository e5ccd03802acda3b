using System.Collections;
using UnityEngine;

// Burning Field: a field of fire that hits everything on it a few times and keeps its victims burning.
public class EdnaBurningField : MonoBehaviour
{
    public float maxHit = 6;
    public float radius = 5f;
    public float interval = 0.5f;
    public float burnDuration = 3f;
    public float burnDamage = 0.3f;

    public void SetDamage(Transform src, float dmg, float crit)
    {
        StartCoroutine(CommenceAttack(src, dmg, crit));
    }

    IEnumerator CommenceAttack(Transform source, float damage, float critical)
    {
        for (int i = 0; i < maxHit; i++)
        {
            foreach (Transform t in GameUtility.AreaHit(transform.position, radius, source, damage, critical, 0, AttackType.blow))
            {
                DebuffManager.instance.InflictDebuff(t, Debuff.burn, burnDuration, damage * burnDamage);
            }
            yield return new WaitForSeconds(interval);
        }
    }
}
