/*
 * InflictDebuff either merges into an active debuff of the same type on the same hero, or applies
 * its own effect. Update counts time and ends the debuff once its duration passes or the hero is
 * gone. EndDebuff undoes the freeze or silence and destroys the object.
 */
using UnityEngine;

// Debuff an enemy puts on the hero: the prefab is instantiated at Vector3.zero, then InflictDebuff is called.
// Ends by itself after its duration, or through PlayerHealth.Cleanser.
public class PlayerDebuff : MonoBehaviour {

    public DebuffType type;
    // burn: % of the hit dealt each second; freeze: % of the move speed taken away
    public float power = 20f;

    [HideInInspector]
    public Transform target;

    private PlayerStatus status;
    private PlayerHealth health;
    private float m_duration;
    private float m_amount;
    private float time;
    private float slow;
    private bool m_active;

    void Update () {
        if (m_active)
        {
            time += Time.deltaTime;
            if (time >= m_duration || target == null)
            {
                EndDebuff();
            }
        }
    }

    public void InflictDebuff (Transform target, float damage, float duration) {
        this.target = target;
        status = target.GetComponent<PlayerStatus>();
        health = target.GetComponent<PlayerHealth>();

        // the same debuff already on the hero lasts longer instead
        foreach (PlayerDebuff other in FindObjectsOfType<PlayerDebuff>())
        {
            // This instance is not active yet, so only older debuffs can match. The newer one
            // extends the older one and removes itself.
            if (other != this && other.m_active && other.type == type && other.target == target)
            {
                other.Extend(duration, damage);
                Destroy(this.gameObject);
                return;
            }
        }

        m_active = true;
        m_duration = duration;
        switch (type)
        {
            case DebuffType.burn:
                m_amount = BurnAmount(damage);
                // The first tick comes one second after infliction, then one each second until
                // EndDebuff cancels it.
                InvokeRepeating("Burn", 1f, 1f);
                break;
            case DebuffType.freeze:
                // Example: normalSpd 10, power 20 and iceResist 25 give 10*0.2*0.75 = 1.5 off
                // moveSpeed. The amount is kept in slow so EndDebuff adds back exactly that.
                slow = status.normalSpd * power / 100 * (1 - Resist(status.iceResist));
                status.moveSpeed -= slow;
                break;
            case DebuffType.silence:
                target.GetComponent<CharacterControl>().Silence(true);
                if (BuffNotif.instance)
                {
                    BuffNotif.instance.RegisterSilence();
                    BuffNotif.instance.CreateNotif(transform, "silence");
                }
                break;
            default:
                // Other types have no effect here and end at once.
                EndDebuff();
                break;
        }
    }

    private void Burn()
    {
        health.DebuffDamage(m_amount);
    }

    private float BurnAmount (float damage)
    {
        return damage * power / 100 * (1 - Resist(status.flameResist));
    }

    private float Resist (float resist)
    {
        // Resistance is a percentage clamped to 0..100, so 150 blocks the whole effect and a
        // negative value blocks none of it.
        return Mathf.Clamp(resist, 0f, 100f) / 100;
    }

    public void Extend (float duration, float damage)
    {
        // Only lengthens the debuff. With m_duration 5 and time 3, 2 seconds remain, so a new
        // duration of 4 moves the end to 7, while 1 leaves it at 5.
        if (duration > m_duration - time)
        {
            m_duration = time + duration;
        }
        // A burn keeps the stronger tick of the two.
        if (type == DebuffType.burn && BurnAmount(damage) > m_amount)
        {
            m_amount = BurnAmount(damage);
        }
    }

    public void EndDebuff ()
    {
        // The effects are undone only if they were applied and the hero still exists.
        if (m_active && target != null)
        {
            switch (type)
            {
                case DebuffType.freeze:
                    status.moveSpeed += slow;
                    break;
                case DebuffType.silence:
                    target.GetComponent<CharacterControl>().Silence(false);
                    if (BuffNotif.instance)
                    {
                        BuffNotif.instance.DeleteSilence();
                        BuffNotif.instance.DeleteNotif(transform);
                    }
                    break;
            }
        }
        m_active = false;
        CancelInvoke();
        Destroy(this.gameObject);
    }
}
