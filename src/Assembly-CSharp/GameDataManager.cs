using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using PixelCrushers.DialogueSystem;

public class GameDataManager : MonoBehaviour {

	// ========== Singleton ==========
	[Header("SaveData")]					// savedata fragment
	public static GameDataManager instance;
	public int gold;
	public int ruby;
	public int stageProgress;
	public int tutorialProgress;
	public float timeCounter;

	[Header("Statistics")]
	public int stat_demonSlain;
	public int stat_bossSlain;
	public int stat_goldEarned;
	public int stat_goldSpent;
	public int stat_rubyEarned;
	public int stat_rubySpent;
	public int stat_stageClear;
	public int stat_stageFail;
	public int stat_craft;
	public int stat_dismantle;
	public int stat_upSuccess;
	public int stat_upFail;
	public int stat_appraise;

	[Header("Assigned Prefabs")]
	// character and item data
	public PlayerAttributes mainData;
	public PlayerAttributes tempData;		// unused
	public EXPDataTable expTable;
	public PlayerConsumable consume;
	public List<string>	usedCodes = new List<string> ();		// used secret code
	[SerializeField] private List<Stage> stageInfo = new List<Stage>();		// stage data

	public bool isInCombat;				// current status of the game
	AttributeModifiers mod;

	PlayerAttributes tmpMain;			// temporary variables
	PlayerAttributes tmpTemp;
	EXPDataTable tmpExp;
	PlayerConsumable tmpConsum;

	// conversation script player and ui
	public ECConversationManager conversation;
	public GameObject dialogueUI;
	ECConversationManager tmpConv;
	GameObject ui, tmpUI;

	void Awake () {
		// singleton class
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (this);
		}
		else
			Destroy (gameObject);

