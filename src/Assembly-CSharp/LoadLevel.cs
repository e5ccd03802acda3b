/*
 * Shows a loading screen that reveals one randomly chosen character, loads the scene named by the
 * "loadLevel" PlayerPrefs key in the background with activation held back, and fills a progress
 * bar. With isInstantLoad set, which it is from the start, the bar fills at a steady pace and the
 * scene activates by itself. Otherwise the bar fakes progress in two phases around the real load,
 * and the scene activates only after a click or Return.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadLevel : MonoBehaviour {

	public UISlider progressBar;
	public GameObject tap;
	public Animator[] chara;
	AsyncOperation async;			// use a coroutine to load the Scene in the background
	float progress;
	bool phase1done, isDoneLoading, isInstantLoad = true;

	IEnumerator Start(){
		string level = PlayerPrefs.GetString ("loadLevel");
		chara [Random.Range (0, chara.Length)].gameObject.SetActive (true);
		// setup async
		async = SceneManager.LoadSceneAsync(level);
		// With activation held back, async.progress stops at 0.9, so the wait below checks for 0.9
		// instead of 1.
		async.allowSceneActivation = false;
		if (isInstantLoad) {
			StartCoroutine (loadInstant ());
		} else {
			StartCoroutine (loadingProgress1());
			while (async.progress < 0.9f) {			// Wait for the Scene to load
				yield return null;
			}
			// Phase two starts only after the real load has reached 0.9 and the first fake phase
			// has finished.
			while (!phase1done) {
				yield return null;
			}
			StartCoroutine (loadingProgress2());
		}
	}
		
	void Update(){
		if (Input.GetMouseButtonDown(0)) {
			Continu ();
		}
		
		if (Input.GetKeyDown (KeyCode.Return)) {
			Continu ();
		}
	}

	public void Continu(){
		// Input that comes before phase two finishes is ignored.
		if (!isDoneLoading)
			return;
		
		async.allowSceneActivation = true;
	}

	IEnumerator loadingProgress1(){
		float random = Random.Range (20, 30);
		while (progress < random) {
			progress += 1;
			progressBar.value = progress / 100;
			yield return new WaitForSeconds (0.005f);
		}
		yield return new WaitForSeconds (Random.Range (0.2f, 0.6f));
		random = Random.Range (progress+2, progress+4);
		while (progress < random) {
			progress++;
			progressBar.value = progress / 100;
			yield return new WaitForSeconds (0.1f);
		}
		// For example, if progress is 27 here, the next target falls between 67 and 77.
		random = Random.Range (progress+40, progress+50);
		while (progress < random) {
			progress+=1;
			progressBar.value = progress / 100;
			yield return new WaitForSeconds (0.005f);
		}

		phase1done = true;
	}

	IEnumerator loadingProgress2(){
		yield return new WaitForSeconds (Random.Range (0.2f, 0.6f));
		float random = Random.Range (progress+2, progress+4);
		while (progress < random) {
			progress++;
			progressBar.value = progress / 100;
			yield return new WaitForSeconds (0.1f);
		}
		while (progress < 100) {
			progress++;
			progressBar.value = progress / 100;
			yield return new WaitForSeconds (0.005f);
		}
		progressBar.gameObject.SetActive (false);
		isDoneLoading = true;
		tap.SetActive (true);
	}

	IEnumerator loadInstant(){
		while(progress < 100){
			progress++;
			progressBar.value = progress / 100;
			// Filling all 100 steps takes at least 2.5 seconds.
			yield return new WaitForSeconds (0.025f);
		}
		yield return new WaitForSeconds (0.5f);
		if (isInstantLoad)
			async.allowSceneActivation = true;
	}


}
