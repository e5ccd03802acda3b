/*
 * A colour-matching mini-game. StartGame resets the score and the progress bar, then deals a
 * round. RandomizeColor picks a target colour id from 1 to 6, shows its name on the hint label,
 * puts it on one random box, and gives every other box a different id. Touch, called by a box when
 * it is clicked, adds or removes 20 points, updates the bar, and deals a new round until the score
 * reaches 100.
 */
using UnityEngine;

public class CloudSaveConfirm : MonoBehaviour {

	public ConfirmBoxes[] boxes;
	public UILabel hint;
	public UISlider progress;
	int score;
	int targetId, targetBox, random;
	bool playing;

	public void StartGame(){
		playing = true;
		score = 0;
		progress.value = 0;
		RandomizeColor();
	}

	void RandomizeColor(){
		if(!playing) return;
		targetId = UnityEngine.Random.Range(1,7);
		// Range(0,6) returns 0 to 5, so boxes must hold at least six entries.
		targetBox = UnityEngine.Random.Range(0,6);

		boxes[targetBox].SetId(targetId);

		switch(targetId){
			case 1: hint.text = "WHITE"; break;
			case 2: hint.text = "BLUE"; break;
			case 3: hint.text = "RED"; break;
			case 4: hint.text = "YELLOW"; break;
			case 5: hint.text = "GREEN"; break;
			case 6: hint.text = "BLACK"; break;
		}

		// Comparing against the target box rather than the id means several other boxes can share
		// a colour, but none can match the target.
		foreach(ConfirmBoxes b in boxes){
			if(b!=boxes[targetBox]){
				do{
					random = UnityEngine.Random.Range(1,7);
				}while(random == targetId);
				b.SetId(random);
			}
		}
	}

	public void Touch(int id){
		if(id == targetId){
			Debug.Log("nice!");
			score+=20;
			// Five correct touches in a row give 20*5 = 100, so the bar reads 1.0 and Win stops
			// further rounds.
			progress.value = score/100f;
			if(score>=100) Win();
			else RandomizeColor();
		}
		else{
			Debug.Log("baka!");
			score-=20;
			if(score<0) score = 0;
			progress.value = score/100f;
			RandomizeColor();
		}
	}

	void Win(){
		playing = false;
	}
}
