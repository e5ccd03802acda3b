/*
 * Drives a costume browser for the character saved under the "selected" preference. OpenViewer
 * turns that character's saved costume id into a position in its GearChangeManager array. Previous
 * and Next step that position, preview the costume on the menu character and refresh the name,
 * lock state and ruby price. Position 0 is treated as unlocked, and other positions unlock through
 * a per-position preference flag that BuyWithRuby sets. Select saves the costume id at the current
 * position, and CloseViewer, which Select also calls, puts the saved costume back on the preview.
 */
using UnityEngine;

public class CostumeSelector : MonoBehaviour
{
	public static CostumeSelector instance;

	public UILabel cosuName;

	public UILabel priceRuby;
	public GameObject unlocked;
	public GameObject locked;

	/// <summary>
	/// Position in the current character's costume array, not the costume's own id; the name, price
	/// and unlock key all use it.
	/// </summary>
	private int id;
	/// <summary>
	/// Length of that array, the wrap point for Previous and Next.
	/// </summary>
	private int max;
	private int cosId;

	private string selected;

	void Awake()
	{
		instance = this;
	}

	public void OpenViewer()
	{
		// GetArrayId and the name and unlock checks all read this, so it is set first; a name
		// matching no case leaves id and max as they were.
		selected = PlayerPrefs.GetString("selected");
		
		switch(selected)
		{
		case "alaster":
			
			cosId = PlayerPrefs.GetInt("costume_alaster");
			id = GetArrayId(cosId);
			max = GearChangeManager.instance.alasterCostume.Length;
			break;
			
		case "edna":
			
			cosId = PlayerPrefs.GetInt("costume_edna");
			id = GetArrayId(cosId);
			max = GearChangeManager.instance.ednaCostume.Length;
			break;
			
		case "louisa":
			
			cosId = PlayerPrefs.GetInt("costume_louisa");
			id = GetArrayId(cosId);
			max = GearChangeManager.instance.louisaCostume.Length;
			break;
		case "soul":
			
			cosId = PlayerPrefs.GetInt("costume_soul");
			id = GetArrayId(cosId);
			max = GearChangeManager.instance.soulCostume.Length;
			break;
		default:
			break;
		}
		
		cosuName.text = GetCostumeName(selected);
		CheckCurrentUnlocked();
	}
	
	public int GetArrayId(int costumeId)
	{
		// Stays 0 when no costume id matches, so an unknown saved id shows as position 0; with
		// duplicate ids the last match wins.
		int i = 0;
		int arr = 0;
		
		switch(selected)
		{
		case "alaster":
			
			arr = GearChangeManager.instance.alasterCostume.Length;
			for(int _i = 0; _i < arr; _i++)
			{
				if(GearChangeManager.instance.alasterCostume[_i].id == costumeId)
					i = _i;
			}
			break;
			
		case "edna":
			
			arr = GearChangeManager.instance.ednaCostume.Length;
			for(int _i = 0; _i < arr; _i++)
			{
				if(GearChangeManager.instance.ednaCostume[_i].id == costumeId)
					i = _i;
			}
			break;
			
		case "louisa":
			
			arr = GearChangeManager.instance.louisaCostume.Length;
			for(int _i = 0; _i < arr; _i++)
			{
				if(GearChangeManager.instance.louisaCostume[_i].id == costumeId)
					i = _i;
			}
			break;
		case "soul":
			
			arr = GearChangeManager.instance.soulCostume.Length;
			for(int _i = 0; _i < arr; _i++)
			{
				if(GearChangeManager.instance.soulCostume[_i].id == costumeId)
					i = _i;
			}
			break;
		default:
			break;
		}
		
		return i;
	}

	public void Previous()
	{
		id--;
		// Wraps below 0 to the last position: with max 5, id 0 becomes 4.
		if(id < 0)
			id = max - 1;
		
		ChangeCostume();
	}
	
	public void Next()
	{
		id++;
		// Wraps from max back to 0: with max 5, id 4 goes to 5 and then to 0.
		if(id == max)
			id = 0;
		
		ChangeCostume();
	}
	
	private void ChangeCostume()
	{
		MainMenu.instance.charRef.GetComponent<GearChanger>().ChangeCostumeById(id);
		cosuName.text = GetCostumeName(selected);
		CheckCurrentUnlocked();
	}

	private void CheckCurrentUnlocked()
	{
		// Position 0 is the no-costume entry and needs no purchase.
		if(id != 0)
		{
			// For example "costume_edna_2"; a stored 1 marks that position as bought.
			string cosu = "costume_" + selected + "_" + id;
			if(PlayerPrefs.GetInt(cosu) == 1)
			{
				unlocked.SetActive(true);
				locked.SetActive(false);
			}else
			{
				unlocked.SetActive(false);
				locked.SetActive(true);
				
				priceRuby.text = GetCostumePrice().ToString();
			}
		}else
		{
			unlocked.SetActive(true);
			locked.SetActive(false);
		}
	}
	
