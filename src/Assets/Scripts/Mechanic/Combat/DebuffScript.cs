/*
 * Applies a burn to an enemy: damage every second, a red body tint, and optional life orb drops,
 * until the duration runs out. An enemy holds at most one burn through enemy_hp.debuff, so a
 * second StartBurn extends the existing burn and destroys its own object. Update counts elapsed
 * time and, once it reaches the duration, clears the slot and the tint and destroys the object.
 */
using UnityEngine;

public class DebuffScript : MonoBehaviour {

    private float m_duration;
    private float m_amount;
    private Transform m_target;
    private float time;
    private bool m_active;

    private PlayerStatus player_stat;
    private PlayerHealth player_hp;

    private EnemyStatus enemy_stat;
    private EnemyHealth enemy_hp;

    private Renderer targetRenderer;

    private float extendedDuration;
    private float conversionMod;

    // Update is called once per frame
    void Update () {
        if (m_active)
        {
            time += Time.deltaTime;
            if (time >= m_duration)
            {
                // If the enemy object is already gone, only this object is cleaned up.
                if(m_target == null)
                {
                    CancelInvoke();
                    Destroy(this.gameObject);
                }
                else
                {
                    CancelInvoke();
                    enemy_hp.debuff = null;
                    targetRenderer.material.color = Color.white;
                    Destroy(this.gameObject);
                }
            }
        }
    }

    public void StartBurn (Transform target, float duration, float amount) {
        m_target = target;
        enemy_hp = m_target.GetComponent<EnemyHealth>();
        extendedDuration = ActivePlayer.instance.GetComponent<PlayerStatus>().EF_burn_duration;
        conversionMod = GameManager.instance.GetElConversionValue();
        if (enemy_hp.debuff)
        {
            enemy_hp.debuff.Extend(duration, amount);
            Destroy(this.gameObject);
        }
        else
        {
            m_active = true;
            enemy_hp.debuff = this;
            m_amount = amount;
            // The duration bonus is a percentage: a duration of 4 with EF_burn_duration 50 gives 4
            // + 0.5 * 4 = 6 seconds.
            m_duration = duration + ((extendedDuration / 100) * duration);
            
        }
        targetRenderer = m_target.FindChild("body").GetComponent<Renderer>();
        targetRenderer.material.color = Color.red;
        // The first tick comes after 0.5 s, then one every second until CancelInvoke.
        InvokeRepeating("Damage", 0.5f, 1f);
    }

    private void Damage()
    {
        if (enemy_hp)
        {
            bool death;
            enemy_hp.DebuffDamage(m_amount, out death);
            if(conversionMod > 0)
            {
                float dmg = m_amount * conversionMod;
                // Each tick drops at least 1: an amount of 10 with conversionMod 0.05 gives 0.5,
                // which is raised to 1.
                if (dmg < 1) dmg = 1f;
                ItemDropManager.instance.LifeOrbDrop(m_target, dmg);
            }
            if (enemy_hp.tag == "Dead")
            {
                CancelInvoke();
                Destroy(this.gameObject);
            }
        }
    }

    public void Extend (float duration, float amount)
    {
        float newDuration = duration + ((extendedDuration / 100) * duration);
        // Keeps the longer of the remaining time and the new duration. At time 2 of 6 (4 seconds
        // left), a new 6 s burn sets m_duration to 8. The amount takes the larger of the two
        // values.
        if (newDuration > m_duration - time)
        {
            m_duration = time + newDuration;
        }
        if (amount > m_amount)
        {
            m_amount = amount;
        }
    }
}
