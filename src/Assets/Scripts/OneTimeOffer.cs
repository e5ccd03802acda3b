/*
 * A time-limited starter offer panel. At Start it is offered only while
 * GameDataManager.timeCounter is 5000 or less and neither the offerEnd nor the premium flag is
 * set; otherwise the panel and its button are deactivated. A coroutine then recomputes the
 * remaining time once a second and shows it as hh:mm:ss on both labels. When the time runs out it
 * stores offerEnd, so the offer never comes back. Buy goes through IAPManager, and a completed
 * starter purchase calls Bought.
 */
using UnityEngine;
using System.Collections;

public class OneTimeOffer : MonoBehaviour {
	public static OneTimeOffer instance;

	public UILabel offerTime;
	public UILabel buttonOfferTime;
	public UIButton buyBtn;
	public GameObject offerButton;
	bool offerAvailable;

	void Awake(){
		instance = this;
	}

	GameDataManager gdm;
	// Use this for initialization
	void Start () {
		gdm = GameDataManager.instance;
		// At exactly 5000 the offer still counts as available, but the first timer pass finds zero
		// seconds left and ends it.
		offerAvailable = gdm.timeCounter > 5000 ? false : true;
		if(PlayerPrefs.GetInt("offerEnd") == 1) offerAvailable = false;
		if(PlayerPrefs.GetInt("premium") == 1) offerAvailable = false;
		if(!offerAvailable){
			offerButton.SetActive(false);
			gameObject.SetActive(false);
			return;
		}
		StartCoroutine(UpdateTimer());
	}

	public void OpenOffer(){
		// Changing alpha hides or shows the panel without deactivating it, so the countdown
		// coroutine keeps running.
		GetComponent<UIPanel>().alpha = 1;
	}

	public void CloseOffer(){
		GetComponent<UIPanel>().alpha = 0;
	}

	IEnumerator UpdateTimer(){
		while(true){
			// A premium purchase made while the offer is open stops the loop and hides the offer
			// on the next tick.
			if(PlayerPrefs.GetInt("premium") == 1){
				offerButton.SetActive(false);
				gameObject.SetActive(false);
				yield break;
			}

			float playTime = gdm.timeCounter;
			// For example, a timeCounter of 1400 leaves 3600 seconds, shown as 01:00:00. The
			// longest possible display is 01:23:20, for 5000 seconds.
			float remaining = 5000 - playTime;

			System.TimeSpan timer = System.TimeSpan.FromSeconds(remaining);

			if(timer.TotalSeconds > 0){
				string time = string.Format( "{0:D2}:{1:D2}:{2:D2}", timer.Hours, timer.Minutes, timer.Seconds);
				offerTime.text = "this offer will end in " + time;
				offerButton.SetActive(true);
				buttonOfferTime.text = time;
			}else{
				PlayerPrefs.SetInt("offerEnd", 1);
				offerButton.SetActive(false);
				gameObject.SetActive(false);
			}

			yield return new WaitForSeconds(1);
		}		
	}

	public void Buy(){
		IAPManager.instance.Buy(IAP_Products.starter);
	}

	public void Bought(){
		MainMenu.instance.PremiumActivated();
		// The getOffer key makes the 20000 gold and 20 ruby bonus a one-time grant even if Bought
		// runs again.
		if(!PlayerPrefs.HasKey("getOffer")){
			GetItemNotification.instance.AddItem("gold","Gold",20000, ItemCategory.consume);
			GetItemNotification.instance.AddItem("ruby","Ruby",20, ItemCategory.consume);
			GetItemNotification.instance.Show(false);
			PlayerPrefs.SetInt("getOffer",1);
		}
		offerButton.SetActive(false);
		gameObject.SetActive(false);
	}
}
