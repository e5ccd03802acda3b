/*
 * Test button that grants gold, ruby or an inventory item of the set amount on each click.
 */
using UnityEngine;

public class ExampleItem : MonoBehaviour
{
	public ItemCategory category;
	public string id;
	public int amount;
	public bool useSpriteName;

	private void OnClick()
	{
		if(id == "gold")
		{
			MainMenu.instance.AddGold(amount);
		}else if(id == "ruby")
		{
			MainMenu.instance.AddRuby(amount);
		}else
		{
			if(useSpriteName)
				id = GetComponent<UISprite>().spriteName;

			InventoryManager.instance.AddItem(id, category, amount);
		}
	}
}
