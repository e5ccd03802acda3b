/*
 * Holds one item's definition and its current amount; GetJsonData serializes the public fields
 * with JsonUtility, the form kept in the inventory lists and the save.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Equipment", menuName = "Inventory/Item", order = 1)]
public class Item : ScriptableObject {
	public string id;
	public string m_name;
	public int amount;
	public ItemType type;
	[TextArea]public string description;
	public int stack;
	public float value;
	public bool percentValue;
	public float cooldown;
	public int sellPrice;

	/// <summary>
	/// Gets serialized item.
	/// </summary>
	/// <returns>The json data.</returns>
	public string GetJsonData ()
	{
		return JsonUtility.ToJson (this);
	}
}
