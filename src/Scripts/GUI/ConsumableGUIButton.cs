/*
 * Manages one of two quick-use consumable slots (A or B), both in the menu scene and during
 * gameplay. Refresh reloads the PlayerConsumable data from GameDataManager and redraws the icon
 * and count for this slot. In the menu, a click either assigns the item being inspected in the
 * inventory or inspects the slot's own item; in game, a press uses one unit, followed by a
 * 0.4-second cooldown. A slot holds at most 5 units, drawn from the inventory.
 */
using UnityEngine;

public class ConsumableGUIButton : MonoBehaviour
{
	public SceneState scene;
	public ConsumeSlot slot;
	
	private Item item;
	private Item assign;

	private int amt;
	private GameDataManager gdm;
	private PlayerConsumable con;

	private UISprite icon;
	private UILabel amount;
	private GameObject fx;
	
	private Collider col;
	private MainMenu menu;
	private InventoryManager im;

	private bool isInit;

	private void Start ()
	{
		Init();
		Refresh();
	}

	private void Init()
	{
		// Guarded so that Restock can call Init safely whether or not Start has already run.
		if(isInit)
			return;

		col = GetComponent<Collider>();
		menu = MainMenu.instance;
		im = InventoryManager.instance;
		gdm = GameDataManager.instance;
		
		icon = transform.Find("icon").GetComponent<UISprite>();
		amount = transform.Find("Label").GetComponent<UILabel>();

		// The fx child is looked up only in the menu scene. In game, fx stays null and SetTouch
		// skips it.
		if(scene == SceneState.menu)
		{
			fx = transform.Find("fx").gameObject;
		}
		
		isInit = true;
	}
	
	private void Refresh()
	{
		con = gdm.LoadConsumableData();
		
		if(slot == ConsumeSlot.A)
		{
			item = con.slotA;
			amt = con.amountA;
		}else
		{
			item = con.slotB;
			amt = con.amountB;
		}
		
		// For an empty slot, the icon and count are cleared and the slot is written back as null
		// with an amount of 0.
		if(item == null)
		{
			item = null;
			icon.spriteName = string.Empty;
			amount.text = string.Empty;
			
			con.ChangeItem(slot, item, 0);
		}else
		{
			icon.spriteName = item.id;
			amount.text = amt.ToString();
		}
	}
	
	public void Restock()
	{
		Init();
		
		Refresh();
		if(item == null)
			return;
		if(string.IsNullOrEmpty(item.id))
			return;
		// Tops the slot up to 5. For example, with amt 2 and 10 in the inventory, restockAmt is 3:
		// the inventory drops to 7 and amt becomes 5. With only 2 in the inventory, amt becomes 4
		// and the inventory entry drops to 0 and is deleted.
		if(amt >= 5)
			return;

		Item invItem = menu.inventory.returnItemById(item.id);
		int restockAmt = 5 - amt;
		int reduct = 0;

		if(invItem != null)
		{
			if(invItem.amount - restockAmt <= 0)
			{
				amt += invItem.amount;
				reduct = invItem.amount;
				invItem.amount = 0;
			}else
			{
				invItem.amount -= restockAmt;
				amt += restockAmt;
				reduct = restockAmt;
			}
			// Writes the new inventory count back to the saved database value.
			im.consumeDatabase.SetSavedValue(item.id, invItem.amount);
		}
		
		// amt is 0 only when the slot was empty and nothing could be drawn, in which case the slot
		// is cleared.
		if(amt == 0)
		{
			con.ChangeItem(slot, null,0);
		}else
		{
			con.AddItem(slot, reduct);
		}
		
		if(invItem != null && invItem.amount <= 0)
		{
			menu.inventory.DeleteByFoundId(ItemCategory.consume);
		}else if(invItem != null)
		{
			menu.inventory.ChangeFoundConsumableData(invItem.GetJsonData());
		}
		
		menu.inventory.RefreshConsume();
		Refresh();
	}

	/// <summary>
	/// Applies the same top-up arithmetic, but reads from consumeDatabase and deducts through
	/// ReduceConsume. It relies on item and amt from the last Refresh and does not redraw.
	/// </summary>
	public void AfterClearRestock()
	{
		if(item == null)
			return;
		if(string.IsNullOrEmpty(item.id))
			return;
		if(amt >= 5)
			return;

		Item invItem = im.consumeDatabase.GetItem(item.id);
		int restockAmt = 5 - amt;
		int reduct = 0;

		if(invItem.amount - restockAmt <= 0)
		{
			amt += invItem.amount;
			reduct = invItem.amount;
		}else
		{
			amt += restockAmt;
			reduct = restockAmt;
		}
		
		con.AddItem(slot, reduct);
		im.ReduceConsume(item.id, reduct);
	}
	
