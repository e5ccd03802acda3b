/*
 * Fetches text from a fixed web address when the component starts, waits for it frame by frame in
 * a coroutine, then shows it on the label or a fallback message.
 */
using UnityEngine;

public class MessageBoard : MonoBehaviour {


	public GameObject[] notifications;
	public UILabel label;
	string info;
	
	private string URL = "http://board.example/raw";
 
	public WWW myWWW;
	private TextAsset text;
	[TextArea]
	[HideInInspector]
	public string changelog;

	void Start(){
		myWWW = new WWW(URL);
		StartCoroutine(Check());
	}

	System.Collections.IEnumerator Check(){
		while(!myWWW.isDone){
			yield return null;
		}
		
		info = myWWW.text;
		
		try{
			// A non-empty error is thrown so the catch shows the fallback message instead.
			if(!string.IsNullOrEmpty(myWWW.error))
				throw new System.Exception(myWWW.error);
			label.text = info;
		}catch{
			label.text = "can't access server";
		}
		myWWW.Dispose();
	}
}
