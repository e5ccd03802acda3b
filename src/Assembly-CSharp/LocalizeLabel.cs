using UnityEngine;

public class LocalizeLabel : MonoBehaviour {

	private string lang;					// language setting
	[TextArea] public string id;			// text to be localized

	// Use this for initialization
	void Start () {
		lang = PlayerPrefs.GetString ("lang");
		Localize ();
	}

	void Localize(){
		switch (lang) {		// replace text content if the id is detected
		case "id":
			GetComponent<UILabel> ().text = id;
			break;
		default:
			break;
		}
	}

}
