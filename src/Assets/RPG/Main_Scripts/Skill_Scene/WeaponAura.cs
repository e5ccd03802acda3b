using UnityEngine;

// On the weapon (and shield) prefabs: the aura children that show the weapon's enhancement level.
public class WeaponAura : MonoBehaviour
{
    // aura children, weakest first, and the enhancement level from which each one shows
    public GameObject[] auras = new GameObject[0];
    public int[] fromLevel = new int[0];

    #region FOR_EXTERNAL_USE

    // GearChanger, when the weapon is spawned
    public void SetEnhancementAura (int stage)
    {
        SetAura(stage);
    }

    // GearChanger.RefreshAura, after an upgrade
    public void SetAura (int lv)
    {
        int shown = -1;

        for (int i = 0; i < auras.Length && i < fromLevel.Length; i++)
        {
            if (lv >= fromLevel[i])
            {
                shown = i;
            }
        }

        for (int i = 0; i < auras.Length; i++)
        {
            auras[i].SetActive(i == shown);
        }
    }

    #endregion
}
