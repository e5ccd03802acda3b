using System.Collections.Generic;
using UnityEngine;

public class BuffNotif : MonoBehaviour {

	public static BuffNotif instance;
	// container and prefab of notification
	public GameObject notifPrefab;
	UITable container;

	// notification target object - notification
	Dictionary <Transform, Transform> notifications = new Dictionary<Transform, Transform>();

	public bool silenceInstanced;		// notif for silence

	void Awake(){
		instance = this;
		container = transform.GetChild (0).GetComponent<UITable> ();
	}

	public void CreateNotif(Transform source, string spritename){
		// create a notification and assign new sprite to it
		GameObject tmp = NGUITools.AddChild (container.gameObject, notifPrefab);
		tmp.GetComponent<UISprite> ().spriteName = spritename;
		notifications.Add (source, tmp.transform);
		// update the notif table
		container.Reposition ();
	}

	public void DeleteNotif(Transform source){
		// properly remove this notif gameobject
		Transform tmp = notifications [source];
		notifications.Remove (source);
		Destroy (tmp.gameObject);
		container.Reposition ();
	}

	public void RegisterSilence(){
		silenceInstanced = true;
	}

	public void DeleteSilence(){
		silenceInstanced = false;
	}

	public void ClearAll(){
		UISprite[] childs = container.GetComponentsInChildren <UISprite> ();
		foreach (UISprite child in childs) {
			Destroy (child.gameObject);
		}
		notifications.Clear ();
	}
}
