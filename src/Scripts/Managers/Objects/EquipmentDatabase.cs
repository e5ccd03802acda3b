/*
 * Fills each listed Equipment from the sheet row at the same index and indexes it by Id for
 * GetItem.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentDatabase : MonoBehaviour
{
    public List<Equipment> database;
	private Dictionary<string, Equipment> dict = new Dictionary<string, Equipment>();
	
	public void Init(EquipmentSheet sheet)
	{
		// A filled dictionary means Init already ran, and rerunning it would throw on Add.
		if(dict.Count > 0)
			return;
		
		for(int i = 0; i < database.Count; i++)
		{
			EquipmentSheetData k = sheet.dataArray[i];
			database[i].InitFixedData(k.Id, k.Itemname, k.Description, k.Level, k.Rarity, k.Type, k.Sellprice, k.Optiona, k.Valuea, k.Optionb, k.Valueb);
			dict.Add(k.Id, database[i]);
		}
	}
	
	public Equipment GetItem(string key)
	{
		// Throws for an unknown key.
		return dict[key];
	}
}
