/*
 * UI handlers that store the chosen character in the selected preference, skip the current
 * dialogue line and hide this object.
 */
using UnityEngine;

public class Event_CharacterSelect : MonoBehaviour
{
	
	public void SelectAlaster(){
		PlayerPrefs.SetString("selected", "alaster");
		ECDialogueUI.instance.Skip();
		gameObject.SetActive(false);
	}

	public void SelectLouisa(){
		PlayerPrefs.SetString("selected", "louisa");
		ECDialogueUI.instance.Skip();
		gameObject.SetActive(false);
	}
	
}
