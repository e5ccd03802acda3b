/*
 * Keeps the four equipped gear slots (armor, glove, shoes, weapon) in step with a top-menu row of
 * sprites and "+N" labels, and with a detail viewer. Init finds the UI children once and maps the
 * saved "selected" preference to a Character. Refresh then pulls the four slots from the
 * PlayerAttributes source. ChangeEquip, Unequip and the reroll methods change those slot fields,
 * and Save writes all four back through source.SaveChanges. Inspect fills the viewer from one slot
 * and remembers it in inspect, which Unequip later reads, so an item must be inspected before
 * Unequip is called.
 */
using System;
using UnityEngine;

public class PlayerEquip : MonoBehaviour
{
	/// <summary>
	/// Supplies the equipped items through GetData and the Get* calls, and stores them again
	/// through SaveChanges.
	/// </summary>
	public PlayerAttributes source;

	// top menu
	public UISprite t_armor;
	public UISprite t_glove;
	public UISprite t_shoes;
	public UISprite t_weapon;
	/// <summary>
	/// Found under each top sprite's "Label" child in Init, so they stay null until Init has run
	/// once.
	/// </summary>
	private UILabel u_armor;
	private UILabel u_glove;
	private UILabel u_shoes;
	private UILabel u_weapon;

	// viewer
	public Transform viewer;
	/// <summary>
	/// Viewer widgets are looked up by child path in Init; renaming a child in the hierarchy makes
	/// that Find return null.
	/// </summary>
	private UISprite    icon;
	private UISprite socketIconA;
	private UISprite socketIconB;
	private UILabel     nameL;
	private UILabel     level;
	private UILabel     desc;
	private UILabel    mainA;
	private UILabel    mainB;
	private UILabel    subA;
	private UILabel    subB;
	private UILabel    subC;
	private UILabel socketA;
	private UILabel socketB;

	// equipment slots
	private Equipment armor;
	private Equipment glove;
	private Equipment shoes;
	private Equipment weapon;

	/// <summary>
	/// The slot item currently shown in the viewer. It is set only by Inspect and read by Unequip.
	/// </summary>
	private Equipment inspect;

	private Character chr;

	private bool isInited;

	// Use this for initialization
	void Start()
	{
		Init(false);
	}

	/// <summary>
	/// Later calls without force only refresh the slots. With force true, every widget is found
	/// again and the character selection is read again.
	/// </summary>
	public void Init(bool force)
	{
		if (!force && isInited)
		{
			Refresh();
			return;
		}

		u_armor  = t_armor.transform.Find("Label").GetComponent<UILabel>();
		u_glove  = t_glove.transform.Find("Label").GetComponent<UILabel>();
		u_shoes  = t_shoes.transform.Find("Label").GetComponent<UILabel>();
		u_weapon = t_weapon.transform.Find("Label").GetComponent<UILabel>();

		string selected = PlayerPrefs.GetString("selected");
		// Matching is case-insensitive, and any value not listed falls back to Alaster.
		switch (selected.ToLower())
		{
			case "edna"  : chr = Character.Edna;   break;
			case "louisa": chr = Character.Louisa; break;
			case "soul"  : chr = Character.Soul;   break;
			default      : chr = Character.Alaster;break;
		}
		// The character is assigned before Refresh runs, which calls source.GetData.
		source.character = chr;

		icon        = viewer.Find("icon"      ).GetComponent<UISprite>();
		nameL       = viewer.Find("name"      ).GetComponent<UILabel>();
		level       = viewer.Find("level/val" ).GetComponent<UILabel>();
		desc        = viewer.Find("desc"      ).GetComponent<UILabel>();
		mainA       = viewer.Find("mainA"     ).GetComponent<UILabel>();
		mainB       = viewer.Find("mainB"     ).GetComponent<UILabel>();
		subA        = viewer.Find("subA"      ).GetComponent<UILabel>();
		subB        = viewer.Find("subB"      ).GetComponent<UILabel>();
		subC        = viewer.Find("subC"      ).GetComponent<UILabel>();
		socketA     = viewer.Find("socketA/Label").GetComponent<UILabel>();
		socketB     = viewer.Find("socketB/Label").GetComponent<UILabel>();
		socketIconA = viewer.Find("socketA/isi").GetComponent<UISprite>();
		socketIconB = viewer.Find("socketB/isi").GetComponent<UISprite>();

		isInited = true;

		Refresh();
	}

