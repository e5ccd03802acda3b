/*
 * Shows a text bubble over a world target. ShowSpeech fills the label, types it out and scales it
 * in. After the given duration, Hide scales it out and destroys it.
 */
using UnityEngine;
using System.Collections;

public class SpeechText : MonoBehaviour {

	public Vector3 offset;

	Transform target;

	float duration;
	float time;

	UILabel label;

	TypewriterEffect writer;
	TweenScale scaler;

	void Update () {

		

		time += Time.deltaTime;

		if(time >= duration)
		{
			StartCoroutine(Hide());
		}
	}

	void LateUpdate()
	{
		if(target)
		{
			// Projects the offset world point onto the UI through both cameras, then zeroes z so
			// the label stays on the UI plane.
			NGUIMath.OverlayPosition(transform, target.position + offset, Camera.main, UICamera.mainCamera);
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
		}
	}

	



	public void ShowSpeech(Transform targ, string txt, float dur)
	{
		
		scaler = GetComponent<TweenScale>();
		label = GetComponent<UILabel>();
		writer = GetComponent<TypewriterEffect>();

		target = targ;
		label.text = txt;
		duration = dur;
		
		writer.ResetToBeginning();
		scaler.PlayForward();


	}

	IEnumerator Hide(){

		scaler.PlayReverse();

		yield return new WaitForSeconds(0.4f);

		Destroy(gameObject);
	}
	
}
