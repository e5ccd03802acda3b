using UnityEngine;

// A chest in a stage room (tag and layer "Chest"): the hero's attacks and skills open it once,
// and it drops gold and loot through ItemDropManager as an enemy does.
public class TreasureChest : MonoBehaviour
{
    // the chest's gold is the stage's average gold times this
    public float goldModifier = 1f;

    private bool opened;

    #region FUNC
    public void Open()
    {
        if (opened)
        {
            return;
        }
        opened = true;

        Animator anim = GetComponent<Animator>();
        if (anim)
        {
            anim.SetTrigger("open");
        }

        //opened: no more hits, and no more auto-target
        Collider col = GetComponent<Collider>();
        if (col)
        {
            col.enabled = false;
        }

        ItemDropManager.instance.GoldDrop(transform, GameManager.instance.averageGold * goldModifier);
        ItemDropManager.instance.LootDrop(transform);
    }
    #endregion
}
