/*
 * A persistent singleton that shows a rewarded video and calls the matching reward on MainMenu,
 * GameManager or PrizeBox once the player has watched it. A duplicate copy destroys itself in
 * Awake. When no ad is ready, a request does nothing.
 */
using UnityEngine;
using System;
using Ads;

public class AdManager : MonoBehaviour {

	public static AdManager instance;

	void Awake(){
		if(instance == null){
			instance = this;
			DontDestroyOnLoad(gameObject);
		}else
			Destroy(gameObject);
	}

	public bool IsReady(){
		return RewardedVideo.IsReady();
	}

	public void ExpBooster(){
		ShowRewardedAd(() => MainMenu.instance.ActivateExpBooster());
	}

	public void LootBooster(){
		ShowRewardedAd(() => MainMenu.instance.ActivateLootBooster());
	}

	public void BonusGold(){
		ShowRewardedAd(() => GameManager.instance.ApplyBonusGold());
	}

	public void AdvanceOneHour(){
		ShowRewardedAd(() => PrizeBox.instance.AdvanceOneHour());
	}

	// the reward is given only when the ad was watched to the end
	void ShowRewardedAd(Action reward){
		if(!IsReady())
			return;
		RewardedVideo.Show(watched => {
			if(watched)
				reward();
		});
	}
}