	private void Refresh()
	{
		// GetData runs before the four getters, so the slots and labels reflect the source's
		// current data.
		source.GetData();
		armor  = source.GetArmor();
		t_armor.spriteName = armor.id;
		// A levelReq of 1 marks a placeholder (empty) item, which gets no enhancement label; a
		// real item with enhanceLevel 3 shows "+3".
		if (armor.levelReq == 1)
		{
			u_armor.text = string.Empty;
		} else
		{
			u_armor.text = "+" + armor.enhanceLevel;
		}

		glove  = source.GetGlove();
		t_glove.spriteName = glove.id;
		if (glove.levelReq == 1)
		{
			u_glove.text = string.Empty;
		} else
		{
			u_glove.text = "+" + glove.enhanceLevel;
		}

		shoes  = source.GetShoes();
		t_shoes.spriteName = shoes.id;
		if (shoes.levelReq == 1)
		{
			u_shoes.text = string.Empty;
		} else
		{
			u_shoes.text = "+" + shoes.enhanceLevel;
		}

		weapon = source.GetWeapon();
		t_weapon.spriteName = weapon.id;
		if (weapon.levelReq == 1)
		{
			u_weapon.text = string.Empty;
		} else
		{
			u_weapon.text = "+" + weapon.enhanceLevel;
		}
	}

	public Equipment GetArmor()
	{
		return armor;
	}

	public Equipment GetGlove()
	{
		return glove;
	}

	public Equipment GetShoes()
	{
		return shoes;
	}

	public Equipment GetWeapon()
	{
		return weapon;
	}

	// change equipped item
	public Equipment ChangeEquip(EquipmentType type, Equipment newEquip)
	{
		// Swaps in newEquip and returns the item it replaced, or null for an unmatched type. It
		// always writes "+N", even for a placeholder, and does not call Save, so the caller
		// decides when to persist.
		Equipment returnEq = null;
		switch (type)
		{
			case EquipmentType.armor:
				returnEq = armor;
				armor    = newEquip;
				t_armor.spriteName = armor.id;
				u_armor.text = "+" + armor.enhanceLevel;
				break;

			case EquipmentType.glove:
				returnEq = glove;
				glove    = newEquip;
				t_glove.spriteName = glove.id;
				u_glove.text = "+" + glove.enhanceLevel;
				break;

			case EquipmentType.shoes:
				returnEq = shoes;
				shoes    = newEquip;
				t_shoes.spriteName = shoes.id;
				u_shoes.text = "+" + shoes.enhanceLevel;
				break;

			case EquipmentType.weapon:
				returnEq = weapon;
				weapon   = newEquip;
				t_weapon.spriteName = weapon.id;
				u_weapon.text = "+" + weapon.enhanceLevel;
				// Weapon changes also update the weapon shown on the character model.
				MainMenu.instance.charRef.GetComponent<GearChanger>().ChangeWeapon(weapon.id, weapon.enhanceLevel);
				break;

			default:
				break;
		}

		return returnEq;
	}

	/// <summary>
	/// Stops with the inventory-full message when no space is left. Otherwise it returns the
	/// inspected item to the inventory and puts that slot's placeholder from the database in its
	/// place, with zeroed values.
	/// </summary>
	public void Unequip()
	{
		InventoryManager inv = InventoryManager.instance;
		if (inv.equipmentFull)
		{
			MainMenu.instance.InventoryFull();
			return;
		}

		inv.ReturnEquipToInventory(inspect);
		switch (inspect.type)
		{
			case EquipmentType.armor:
				// EmptyGear gives the placeholder id for the slot, and equipDatabase.GetItem turns
				// it into an Equipment.
				armor = inv.equipDatabase.GetItem(EmptyGear(EquipmentType.armor));
				InitEquipment(armor);
				break;

			case EquipmentType.glove:
				glove = inv.equipDatabase.GetItem(EmptyGear(EquipmentType.glove));
				InitEquipment(glove);
				break;
			
			case EquipmentType.shoes:
				shoes = inv.equipDatabase.GetItem(EmptyGear(EquipmentType.shoes));
				InitEquipment(shoes);
				break;
			
			case EquipmentType.weapon:
				weapon = inv.equipDatabase.GetItem(EmptyGear(EquipmentType.weapon));
				InitEquipment(weapon);
				MainMenu.instance.charRef.GetComponent<GearChanger>().ChangeWeapon(weapon.id, weapon.enhanceLevel);
				break;

			default:
				break;
		}
		// Refresh reads the slots from source again, so the placeholder is saved first; otherwise
		// the refresh would not reflect it.
		Save();
		Refresh();

		// The parent status window is rebuilt so its stats drop the removed item. The viewer is
		// closed because its item has left the slot.
		transform.parent.GetComponent<PlayerStatusWindow>().Init();
		CloseViewer();
	}

