/*
 * A shop button. A click checks that the inventory has room, then asks MainMenu to open its buy
 * window with the item's display name and price. Once the price is paid, MainMenu calls
 * ConfirmBuy, which adds the items, plays the spend sound and triggers the item-added animation.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour
{
    public string id;
    public ItemCategory category;
    public int amount = 1;
    public int price;
    public bool isRuby;

    void OnClick()
    {
        // refused before anything is paid, by the same tests InventoryManager.AddItem makes
        InventoryManager im = InventoryManager.instance;
        Item item = category == ItemCategory.material ? im.materialDatabase.GetItem(id) : category == ItemCategory.consume ? im.consumeDatabase.GetItem(id) : null;
        // Equipment has no item entry, so it is refused only when equipmentFull is set. A material
        // or consumable is refused when the stack would overflow, for example 95 held, stack 99,
        // buying 5.
        if (item == null ? im.equipmentFull : item.amount + amount > item.stack)
        {
            MainMenu.instance.InventoryFull();
            return;
        }
        MainMenu.instance.OpenBuyWindow(ItemName(), price, isRuby, this);
    }

    // called by MainMenu once the price is paid
    public void ConfirmBuy()
    {
        MainMenu menu = MainMenu.instance;
        InventoryManager.instance.AddItem(id, category, amount);
        menu.PlaySpendMoneyClip();

        if (menu.itemAdded)
        {
            if (!menu.itemAdded.gameObject.activeSelf)
                menu.itemAdded.gameObject.SetActive(true);
            menu.itemAdded.SetTrigger("go");
        }
    }

    string ItemName()
    {
        InventoryManager im = InventoryManager.instance;
        switch (category)
        {
            case ItemCategory.equip:
                return im.equipDatabase.GetItem(id).m_name;
            case ItemCategory.material:
                return im.materialDatabase.GetItem(id).m_name;
            // Any category other than equip and material is looked up as a consumable.
            default:
                return im.consumeDatabase.GetItem(id).m_name;
        }
    }
}
