using UnityEngine;

// HP or MP bar of the combat GUI (GameManager.playerHpBar, playerMpBar): a UISlider with a child label "value" reading "cur/max".
public class PlayerCombatStatusBar : MonoBehaviour {

	UISlider bar;
	UILabel valueLbl;
	int maxVal;

	public void SetMaxVal(int val){
		maxVal = val;
	}

	public void UpdateVal(int val){
		if(!bar){
			bar = GetComponent<UISlider>();
			valueLbl = transform.Find("value").GetComponent<UILabel>();
		}
		bar.value = maxVal > 0 ? (float)val / maxVal : 0f;
		valueLbl.text = val + "/" + maxVal;
	}
}
