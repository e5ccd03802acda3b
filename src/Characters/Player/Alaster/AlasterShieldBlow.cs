using UnityEngine;

// End of the shield rush: one blow in front of Alaster.
public class AlasterShieldBlow : MonoBehaviour
{
    public float radius = 3.5f;
    public float knockback = 3f;

    public void SetDamage(Transform src, float dmg, float crit)
    {
        if (GameUtility.AreaHit(transform.position, radius, src, dmg, crit, knockback, AttackType.blow).Count > 0)
        {
            CamShaker.instance.Shake(0.2f, 0.2f);
        }
    }
}