	/// <summary>
	/// slotLocked needs at least three entries, and true keeps that sub-option unchanged. Unlocked
	/// slots are gated by rarity: common rolls only the first, rare the first two, and any other
	/// rarity all three. A locked slot keeps its value even where the gate would clear it.
	/// </summary>
	public void RerollSubOption(EquipmentType type, Boolean[] slotLocked)
	{
		Equipment eq = null;
		switch (type)
		{
			case EquipmentType.armor : eq = armor;  break;
			case EquipmentType.glove : eq = glove;  break;
			case EquipmentType.shoes : eq = shoes;  break;
			case EquipmentType.weapon: eq = weapon; break;
			default:                   eq = null;   break;
		}
		
		if (!slotLocked[0])
		{
			// The option is rolled first because the value roll depends on which option was
			// picked.
			eq.subOption1.option = InventoryManager.instance.RandomizeSubOpt(eq);
			eq.subOption1.value = InventoryManager.instance.RandomizeSubOptValue(eq, eq.subOption1.option);
		}
		
		if (!slotLocked[1])
		{
			if (eq.rarity == Rarity.common)
			{
				// Clearing to None with value 0 makes Inspect show this line as blank.
				eq.subOption2.option = Options.None;
				eq.subOption2.value  = 0;
			} else
			{
				eq.subOption2.option = InventoryManager.instance.RandomizeSubOpt(eq);
				eq.subOption2.value = InventoryManager.instance.RandomizeSubOptValue(eq, eq.subOption2.option);
			}
		}
		
		if (!slotLocked[2])
		{
			if (eq.rarity == Rarity.common || eq.rarity == Rarity.rare)
			{
				eq.subOption3.option = Options.None;
				eq.subOption3.value  = 0;
			} else
			{
				eq.subOption3.option = InventoryManager.instance.RandomizeSubOpt(eq);
				eq.subOption3.value = InventoryManager.instance.RandomizeSubOptValue(eq, eq.subOption3.option);
			}
		}
		
		// The slot object was changed in place, so Save persists the new rolls straight away.
		Save();
	}

	/// <summary>
	/// slotA picks socket1, otherwise socket2. jewelType feeds the option roll and the rarity r
	/// feeds the value roll; both results are saved at once.
	/// </summary>
	public void RerollSocketOption(EquipmentType type, int jewelType, Rarity r, bool slotA)
	{
		Equipment eq = null;
		switch (type)
		{
			case EquipmentType.armor : eq = armor;  break;
			case EquipmentType.glove : eq = glove;  break;
			case EquipmentType.shoes : eq = shoes;  break;
			case EquipmentType.weapon: eq = weapon; break;
			default:                   eq = null;   break;
		}

		if (slotA)
		{
			eq.socket1.option = InventoryManager.instance.RandomizeSocketOpt(eq, jewelType);
			eq.socket1.value  = InventoryManager.instance.RandomizeSocketOptValue(eq, eq.socket1.option, r);
		} else
		{
			eq.socket2.option = InventoryManager.instance.RandomizeSocketOpt(eq, jewelType);
			eq.socket2.value  = InventoryManager.instance.RandomizeSocketOptValue(eq, eq.socket2.option, r);
		}
		
		Save();
	}

	/// <summary>
	/// Reads the base main-option value from the slot field for the given type, not from a passed
	/// item, and returns 0 for an unmatched type.
	/// </summary>
	private float EquipMainOpt(EquipmentType type, bool option1)
	{
		float val = 0;

		if (option1)
		{
			switch (type)
			{
				case EquipmentType.armor : val = armor.mainOption1.value;  break;
				case EquipmentType.glove : val = glove.mainOption1.value;  break;
				case EquipmentType.shoes : val = shoes.mainOption1.value;  break;
				case EquipmentType.weapon: val = weapon.mainOption1.value; break;
				default: break;
			}
		} else
		{
			switch (type)
			{
				case EquipmentType.armor : val = armor.mainOption2.value;  break;
				case EquipmentType.glove : val = glove.mainOption2.value;  break;
				case EquipmentType.shoes : val = shoes.mainOption2.value;  break;
				case EquipmentType.weapon: val = weapon.mainOption2.value; break;
				default: break;
			}
		}

		return val;
	}

