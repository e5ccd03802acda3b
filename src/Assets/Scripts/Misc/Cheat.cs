/*
 * Debug actions: wiping all PlayerPrefs and reloading the first scene, resetting or instantly
 * levelling the active player's character, and a hidden button that reveals objects.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Cheat : MonoBehaviour {

    private int count = 0;
    public AudioClip activeSound;
    public GameObject[] activateThese;

    public void ResetData(){
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene(0);
    }
    public void ResetCharaData(){
        ActivePlayer.instance.GetComponent<PlayerStatus>().ResetCharacterData();
    }

    public void LevelUp(){
        ActivePlayer.instance.GetComponent<PlayerStatus>().InstaLevelUp();
    }

    public void SecretButtonClicked(){
        count++;
        // Only the 20th click plays the sound and activates activateThese; every later click
        // returns early.
        if (count > 20) return;
        if(count == 20){
            this.GetComponent<AudioSource>().PlayOneShot(activeSound);
            foreach (GameObject obj in activateThese) obj.SetActive(true);
        }
    }
}
