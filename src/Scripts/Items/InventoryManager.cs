/*
 * Keeps the player's inventory as three lists of JSON strings for equipment, materials and
 * consumables, and saves them to PlayerPrefs as one delimited string. Adding gear rolls its
 * enhance level and one to three sub-options by rarity. Rerolls and upgrades rebuild an Equipment
 * from its stored JSON, change it and write it back at the same index. Materials and consumables
 * also keep their count on the matching ItemDatabase entry, and matDic and conDic map each item id
 * to its index in the list. Most list changes end in DataUpdated, which Update turns into a save
 * after two quiet seconds outside combat.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryManager : MonoBehaviour {
	/// <summary>
	/// The single shared instance, set by the first object to wake; later copies destroy themselves
	/// in Awake.
	/// </summary>
	public static InventoryManager instance;
	[Header("SpreadSheets")]
	public EquipmentSheet equipmentSheet;
	[Header("Database")]
	public EquipmentDatabase equipDatabase;
	public ItemDatabase materialDatabase;
	public ItemDatabase consumeDatabase;
	/// <summary>
	/// Each entry is one Equipment serialized by GetJsonData; AddItem stops accepting equipment
	/// once this holds 60 entries.
	/// </summary>
	public List<string> equipmentData = new List<string>();
	[HideInInspector] public List<string> materialData = new List<string>();
	[HideInInspector] public List<string> consumeData = new List<string>();
	public bool equipmentFull;
	public bool isInCombat;
	/// <summary>
	/// changed marks unsaved edits and changedCounter counts seconds since the last one; Update
	/// saves once it reaches 2.
	/// </summary>
	bool changed;
	float changedCounter;
	/// <summary>
	/// Map an item id to its index in materialData and consumeData, so amount changes rewrite the
	/// existing entry instead of appending a new one.
	/// </summary>
	Dictionary<string, int> matDic = new Dictionary<string, int>();
	Dictionary<string, int> conDic = new Dictionary<string, int>();

	// temp variables
	int currentEnhance;
	/// <summary>
	/// Scratch values shared by several methods; currentEnhance must be set, as
	/// RandomizeSubOptValue does, before RandomizeValue reads it.
	/// </summary>
	Equipment newEquip;
	float original1, original2;
	Item newItem;

	/// <summary>
	/// The duplicate check returns before any setup, so the databases are built and the save is
	/// loaded only once. Init must run before loading because loading writes counts through each
	/// database's id lookup.
	/// </summary>
	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (this);
		}
		else
		{
			Destroy(this.gameObject);
			return;
		}
		if (equipDatabase) {
			equipDatabase.Init (equipmentSheet);
		}
		if (materialDatabase) {
			materialDatabase.Init ();
		}
		if (consumeDatabase) {
			consumeDatabase.Init ();
		}
		LoadInventoryData ();
	}

	/// <summary>
	/// Each DataUpdated call resets the counter, so a burst of edits produces one write two seconds
	/// after the last of them.
	/// </summary>
	void Update()
	{
		if (changed) {
			changedCounter += Time.deltaTime;
			if (changedCounter >= 2) {
				SaveInventoryData ();
				changed = false;
			}
		}
	}

	/// <summary>
	/// Only the flag and GameDataManager change here; while isInCombat is true, DataUpdated
	/// schedules no save.
	/// </summary>
	public void SetCombat(bool state)
	{
		isInCombat = state;
		GameDataManager.instance.SetCombat (state);
	}

	/// <summary>
	/// amount = 0  [Random Enhance]
	/// amount = 99 [FullEnhance] 
	/// amount = 199 [+20Enhance for demo]
	/// </summary>
	public void AddItem (string key, ItemCategory category, int amount)
	{
		// While equipmentFull is set, new equipment is dropped silently.
		if (category == ItemCategory.equip) {
			if (equipmentFull) {
				return;
			}
			// The main option values are recorded here and written back after serialization, so
			// the Equipment returned by GetItem keeps its main values for the next call.
			newEquip = equipDatabase.GetItem (key);
			original1 = newEquip.mainOption1.value;
			original2 = newEquip.mainOption2.value;
			// -1 gives level 0, 99 gives 10, 199 gives 20, and any other amount rolls through
			// RandomizeEnhancement. The level is set before the sub-options because their values
			// scale with it.
			if (amount == 99) {
				newEquip.enhanceLevel = 10;
			}
			else if(amount == 199){
				newEquip.enhanceLevel = 20;
			}
			else if (amount != -1) {
				newEquip.enhanceLevel = Mathf.FloorToInt (RandomizeEnhancement ());
			}
			else{
				newEquip.enhanceLevel = 0;
			}
			// The number of sub-options follows rarity: common rolls one, rare two and any other
			// rarity three. Unused slots are set to None with value 0.
			newEquip.subOption1.option = RandomizeSubOpt (newEquip);
			newEquip.subOption1.value = RandomizeSubOptValue (newEquip, newEquip.subOption1.option);

			if (newEquip.rarity == Rarity.common) {
				newEquip.subOption2.option = Options.None;
				newEquip.subOption2.value = 0;
			} else {
				newEquip.subOption2.option = RandomizeSubOpt (newEquip);
				newEquip.subOption2.value = RandomizeSubOptValue (newEquip, newEquip.subOption2.option);
			}

			if (newEquip.rarity == Rarity.common || newEquip.rarity == Rarity.rare) {
				newEquip.subOption3.option = Options.None;
				newEquip.subOption3.value = 0;
			} else {
				newEquip.subOption3.option = RandomizeSubOpt (newEquip);
				newEquip.subOption3.value = RandomizeSubOptValue (newEquip, newEquip.subOption3.option);
			}

			// The full flag is raised at 60 entries, so the 60th add succeeds and the 61st is
			// refused.
			equipmentData.Add (newEquip.GetJsonData ());
			if (equipmentData.Count >= 60) {
				equipmentFull = true;
			}
			newEquip.mainOption1.value = original1;
			newEquip.mainOption2.value = original2;
		}
		else if (category == ItemCategory.material) {
			// The database item's amount holds the player's current count. With 95 held and a
			// stack of 99, adding 5 gives 100 > 99, so nothing changes.
			newItem = materialDatabase.GetItem (key);
			if(newItem.amount + amount > newItem.stack){
				return;
			}
			// An id that is already indexed has its entry rewritten in place. A new id is appended
			// and indexed at matDic.Count, which equals its list position while each list entry
			// has exactly one key.
			if (matDic.ContainsKey (newItem.id)) {
				newItem.amount += amount;
				ChangeDataAt (matDic [newItem.id], newItem.GetJsonData (), ItemCategory.material);
			}
			else {
				newItem.amount = amount;
				materialData.Add (newItem.GetJsonData ());
				matDic.Add (newItem.id, matDic.Count);
			}
		}
		else {
			// Consumables use the same stack check and index rules as materials; any category
			// other than equip or material lands here.
			newItem = consumeDatabase.GetItem (key);
			if(newItem.amount + amount > newItem.stack){
				return;
			}
			if (conDic.ContainsKey (newItem.id)) {
				newItem.amount += amount;
				ChangeDataAt (conDic[newItem.id], newItem.GetJsonData (), ItemCategory.consume);
			}
			else {
				newItem.amount = amount;
				consumeData.Add (newItem.GetJsonData ());
				conDic.Add (newItem.id, conDic.Count);
			}
		}
		// Any exception from the menu refresh, including one from a null MainMenu.instance, is
		// swallowed so the save is still scheduled.
		try {
			MainMenu.instance.inventory.SetSortFalse(category);
		} catch {}
		DataUpdated ();
	}

	/// <summary>
	/// Appends without checking equipmentFull, so the list can grow past 60; the flag is only
	/// raised here.
	/// </summary>
	public void ReturnEquipToInventory (Equipment e)
	{
		equipmentData.Add (e.GetJsonData ());
		if (equipmentData.Count >= 60) {
			equipmentFull = true;
		}
		try {
			MainMenu.instance.inventory.SetSortFalse(ItemCategory.equip);
		} catch {}
		DataUpdated ();
	}

	/// <summary>
	/// Adds 10% of the base per level: base 50 at level 5 gives 50 + 0.5 × 50 = 75, and level 20
	/// triples the base.
	/// </summary>
	public static float GetEnhancedValue (float baseVal, int enhanceLevel)
	{
		float mult = (float)(enhanceLevel) / 10;
		return baseVal + mult * baseVal;
	}

	#region subOptions

	/// <summary>
	/// The int overload of Random.Range excludes its max, so values 1 to 17 are drawn. Weapons turn
	/// a DEF roll into ATK and other gear turns ATK into DEF, so neither appears on the wrong type.
	/// </summary>
	public Options RandomizeSubOpt (Equipment e)
	{
		Options option;
		int length = 18;
		int random = Random.Range (1, length);
		option = (Options) random;
		switch (option) {
		case Options.ATK:
			if (e.type != EquipmentType.weapon) {
				option = Options.DEF;
			}
			break;
		case Options.DEF:
			if (e.type == EquipmentType.weapon) {
				option = Options.ATK;
			}
			break;
		}
		return option;
	}

	/// <summary>
	/// Stores the enhance level in currentEnhance for RandomizeValue, then dispatches to the
	/// per-option roller. Options with no case, such as socket options, return 0.
	/// </summary>
	public float RandomizeSubOptValue (Equipment e, Options opt)
	{
		float value = 0f;
		currentEnhance = e.enhanceLevel;
		switch (opt) {
		case Options.ATK:
			value = Atk (e);
			break;
		case Options.CRIT:
			value = Crit ();
			break;
		case Options.DEF:
			value = Def (e);
			break;
		case Options.ASPD:
			value = Aspd ();
			break;
		case Options.HP:
			value = HP (e);
			break;
		case Options.HP_regen:
			value = HpRegen (e);
			break;
		case Options.MP:
			value = MP (e);
			break;
		case Options.MP_regen:
			value = MpRegen (e);
			break;
		case Options.CooldownReduce:
			value = CooldownReduce ();
			break;
		case Options.StunResist:
			value = StunResist ();
			break;
		case Options.FlameResist:
			value = FlameResist ();
			break;
		case Options.IceResist:
			value = IceResist ();
			break;
		case Options.PoisonResist:
			value = PoisonResist ();
			break;
		case Options.STR:
			value = STR (e);
			break;
		case Options.AGI:
			value = AGI (e);
			break;
		case Options.INT:
			value = INT (e);
			break;
		case Options.VIT:
			value = VIT (e);
			break;
		default:
			break;
		}
		return value;
	}

	/// <summary>
	/// Builds a fresh Equipment from the stored JSON, and the stored entry is replaced only after
	/// all rolls are done. slotLocked needs at least three entries, and locked slots keep their
	/// option and value.
	/// </summary>
	public void RerollSubOption (int index, bool[] slotLocked)
	{
		newEquip = ScriptableObject.CreateInstance<Equipment>();
		JsonUtility.FromJsonOverwrite (equipmentData[index], newEquip);

		original1 = newEquip.mainOption1.value;
		original2 = newEquip.mainOption2.value;
		if (!slotLocked [0]) {
			newEquip.subOption1.option = RandomizeSubOpt (newEquip);
			newEquip.subOption1.value = RandomizeSubOptValue (newEquip, newEquip.subOption1.option);
		}
		if (!slotLocked [1]) {
			if (newEquip.rarity == Rarity.common) {
				newEquip.subOption2.option = Options.None;
				newEquip.subOption2.value = 0;
			} else {
				newEquip.subOption2.option = RandomizeSubOpt (newEquip);
				newEquip.subOption2.value = RandomizeSubOptValue (newEquip, newEquip.subOption2.option);
			}
		}
		if (!slotLocked [2]) {
			if (newEquip.rarity == Rarity.common || newEquip.rarity == Rarity.rare) {
				newEquip.subOption3.option = Options.None;
				newEquip.subOption3.value = 0;
			} else {
				newEquip.subOption3.option = RandomizeSubOpt (newEquip);
				newEquip.subOption3.value = RandomizeSubOptValue (newEquip, newEquip.subOption3.option);
			}
		}
		equipmentData [index] = newEquip.GetJsonData ();
		DataUpdated ();
	}

	/// <summary>
	/// Raises the stored enhance level by one; sub-option values already rolled stay as they are.
	/// </summary>
	public void UpgradeEquipment (int index)
	{
		newEquip = ScriptableObject.CreateInstance<Equipment>();
		JsonUtility.FromJsonOverwrite (equipmentData [index], newEquip);
		newEquip.enhanceLevel++;
		equipmentData [index] = newEquip.GetJsonData ();
		DataUpdated ();
	}

	#endregion

	#region jewelOptions
	/// <summary>
	/// Random.Range(0, 3) yields 0, 1 or 2. A 0 picks the first option of the jewel type, a 2 the
	/// second and a 1 the third, so each has a one-in-three chance. Jewel types other than 0 to 2
	/// give None.
	/// </summary>
	public Options RandomizeSocketOpt (Equipment e, int jewelType)
	{
		Options option = Options.None;
		int random = Random.Range (0, 3);
		switch (jewelType) {
		case 0:
			if (random == 0) {
				option = Options.Burst;
			} else if (random == 2) {
				option = Options.Conserve;
			} else {
				option = Options.Recharge;
			}
			break;
		case 1:
			if (random == 0) {
				option = Options.Frenzy;
			} else if (random == 2) {
				option = Options.Focus;
			} else {
				option = Options.Temper;
			}
			break;
		case 2:
			if (random == 0) {
				option = Options.LifeSteal;
			} else if (random == 2) {
				option = Options.ManaSteal;
			} else {
				option = Options.Resistance;
			}
			break;
		}
		return option;
	}

	/// <summary>
	/// The rarity passed in, not the equipment's own, sets the value band; options outside the nine
	/// socket cases return 0.
	/// </summary>
	public float RandomizeSocketOptValue (Equipment e, Options opt, Rarity r)
	{
		float value = 0f;
		switch (opt) {
		case Options.Burst:
			value = Burst(r);
			break;
		case Options.Conserve:
			value = Conserve(r);
			break;
		case Options.Recharge:
			value = Recharge(r);
			break;
		case Options.Frenzy:
			value = Frenzy(r);
			break;
		case Options.Focus:
			value = Focus(r);
			break;
		case Options.Temper:
			value = Temper(r);
			break;
		case Options.LifeSteal:
			value = LifeSteal(r);
			break;
		case Options.ManaSteal:
			value = ManaSteal(r);
			break;
		case Options.Resistance:
			value = Resistance(r);
			break;
		}
		return value;
	}

	/// <summary>
	/// slotA picks socket1, otherwise socket2; the other socket is left untouched.
	/// </summary>
	public void RerollSocketOption (int index, int jewelType, Rarity r, bool slotA)
	{
		newEquip = ScriptableObject.CreateInstance<Equipment>();
		JsonUtility.FromJsonOverwrite (equipmentData[index], newEquip);
		if (slotA) {
			newEquip.socket1.option = RandomizeSocketOpt (newEquip, jewelType);
			newEquip.socket1.value = RandomizeSocketOptValue (newEquip, newEquip.socket1.option, r);
		} else {
			newEquip.socket2.option = RandomizeSocketOpt (newEquip, jewelType);
			newEquip.socket2.value = RandomizeSocketOptValue (newEquip, newEquip.socket2.option, r);
		}
		equipmentData [index] = newEquip.GetJsonData ();
		DataUpdated ();
	}
	#endregion

	#region randoms
	/// <summary>
	/// The int draw gives 0 to 99. Level 0 covers 41 outcomes, level 1 covers 30, levels 2 and 3
	/// cover 10 each, level 4 covers 5 and level 5 the last 4.
	/// </summary>
	private float RandomizeEnhancement ()
	{
		float afterEnhance;
		float randomNumber = Random.Range (0, 100);
		if (randomNumber >= 0 && randomNumber <= 40) {
			afterEnhance = 0;
		} else if (randomNumber > 40 && randomNumber <= 70) {
			afterEnhance = 1;
		} else if (randomNumber > 70 && randomNumber <= 80) {
			afterEnhance = 2;
		} else if (randomNumber > 80 && randomNumber <= 90) {
			afterEnhance = 3;
		} else if (randomNumber > 90 && randomNumber <= 95) {
			afterEnhance = 4;
		} else {
			afterEnhance = 5;
		}
		return afterEnhance;
	}

	/// <summary>
	/// Picks a roll band from the enhance tier in currentEnhance (0–4, 5–9, 10–14, then any other
	/// level) and scales max by roll/10. At level 12, a roll of 6 with max 40 gives 24.
	/// </summary>
	private float RandomizeValue (float min, float max)
	{
		float roll;
		if (currentEnhance >= 0 && currentEnhance < 5) {
			float randomNumber = Random.Range (0, 100);
			// The int Range calls exclude their top value, so the first two bands give only 1–2
			// and 3–4, while the float call can give any value from 5 to 7.
			if (randomNumber >= 0 && randomNumber <= 20) {
				roll = Random.Range (1, 3);
			} else if (randomNumber > 20 && randomNumber <= 70) {
				roll = Random.Range (3, 5);
			} else {
				roll = Random.Range (5f, 7f);
			}
		} else if (currentEnhance >= 5 && currentEnhance < 10) {
			float randomNumber = Random.Range (0, 100);
			if (randomNumber > 0 && randomNumber <= 60) {
				roll = Random.Range (3, 5);
			} else {
				roll = Random.Range (5, 7);
			}
		} else if (currentEnhance >= 10 && currentEnhance < 15) {
			float randomNumber = Random.Range (0, 100);
			if (randomNumber > 0 && randomNumber <= 80) {
				roll = Random.Range (5, 7);
			} else {
				roll = Random.Range (7, 10);
			}
		} else {
			float randomNumber = Random.Range (0, 100);
			if (randomNumber > 0 && randomNumber <= 30) {
				roll = Random.Range (7, 11);
			} else {
				roll = Random.Range (11, 14);
			}
		}
		float result = 0;
		result = roll / 10 * max;
		// A zero result, such as from a max of 0 when levelReq is 0, becomes 1.
		if (result == 0) {
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Rounds up, so 7.2 becomes 8 and any positive fraction becomes at least 1.
	/// </summary>
	private float RoundValue (float value)
	{
		return Mathf.CeilToInt (value);
	}

	/// <summary>
	/// RandomizeValue gives a percentage of the main option: a result of 16 on a main value of 50
	/// gives 0.16 × 50 = 8.
	/// </summary>
	float Atk (Equipment e)
	{
		return RoundValue(RandomizeValue (1, 40) / 100 * e.mainOption1.value);
	}

	float Crit ()
	{
		return RandomizeValue (0.5f, 5f);
	}

	float Def (Equipment e)
	{
		return RoundValue(RandomizeValue (5, 60) / 100 * e.mainOption1.value);
	}

	float Aspd ()
	{
		return RandomizeValue (0.5f, 5f);
	}

	/// <summary>
	/// Scales by the level requirement: a result of 12 at levelReq 20 gives 240.
	/// </summary>
	float HP (Equipment e)
	{
		return RoundValue(RandomizeValue (5f, 30f) * e.levelReq);
	}

	float MP (Equipment e)
	{
		return RoundValue(RandomizeValue (5f, 30f) * e.levelReq);
	}

	float HpRegen (Equipment e)
	{
		return RandomizeValue (0.5f, 5f);
	}

	float MpRegen (Equipment e)
	{
		return RandomizeValue (0.5f, 5f);
	}

	float CooldownReduce ()
	{
		return RandomizeValue (0.5f, 5f);
	}

	float StunResist ()
	{
		return RandomizeValue (5, 15);
	}

	float FlameResist ()
	{
		return RandomizeValue (5, 15);
	}

	float IceResist ()
	{
		return RandomizeValue (5, 15);
	}

	float PoisonResist ()
	{
		return RandomizeValue (5, 15);
	}

	/// <summary>
	/// The level requirement is the max, so levelReq 30 with a roll of 6 gives 18.
	/// </summary>
	float STR (Equipment e)
	{
		return RoundValue(RandomizeValue (1f, e.levelReq));
	}

	float AGI (Equipment e)
	{
		return RoundValue(RandomizeValue (1f, e.levelReq));
	}

	float INT (Equipment e)
	{
		return RoundValue(RandomizeValue (1f, e.levelReq));
	}

	float VIT (Equipment e)
	{
		return RoundValue(RandomizeValue (1f, e.levelReq));
	}

	/// <summary>
	/// Rounds a rarity-based draw to a whole number of tenths and places the value that far between
	/// min and max. An epic draw of 8.6 rounds to 9, becomes 90, and with min 1 and max 10 gives 1
	/// + 0.9 × 9 = 9.1. Common lands on 10–40% of the span, rare on 30–80% and epic on 70–100%; any
	/// other rarity stays at 0 and returns min.
	/// </summary>
	float RandomizeJewelValue (float min, float max, Rarity r)
	{
		float jewVal = 0f;
		switch (r) {
		case Rarity.common:
			jewVal = UnityEngine.Random.Range (1f, 4f);
			break;
		case Rarity.rare:
			jewVal = UnityEngine.Random.Range (3f, 8f);
			break;
		case Rarity.epic:
			jewVal = UnityEngine.Random.Range (7f, 10f);
			break;
		}
		jewVal = Mathf.RoundToInt (jewVal);
		jewVal *= 10;
		jewVal = min + jewVal / 100 * (max - min);
		if (jewVal == 0) {
			jewVal = 1;
		}
		return jewVal;
	}

	float Burst (Rarity r)
	{
		return RandomizeJewelValue (1f, 10f, r);
	}

	float Conserve (Rarity r)
	{
		return RandomizeJewelValue (1f, 10f, r);
	}

	float Recharge (Rarity r)
	{
		return RandomizeJewelValue (1f, 5f, r);
	}

	float Frenzy (Rarity r)
	{
		return RandomizeJewelValue (1f, 15f, r);
	}

	float Focus (Rarity r)
	{
		return RandomizeJewelValue (1f, 10f, r);
	}

	float Temper (Rarity r)
	{
		return RandomizeJewelValue (1f, 15f, r);
	}

	float LifeSteal (Rarity r)
	{
		return RandomizeJewelValue (1f, 5f, r);
	}

	float ManaSteal (Rarity r)
	{
		return RandomizeJewelValue (1f, 5f, r);
	}

	float Resistance (Rarity r)
	{
		return RandomizeJewelValue (1f, 10f, r);
	}
	#endregion

	/// <summary>
	/// Refactor Dictionary Index after DataSwap between GridInventory.
	/// </summary>
	public void RefactorConsumable (List<Item> list)
	{
		// Rebuilds the id-to-index map from the list's current order. A duplicate id keeps its
		// first index because the failing Add is swallowed, and a null or empty list leaves the
		// map empty.
		conDic.Clear ();
		if (list == null || list.Count == 0) {
			return;
		} 
		for (int i = 0; i < list.Count; i++) {
			try{
				conDic.Add (list [i].id, i);
			}
			catch{}
		}
	}

	/// <summary>
	/// Refactor Dictionary Index after DataSwap between GridInventory.
	/// </summary>
	public void RefactorMaterial (List<Item> list)
	{
		// The same rebuild, applied to the material map.
		matDic.Clear ();
		if (list == null || list.Count == 0) {
			return;
		} 
		for (int i = 0; i < list.Count; i++) {
			try{
				matDic.Add (list [i].id, i);
			}
			catch{}
		}
	}

	/// <summary>
	/// Zeroes the database count and drops the index entry; consumeData itself is left unchanged
	/// and no save is scheduled here.
	/// </summary>
	public void DeleteConsumable (string key)
	{
		consumeDatabase.SetSavedValue (key, 0);
		conDic.Remove (key);
	}

	public void DeleteMaterial (string key)
	{
		materialDatabase.SetSavedValue (key, 0);
		matDic.Remove (key);
	}

	/// <summary>
	/// Subtracts from the database count and writes both the list entry and the count. An id not in
	/// matDic changes nothing, and GetItem throws for a key the database lacks.
	/// </summary>
	public void ReduceMaterial (string key, int amount)
	{
		newItem = materialDatabase.GetItem (key);
		int newAmount = newItem.amount - amount;
		if (matDic.ContainsKey (newItem.id)) {
			newItem.amount = newAmount;
			ChangeDataAt (matDic [newItem.id], newItem.GetJsonData (), ItemCategory.material);
			materialDatabase.SetSavedValue (newItem.id, newItem.amount);
		}
	}

	/// <summary>
	/// Sets an absolute count rather than subtracting, with the same index requirement as
	/// ReduceMaterial.
	/// </summary>
	public void ChangeMaterialAmount(string key, int amount)
	{
		newItem = materialDatabase.GetItem (key);
		if (matDic.ContainsKey (newItem.id)) {
			newItem.amount = amount;
			ChangeDataAt (matDic [newItem.id], newItem.GetJsonData (), ItemCategory.material);
			materialDatabase.SetSavedValue (newItem.id, newItem.amount);
		}
	}

	public void ReduceConsume (string key, int amount)
	{
		newItem = consumeDatabase.GetItem (key);
		int newAmount = newItem.amount - amount;
		if (conDic.ContainsKey (newItem.id)) {
			newItem.amount = newAmount;
			ChangeDataAt (conDic [newItem.id], newItem.GetJsonData (), ItemCategory.consume);
			consumeDatabase.SetSavedValue (newItem.id, newItem.amount);
		}
	}

	#region SaveLoad
	/// <summary>
	/// Entries are joined with '|' and the three lists with '^', so empty lists give empty
	/// sections, such as ^^ when all three are empty. Loading splits on these characters, so the
	/// round trip holds only while no entry contains either one.
	/// </summary>
	public void SaveInventoryData ()
	{
		string equipData = string.Join ("|", equipmentData.ToArray ());
		string matData = string.Join ("|", materialData.ToArray ());
		string conData = string.Join ("|", consumeData.ToArray ());
		string[] array = new string[3] {equipData, matData, conData};
		string save = string.Join ("^", array);
		PlayerPrefs.SetString ("inventory", save);
	}

	/// <summary>
	/// Called from Awake. With no save, the databases' counts are zeroed; otherwise each non-empty
	/// section is appended to its list.
	/// </summary>
	public void LoadInventoryData ()
	{
		if (!PlayerPrefs.HasKey ("inventory")) {
			if (materialDatabase) {
				materialDatabase.ResetAmountData ();
			}
			if (consumeDatabase) {
				consumeDatabase.ResetAmountData ();
			}
			return;
		}
		string load = PlayerPrefs.GetString ("inventory");
		string[] sep = load.Split ('^');
		// Equipment entries are kept as strings; only the full flag is derived from them.
		if (!string.IsNullOrEmpty (sep [0])) {
			string[] temp = sep [0].Split ('|');
			for (int i = 0; i < temp.Length; i++) {
				equipmentData.Add (temp [i]);
			}
			if (equipmentData.Count >= 60) {
				equipmentFull = true;
			}
		}
		if (!string.IsNullOrEmpty (sep [1])) {
			string[] temp = sep [1].Split ('|');
			for (int i = 0; i < temp.Length; i++) {
				materialData.Add (temp [i]);
				// Each material entry is parsed to restore its database count and indexed by
				// position; a repeated id keeps its first index.
				Item item = ScriptableObject.CreateInstance<Item>();
				JsonUtility.FromJsonOverwrite (temp [i], item);
				materialDatabase.SetSavedValue (item.id, item.amount);
				try{
					matDic.Add (item.id, i);
				}
				catch{}
			}
		}
		if (!string.IsNullOrEmpty (sep [2])) {
			string[] temp = sep [2].Split ('|');
			for (int i = 0; i < temp.Length; i++) {
				consumeData.Add (temp [i]);
				Item item = ScriptableObject.CreateInstance<Item>();
				JsonUtility.FromJsonOverwrite (temp [i], item);
				consumeDatabase.SetSavedValue (item.id, item.amount);
				try{
					conDic.Add (item.id, i);
				}
				catch{}
			}
		}
	}

	/// <summary>
	/// The field is replaced by the caller's list, so both share later changes. The old list is
	/// cleared first, which also empties it for anything else holding it.
	/// </summary>
	public void CopyList (List<string> source, ItemCategory cat)
	{
		switch (cat) {
		case ItemCategory.equip:
			equipmentData.Clear ();
			equipmentData = source;
			break;
		case ItemCategory.material:
			materialData.Clear ();
			materialData = source; 
			break;
		case ItemCategory.consume:
			consumeData.Clear ();
			consumeData = source;
			break;
		}
		DataUpdated ();
	}
	#endregion

	/// <summary>
	/// Removing equipment always clears the full flag; for materials and consumables the
	/// id-to-index maps are not adjusted here.
	/// </summary>
	public void RemoveAt (int index, ItemCategory cat)
	{
		switch (cat) {
		case ItemCategory.equip:
			equipmentData.RemoveAt (index);
			equipmentFull = false;
			break;
		case ItemCategory.material:
			materialData.RemoveAt (index);
			break;
		case ItemCategory.consume:
			consumeData.RemoveAt (index);
			break;
		}
		try {
			MainMenu.instance.inventory.SetSortFalse(cat);
		} catch {}
		DataUpdated ();
	}

	/// <summary>
	/// Replaces one entry in place; List indexing throws if index is outside the list.
	/// </summary>
	public void ChangeDataAt (int index, string newData, ItemCategory cat)
	{
		switch (cat) {
		case ItemCategory.equip:
			equipmentData [index] = newData;
			break;
		case ItemCategory.material:
			materialData [index] = newData;
			break;
		case ItemCategory.consume:
			consumeData [index] = newData;
			break;
		}
		try {
			MainMenu.instance.inventory.SetSortFalse(cat);
		} catch {}
		DataUpdated ();
	}

	/// <summary>
	/// Restarts the save countdown used by Update; in combat it returns without marking anything.
	/// </summary>
	public void DataUpdated ()
	{
		if (isInCombat) {
			return;
		}
		changed = true;
		changedCounter = 0;
	}

	/// <summary>
	/// Maps exact level requirements to an ingot. Levels 1 and 10 share iron, and any level not
	/// listed, such as 15, gives none.
	/// </summary>
	public static CraftMaterials GetIngotMaterial (int levelReq)
	{
		CraftMaterials mats;
		switch (levelReq) {
		case 1:
			mats = CraftMaterials.ironbar;
			break;
		case 10:
			mats = CraftMaterials.ironbar;
			break;
		case 20:
			mats = CraftMaterials.silverbar;
			break;
		case 30:
			mats = CraftMaterials.goldbar;
			break;
		case 40:
			mats = CraftMaterials.titaniumbar;
			break;
		default:
			mats = CraftMaterials.none;
			break;
		}
		return mats;
	}

	/// <summary>
	/// Uses the same level tiers as GetIngotMaterial, mapped to cloth-type materials.
	/// </summary>
	public static CraftMaterials GetClothMaterial (int levelReq)
	{
		CraftMaterials mats;
		switch (levelReq) {
		case 1:
			mats = CraftMaterials.cloth;
			break;
		case 10:
			mats = CraftMaterials.cloth;
			break;
		case 20:
			mats = CraftMaterials.fabric;
			break;
		case 30:
			mats = CraftMaterials.hide;
			break;
		case 40:
			mats = CraftMaterials.leather;
			break;
		default:
			mats = CraftMaterials.none;
			break;
		}
		return mats;
	}

	/// <summary>
	/// Outs the type of the soul material based on area index.
	/// 99 out of Random
	/// </summary>
	/// <returns>The soul material.</returns>
	/// <param name="areaIndex">Area index.</param>
	public static CraftMaterials GetSoulMaterial(int areaIndex)
	{
		CraftMaterials mats;
		switch (areaIndex) {
		case 1:
			mats = CraftMaterials.voids;
			break;
		case 2:
			mats = CraftMaterials.wind;
			break;
		case 3:
			mats = CraftMaterials.water;
			break;
		case 4:
			mats = CraftMaterials.fire;
			break;
		// Draws 1 to 4, since the int max is excluded, and recurses once, so each of the four soul
		// materials is equally likely.
		case 99:
			int rng = Random.Range(1,5);
			mats = GetSoulMaterial(rng);
			break;
		default:
			mats = CraftMaterials.none;
			break;
		}
		return mats;
	}

}
