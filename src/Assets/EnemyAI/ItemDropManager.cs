/*
 * Spawns pickups from pooled prefabs through EZ_PoolManager, one unit above the given transform,
 * and passes each its amount through DropItem. GoldDrop varies the value randomly and doubles it
 * when GameManager has double loot on. LootDrop rolls the ruby chance and then each loot entry on
 * its own. One call can therefore drop nothing, a ruby, several items or all of them.
 */
using UnityEngine;
using EZ_Pooling;

public class ItemDropManager : MonoBehaviour
{
    public static ItemDropManager instance;

    //pooled DropItem prefabs
    public Transform gold;
    public Transform ruby;
    public Transform item;
    public Transform lifeOrb;

    //drop chances in percent
    public float rubyChance;
    public Loot[] loot = new Loot[0];

    [System.Serializable]
    public struct Loot
    {
        public string id;
        public ItemCategory category;
        public float chance;
        public int amount;
    }

    void Awake()
    {
        instance = this;
    }

    public void LifeOrbDrop(Transform at, float amount)
    {
        Drop(lifeOrb, at).Spawn(amount, 0f);
    }

    public void GoldDrop(Transform at, float value)
    {
        if (value <= 0)
        {
            return;
        }

        //+-20% of the value, a bigger coin for more
        float randomPct = Random.Range(-20f, 20f);
        // Example: a value of 100 with randomPct 10 becomes 110, and 220 with double loot.
        // randomPct is also passed on to Spawn.
        value += value * randomPct / 100f;
        if (GameManager.instance.doubleLoot)
        {
            value *= 2;
        }
        Drop(gold, at).Spawn(value, randomPct);
    }

    public void RubyDrop(Transform at)
    {
        Drop(ruby, at).Spawn(1, 0f);
    }

    public void ItemDrop(Transform at, string id, ItemCategory category, int amount)
    {
        DropItem drop = Drop(item, at);
        drop.category = category;
        drop.SpawnItem(amount, id);
    }

    //ruby and items, each by its chance
    public void LootDrop(Transform at)
    {
        if (Random.Range(0f, 100f) < rubyChance)
        {
            RubyDrop(at);
        }

        for (int i = 0; i < loot.Length; i++)
        {
            // A chance of 25 drops the entry on about a quarter of calls, and a chance of 0 or
            // less never drops it.
            if (Random.Range(0f, 100f) < loot[i].chance)
            {
                ItemDrop(at, loot[i].id, loot[i].category, loot[i].amount);
            }
        }
    }

    private DropItem Drop(Transform prefab, Transform at)
    {
        return EZ_PoolManager.Spawn(prefab, at.position + Vector3.up, Quaternion.identity).GetComponent<DropItem>();
    }
}
