using UnityEngine;

// Base of the four heroes' controls (AlasterControl, EdnaControl, LouisaControl, SoulControl).
// PlayerStatus, PlayerHealth and PlayerDebuff reach the hero's control through it.
public abstract class CharacterControl : MonoBehaviour
{
    //Skill point (level 5, 10 and 20)
    public abstract void UnlockSkillB();
    public abstract void UnlockSkillC();
    public abstract void UnlockSkillD();

    //Crowd control and death
    public abstract void Stunned(bool state);
    /// <summary>
    /// Stunned and Silence come in pairs: true at the start, false at the end. PlayerHealth.StunSeq
    /// makes both Stunned calls.
    /// </summary>
    public abstract void Silence(bool state);
    public abstract void Die();

    //Attack power buff (only Alaster shows one)
    public virtual void StartBuff()
    {
    }

    /// <summary>
    /// Does nothing by default. PlayerHealth.LastStand calls StartBuff and EndBuff in pairs on
    /// every hero.
    /// </summary>
    public virtual void EndBuff()
    {
    }
}
