/*
 * Charge-based skill button holding up to three stacked uses in level. Init must run after Start,
 * since it uses the cached collider and sprites; it starts full at level 3. Use empties the
 * charges and restarts the timer. Update refills while below 3, adding a charge each time
 * remainingTime reaches zero, resetting the timer from tempCd and showing maxFx when full.
 */
using UnityEngine;

public class SkillButtonEdna : MonoBehaviour
{
	public int level;
	public GameObject readyFx;
	public GameObject maxFx;

	Collider button;
	UISprite sprite;
	UISprite icon;
	UILabel label;

	float cooldown;
	/// <summary>
	/// Keeps the configured cooldown so the shortened 0.5 s timer set by ResetCdUse lasts only
	/// until the next charge is gained.
	/// </summary>
	float tempCd;
	public float remainingTime;

	void Start()
	{
		button = GetComponent<Collider>();
		icon = transform.FindChild("cooldown").GetComponent<UISprite>();
		sprite = transform.FindChild("charge").GetComponent<UISprite>();
		label = sprite.transform.FindChild("level").GetComponent<UILabel>();

		sprite.fillAmount = 0;
		label.text = level.ToString();
	}
	
	void Update()
	{
		if(level == 3) return;
		
		remainingTime -= Time.deltaTime;
		if(level == 0){
		// The dark cooldown icon drains only while no charge is held.
		icon.fillAmount = remainingTime / cooldown;}
		// Charge bar fills toward the next level, e.g. 1.5 s spent of 6 s gives 0.25.
		sprite.fillAmount = 1-(remainingTime / cooldown);

		if(remainingTime <= 0){
			level++;
			
			label.text = level.ToString();
			cooldown = remainingTime = tempCd;
			button.enabled = true;
			icon.color = Color.clear;

			if(readyFx)
				readyFx.SetActive(true);

			if( level == 3 && maxFx){
				maxFx.SetActive(true);
			}
		}
	}

	public void Use()	//If skill is used
	{
		level = 0;
		remainingTime = cooldown;
		label.text = level.ToString();
		button.enabled = false;
		icon.color = new Color(0,0,0,0.7f);

		if(maxFx)
			maxFx.SetActive(false);
	}
	public void ResetCdUse()	//If skill is used
	{
		level = 0;
		cooldown = remainingTime = 0.5f;
		label.text = level.ToString();
		button.enabled = false;
		icon.color = new Color(0,0,0,0.7f);

		if(maxFx)
			maxFx.SetActive(false);
	}
	public void Init(float time)
	{
		level = 3;
		label.text = level.ToString();
		button.enabled = true;

		remainingTime = 0;
		cooldown = time;
		tempCd = time;
		
		sprite.fillAmount = 0;
	}
	public void Refresh()
	{
		if(level > 0) return;

		// Only at level 0: a tiny remaining time makes the next Update grant a charge almost at
		// once.
		remainingTime = 0.01f;
	}

	public bool IsReady()
	{
		return level > 0 ? true : false;
	}
}
