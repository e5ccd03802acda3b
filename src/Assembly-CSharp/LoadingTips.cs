using UnityEngine;

public class LoadingTips : MonoBehaviour {

	public UILabel label;		// Assigned UI Text
	[TextArea] public string[]	tips;		// English script tips
	[TextArea] public string[] tipsId;		// Indonesian script tips

	void Start () {
		GetRandomTips ();
	}

	void GetRandomTips(){
		// Get a random text based on language setting
		switch (PlayerPrefs.GetString ("lang")) {
		// Only "id" selects the Indonesian tips; a missing or other value uses English.
		// Random.Range excludes the max.
		case "id":
			label.text = tipsId [Random.Range (0, tipsId.Length)];
			break;
		default:
			label.text = tips [Random.Range (0, tips.Length)];
			break;
		}
	}

}
