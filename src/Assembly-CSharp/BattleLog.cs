using UnityEngine;

public class BattleLog : MonoBehaviour {

	public static BattleLog instance;
	public TweenAlpha[] logs;			// log entries in battle
	UILabel[] texts;					// assigned UI texts to each log
	int logCount;						// count of active logs
	bool useLog;						// prefs setting to use combat log or not

	private void Awake(){
		instance = this;
		useLog = false;
		// get UI text in each log
		texts = new UILabel[logs.Length];
		for (int a = 0; a < logs.Length; a++) {
			texts [a] = logs [a].transform.GetChild (0).GetComponent<UILabel> ();
		}
	}

	// modify text on logs so that it will show new line at top
	public void CreateLog(string text){
		if (!useLog)		// if not used, exit the function
			return;

		if (logCount == logs.Length) {
			for (int a = 0; a < logCount - 1; a++) {
				texts [a].text = texts [a + 1].text;
			}
			texts [logCount - 1].text = text;
		} else {
			texts [logCount].text = text;
			logs [logCount].PlayForward ();
			logCount++;
		}
	}

}
