/*
 * Darkens a radial cooldown overlay on a skill button and drains it over time. SetCooldown fills
 * the overlay and clears ready, Update counts remainingTime down each frame until zero, then
 * re-enables the collider, hides the overlay and shows readyFx. Refresh ends the wait at once.
 */
using UnityEngine;

public class SkillButton : MonoBehaviour
{
	Collider button;
	UISprite sprite;
	public GameObject readyFx;

	float cooldown;
	public float remainingTime;
	bool ready = true;

	void Start()
	{
		button = GetComponent<Collider>();
		sprite = transform.FindChild("cooldown").GetComponent<UISprite>();
	}
	
	void Update()
	{
		if(ready) return;

		remainingTime -= Time.deltaTime;
		// Fill is the remaining share of the cooldown, e.g. 3 s left of 4 s gives 0.75.
		sprite.fillAmount = remainingTime / cooldown;

		if(remainingTime <= 0){
			button.enabled = true;
			sprite.color = Color.clear;

			if(readyFx)
				readyFx.SetActive(true);

			ready = true;
		}
	}

	public void SetCooldown(float time)
	{
		cooldown = remainingTime = time;
		sprite.color = new Color(0,0,0,0.7f);
		sprite.fillAmount = 1;
		ready = false;
	}
	public void Refresh()
	{
		remainingTime = 0;
		button.enabled = true;
		sprite.color = Color.clear;
		
		if(readyFx)
			readyFx.SetActive(true);
		
		ready = true;
	}

	public bool IsReady()
	{
		return ready;
	}
}
