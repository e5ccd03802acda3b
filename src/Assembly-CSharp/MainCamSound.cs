/*
 * Applies saved sound settings and swaps background music. Start sets the global listener volume
 * from the "usesound" pref and the first child's AudioSource volume from "usebgm", keeping its
 * original volume in normalVol. ChangeBgm then fades that source out, swaps the clip and restores
 * normalVol.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainCamSound : MonoBehaviour {

	public static MainCamSound instance;

	private AudioSource m_audio;			// main bgm
	private float normalVol;				// main bgm volume
	private bool sound, bgm;				// setting of sound enabled, bgm enabled

	private void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start () {
		if (!PlayerPrefs.HasKey ("usesound"))
			PlayerPrefs.SetInt ("usesound", 1);
		sound = PlayerPrefs.GetInt ("usesound") == 1 ? true : false;
		if (sound)
			AudioListener.volume = 1;
		else
			AudioListener.volume = 0;
		
		// get the manager audio
		try{
			m_audio = transform.GetChild (0).GetComponent<AudioSource> ();
			normalVol = m_audio.volume;
			if (!PlayerPrefs.HasKey ("usebgm"))
				PlayerPrefs.SetInt ("usebgm", 1);
			bgm = PlayerPrefs.GetInt ("usebgm") == 1 ? true : false;
			if (bgm)
				m_audio.volume = normalVol;
			else
				m_audio.volume = 0;
		}
		catch{}
	}
	
	public void ChangeBgm(AudioClip clip){
		if (!bgm || !sound)
			return;
		
		StartCoroutine (ChangeSeq (clip));
	}

	/// <summary>
	/// From a volume of 1 the fade takes about ten 0.1 steps, 0.05 s apart, so roughly half a
	/// second.
	/// </summary>
	IEnumerator ChangeSeq(AudioClip _clip){
		while (m_audio.volume > 0f) {
			m_audio.volume -= 0.1f;
			yield return new WaitForSeconds (0.05f);
		}
		m_audio.Stop ();
		m_audio.clip = _clip;
		m_audio.volume = normalVol;
		m_audio.Play ();
	}

}
