/*
 * Keeps a button's enabled state in step with GoogleServiceManager.connected. Start sets the state
 * at once, then a coroutine polls the flag every five seconds. m_enabled remembers the last
 * applied state so that isEnabled is only written when the flag actually changes.
 */
using UnityEngine;
using System.Collections;

public class GoogleServiceButton : MonoBehaviour {

	GoogleServiceManager gsm;
	UIButton btn;
	bool m_enabled;

	// Use this for initialization
	void Start () {
		gsm = GoogleServiceManager.instance;
		btn = GetComponent<UIButton>();
		btn.isEnabled = gsm.connected;
		m_enabled = gsm.connected;
		StartCoroutine(CheckButton());
	}
	
	IEnumerator CheckButton(){
		while(true){
			if(gsm.connected) EnableButton();
			else DisableButton();
			yield return new WaitForSeconds(5);
		}
	}

	void EnableButton(){
		if(m_enabled) return;
		btn.isEnabled = true;
		m_enabled = true;
	}

	void DisableButton(){
		if(!m_enabled) return;
		btn.isEnabled = false;
		m_enabled = false;
	}
}
