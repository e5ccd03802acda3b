/*
 * Describes a piece of equipment as a ScriptableObject asset. InitFixedData fills in its base
 * fields from plain values, while enhance level, sub-options and sockets are kept as separate
 * fields. GetJsonData serializes the whole object with JsonUtility.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Equipment", menuName = "Inventory/Equipment", order = 1)]
public class Equipment : ScriptableObject
{
	public string id;
	public string m_name;
	public int levelReq;
	public EquipmentType type = EquipmentType.armor;
	public Rarity rarity;
	public string description;
	public int sellPrice;
	
	public ItemOption mainOption1;
	public ItemOption mainOption2;
	
	public int enhanceLevel;
	public ItemOption subOption1;
	public ItemOption subOption2;
	public ItemOption subOption3;
	public ItemOption socket1;
	public ItemOption socket2;


	/// <summary>
	/// The integer arguments are cast straight to Rarity, EquipmentType and Options. Only the two
	/// main options are set here.
	/// </summary>
	public void InitFixedData(string _id, string _name, string _desc, int _level, int _rarity, int _type, int _price, int _optA, float _valA, int _optB, float _valB)
	{
		id = _id;
		m_name = _name;
		description = _desc;
		levelReq = _level;
		rarity = (Rarity)_rarity;
		type = (EquipmentType)_type;
		sellPrice = _price;
		
		mainOption1.option = (Options)_optA;
		mainOption1.value = _valA;
		
		mainOption2.option = (Options)_optB;
		mainOption2.value = _valB;
	}
	
	public string GetJsonData()
	{
		return JsonUtility.ToJson(this);
	}
	
	/// <summary>
	/// Marked Serializable so that JsonUtility includes every option field in GetJsonData.
	/// </summary>
	[System.Serializable]
	public struct ItemOption
	{
		public Options option;
		public float value;
	}
}
