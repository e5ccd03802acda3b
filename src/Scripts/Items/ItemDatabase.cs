/*
 * Indexes Item assets by id after zeroing their amounts, and lets callers read or set those shared
 * counts by id; GetItem throws for an unknown key.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDatabase : MonoBehaviour {
	public List<Item> database;
	Dictionary<string,Item> dict = new Dictionary<string, Item>();

	public void Init ()
	{
		if (dict.Count > 0) {
			return;
		}
		foreach (Item i in database) {
			i.amount = 0;
			dict.Add (i.id, i);
		}
	}

	public Item GetItem (string key)
	{
		return dict [key];
	}

	public void ResetAmountData ()
	{
		foreach (Item i in dict.Values) {
			i.amount = 0;
		}
	}

	public void SetSavedValue ( string key, int newAmt)
	{
		this.GetItem (key).amount = newAmt;
	}
}
