/*
 * A shop button bound to one IAP product. For premium, Start reads the PlayerPrefs flag and shows
 * Activated with the button disabled, or Activate with it enabled. Other products show the
 * localized price from IAPManager. A click on a non-premium product is refused when it would push
 * rubies past 5000; for example, 4990 owned plus a hasValue of 32 gives 5022, which opens the
 * can't-buy-more dialog.
 */
using UnityEngine;

public class IAPButton : MonoBehaviour {
	public IAP_Products id;
	public float hasValue;

	UILabel price;
	// Use this for initialization
	void Start () {
		if(id == IAP_Products.premium){
			price = transform.GetChild(0).GetComponent<UILabel>();
			// The premium flag is written as 1 by IAPManager when premium or starter is purchased.
			bool activated = PlayerPrefs.GetInt("premium") == 1 ? true : false;
			if(activated){
				price.text = "Activated";
				GetComponent<UIButton>().isEnabled = false;
			}else{
				price.text = "Activate";
				GetComponent<UIButton>().isEnabled = true;
			}
			return;
		}
		price = transform.Find("price").GetComponent<UILabel>();
		// GetPrice reads the store controller directly, so purchasing must already be initialized
		// when this Start runs.
		price.text = IAPManager.GetPrice(id);
	}

	void OnClick(){
		if(id != IAP_Products.premium){
			int rubyOwned = GameDataManager.instance.GetRuby();
			if(rubyOwned + hasValue > 5000){
				MainMenu.instance.OpenCantBuyMore();
				return;
			}
		}
		
		IAPManager.instance.Buy(id);
	}
}
