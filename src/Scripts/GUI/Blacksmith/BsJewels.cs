/*
 * Shows one jewel material's stock in the blacksmith menu and passes clicks to it; Init must run
 * first to find the child widgets, and Refresh rereads the count.
 */
using UnityEngine;

public class BsJewels : MonoBehaviour
{
    private UISprite icon;
	private UILabel amount;
	
	private BlacksmithMenu bs;
	private InventoryManager im;
	private string key;
	private int amt;
	private int index;
	
	public void Init()
	{
		icon = transform.Find("Sprite").GetComponent<UISprite>();
		amount = transform.Find("amount").GetComponent<UILabel>();
		
		bs = MainMenu.instance.blacksmithMenu;
		im = InventoryManager.instance;
		key = icon.spriteName;
		// Reads the name's last character as a digit: for a name ending in '3', 51 minus 48 gives
		// 3.
		index = (int)gameObject.name[gameObject.name.Length - 1] - 48;
		
		Refresh();
	}
	
	public void OnClick()
	{
		bs.SelectJewel(key, amt, transform.position, index);
	}
	
	public void Refresh()
	{
		amt = im.materialDatabase.GetItem(key).amount;
		// Gray marks an empty or negative stock.
		if(amt <= 0)
		{
			icon.color = Color.gray;
		}else icon.color = Color.white;
		
		amount.text = amt.ToString();
	}
}