	/// <summary>
	/// UseItem sets the cooldown, and Update clears it after 0.4 seconds of scaled time.
	/// </summary>
	bool onCooldown;
	float timer;
	private void Update()
	{
		if(onCooldown)
		{
			timer += Time.deltaTime;
			if(timer >= 0.4f)
			{
				timer = 0;
				onCooldown = false;
			}
		}
	}

	void OnClick()
	{
		if(scene == SceneState.menu)
		{
			// An inspected inventory item takes priority over inspecting this slot's own contents.
			if(menu.inventory.GetInspectedItem())
			{
				AssignToSlot();
			}else if(item != null)
			{
				Inspect(item);
			}
		}
	}
	
	void OnPress(bool pressed)
	{
		// Gameplay reacts on press-down rather than on click, so the item is used immediately.
		if(pressed && scene == SceneState.game)
		{
			UseItem();
		}
	}
	
	void AssignToSlot()
	{
		// If the inspected item matches the current item, the slot is restocked. Otherwise, the
		// old contents are returned to the inventory before the new item replaces them.
		assign = im.consumeDatabase.GetItem(menu.inventory.GetInspectedItem().id);
		if(item != null)
		{
			if(assign.id == item.id)
			{
				Restock();
				return;
			}else
			{
				im.AddItem(item.id, ItemCategory.consume, amt);
			}
		}
		
		// Takes at most 5. An inspected stack of 8 leaves 3 in the inventory; a stack of 3 moves
		// entirely and its inventory entry is deleted.
		int itemAmt = (assign.amount >= 5) ? 5 : assign.amount;
		amt = itemAmt;
		assign.amount -= itemAmt;

		if(assign.amount == 0)
		{
			menu.inventory.DeleteItem(ItemCategory.consume);
		}else
		{
			menu.inventory.ChangeConsumableData(assign.GetJsonData());
		}
		
		amount.text = itemAmt.ToString();
		con.ChangeItem(slot, assign, itemAmt);
		menu.inventory.RefreshConsume();
		
		Refresh();
	}
	
	void UseItem()
	{
		// Nothing is used while the game is on hold, after a win or loss, when the slot is empty,
		// or during the cooldown.
		if(GameManager.instance.state == GAME_STATE.HOLD)
			return;
		if(GameManager.instance.win)
			return;
		if(GameManager.instance.lose)
			return;
		if(amt == 0)
			return;
		if(onCooldown)
			return;

		if(item.type == ItemType.hpPotion)
		{
			// percentValue decides whether value is applied as a percentage or as a fixed amount.
			if(item.percentValue)
			{
				ActivePlayer.instance.GetComponent<PlayerHealth>().Heal(item.value);
			}else
			{
				ActivePlayer.instance.GetComponent<PlayerHealth>().HealByAmount(item.value);
			}
		}else if(item.type == ItemType.mpPotion)
		{
			if(item.percentValue)
			{
				ActivePlayer.instance.GetComponent<PlayerStatus>().RecoverMP(item.value);
			}else
			{
				ActivePlayer.instance.GetComponent<PlayerStatus>().RecoverMPFixed(item.value, true);
			}
		}else if(item.type == ItemType.cleanser)
		{
			ActivePlayer.instance.GetComponent<PlayerHealth>().Cleanser();
		}
		
		// The label updates immediately and con.Consume records the use against this slot.
		amt--;
		amount.text = amt.ToString();
		con.Consume(slot);
		
		onCooldown = true;
	}
	
	void Inspect(Item e)
	{
		MainMenu.instance.inventory.InspectBringConsume(e, slot);
	}
	
	public void RemoveSelected()
	{
		con.ChangeItem(slot, null, 0);
		im.AddItem(item.id, ItemCategory.consume, amt);
		menu.inventory.RefreshConsume();
		Refresh();
	}

	public void SetTouch(bool on, bool _fx)
	{
		if(col)
			col.enabled = true;
		
		if(fx)
			fx.SetActive(_fx);
	}
}
