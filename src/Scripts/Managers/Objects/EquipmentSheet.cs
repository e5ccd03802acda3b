using UnityEngine;

// The equipment spreadsheet as imported: one row for each entry of EquipmentDatabase.database, in the same order.
public class EquipmentSheet : ScriptableObject
{
	public EquipmentSheetData[] dataArray;
}

[System.Serializable]
public class EquipmentSheetData
{
	public string Id;
	public string Itemname;
	public string Description;
	public int Level;
	public int Rarity;
	public int Type;
	public int Sellprice;
	public int Optiona;
	public float Valuea;
	public int Optionb;
	public float Valueb;
}
