/*
 * Holds one hero's level, experience, attribute points, stats, skill levels, passives and equipped
 * gear, and saves them all to PlayerPrefs as one JSON string under a key made from the character.
 * GetData first resets every saved field except character to a new hero's values and then
 * overwrites them with the stored JSON, if there is one, so fields missing from an older save keep
 * those values. The gear getters rebuild Equipment objects from the stored JSON, and the per-point
 * stat getters ask GameDataManager for the current modifiers.
 */
using UnityEngine;

// The saved data of one hero, kept in PlayerPrefs "<hero>_attributes". GameDataManager switches it between heroes.
public class PlayerAttributes : MonoBehaviour
{
	public Character character;
	public int level;
	public float exp;
	public int tutorialDone;

	// points given to each attribute; the attribute itself is level + points
	public int Str;
	public int Agi;
	public int Int;
	public int Vit;

	public float damage;
	public float defense;
	public float critical;
	public float attackSpeed;
	public float hp;
	public float mp;
	public float hpRegen;
	public float mpRegen;
	public float cooldownRed;
	public float stunResist;
	public float flameResist;
	public float iceResist;
	public float poisonResist;

	public int skillA_lv;
	public int skillB_lv;
	public int skillC_lv;
	public int skillD_lv;
	public int skillA_exp;
	public int skillB_exp;
	public int skillC_exp;
	public int skillD_exp;
	public int passiveA;
	public int passiveB;
	public int passiveC;
	public int passiveD;

	// equipped gear as json, empty for none
	public string armor;
	public string glove;
	public string shoes;
	public string weapon;

	/// <summary>
	/// For example Character.Edna gives "edna_attributes".
	/// </summary>
	private string Key()
	{
		return character.ToString().ToLower() + "_attributes";
	}

	public void GetData()
	{
		// The character is kept aside because FromJsonOverwrite would take it from the JSON; it is
		// put back afterwards so the hero always matches the key that was read.
		Character chr = character;
		level = 1;
		exp = 0;
		tutorialDone = 0;
		Str = Agi = Int = Vit = 0;
		LoadBaseStats();
		skillA_lv = 1;
		skillB_lv = skillC_lv = skillD_lv = 0;
		skillA_exp = skillB_exp = skillC_exp = skillD_exp = 0;
		passiveA = passiveB = passiveC = passiveD = 0;
		armor = glove = shoes = weapon = string.Empty;

		// With no saved key the hero stays new: level 1, only skill A at level 1, no gear.
		if (PlayerPrefs.HasKey(Key()))
		{
			JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(Key()), this);
		}
		character = chr;
	}

	public void SaveAll()
	{
		PlayerPrefs.SetString(Key(), JsonUtility.ToJson(this));
	}

	/// <summary>
	/// Each argument is serialized, so all four must be real Equipment objects; SaveAll then writes
	/// the whole hero, not only the gear.
	/// </summary>
	public void SaveChanges(Equipment _armor, Equipment _glove, Equipment _shoes, Equipment _weapon)
	{
		armor = _armor.GetJsonData();
		glove = _glove.GetJsonData();
		shoes = _shoes.GetJsonData();
		weapon = _weapon.GetJsonData();
		SaveAll();
	}

	// the stats of a new hero
	public void LoadBaseStats()
	{
		damage = 10;
		defense = 5;
		critical = 5;
		attackSpeed = 0;
		hp = 100;
		mp = 50;
		hpRegen = 1;
		mpRegen = 0.001f;
		cooldownRed = 0;
		stunResist = 0;
		flameResist = 0;
		iceResist = 0;
		poisonResist = 0;
	}

	public void ResetMastery()
	{
		// Level 15 or more gives tier 1 to all four passives, lower levels give 0; for example
		// level 20 sets each to 1.
		int tier = level >= 15 ? 1 : 0;
		passiveA = passiveB = passiveC = passiveD = tier;
	}

	public void SetTutorialDone()
	{
		tutorialDone = 1;
		SaveAll();
	}

	/// <summary>
	/// Level 10 with 3 points in Str gives 13.
	/// </summary>
	public int GetSTR() { return level + Str; }
	public int GetAGI() { return level + Agi; }
	public int GetINT() { return level + Int; }
	public int GetVIT() { return level + Vit; }

	public Equipment GetArmor() { return ToEquipment(armor, "aarmor"); }
	public Equipment GetGlove() { return ToEquipment(glove, "aglove"); }
	public Equipment GetShoes() { return ToEquipment(shoes, "ashoes"); }
	public Equipment GetWeapon() { return ToEquipment(weapon, "aweapon"); }

	// the saved gear, or the empty placeholder from the equipment database
	private Equipment ToEquipment(string json, string emptyId)
	{
		// Null and empty both mean an empty slot; the placeholder's JSON goes through the same
		// path, so the caller gets a new object and not the database entry.
		if (string.IsNullOrEmpty(json))
		{
			json = InventoryManager.instance.equipDatabase.GetItem(emptyId).GetJsonData();
		}
		// A new instance each call: changing it leaves the stored string as it is until
		// SaveChanges.
		Equipment e = ScriptableObject.CreateInstance<Equipment>();
		JsonUtility.FromJsonOverwrite(json, e);
		return e;
	}

	// what one attribute point adds to each stat
	private AttributeModifiers Mod()
	{
		// Fetched again on every call, so each stat getter returns whatever modifier
		// GameDataManager holds at that moment.
		return GameDataManager.instance.GetModifier();
	}

	public float Patk() { return Mod().Patk; }
	public float Def() { return Mod().Def; }
	public float Stun() { return Mod().Stun; }
	public float Crit() { return Mod().Crit; }
	public float CdRed() { return Mod().Cd; }
	public float Aspd() { return Mod().Aspd; }
	public float Matk() { return Mod().Matk; }
	public float Mp() { return Mod().Mp; }
	public float MpRegen() { return Mod().MpRegen; }
	public float EleRes() { return Mod().Ele; }
	public float Hp() { return Mod().Hp; }
	public float HpRegen() { return Mod().HpRegen; }
}
