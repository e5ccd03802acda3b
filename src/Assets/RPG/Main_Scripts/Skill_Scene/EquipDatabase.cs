/*
 * Holds inspector-set base and delta value pairs for the weapon, armor and accessory slots.
 */
using UnityEngine;

public class EquipDatabase : MonoBehaviour
{
    [System.Serializable]
    public struct Equip
    {
        public float baseA;
        public float deltaA;
        public float baseB;
        public float deltaB;
    }

    public Equip weapon;
    public Equip armor;
    public Equip accessory;
}
