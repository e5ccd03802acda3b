/*
 * Title screen that fades in, marks that play came from the start screen and clears hideCostume.
 * GoToNext runs ChangeScene once: sound, blink, fade out, then a next scene chosen from saved
 * progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StartScreen : MonoBehaviour {

    public TweenAlpha fader;
    public Animator blink;
    public GameObject credits;

    private bool gotonext;
    private bool gotolang;

	// Use this for initialization
	void Start () {
        fader.PlayForward();
        PlayerPrefs.SetInt("fromStart", 1);
        PlayerPrefs.DeleteKey("hideCostume");
    }

    // Update is called once per frame
    void Update () {
		// Unity also reports the Android back button as Escape.
		if(Input.GetKeyDown(KeyCode.Escape)){
            Application.Quit();
        }
	}

    public void GoToNext(){
        // gotonext keeps repeated taps from starting a second transition.
        if (gotonext) return;
        gotonext = true;
        StartCoroutine(ChangeScene());
    }

    private IEnumerator ChangeScene(){
        GetComponent<AudioSource>().Play();
        blink.gameObject.SetActive(true);
        blink.SetTrigger("blink");
        // Waits use scaled time: 0.5 s for the blink, then 2 s for the fade out.
        yield return new WaitForSeconds(0.5f);
        blink.gameObject.SetActive(false);
        fader.PlayReverse();
        yield return new WaitForSeconds(2f);
        // Checked in order: Edna's prologue if her tutorial is not done, then Alaster's, then the
        // disclaimer once stage progress reaches 34 and it hasn't been seen, otherwise the load
        // scene targeting the menu.
        if(GameDataManager.instance.LoadEdnaData().tutorialDone == 0){
            PlayerPrefs.SetString("selected", "edna");
            UnityEngine.SceneManagement.SceneManager.LoadScene("prolog_00");
        }
        else if(GameDataManager.instance.LoadAlasterData().tutorialDone == 0){
            PlayerPrefs.SetString("selected", "alaster");
            UnityEngine.SceneManagement.SceneManager.LoadScene("prolog_04");
        }
        else if(GameDataManager.instance.GetStageProgress() >= 34 && PlayerPrefs.GetInt("disclaimerSeen") == 0){
            UnityEngine.SceneManagement.SceneManager.LoadScene("disclaimer");
        }
        else{
            PlayerPrefs.SetString("loadLevel", "menu");
            UnityEngine.SceneManagement.SceneManager.LoadScene("load");
        }
    }

    public void GoToLang(){
        UnityEngine.SceneManagement.SceneManager.LoadScene("language");
    }

    public void OpenCredit(){
        credits.SetActive(true);
    }

    public void CloseCredit(){
        credits.SetActive(false);
    }


}
