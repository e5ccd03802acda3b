/*
 * A persistent singleton that tracks the EXP and loot boosters. A timed booster saves its end
 * moment in PlayerPrefs as DateTime ticks, so CheckBuff can restore it after a restart. A bought
 * booster sets a flag that keeps CheckBuff from clearing it. While MainMenu exists, the countdown
 * coroutine rechecks the boosters each real-time second and draws the time left.
 */
using UnityEngine;
using System;
using System.Collections;

public class TimedBuff : MonoBehaviour {

	public static TimedBuff instance;

	public float duration = 3600f;		// seconds a booster lasts

	[HideInInspector]
	public bool expActive;
	[HideInInspector]
	public bool lootActive;

	bool expBought;		// bought boosters never end
	bool lootBought;
	Coroutine countDown;

	void Awake(){
		if(instance == null){
			instance = this;
			DontDestroyOnLoad(gameObject);
			CheckBuff();
		}else
			Destroy(gameObject);
	}

	public void ActivateEXP(){
		PlayerPrefs.SetString("exp_buff_end", DateTime.Now.AddSeconds(duration).Ticks.ToString());
		expActive = true;
	}

	public void ActivateLoot(){
		PlayerPrefs.SetString("loot_buff_end", DateTime.Now.AddSeconds(duration).Ticks.ToString());
		lootActive = true;
	}

	public void ExpBought(){
		expBought = true;
		expActive = true;
	}

	public void LootBought(){
		lootBought = true;
		lootActive = true;
	}

	// ends the boosters whose time ran out; a saved one is active again after a restart
	public void CheckBuff(){
		if(!expBought)
			expActive = Remaining("exp_buff_end") > TimeSpan.Zero;
		if(!lootBought)
			lootActive = Remaining("loot_buff_end") > TimeSpan.Zero;
	}

	public void StartCountDown(){
		// Stops any running countdown first, so only one coroutine runs at a time.
		StopCountDown();
		countDown = StartCoroutine(CountDown());
	}

	public void StopCountDown(){
		if(countDown != null)
			StopCoroutine(countDown);
		countDown = null;
	}

	IEnumerator CountDown(){
		while(MainMenu.instance){
			CheckBuff();
			if(!expBought)
				MainMenu.instance.DrawExpTime(TimeText(Remaining("exp_buff_end")));
			if(!lootBought)
				MainMenu.instance.DrawLootTime(TimeText(Remaining("loot_buff_end")));
			yield return new WaitForSecondsRealtime(1f);
		}
		countDown = null;
	}

	TimeSpan Remaining(string key){
		long end;
		// A missing or unreadable key counts as no time left.
		if(!long.TryParse(PlayerPrefs.GetString(key), out end))
			return TimeSpan.Zero;
		TimeSpan left = new DateTime(end) - DateTime.Now;
		return left > TimeSpan.Zero ? left : TimeSpan.Zero;
	}

	string TimeText(TimeSpan t){
		// Uses total hours, so 3725 seconds shows 01:02:05 and 26 hours shows 26:00:00.
		return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)t.TotalHours, t.Minutes, t.Seconds);
	}
}
