/*
 * Keeps one persistent instance across scene loads and destroys any later duplicate; once Delete
 * is called, it unsubscribes and destroys itself when the next scene finishes loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CutsceneBGM : MonoBehaviour
{

	public static CutsceneBGM instance;

	bool destroyOnNextScene = false;

	void Awake(){
		if (instance == null){
			instance = this;
			DontDestroyOnLoad(this);
			SceneManager.sceneLoaded += OnSceneLoaded;
		} else {
			Destroy(this.gameObject);
		}
	}

	public void Delete(){
		destroyOnNextScene = true;
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode){
		if (destroyOnNextScene){
			SceneManager.sceneLoaded -= OnSceneLoaded;
			Destroy(this.gameObject);
		}
	}

}
