using UnityEngine;
using System.Collections.Generic;

public class GameUtility {

    public static float GetLevelPoint(int level)
    {
        // This equals 2.3 × level, so level 10 gives 23.
        return (level * 1.3f) + level;
    }

    // One blow of an area skill (power stomp, shield blow, hurricane, burning field, arrow rain) to every enemy
    // within radius of pos; chests there are opened. Returns the enemies hit.
    public static List<Transform> AreaHit(Vector3 pos, float radius, Transform source, float damage, float critical, float knockback, AttackType fx)
    {
        List<Transform> hit = new List<Transform>();
        // Damage and crit are rolled once per blow, so every enemy hit takes the same amount and
        // either all crit or none do.
        float finDmg = Random.Range(0.95f * damage, 1.05f * damage);
        // critical is a percentage: 25 crits on rolls 0 through 24, a 25% chance.
        bool critHit = Random.Range(0, 100) < critical;
        foreach (Collider c in Physics.OverlapSphere(pos, radius, 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Chest")))
        {
            if (c.CompareTag("Enemy"))
            {
                bool dead;
                c.GetComponent<EnemyHealth>().TakeDamage(source, finDmg, critHit, knockback, false, out dead);
                if (critHit)
                {
                    HudManager.instance.CritFx(c.transform, true, fx);
                }
                hit.Add(c.transform);
            }
            else if (c.CompareTag("Chest"))
            {
                c.GetComponent<TreasureChest>().Open();
            }
        }
        return hit;
    }
}
