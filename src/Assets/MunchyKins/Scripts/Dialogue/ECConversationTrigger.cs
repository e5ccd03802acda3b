/*
 * Starts a conversation through GameDataManager, either automatically at scene start for
 * OnSceneStart with a non-empty title, or on demand through Trigger.
 */
using UnityEngine;

public class ECConversationTrigger : MonoBehaviour
{

	public static ECConversationTrigger instance;

	public ECConversationEvent trigger;

	public string title;
	public float delay;

    void Awake()
    {
		instance = this;
    }

    // Use this for initialization
    void Start ()
	{
		if (trigger == ECConversationEvent.OnSceneStart){
			if (!string.IsNullOrEmpty(title)){
				GameDataManager.instance.PlayConversation(title, delay);
			}
		}
	}

	public void Trigger(){
		GameDataManager.instance.PlayConversation(title, delay);
	}

}
