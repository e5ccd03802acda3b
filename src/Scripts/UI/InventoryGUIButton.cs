/*
 * One inventory grid slot: it shows an icon and a label, stays unclickable while empty, and on
 * click reports its index to the InventoryGUI three parents up.
 */
using UnityEngine;

public class InventoryGUIButton : MonoBehaviour {
	UISprite icon;
	UILabel label;
	InventoryGUI parent;
	Collider col;
	int index;
	bool isInited;

	void Start () {
		Init ();
	}

	void Init ()
	{
		if (isInited) {
			return;
		}

		col = GetComponent<Collider> ();
		col.enabled = false;
		icon = this.transform.Find ("icon").GetComponent<UISprite> ();
		icon.spriteName = string.Empty;
		label = this.transform.Find ("label").GetComponent<UILabel> ();
		parent = transform.parent.parent.parent.GetComponent<InventoryGUI>();
		int start = this.name.IndexOf ("(");
		// Reads the number in parentheses at the end of the name: for "slot (12)", start is 5 and
		// two characters are taken from position 6, giving 12.
		index = int.Parse(this.name.Substring (start + 1, this.name.Length - 2 - start));
		isInited = true;
	}

	public void AssignValue(string id, string _label)
	{
		Init ();

		if (string.IsNullOrEmpty (id)) {
			if(col){
				col.enabled = false;
			}
			icon.spriteName = string.Empty;
			label.text = _label;
		} else {
			if(col){
				col.enabled = true;
			}
			icon.spriteName = id;
			label.text = _label;
		}
	}

	void OnClick ()
	{
		parent.Inspect (index);
	}
}
