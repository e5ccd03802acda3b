using UnityEngine;

// Opening blow of the fury (Alaster, Louisa and Soul): one hit around the hero.
public class AlasterPowerStomp : MonoBehaviour
{
    public float radius = 7f;
    public float knockback = 2f;

    public void SetDamage(Transform src, float dmg, float crit)
    {
        GameUtility.AreaHit(transform.position, radius, src, dmg, crit, knockback, AttackType.blow);
        CamShaker.instance.EarthQuake(0.5f, 1f);
    }
}
