/*
 * Holds one blueprint's id, material needs, cost and item flag, and passes them all to the
 * blacksmith menu on click.
 */
using UnityEngine;

public class CraftingGUIButton : MonoBehaviour
{
	public BlacksmithMenu parent;
	public string id;
	public MaterialNeed[] materials;
	public float cost;
	public bool isItem;
	
	[System.Serializable]
	public struct MaterialNeed
	{
		public CraftMaterials material;
		public int amount;
	}
	
	void OnClick()
	{
		parent.BlueprintSelect(id, materials, cost, isItem);
	}
}