	private string GetCostumeName(string chara)
	{
		string name = string.Empty;
		switch(chara)
		{
		case "alaster":
			name = GetAlasterCostumeName();
			break;
		case "edna":
			name = GetEdnaCostumeName();
			break;
		case "louisa":
			name = GetLouisaCostumeName();
			break;
		case "soul":
			name = GetSoulCostumeName();
			break;
		default:
			break;
		}
		
		return name;
	}
	
	private string GetAlasterCostumeName()
	{
		string name = string.Empty;
		// Picked by array position; the bracketed hex codes are label color tags closed by [-],
		// and positions past 4 give an empty name.
		switch(id)
		{
		case 0:
			name = "No Costume";
			break;
		case 1:
			name = "Rudolph Alaster ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
			break;
		case 2:
			name = "Brave Knight Alaster ([00ff00]+300HP[-]/[00aaff]+150MP[-]/[ff5500]+5% Crit[-])";
			break;
		case 3:
			name = "LNY Alaster ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
			break;
		case 4:
			name = "Casual Wear Alaster ([00ff00]+500HP[-]/[00aaff]+200MP[-]/[ff5500]+10% All Res[-])";
			break;
		default:
			break;
		}
		
		return name;
	}
	
	private string GetEdnaCostumeName()
	{
		string name = string.Empty;
		switch(id)
		{
		case 0:
			name = "No Costume";
			break;
		case 1:
			name = "Christmas Cat Edna ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
			break;
		case 2:
			name = "Brave Knight Edna ([00ff00]+300HP[-]/[00aaff]+150MP[-]/[ff5500]+5% Crit[-])";
			break;
		case 3:
			name = "LNY Edna ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
			break;
		case 4:
			name = "Casual Wear Edna ([00ff00]+500HP[-]/[00aaff]+200MP[-]/[ff5500]+10% All Res[-])";
			break;
		default:
			break;
		}
		
		return name;
	}
	
	private string GetLouisaCostumeName()
	{
		string name = string.Empty;
		switch(id)
		{
		case 0:
			name = "No Costume";
			break;
		case 1:
			name = "Christmas Bunny Louisa ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
			break;
		case 2:
			name = "Brave Knight Louisa ([00ff00]+300HP[-]/[00aaff]+150MP[-]/[ff5500]+5% Crit[-])";
			break;
		case 3:
			name = "LNY Louisa ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
			break;
		case 4:
			name = "Casual Wear Louisa ([00ff00]+500HP[-]/[00aaff]+200MP[-]/[ff5500]+10% All Res[-])";
			break;
		default:
			break;
		}
		
		return name;
	}
	
	private string GetSoulCostumeName()
	{
		string name = string.Empty;
		switch(id)
		{
		case 0:
			name = "No Costume";
			break;
		case 1:
			name = "Casual Wear Zerav ([00ff00]+500HP[-]/[00aaff]+200MP[-]/[ff5500]+10% All Res[-])";
			break;
		default:
			break;
		}
		
		return name;
	}

	private int GetCostumePrice()
	{
		int p = 0;
		// Goes by the menu character, not the selected string: Soul pays 120 at positions 1 to 4,
		// the others 75, 100, 75 and 120; any other position costs 0.
		if(MainMenu.instance.charRef.character == Character.Soul)
		{
			switch(id)
			{
			case 1:
				p = 120;
				break;
			case 2:
				p = 120;
				break;
			case 3:
				p = 120;
				break;
			case 4:
				p = 120;
				break;
			default:
				p = 0;
				break;
			}
		}else
		{
			switch(id)
			{
			case 1:
				p = 75;
				break;
			case 2:
				p = 100;
				break;
			case 3:
				p = 75;
				break;
			case 4:
				p = 120;
				break;
			default:
				p = 0;
				break;
			}
		}

		return p;
	}

	public void Select()
	{
		int i = 0;
		GearChangeManager gcm = GearChangeManager.instance;
		// Turns the browsed position back into a costume id, the form that OpenViewer and
		// CloseViewer read from the preference.
		switch(MainMenu.instance.charRef.character)
		{
		case Character.Alaster:
			i = gcm.alasterCostume[id].id;
			break;
		case Character.Edna:
			i = gcm.ednaCostume[id].id;
			break;
		case Character.Louisa:
			i = gcm.louisaCostume[id].id;
			break;
		case Character.Soul:
			i = gcm.soulCostume[id].id;
			break;
		}

		PlayerPrefs.SetInt("costume_" + selected, i);
		
		CloseViewer();
	}
	
	public void BuyWithRuby()
	{
		// Unlocks only when CanSpendRuby returns true; the flag key matches the one
		// CheckCurrentUnlocked reads.
		if(MainMenu.instance.CanSpendRuby(GetCostumePrice()))
		{
			PlayerPrefs.SetInt("costume_" + selected + "_" + id, 1);
			CheckCurrentUnlocked();
		}
	}

	public void CloseViewer()
	{
		// Reverts the preview to the saved costume, so a costume that was browsed but not selected
		// is not kept.
		MainMenu.instance.charRef.GetComponent<GearChanger>().ChangeCostumeById(GetArrayId(PlayerPrefs.GetInt("costume_" + selected)));
		MainMenu.instance.CloseCostumeViewer();
	}
}
