/*
 * A persistent singleton that counts play time in seconds, starting from the value saved under
 * "playtime". Update adds the real frame time, but only five-sixths of it while isPlaying is set.
 * Each time the count passes the next whole second, it refreshes the TimeSpan that OnGUI draws
 * when updateLbl is true. Reset clears both the in-memory count and the saved value.
 */
using UnityEngine;
using System;

public class PlayTimeCounter : MonoBehaviour {

	public static PlayTimeCounter instance;

	void Awake(){
		if(instance == null){
			instance = this;
			DontDestroyOnLoad(this);

			if (!PlayerPrefs.HasKey("playtime")) 
			{
				PlayerPrefs.SetFloat("playtime", 0f);
			}
			time += PlayerPrefs.GetFloat("playtime");			
		}else
			Destroy(gameObject);		
	}

	float time = 0f;
	public bool isPlaying = false;
	public bool updateLbl = true;
	TimeSpan localPlayTime;
	float nextThreshold = 1f;

	void OnGUI ()
	{
		if(updateLbl)
		GUI.Label (new Rect (10, 10, 300, 20), "Playtime: " + string.Format ("{0:hh\\:mm\\:ss}", localPlayTime));
	}

	// Update is called once per frame
	void Update () {
		if(!isPlaying)
			time += Time.deltaTime;
		else{
			// At 60 fps a frame of 1/60 s adds 5/360 = 1/72 s, so six real seconds of play count
			// as five.
			float playTime = 5 * Time.deltaTime;
			playTime /= 6;

			time += playTime;
		}

		if(time >= nextThreshold){
			// The threshold rises by one per frame, so after a large saved time is loaded the
			// label refreshes every frame until it catches up.
			nextThreshold += 1;
			localPlayTime = TimeSpan.FromSeconds(Mathf.FloorToInt(GetCurrentPlayTime()));
		}
	}

	void OnApplicationPause(bool pauseStatus){
	}

	public float GetCurrentPlayTime(){
		return time;
	}

	public void Reset(){
		time = 0f;
		PlayerPrefs.SetFloat("playtime", 0f);
	}
}
