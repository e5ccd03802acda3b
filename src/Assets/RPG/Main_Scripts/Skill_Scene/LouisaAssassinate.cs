/*
 * Works as a melee hit volume for a skill. SetDamage turns the collider on and stores the damage
 * and crit. Each Enemy or Chest that enters is hit, and with timeBreak on, the game time scale
 * drops to 0.1. Update then restores the base scale once the count reaches duration, and EndSkill
 * turns the collider off again.
 */
using UnityEngine;

public class LouisaAssassinate : MonoBehaviour
{
    public bool timeBreak;

    private Transform source;
    private GameManager manager;
    private float damage;
    private float count;
    private bool hitting;
    private bool critical;
    /// <summary>
    /// The hitstop length, measured by adding Time.deltaTime in UpdateTimeBreak.
    /// </summary>
    private float duration = 0.015f;

    #region BUILT_IN

    void Start ()
    {
        manager = GameManager.instance;
    }

	void Update ()
    {
        UpdateTimeBreak();
    }

    #endregion


    #region INTERNAL

    private void UpdateTimeBreak ()
    {
        if (!timeBreak) return;

        if (hitting)
        {
            count += Time.deltaTime;

            if (count >= duration)
            {
                // Resetting count and hitting here makes the next hit start a fresh timer. A hit
                // during an active slowdown does not reset count, so it does not extend the
                // slowdown.
                manager.SetTimeScale(manager.baseTimeScale, true);
                count = 0;
                hitting = false;
            }
        }
    }

    #endregion


    #region EXTERNAL

    public void SetDamage (Transform src, float dmg, bool crit)
    {
        GetComponent<Collider>().enabled = true;

        damage = dmg;
        critical = crit;
        source = src;
    }

    private void OnTriggerEnter (Collider other)
    {
        string t = other.transform.tag;

        if (t == "Enemy" || t == "Chest")
        {
            // Damage 100 rolls between 95 and 105, while the crit result stays fixed from
            // SetDamage.
            float finDmg = Random.Range(0.95f * damage, 1.05f * damage);
            float critRdm = Random.Range(0, 100);

            try
            {
                Transform victim = other.transform;

                if (victim.CompareTag("Enemy"))
                {
                    bool dead;

                    // This transform, not the stored src, is passed as the damage source.
                    victim.GetComponent<EnemyHealth>().TakeDamage(transform, finDmg, critical, 0, false, out dead);
                
                    if (critical)
                    {
                        HudManager.instance.CritFx(other.transform, true, AttackType.blow);
                    }
                }

                if (victim.CompareTag("Chest"))
                {
                    victim.GetComponent<TreasureChest>().Open();
                }

                // hitting is set even without timeBreak, but UpdateTimeBreak ignores it unless
                // timeBreak is true.
                hitting = true;

                if (timeBreak)
                {
                    manager.SetTimeScale(0.1f, true);
                }
            }
            catch (System.Exception e) { Debug.LogException(e); }
        }
    }

    public void EndSkill ()
    {
        GetComponent<Collider>().enabled = false;
    }

    #endregion
}
