/*
 * Builds in memory the data the managers load: the EXP table, the attribute modifier values, the
 * equipment sheet with one Equipment object per sheet row, and the material and consumable item
 * lists. The row arrays are untyped, so each builder casts every entry by its position. A row with
 * entries out of order or of another type throws InvalidCastException when the asset is built.
 * Materials and consumables share the Item factory and differ only in stack size and in how their
 * rows are read.
 */
using System.Collections.Generic;
using UnityEngine;

// The game's data assets as the Unity project would hold them (no asset files exist here): the EXP table,
// the attribute modifiers, the equipment sheet with its equipment and the material and consumable items.
// Sprite names are the ids; there is no art.
public static class GameAssets {
	// id, name, level, rarity (0 common, 1 rare, 2 epic), type (0 armor, 1 glove, 2 shoes, 3 weapon), sell price, main options
	static readonly object[][] equipment = {
		new object[] { "aarmor", "No Armor", 1, 0, 0, 0, Options.None, 0f, Options.None, 0f },
		new object[] { "aglove", "No Gloves", 1, 0, 1, 0, Options.None, 0f, Options.None, 0f },
		new object[] { "ashoes", "No Shoes", 1, 0, 2, 0, Options.None, 0f, Options.None, 0f },
		new object[] { "aweapon", "No Weapon", 1, 0, 3, 0, Options.None, 0f, Options.None, 0f },
		new object[] { "a01swordc", "Iron Sword", 2, 0, 3, 100, Options.ATK, 20f, Options.None, 0f },
		new object[] { "a01swordr", "Iron Sword", 2, 1, 3, 200, Options.ATK, 25f, Options.CRIT, 2f },
		new object[] { "a10sworde", "Knight Sword", 10, 2, 3, 800, Options.ATK, 60f, Options.CRIT, 5f },
		new object[] { "e01staffc", "Oak Staff", 2, 0, 3, 100, Options.ATK, 22f, Options.MP, 20f },
		new object[] { "l01bowc", "Short Bow", 2, 0, 3, 100, Options.ATK, 18f, Options.ASPD, 2f },
		new object[] { "s01scythec", "Old Scythe", 2, 0, 3, 100, Options.ATK, 21f, Options.HP, 30f },
		new object[] { "x01armorc", "Cloth Armor", 2, 0, 0, 80, Options.DEF, 10f, Options.HP, 50f },
		new object[] { "x01armorr", "Cloth Armor", 2, 1, 0, 160, Options.DEF, 12f, Options.HP, 60f },
		new object[] { "x20armore", "Dragon Armor", 20, 2, 0, 2000, Options.DEF, 50f, Options.HP, 300f },
		new object[] { "x01glovec", "Cloth Gloves", 2, 0, 1, 60, Options.CRIT, 2f, Options.None, 0f },
		new object[] { "x01shoesc", "Cloth Shoes", 2, 0, 2, 60, Options.ASPD, 2f, Options.None, 0f },
	};

	// id, name, type, value, percent, stack, sell price
	static readonly object[][] materials = {
		new object[] { "ironbar", "Iron Bar", 10 }, new object[] { "silverbar", "Silver Bar", 20 },
		new object[] { "goldbar", "Gold Bar", 40 }, new object[] { "titaniumbar", "Titanium Bar", 80 },
		new object[] { "cloth", "Cloth", 10 }, new object[] { "fabric", "Fabric", 20 },
		new object[] { "hide", "Hide", 40 }, new object[] { "leather", "Leather", 80 },
		new object[] { "voids", "Void Soul", 50 }, new object[] { "wind", "Wind Soul", 50 },
		new object[] { "water", "Water Soul", 50 }, new object[] { "fire", "Fire Soul", 50 },
		new object[] { "dull_gem", "Dull Gem", 20, 5f }, new object[] { "shining_gem", "Shining Gem", 50, 10f },
		new object[] { "radiant_gem", "Radiant Gem", 100, 20f },
		new object[] { "jewel_courage_c", "Red Jewel", 30 }, new object[] { "jewel_courage_r", "Red Jewel", 60 },
		new object[] { "jewel_courage_e", "Red Jewel", 120 }, new object[] { "jewel_protection_c", "Orange Jewel", 30 },
		new object[] { "jewel_protection_r", "Orange Jewel", 60 }, new object[] { "jewel_protection_e", "Orange Jewel", 120 },
		new object[] { "jewel_endurance_c", "Purple Jewel", 30 }, new object[] { "jewel_endurance_r", "Purple Jewel", 60 },
		new object[] { "jewel_endurance_e", "Purple Jewel", 120 },
	};