		if (PlayerPrefs.HasKey ("gamedata")) {
			tmpUI = dialogueUI;
			tmpConv = conversation;

			tmpMain = mainData;
			tmpTemp = tempData;
			tmpExp = expTable;
			tmpConsum = consume;

			// The saved JSON also carries the object reference fields, so they are cached before
			// and restored after the overwrite to keep the objects assigned on this component.
			JsonUtility.FromJsonOverwrite (PlayerPrefs.GetString ("gamedata"), this);

			mainData = tmpMain;
			tempData = tmpTemp;
			expTable = tmpExp;
			consume = tmpConsum;

			dialogueUI = tmpUI;
			conversation = tmpConv;
		}
		mod = GetComponent<AttributeModifiers> ();
		LoadConsumableData ();
	}

	void Start(){
		// Guarantees at least one entry so stage 1 can always be read as stageInfo[0].
		if (stageInfo.Count == 0)
			stageInfo.Add (new Stage ());
	}

	void Update(){
		timeCounter += Time.deltaTime;

		// Debounced full save: it runs once a second passes with no new DataUpdated call. Each
		// call resets the timer, so calls at 0s and 0.5s save once at about 1.5s.
		if (changed) {
			changedCounter += Time.deltaTime;
			if (changedCounter >= 1) {
				SaveData ();
				changed = false;
			}
		}

		// Same debounce for Save, which writes only this component's JSON and not mainData or
		// consume.
		if (changedLocal) {
			changedLocalCounter += Time.deltaTime;
			if (changedLocalCounter >= 1) {
				Save ();
				changedLocal = false;
			}
		}
	}

	public void SetCombat(bool state){
		isInCombat = state;
	}

	public void ToStageSelection(){
		SceneManager.LoadScene ("stageselect");
	}

	// functions to load character gamedata
	public PlayerAttributes LoadAlasterData(){
		mainData.character = Character.Alaster;
		mainData.GetData ();
		return mainData;
	}

	public PlayerAttributes LoadEdnaData(){
		mainData.character = Character.Edna;
		mainData.GetData ();
		return mainData;
	}

	public PlayerAttributes LoadLouisaData(){
		mainData.character = Character.Louisa;
		mainData.GetData ();
		return mainData;
	}

	// function to load soul gamedata shared by all character
	public PlayerAttributes LoadSoulData(){
		mainData.character = Character.Soul;
		mainData.GetData ();
		return mainData;
	}

	public AttributeModifiers GetModifier(){
		return mod;
	}

	// function to load consumable gamedata shared by all character
	public PlayerConsumable LoadConsumableData(){
		consume.GetData ();
		return consume;
	}

	// function to add gold and ruby into gamedata, plus update the statistic
	public void AddGold(int amount){
		gold += amount;
		GoldEarned (amount);
	}

	public void AddRuby(int amount){
		ruby += amount;
		RubyEarned (amount);
	}

	// function to reduce gold and ruby into gamedata, plus update the statistic
	public void UseGold(int amount){
		gold -= amount;
		GoldSpent (amount);
	}

	public void UseRuby(int amount){
		ruby -= amount;
		RubySpent (amount);
	}

	// function to set current stage progress
	public void SetStageProgress(int index){
		// Progress only moves forward, but an entry is appended on every call.
		if (index >= stageProgress) {
			stageProgress = index;
		}
		// create new data, required for events on normal part
		stageInfo.Add (new Stage());
		SaveData ();
	}

	// function to fill stage data on completion
	public void StageClear(int index, Difficulty dif, float clearTime, bool isTutorial, bool isBossRush){
		// skip on non-normal stage
		if (index == 0 || isTutorial)
			return;

		// entering new stage data if condition is reached
		if(stageInfo.Count == 0)
			stageInfo.Add (new Stage ());

		// set normal stage progress
		if (!isBossRush && index >= stageProgress) {
			// Boss rush never advances progress. Clearing stage 3 unlocks stage 4.
			stageProgress = index + 1;
		}

		// entering new stage data if condition is reached
		if (stageInfo.Count == index)
			stageInfo.Add (new Stage ());

		// modify its clear time
		Stage tmp = stageInfo [index - 1];
		switch (dif) {
		case Difficulty.normal:
			// Zero means never cleared. Seeding 9999 lets the first clear be recorded, e.g. 85.2
			// replaces 9999, and a later 90 is ignored.
			if (tmp.clearTime_normal == 0)
				tmp.clearTime_normal = 9999;
			if (clearTime < tmp.clearTime_normal)
				tmp.clearTime_normal = clearTime;
			break;
		case Difficulty.hard:
			if (tmp.clearTime_hard == 0)
				tmp.clearTime_hard = 9999;
			if (clearTime < tmp.clearTime_hard)
				tmp.clearTime_hard = clearTime;
			break;
		case Difficulty.hell:
			if (tmp.clearTime_hell == 0)
				tmp.clearTime_hell = 9999;
			if (clearTime < tmp.clearTime_hell)
				tmp.clearTime_hell = clearTime;
			break;
		case Difficulty.abyss:
			if (tmp.clearTime_abyss == 0)
				tmp.clearTime_abyss = 9999;
			if (clearTime < tmp.clearTime_abyss)
				tmp.clearTime_abyss = clearTime;
			break;
		}
		// Stage is a struct, so the edited copy must be written back or the change is lost.
		stageInfo [index - 1] = tmp;

		// save gamedata
		SaveData();
	}

	// function to get stage progress and bestTime
	public int GetStageProgress(){
		return stageProgress;
	}

	public int GetGold(){
		return gold;
	}

	public int GetRuby(){
		return ruby;
	}

	// function to check if the gamedata requires to be saved whenever possible
	bool changed;
	float changedCounter;
	/// <summary>
	/// While in combat, no full save is queued.
	/// </summary>
	public void DataUpdated(){			// basically a save function when no in stage
		if (isInCombat)
			return;
		changed = true;
		changedCounter = 0;
	}

	// save all gamedata
	public void SaveData(){
		// Includes the statistics and the private stageInfo list, which is serialized through
		// SerializeField.
		string jsondata = JsonUtility.ToJson(this);
		PlayerPrefs.SetString ("gamedata", jsondata);
		mainData.SaveAll ();
		consume.Save ();
	}

	bool changedLocal;
	float changedLocalCounter;
	public void DataUpdatedLocal(){		// basically a save function when in stage
		changedLocal = true;
		changedLocalCounter = 0;
	}

	// save to internal gamedata, usually used for saticstics
	public void Save(){
		string jsondata = JsonUtility.ToJson(this);
		PlayerPrefs.SetString ("gamedata", jsondata);
	}

	// play dialogue in sequence from DialogueSequence
	public void PlayConversation(string title, float delay){
		// Any exception here is ignored so the conversation still starts.
		try{
			GameManager.instance.StartInteraction ();
		}catch{}
		StartCoroutine (converSeq (title, delay));
	}

	IEnumerator converSeq(string title, float delay){
		yield return new WaitForEndOfFrame ();
		// A destroyed UI compares equal to null in Unity, so a UI lost with its scene is rebuilt.
		if (ui == null) {
			InitDialogue ();
		}
		conversation.PlayConversation (title, delay);
	}

	public bool IsConversationRunning(){
		return DialogueManager.IsConversationActive;
	}

	public void EndConversation(){
		conversation.EndConversation ();
	}

	// initialize dialogue cache for loaded scene
	void InitDialogue(){
		ui = NGUITools.AddChild (ECUIRoot.instance.gameObject, dialogueUI);
		PixelCrushers.DialogueSystem.DialogueManager.DialogueUI = ui.GetComponent<ECDialogueUI> ();
	}

	public void SetTutorialHighlight(int i){
		// This needs ui to have been created by an earlier PlayConversation.
		ui.GetComponent<ECDialogueUI> ().SetHighlight (i);
	}

	public void SetTutorialProgress(int i){
		tutorialProgress = i;
		SaveData ();
	}

	// function to check if intro story will play and play intro/clear story once on first time play
	public bool IntroStoryAvailable(int id){
		// This returns true only once per stage, and the flag is saved immediately.
		if (!stageInfo [id - 1].introSeen) {
			Stage stage = stageInfo [id - 1];
			stage.introSeen = true;
			stageInfo [id - 1] = stage;
			SaveData ();
			return true;
		}
		return false;
	}

	public bool ClearStoryAvailable(int id){
		if (!stageInfo [id - 1].clearSeen) {
			Stage stage = stageInfo [id - 1];
			stage.clearSeen = true;
			stageInfo [id - 1] = stage;
			SaveData ();
			return true;
		}
		return false;
	}

	// function to get stage best clear time
	public float GetNormalBestTime(int id){
		// This returns 0 when that difficulty was never cleared.
		return stageInfo [id - 1].clearTime_normal;
	}
	public float GetHardBestTime(int id){
		return stageInfo [id - 1].clearTime_hard;
	}
	public float GetHellBestTime(int id){
		return stageInfo [id - 1].clearTime_hell;
	}
	public float GetAbyssBestTime(int id){
		return stageInfo [id - 1].clearTime_abyss;
	}

	// function to wipe out stage progress
	public void InitializeStage(){
		// This resets only when there is no progress and leaves stage 1 unlocked.
		if (stageProgress == 0) {
			PlayerPrefs.DeleteKey ("stageEpilog");
			PlayerPrefs.DeleteKey ("stageId");
			stageProgress = 1;
			stageInfo.Clear ();
			stageInfo.Add (new Stage());
		}
	}

	// statistic counter function
	public void DemonSlain(int amt){
		// Statistics use the local save only, so character and consumable data are not written.
		stat_demonSlain += amt;
		DataUpdatedLocal ();
	}

	public void BossSlain(int amt){
		stat_bossSlain += amt;
		DataUpdatedLocal ();
	}

	public void GoldEarned(int amt){
		stat_goldEarned += amt;
		DataUpdatedLocal ();
	}

	public void GoldSpent(int amt){
		stat_goldSpent += amt;
		DataUpdatedLocal ();
	}

	public void RubyEarned(int amt){
		stat_rubyEarned += amt;
		DataUpdatedLocal ();
	}

	public void RubySpent(int amt){
		stat_rubySpent += amt;
		DataUpdatedLocal ();
	}

	public void StageClear(){
		stat_stageClear += 1;
		DataUpdatedLocal ();
	}

	public void StageFail(){
		stat_stageFail += 1;
		DataUpdatedLocal ();
	}

	public void Craft(){
		stat_craft += 1;
		DataUpdatedLocal ();
	}

	public void Dismantle(){
		stat_dismantle += 1;
		DataUpdatedLocal ();
	}

	public void Appraise(){
		stat_appraise += 1;
		DataUpdatedLocal ();
	}

	public void UpSuccess(){
		stat_upSuccess += 1;
		DataUpdatedLocal ();
	}

	public void UpFail(){
		stat_upFail += 1;
		DataUpdatedLocal ();
	}

	[System.Serializable]
	public struct Stage{			// stage data
		public bool	introSeen;
		public bool clearSeen;
		public float clearTime_normal;
		public float clearTime_hard;
		public float clearTime_hell;
		public float clearTime_abyss;
	}
}
