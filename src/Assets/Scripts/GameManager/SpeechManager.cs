/*
 * Shows a speech bubble over a source transform by adding the bubble prefab under the container,
 * unless speech is turned off.
 */
using UnityEngine;

public class SpeechManager : MonoBehaviour {
	public static SpeechManager instance;

	public GameObject container;

	public GameObject bubbles;

	bool usespeech;
	

	void Awake()
	{
		instance = this;

		// Read once; a missing key gives 0, which means off.
		usespeech = PlayerPrefs.GetInt("useSpeech") == 1 ? true : false;
	}


	public void PopSpeech(Transform source, string text, float duration)
	{
		if(!usespeech)
			return;
		
		NGUITools.AddChild(container, bubbles).GetComponent<SpeechText>().ShowSpeech(source, text, duration);
	}
}
