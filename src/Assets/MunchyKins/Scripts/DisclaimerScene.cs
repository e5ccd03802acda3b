/*
 * On start, records the disclaimerSeen and fromStart flags in PlayerPrefs, and a click loads the
 * menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DisclaimerScene : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		PlayerPrefs.SetInt("disclaimerSeen", 1);
		PlayerPrefs.SetInt("fromStart", 1);
	}
	
	void OnClick(){
		SceneManager.LoadScene("menu");
	}
}
