/*
 * Starts Dialogue System conversations by title after a coroutine delay, tracks whether one is
 * running, and reports the end to GameManager or DialogueRoom depending on which mode flag is set.
 * GameScene or DialogueScene must be set before EndConversation for the right callback. PlaySound
 * plays clips by index on an AudioSource added in Start.
 */
using UnityEngine;

using System.Collections;

public class ECConversationManager : MonoBehaviour
{

	private string titleToLoad;
	private bool isPlaying;
	private bool isConversationRunning;
	private bool isDialogue;

	public AudioClip[] clips;

	private AudioSource m_audio;

	public void GameScene(bool state){
		isPlaying = state;
	}

	public void DialogueScene(bool state){
		isDialogue = state;
	}

	public bool IsConversationRunning(){
		return isConversationRunning;
	}

    private void Start()
    {
		m_audio = gameObject.AddComponent<AudioSource>();
	}

    public void PlayConversation(string title, float delay){
		titleToLoad = title;
		isConversationRunning = true;

		if (isPlaying) {
			GameManager.instance.StartInteraction();
		}

		StartCoroutine(StartConversation(delay));
	}

	IEnumerator StartConversation(float _delay){
		yield return new WaitForSeconds(_delay);
		PixelCrushers.DialogueSystem.DialogueManager.StartConversation(titleToLoad);
	}

	public void EndConversation(){
		isConversationRunning = false;
		if (isPlaying) {
			GameManager.instance.EndInteraction();
		} else if (isDialogue) {
			DialogueRoom.instance.EndConversation();
		}
	}

	public void PlaySound(int id){
		m_audio.PlayOneShot(clips[id]);
	}

}
