/*
 * Drives a cutscene scene: on start it shows the fader, switches the conversation object to
 * dialogue mode and plays the configured conversation. When told the conversation ended, it fades
 * out, leaves dialogue mode, optionally overwrites the selected character, then loads the next
 * scene directly or through the load scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections;

public class DialogueRoom : MonoBehaviour
{

	public static DialogueRoom instance;

	public string conversationId;
	public float conversationDelay;

	public bool disableSkip;

	public string nextScene;
	public float delayToNextScene;
	public float delayToFade;

	public bool useLoadingScreen;
	public string changeSelected;

	public TweenAlpha fader;

    private void Awake()
    {
		instance = this;
    }

    // Use this for initialization
    void Start ()
	{
		fader.gameObject.SetActive(true);
		GameDataManager.instance.conversation.DialogueScene(true);
		GameDataManager.instance.PlayConversation(conversationId, conversationDelay);
	}

	public void EndConversation(){
		StartCoroutine(EndSeq());
	}

	IEnumerator EndSeq(){
		// The fade starts after delayToFade, and the scene change waits a further delayToNextScene
		// after that.
		yield return new WaitForSeconds(delayToFade);
		fader.PlayReverse();
		GameDataManager.instance.conversation.DialogueScene(false);

		yield return new WaitForSeconds(delayToNextScene);

		if (!string.IsNullOrEmpty(changeSelected)){
			PlayerPrefs.SetString("selected", changeSelected);
		}

		if (useLoadingScreen)
		{
			PlayerPrefs.SetString("loadLevel", nextScene);
			SceneManager.LoadScene("load");
        }
		else
		{
			SceneManager.LoadScene(nextScene);
		}



    }
}
