/*
 * Blacksmith slot button. Init runs once, from Start or the first AssignValue: it blanks the icon,
 * disables clicks and, for inventory slots, reads the index from the name. AssignValue enables
 * clicks only when there is content, judged by the label for equipped gear and by the id
 * otherwise. OnClick sends the index or the type to parent.Inspect.
 */
using UnityEngine;

public class BlacksmithItemButton : MonoBehaviour {

	UISprite icon;
	UILabel label;

	public BlacksmithMenu parent;

	public bool isEquipGear;

	[Header ("for equipped only")]
	public EquipmentType type;

	Collider col;

	int index;

	bool isInited;
	// Use this for initialization
	void Start () {
	
		Init();
	}

	void Init()
	{
		if(isInited)
			return;
		
		col = GetComponent<Collider>();
		col.enabled = false;
		icon = transform.Find("icon").GetComponent<UISprite>();
		icon.spriteName = "";
		label = transform.Find("label").GetComponent<UILabel>();

		if(!isEquipGear)
		{
			// Example: for a name like "Item (12)", s is 5, and Substring(6, 9-2-5) reads "12",
			// dropping the closing parenthesis.
			int s = name.IndexOf ("(");
			string e = name.Substring (s + 1, name.Length - 2 - s);
			index = int.Parse(e);
		}

		isInited = true;

		
	}

	public void AssignValue(string id, string _label)
	{
		Init();

		if(isEquipGear)
		{
			icon.spriteName = id;
			
			if(string.IsNullOrEmpty(_label))
			{
				col.enabled = false;
				label.text = _label;
			}
			else
			{
				col.enabled = true;
				label.text = _label;
			}
		}
		else
		{
			if(string.IsNullOrEmpty(id))
			{
				col.enabled = false;
				icon.spriteName = "";
				label.text = _label;
				
			}
			else
			{
				col.enabled = true;
				icon.spriteName = id;
				label.text = _label;
			}
		}

		
	}


	void OnClick()
	{
		if(!isEquipGear)
		{
			parent.Inspect(index, this);
		}
		else
		{
			parent.Inspect(type, this);
		}
		
	}

	public void Select()
	{
		icon.color = new Color(0.3f, 0.3f, 0.3f);
	}

	public void Deselect()
	{
		icon.color = new Color(1f, 1, 1);
	}
}