	/// <summary>
	/// Flat stats are floored and percentage or regen stats use two decimals: ATK 12.9 gives
	/// "Damage + 12", and CRIT 3.456 gives "Critical + 3.46%". Options without a case, None
	/// included, give an empty string.
	/// </summary>
	private string OptionLabel(Options opt, float val)
	{
		string newS = string.Empty;
		switch (opt)
		{
			case Options.ATK:
				newS = "Damage + " + Mathf.FloorToInt(val);
				break;
			case Options.CRIT:
				newS = "Critical + " + val.ToString("F2") + "%";
				break;
			case Options.DEF:
				newS = "Defense + " + Mathf.FloorToInt(val);
				break;
			case Options.ASPD:
				newS = "Attack Speed + " + val.ToString("F2") + "%";
				break;
			case Options.HP:
				newS = "Max HP + " + Mathf.FloorToInt(val);
				break;
			case Options.HP_regen:
				newS = "HP Regen + " + val.ToString("F2");
				break;
			case Options.MP:
				newS = "Max MP + " + Mathf.FloorToInt(val);
				break;
			case Options.MP_regen:
				newS = "MP Regen + " + val.ToString("F2");
				break;
			case Options.CooldownReduce:
				newS = "Skill Cooldown - " + val.ToString("F2") + "%";
				break;
			case Options.StunResist:
				newS = "Stun Resist + " + val.ToString("F2") + "%";
				break;
			case Options.FlameResist:
				newS = "Burn Resist + " + val.ToString("F2") + "%";
				break;
			case Options.IceResist:
				newS = "Freeze Resist + " + val.ToString("F2") + "%";
				break;
			case Options.PoisonResist:
				newS = "Poison Resist + " + val.ToString("F2") + "%";
				break;
			case Options.STR:
				newS = "Strength + " + Mathf.FloorToInt(val);
				break;
			case Options.AGI:
				newS = "Agility + " + Mathf.FloorToInt(val);
				break;
			case Options.INT:
				newS = "Intelligence + " + Mathf.FloorToInt(val);
				break;
			case Options.VIT:
				newS = "Vitality + " + Mathf.FloorToInt(val);
				break;
			// The bracketed hex prefix colours the text. Each of the three colours covers the same
			// three options that GetSocketJewelName maps to one jewel.
			case Options.Burst:
				newS = "[FF5555]Limit Break + " + val.ToString("F2") + "%";
				break;
			case Options.Conserve:
				newS = "[FF5555]Conserve + " + val.ToString("F2") + "%";
				break;
			case Options.Recharge:
				newS = "[FF5555]Recharge + " + val.ToString("F2") + "%";
				break;
			case Options.Frenzy:
				newS = "[FFAE00]Frenzy + " + val.ToString("F2") + "%";
				break;
			case Options.Focus:
				newS = "[FFAE00]Focus + " + val.ToString("F2") + "%";
				break;
			case Options.Temper:
				newS = "[FFAE00]Temper + " + val.ToString("F2") + "%";
				break;
			case Options.LifeSteal:
				newS = "[FF62FB]Life Steal + " + val.ToString("F2") + "%";
				break;
			case Options.ManaSteal:
				newS = "[FF62FB]Mana Steal + " + val.ToString("F2") + "%";
				break;
			case Options.Resistance:
				newS = "[FF62FB]Resistance + " + val.ToString("F2") + "%";
				break;
			default: break;
		}

		return newS;
	}

