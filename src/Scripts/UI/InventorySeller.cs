/*
 * A sell-quantity dialog: Sell opens it at amount 1 for a given stack and unit price, the buttons
 * keep the amount between 1 and maxAmount, and Set refreshes both labels.
 */
using UnityEngine;

public class InventorySeller : MonoBehaviour {
	public UILabel amountLabel;
	public UILabel moneyLabel;
	InventoryGUI inventory;
	int amount;
	int maxAmount;
	int sellPrice;
	int totalPrice;

	public void Sell (InventoryGUI inv, int max, int price)
	{
		this.gameObject.SetActive (true);
		inventory = inv;
		maxAmount = max;
		sellPrice = price;
		amount = 1;
		Set ();
	}

	void Set ()
	{
		// The total is formatted with group separators, so 12500 shows as 12,500 under an English
		// culture.
		totalPrice = sellPrice * amount;
		amountLabel.text = amount.ToString ();
		moneyLabel.text = string.Format ("{0:#,0}", totalPrice);
	}

	public void Min ()
	{
		amount = 1;
		Set ();
	}

	public void Dec1 ()
	{
		amount--;
		if (amount < 1) {
			amount = 1;
		}
		Set ();
	}

	public void Dec10 ()
	{
		amount -= 10;
		if (amount < 1) {
			amount = 1;
		}
		Set ();
	}

	public void Add1 ()
	{
		amount++;
		if (amount > maxAmount) {
			amount = maxAmount;
		}
		Set ();
	}

	public void Add10 ()
	{
		amount += 10;
		if (amount > maxAmount) {
			amount = maxAmount;
		}
		Set ();
	}

	public void Max ()
	{
		amount = maxAmount;
		Set ();
	}

	/// <summary>
	/// Hands the chosen amount back through InvSellerConfirm, then hides the dialog.
	/// </summary>
	public void Confirm ()
	{
		inventory.InvSellerConfirm (amount);
		this.gameObject.SetActive (false);
	}

	public void Cancel ()
	{
		this.gameObject.SetActive (false);
	}
}
