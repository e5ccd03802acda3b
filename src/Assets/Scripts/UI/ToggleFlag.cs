/*
 * Shows the flag for the stored language: id for "id", en for any other value, including when no
 * language is stored.
 */
using UnityEngine;

public class ToggleFlag : MonoBehaviour {

    public GameObject en;
    public GameObject id;

    // Use this for initialization
    void Start () {
        string lang = PlayerPrefs.GetString("lang");
        DisableAll();
        switch (lang)
        {
            case "id":
                id.SetActive(true);
                break;
            default:
                en.SetActive(true);
                break;
        }
    }

    private void DisableAll(){
        en.SetActive(false);
        id.SetActive(false);
    }

}
