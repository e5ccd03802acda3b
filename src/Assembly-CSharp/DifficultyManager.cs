using UnityEngine;

public class DifficultyManager : MonoBehaviour {

	public static DifficultyManager instance;
	public Difficulty difficulty;		// current difficulty

	void Awake () {
		// singleton class
		if (instance == null) {
			instance = this;
			// get the difficulty
			if (!PlayerPrefs.HasKey ("difficulty"))
				difficulty = Difficulty.normal;
			else
				difficulty = (Difficulty)PlayerPrefs.GetInt ("difficulty");
			DontDestroyOnLoad (this);
		}
		else
			Destroy (gameObject);
	}

	// set new difficulty mode
	public void Adjust(){
		int dif = (int)difficulty + 1;
		if (dif == 4)
			dif = 0;					// loop back to normal difficulty
		difficulty = (Difficulty)dif;
		PlayerPrefs.SetInt ("difficulty", dif);
	}

	// set new difficulty mode based on parameter
	public void ForceDifficulty(Difficulty dif){
		int mod = (int)dif;
		difficulty = dif;
		PlayerPrefs.SetInt ("difficulty", mod);
	}
}