	/// <summary>
	/// Placeholders are ignored. If the viewer is already open, inspecting an item with the same id
	/// as the current one calls CloseViewer. The comparison uses id only, so two items sharing an
	/// id count as the same.
	/// </summary>
	private void Inspect(Equipment e)
	{
		// prevent placeholder inspects
		if (e.levelReq == 1) return;

		if (!viewer.gameObject.activeInHierarchy)
		{
			viewer.gameObject.SetActive(true);
		} else
		{
			if (e.id == inspect.id)
			{
				CloseViewer();
			}
		}

		// The other status panels are hidden so they don't overlap the viewer.
		MainMenu.instance.statusWindow.HideDetails();
		MainMenu.instance.statusWindow.HideAbilities();

		inspect = e;
		icon.spriteName = inspect.id;
		if (inspect.rarity == Rarity.rare)
		{
			// Colour channels run from 0 to 1: rare names are cyan, epic names orange, and all
			// others white.
			nameL.color = new Color(0, 255.0f / 255.0f, 255.0f / 255.0f);
		} else if (inspect.rarity == Rarity.epic)
		{
			nameL.color = new Color(255.0f / 255.0f, 0.5f, 0);
		} else
		{
			nameL.color = Color.white;
		}
		
		var main1 = EquipMainOpt(inspect.type, true );
		var main2 = EquipMainOpt(inspect.type, false);
		// Only the main options are scaled by enhanceLevel. Sub-option and socket values are shown
		// as stored.
		float mval1 = InventoryManager.GetEnhancedValue(main1, inspect.enhanceLevel);
		float mval2 = InventoryManager.GetEnhancedValue(main2, inspect.enhanceLevel);

		nameL.text  = inspect.m_name;
		nameL.text += " +" + inspect.enhanceLevel;
		level.text  = inspect.levelReq.ToString();
		desc.text   = inspect.description;
		mainA.text  = OptionLabel(inspect.mainOption1.option, mval1);
		mainB.text  = OptionLabel(inspect.mainOption2.option, mval2);
		subA.text   = OptionLabel(inspect.subOption1.option,  inspect.subOption1.value);

		// Sub-options set to None leave their line blank, while unused sockets say "empty socket"
		// and show no jewel icon.
		if (inspect.subOption2.option != Options.None)
		{
			subB.text  = OptionLabel(inspect.subOption2.option, inspect.subOption2.value);
		} else
		{
			subB.text = string.Empty;
		}

		if (inspect.subOption3.option != Options.None)
		{
			subC.text  = OptionLabel(inspect.subOption3.option, inspect.subOption3.value);
		} else
		{
			subC.text = string.Empty;
		}

		if (inspect.socket1.option != Options.None)
		{
			socketA.text = OptionLabel(inspect.socket1.option, inspect.socket1.value);
			socketIconA.spriteName = GetSocketJewelName(inspect.socket1.option);
		} else
		{
			socketA.text = "empty socket";
			socketIconA.spriteName = string.Empty;
		}

		if (inspect.socket2.option != Options.None)
		{
			socketB.text = OptionLabel(inspect.socket2.option, inspect.socket2.value);
			socketIconB.spriteName = GetSocketJewelName(inspect.socket2.option);
		} else
		{
			socketB.text = "empty socket";
			socketIconB.spriteName = string.Empty;
		}
	}

	/// <summary>
	/// Groups the nine socket options into three jewel sprites, three options each; any other
	/// option gives an empty sprite name.
	/// </summary>
	private string GetSocketJewelName(Options opt)
	{
		string name = string.Empty;
		
		switch (opt)
		{
			case Options.Burst:
			case Options.Conserve:
			case Options.Recharge:
				name = "jewel_courage_r";
				break;

			case Options.Frenzy:
			case Options.Focus:
			case Options.Temper:
				name = "jewel_protection_r";
				break;

			case Options.LifeSteal:
			case Options.ManaSteal:
			case Options.Resistance:
				name = "jewel_endurance_r";
				break;

			default:
				break;
		}

		return name;
	}

	public void InspectWeapon()
	{
		Inspect(weapon);
	}

	public void InspectArmor()
	{
		Inspect(armor);
	}

	public void InspectGloves()
	{
		Inspect(glove);
	}

	public void InspectShoes()
	{
		Inspect(shoes);
	}

	/// <summary>
	/// Always writes all four slots together, whichever one changed.
	/// </summary>
	public void Save()
	{
		source.SaveChanges(armor, glove, shoes, weapon);
	}

	public void CloseViewer()
	{
		viewer.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns the placeholder item id for a slot, or an empty string for an unmatched type.
	/// </summary>
	public string EmptyGear(EquipmentType type)
	{
		string id = string.Empty;
		switch(type)
		{
			case EquipmentType.armor:
				id = "aarmor";
				break;
			case EquipmentType.glove:
				id = "aglove";
				break;
			case EquipmentType.shoes:
				id = "ashoes";
				break;
			case EquipmentType.weapon:
				id = "aweapon";
				break;
			default:
				break;
		}

		return id;
	}

	// Set stat values to zero.
	// Should use it when player unequips the gear, so the stats are all wiped.
	// Used by the empty gears later on.
	private void InitEquipment(Equipment e)
	{
		// Socket values and option kinds are left as they are; only the numeric stat values are
		// cleared.
		e.mainOption1.value = 0;
		e.mainOption2.value = 0;
		e.subOption1.value  = 0;
		e.subOption2.value  = 0;
		e.subOption3.value  = 0;
	}
}