	/// <summary>
	/// Columns are id, display name, ItemType, value, whether the value is a percentage, and sell
	/// price.
	/// </summary>
	static readonly object[][] consumables = {
		new object[] { "meat", "Meat", ItemType.hpPotion, 100f, false, 10 },
		new object[] { "apple", "Apple", ItemType.mpPotion, 30f, false, 10 },
		new object[] { "medred", "Red Potion", ItemType.hpPotion, 30f, true, 25 },
		new object[] { "medblue", "Blue Potion", ItemType.mpPotion, 30f, true, 25 },
		new object[] { "maxred", "Red Elixir", ItemType.hpPotion, 60f, true, 50 },
		new object[] { "maxblue", "Blue Elixir", ItemType.mpPotion, 60f, true, 50 },
		new object[] { "antidote", "Antidote", ItemType.cleanser, 0f, false, 25 },
	};

	public static EXPDataTable ExpTable() {
		var t = ScriptableObject.CreateInstance<EXPDataTable>();
		// The table has 49 entries, and entry i needs 100*(i+1), so table[0] is 100 and table[48]
		// is 4900.
		t.table = new EXPDataTable.EXPData[49];
		for (int i = 0; i < t.table.Length; i++)
			t.table[i] = new EXPDataTable.EXPData { nextLevelExp = 100 * (i + 1) };
		return t;
	}

	public static void SetModifiers(AttributeModifiers m) {
		m.Patk = 2; m.Def = 1; m.Stun = 0.1f; m.Aspd = 0.2f; m.Crit = 0.1f; m.Cd = 0.1f;
		m.Matk = 2.5f; m.Mp = 5; m.MpRegen = 0.0001f; m.Hp = 20; m.HpRegen = 0.1f; m.Ele = 0.1f;
	}

	public static EquipmentSheet Sheet() {
		var sheet = ScriptableObject.CreateInstance<EquipmentSheet>();
		var rows = new List<EquipmentSheetData>();
		// Adds one sheet row per equipment array, in array order. Description reuses the name, and
		// the Options entries are stored as their int values.
		foreach (object[] e in equipment)
			rows.Add(new EquipmentSheetData {
				Id = (string)e[0], Itemname = (string)e[1], Description = (string)e[1], Level = (int)e[2], Rarity = (int)e[3],
				Type = (int)e[4], Sellprice = (int)e[5], Optiona = (int)(Options)e[6], Valuea = (float)e[7], Optionb = (int)(Options)e[8], Valueb = (float)e[9]
			});
		sheet.dataArray = rows.ToArray();
		return sheet;
	}

	public static List<Equipment> Equipment() {
		var list = new List<Equipment>();
		// Creates one Equipment instance per equipment row, in the same order as the sheet rows.
		foreach (object[] e in equipment)
			list.Add(ScriptableObject.CreateInstance<Equipment>());
		return list;
	}

	public static List<Item> Materials() {
		var list = new List<Item>();
		foreach (object[] m in materials)
			list.Add(Item((string)m[0], (string)m[1], ItemType.hpPotion, m.Length > 3 ? (float)m[3] : 0f, false, 999, (int)m[2]));
		return list;
	}

	public static List<Item> Consumables() {
		var list = new List<Item>();
		foreach (object[] c in consumables)
			list.Add(Item((string)c[0], (string)c[1], (ItemType)c[2], (float)c[3], (bool)c[4], 99, (int)c[5]));
		return list;
	}

	static Item Item(string id, string name, ItemType type, float value, bool percent, int stack, int price) {
		var i = ScriptableObject.CreateInstance<Item>();
		i.id = id;
		// The Unity object name is set to the id, while m_name and description carry the display
		// name.
		i.name = id;
		i.m_name = name;
		i.type = type;
		i.description = name;
		i.value = value;
		i.percentValue = percent;
		i.stack = stack;
		i.sellPrice = price;
		return i;
	}
}
