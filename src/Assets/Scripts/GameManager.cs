/*
 * Runs one combat scene from start to result screen. In Awake it reads the saved buff flags. Start
 * then calls StageStart, which copies enemy stat averages for the current difficulty or fortress
 * floor and spawns the selected character along with its control UI. While play runs, other
 * scripts report hits, kills, exp, gold, fury and room clears through the public methods. Stage
 * clear or failure sets the win or lose flags; those flags and resultDone stop the result sequence
 * from running twice. SetValues animates the tallies and saves the data, and the quit, retry and
 * next-stage sequences leave through the "load" scene, which is told the target in PlayerPrefs
 * "loadLevel".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;

public enum GAME_STATE { PLAYING, HOLD }
public enum SUPPORT_BUFF { none, bless, recovery, boost, berserk, fury }

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake and never cleared, so it points at whichever GameManager woke last.
	/// </summary>
	public static GameManager instance;

	[HideInInspector]
	public int averageLevel;
	[HideInInspector]
	public int averageDmg;
	[HideInInspector]
	public int averageHp;
	[HideInInspector]
	public int averageDef;
	[HideInInspector]
	public int averageExp;
	[HideInInspector]
	public int averageGold;
	[HideInInspector]
	public bool premium;
	[HideInInspector]
	public bool doubleLoot;
	[HideInInspector]
	public bool moreExp;
	
	[Header("Character Prefab")] //---------------------------Character Prefab
	public GameObject alaster;
	public GameObject edna;
	public GameObject louisa;
	public GameObject soul;
	public Texture2D face_alaster;
	public Texture2D face_edna;
	public Texture2D face_louisa;
	public Texture2D face_soul;
	GameObject activeCharacter;
	[HideInInspector]
	public PlayerStatus activeChr;

	[Header("Combat GUI")] //---------------------------Combat GUI
	public UILabel playerLevel;
	public Transform playerHpBar;
	public Transform playerExpBar;
	public Transform playerMpBar;
	public Transform furyBar;
	public UITexture portraitTex;
	public GameObject ednaControlUI;
	public GameObject alasterControlUI;
	public GameObject louisaControlUI;
	public GameObject soulControlUI;
	public GameObject soulBeads;
	public GameObject fixedDpad;
	public GameObject dynamicDpad;
	public GameObject bossHpBar;
	public UILabel waveText;
	public ConsumableGUIButton consumeA;
	public ConsumableGUIButton consumeB;
	
	[Header("Fury System")] //---------------------------Fury System
	public GameObject furyReady;
	public GameObject furyGlow;
	public GameObject furyAura;
	public GameObject furyAuraSoul;
	public TweenColor furyTweenColor;

	[Header("Misc")] //---------------------------Misc
	public Animator hitFx;
	public Animator screenFade;
	public Animator blink;
	public GameObject stageClear;
	public TweenScale clearBg;
	public Material hitMat;
	public Material readyMat;
	public GameObject chest;
	public AudioClip bossTheme;

	[Header("Stage Result")] //---------------------------Stage Result
	public AudioClip clearSfx;
	public TweenAlpha m_result;
	public GameObject pauseBtn;		//! disable this during story
	GameObject result_victory;
	GameObject result_defeat;
	UILabel m_kill;
	UILabel m_exp;
	UILabel m_gold;
	UILabel m_time;
	GameObject m_menu;
	GameObject m_retry;
	GameObject m_next;
	GameObject m_bonus;
	AudioSource countAudio;
	int pstage;
	int pkill;
	int pexp;
	int pgold;
	int ptime;

	[HideInInspector]
	public bool win;
	[HideInInspector]
	public bool lose;
	[HideInInspector]
	public string lang;
	public Transform pauseMenu;
	[HideInInspector] 
	public UILabel bossNameLabel;

	Transform abandonLabel;
	Transform confirmLabel;
	bool abandon;
	/// <summary>
	/// Stage progress as read in Start; compared against index to tell a first clear from a replay.
	/// </summary>
	int currentStageProgress;
	StageData stage;
	RoomManager room;
	EndlessFortress ef;
	GameObject fury;
	bool isFuryReady;
	int index;
	string selected;
	/// <summary>
	/// Value of Time.timeSinceLevelLoad at the last Update, so elapsed play time can be summed
	/// without counting held frames.
	/// </summary>
	float lastInterval;
	bool fixedPad;
	/// <summary>
	/// Scaled seconds spent in PLAYING since StageStart; copied into clearTime when the stage ends.
	/// </summary>
	float timeLoaded;
	float expEarned;
	int goldEarned;
	int killCount;
	/// <summary>
	/// Counts only BossKill calls; each Kill call increments killCount instead.
	/// </summary>
	int bossKill;
	/// <summary>
	/// Set once the result tallies are shown in full, whether by SetValues or by SkipResult; later
	/// skips and button setup are then ignored.
	/// </summary>
	bool resultDone;
	bool enableSkip;
	float clearTime;
	float EL_conversion;
	bool enemySpawned;
	public GameObject dieFx;

	[HideInInspector]
	public GAME_STATE state = GAME_STATE.HOLD;
	[HideInInspector]
	public SUPPORT_BUFF supportBuff = SUPPORT_BUFF.none;
	[HideInInspector]
	public float baseTimeScale = 1.2f;
	/// <summary>
	/// While false, only non-interruptible SetTimeScale calls can change Time.timeScale.
	/// </summary>
	bool m_interruptible = true;

	void Awake(){
		instance = this;
		screenFade.SetTrigger("fadein");
		abandonLabel = pauseMenu.Find("BtnExit/Label");
		confirmLabel = pauseMenu.Find("BtnExit/confirm");
		premium = PlayerPrefs.GetInt("premium") == 1;
		doubleLoot = PlayerPrefs.GetInt("double_loot") == 1;
		// TimedBuff.instance must already exist, because Awake reads it here.
		if (!doubleLoot)
			doubleLoot = TimedBuff.instance.lootActive;
		moreExp = PlayerPrefs.GetInt("more_exp") == 1;
		if (!moreExp)
			moreExp = TimedBuff.instance.expActive;
	}

	void Start () {
		InventoryManager.instance.SetCombat(true);
		GameDataManager.instance.conversation.GameScene(true);
		currentStageProgress = GameDataManager.instance.GetStageProgress();		
		StageStart();
	}

	void Update(){
		if(state == GAME_STATE.PLAYING){
			float dT = Time.deltaTime;
			float ts = Time.timeSinceLevelLoad;
			// Time.deltaTime is discarded: dT becomes the difference in timeSinceLevelLoad since
			// the last frame. Non-playing frames keep lastInterval current, so a 5 s hold adds
			// nothing when play resumes.
			dT = ts - lastInterval;
			lastInterval = ts;
			timeLoaded += dT;
		}
		else{
			lastInterval = Time.timeSinceLevelLoad;
		}
		// The click is ignored until SetValues sets enableSkip, so taps during combat never skip
		// results.
		if (Input.GetMouseButtonDown (0) && enableSkip) {
			SkipResult ();
		}
	}

	public void StageStart(){

		// The stats come from fixed per-difficulty StageData blocks, or from floor 0 of the
		// endless fortress.
		room = RoomManager.instance;
		if(!room.isEndlessFortress){
			stage = StageData.instance;
			StageData.BaseStats stats = new StageData.BaseStats();
			switch(DifficultyManager.instance.difficulty){
			case Difficulty.normal:
				stats = stage.normal;
				break;
			case Difficulty.hard:
				stats = stage.hard;
				break;
			case Difficulty.hell:
				stats = stage.hell;
				break;
			case Difficulty.abyss:
				stats = stage.abyss;
				break;
			}

			averageLevel = stats.level;
			averageDmg = stats.dmg;
			averageHp = stats.hp;
			averageDef = stats.def;
			averageExp = stats.exp;
			averageGold = stats.gold;
		}
		else{
			ef = room.fort;
			averageLevel = ef.floorStats[0].level;
			averageDmg = ef.floorStats[0].dmg;
			averageHp = ef.floorStats[0].hp;
			averageDef = ef.floorStats[0].def;
			averageExp = ef.floorStats[0].exp;
			averageGold = ef.floorStats[0].gold;
		}

		// An existing ActivePlayer means the character was already spawned, so only movement and
		// health are restored. Otherwise the full first-time setup below runs.
		if(ActivePlayer.instance){
			ActivePlayer.instance.GetComponent<PlayerStatus>().EnableMove();
			ActivePlayer.instance.GetComponent<PlayerHealth>().Refresh();
		}

		else{
			Time.timeScale = baseTimeScale;
			if (PlayTimeCounter.instance != null) {
				PlayTimeCounter.instance.isPlaying = true;
			}
			timeLoaded = 0;
			lastInterval = 0;
			selected = PlayerPrefs.GetString("selected");
			// Defaults to the fixed D-pad the first time, when the key is missing.
			if(!PlayerPrefs.HasKey("fixedpad")){
				PlayerPrefs.SetInt("fixedpad",1);
			}
			fixedPad = PlayerPrefs.GetInt("fixedpad") == 1? true : false;

			if(!room.isEndlessFortress){
				Spawn(stage.roomData[0].playerSpawn);
			}
			else{
				Spawn(ef.center);
			}

			bossNameLabel = bossHpBar.transform.FindChild("Label").GetComponent<UILabel>();

			// When a conversation is running, state stays HOLD until EndInteraction or a similar
			// call sets it to PLAYING.
			if (!GameDataManager.instance.IsConversationRunning())
				state = GAME_STATE.PLAYING;
		}//else{spawn}

		// The buff notifications are created on both paths, so each call to StageStart adds them
		// again.
		if(premium)
			BuffNotif.instance.CreateNotif(playerHpBar,  "buff_vip");
		if(doubleLoot)
			BuffNotif.instance.CreateNotif(playerExpBar, "buff_loot");
		if(moreExp)
			BuffNotif.instance.CreateNotif(playerMpBar, "buff_exp");
	}
	public void Spawn(Transform spawnPoint){
		// An empty or unknown "selected" value falls to the default case and spawns alaster; only
		// the soul case turns on soulBeads.
		switch(selected.ToLower()){
		case "edna":
			activeCharacter = GameObject.Instantiate(edna, spawnPoint.position, spawnPoint.rotation);
			alasterControlUI.SetActive(false);
			louisaControlUI.SetActive(false);
			soulControlUI.SetActive(false);
			ednaControlUI.SetActive(true);
			portraitTex.mainTexture = face_edna;
			break;
		case "louisa":
			activeCharacter = GameObject.Instantiate(louisa, spawnPoint.position, spawnPoint.rotation);
			louisaControlUI.SetActive(true);
			alasterControlUI.SetActive(false);
			ednaControlUI.SetActive(false);
			soulControlUI.SetActive(false);
			portraitTex.mainTexture = face_louisa;
			break;
		case "soul":
			activeCharacter = GameObject.Instantiate(soul, spawnPoint.position, spawnPoint.rotation);
			soulControlUI.SetActive(true);
			soulBeads.SetActive(true);
			alasterControlUI.SetActive(false);
			ednaControlUI.SetActive(false);
			louisaControlUI.SetActive(false);
			portraitTex.mainTexture = face_soul;
			break;
		default:
			activeCharacter = GameObject.Instantiate(alaster, spawnPoint.position, spawnPoint.rotation);
			ednaControlUI.SetActive(false);
			louisaControlUI.SetActive(false);
			alasterControlUI.SetActive(true);
			soulControlUI.SetActive(false);
			portraitTex.mainTexture = face_alaster;
			break;
		}
		activeChr = activeCharacter.GetComponent<PlayerStatus>();
		// If either button path is missing, the exception is swallowed and the matching field
		// keeps its inspector value. SaveCombatData checks both fields for null.
		try{
			consumeA = transform.Find("UI Root/GUI mid/Control GUI/BtnConsumeA").GetComponent<ConsumableGUIButton>();
			consumeB = consumeA.transform.parent.Find("BtnConsumeB").GetComponent<ConsumableGUIButton>();
		}catch{}
		// Only one D-pad is switched on; the other keeps whatever active state the scene gave it.
		if(fixedPad)
			fixedDpad.SetActive(true);
		else
			dynamicDpad.SetActive(true);
	}

	public void ReloadScene(){
		SceneManager.LoadScene(0);
	}

	public void Pause(){
		// Once the stage is decided, pausing is refused, so the result screen cannot be covered by
		// the pause menu.
		if(win || lose) return;
		pauseMenu.gameObject.SetActive(true);
		if(RoomManager.instance.isTutorial)
			pauseMenu.Find("BtnExit").gameObject.SetActive(false);
		Time.timeScale = 0;
		state = GAME_STATE.HOLD;
	}
	/// <summary>
	/// Also resets the two-step abandon prompt, so a later Abandon asks for confirmation again.
	/// </summary>
	public void Resume(){
		pauseMenu.gameObject.SetActive(false);
		Time.timeScale = baseTimeScale;
		state = GAME_STATE.PLAYING;
		abandon = false;
		abandonLabel.gameObject.SetActive(true);
		confirmLabel.gameObject.SetActive(false);
	}
	/// <summary>
	/// The first press only swaps the label to the confirm text; the second press records the
	/// failure, freezes clearTime and opens the result screen, unless the stage is already won.
	/// </summary>
	public void Abandon(){
		if(!abandon){
			abandon = true;
			abandonLabel.gameObject.SetActive(false);
			confirmLabel.gameObject.SetActive(true);
		}
		else{
			GameDataManager.instance.StageFail();
			pauseMenu.gameObject.SetActive(false);
			Time.timeScale = baseTimeScale;
			clearTime = timeLoaded;
			lose = true;
			if(!win)
				StartCoroutine("SetValues");
		}
	}
	public void GoToMapSelect(){
		StartCoroutine(QuitSeq());
	}

	/// <summary>
	/// Only sets the ready flag and the UI. TriggerActivation checks that flag, and the player
	/// component then drives ActivateFury.
	/// </summary>
	public void FuryReady(){
		isFuryReady = true;
		furyGlow.SetActive(true);
		furyReady.SetActive(true);
		furyTweenColor.enabled = true;
	}
	public void TriggerActivation(){
		if(isFuryReady)
			ActivePlayer.instance.GetComponent<PlayerStatus>().TriggerActivation();
	}
	public void ActivateFury(){
		furyReady.SetActive(false);
		ActivePlayer.instance.GetComponent<PlayerStatus>().ActivateFury();
		GameObject fire;
		if(ActivePlayer.instance.GetComponent<PlayerStatus>().character == Character.Soul)
			fire = furyAuraSoul;
		else
			fire = furyAura;
		// The aura is spawned at the origin and attached through FollowObject with a small upward
		// offset, so it tracks the player instead of staying put.
		fury = GameObject.Instantiate(fire, Vector3.zero, fire.transform.rotation);
		fury.GetComponent<FollowObject>().SetTarget(ActivePlayer.instance.transform, Vector3.up * 0.01f);
	}
	public void DeactivateFury(){
		furyGlow.SetActive(false);
		furyTweenColor.enabled = false;
		furyTweenColor.GetComponent<UISprite>().color = Color.red;
		// Detaches the aura by giving it a null target instead of destroying it. DeactivateFury
		// assumes ActivateFury ran first, because fury would otherwise be null.
		fury.GetComponent<FollowObject>().SetTarget(null, Vector3.up * 0.01f);
	}
	public void UnreadyFury(){
		isFuryReady = false;
	}
	public void BerserkStart(){
	}
	public void BerserkEnd(){
	}

	public void GetHit(){
		CamShaker.instance.Shake(0.3f, 0.2f);
		hitFx.SetTrigger("hit");
	}

	public void RoomClear(){
		waveText.text = string.Empty;	//	room notif
		// The double negation uses Unity's object truth test, so a destroyed blink animator is
		// skipped as well as an unassigned one.
		if(!!blink){
			blink.gameObject.SetActive(true);
			blink.SetTrigger("blink");
		}
		GetComponent<AudioSource>().PlayOneShot(clearSfx);
		RoomManager.instance.RoomCleared();
		// After a loss the clear banner is skipped, but the sound and RoomCleared still run.
		if(!lose)
			StartCoroutine(RoomClearSeq());
	}
	public void StageClear(){
		if(!RoomManager.instance.isEndlessFortress){
			win = true;
			// Clear data is sent only if the player has not already lost. Clearing after a death
			// only drops any pending epilog.
			if(!lose){
				SendClearData();
				StartCoroutine(StageEndSeq());
			}
			else	//	if you lose, you cant see the clear epilog
				PlayerPrefs.DeleteKey("stageEpilog");
		}
		else{
			// In the endless fortress a stage clear moves on to the next floor; it never sets win.
			StartCoroutine(EF_NextRoomSeq());
		}
	}
	public void StageFailed(){
		lose = true;
		if(!win)	//	if player is dead, but the boss is also dead,
			//	don't call this again
			StartCoroutine(StageEndSeq());
	}
	public void KillAllEnemy(){
		// Each tagged object must have an EnemyHealth component.
		GameObject[] mobs = GameObject.FindGameObjectsWithTag("Enemy");
		foreach(GameObject enemy in mobs){
			enemy.GetComponent<EnemyHealth>().Die();
		}
	}

	void SendClearData(){
		clearTime = timeLoaded;
		index = stage.stageIndex;
		// The epilog key is set only on the stage that matches saved progress and has a clear
		// dialog; its value is the room's suffix plus the scene name.
		if(currentStageProgress == index && stage.hasClearDialog){
			PlayerPrefs.SetString("stageEpilog", 
			                      RoomManager.instance.clearDialogSuffix + Application.loadedLevelName);
		}
		else{
			PlayerPrefs.DeleteKey("stageEpilog");
		}
		GameDataManager.instance.StageClear(
			index, DifficultyManager.instance.difficulty, 
			clearTime, 
			RoomManager.instance.isTutorial,
			RoomManager.instance.isBossRush);
	}

	IEnumerator RoomClearSeq(){
		// The stageClear object needs at least two TweenPosition components: the first slides the
		// banner in, the second slides it out.
		TweenPosition[] tweens = stageClear.GetComponents<TweenPosition>();
		TweenPosition tw1 = tweens[0];
		TweenPosition tw2 = tweens[1];
		Vector3 clearOriginalPos = stageClear.transform.position;
		stageClear.SetActive(true);
		tw1.PlayForward();
		clearBg.PlayForward();
		yield return new WaitForSeconds(0.2f);
		blink.gameObject.SetActive(false);
		yield return new WaitForSeconds(2f);
		tw2.PlayForward();
		clearBg.PlayReverse();
		yield return new WaitForSeconds(0.5f);
		// The position and both tweens are put back so the banner can play again on the next room
		// clear.
		stageClear.transform.position = clearOriginalPos;
		tw2.ResetToBeginning();
		tw1.ResetToBeginning();
	}
	IEnumerator StageEndSeq(){
		// Kill and boss tallies are reported before either branch, so they count on a loss as
		// well.
		GameDataManager.instance.DemonSlain(killCount);
		GameDataManager.instance.BossSlain(bossKill);
		if(win){
			yield return new WaitForSeconds(4f);
			StartCoroutine(RoomClearSeq());
			yield return new WaitForSeconds(1.5f);
			if(GameConversationListener.instance.end){
				yield return new WaitForSeconds(1f);
				GameConversationListener.instance.StageCleared();
				// Waits for the clear conversation to hand control back by leaving HOLD before the
				// results start.
				while (state == GAME_STATE.HOLD)
					yield return null;
			}
			GameDataManager.instance.StageClear();
			// Started by name so that SkipResult can stop it with StopCoroutine("SetValues");
			// Unity can only stop a coroutine by name if it was started by name.
			StartCoroutine("SetValues");
		}
		else if(lose){

			clearTime = timeLoaded;
			yield return new WaitForSeconds(4f);
			GameDataManager.instance.StageFail();
			StartCoroutine("SetValues");
		}
	}
	IEnumerator QuitSeq(){
		// Health is refreshed before leaving, so the persistent player returns at full state.
		activeChr.GetComponent<PlayerHealth>().Refresh();
		state = GAME_STATE.HOLD;
		screenFade.SetTrigger("fadeout");
		GameDataManager.instance.conversation.GameScene(false);
		if(stage)	//	the endless fortress has no stage data
			PlayerPrefs.SetInt("stageId", stage.stageIndex);
		yield return new WaitForSeconds(1f);
		// The "load" scene reads "loadLevel" to decide which scene to open next.
		PlayerPrefs.SetString("loadLevel", "menu");
		Application.LoadLevel("load");	
	}
	IEnumerator NextStageSeq(){	
		// On these named scenes, completing the stage marks the tutorial as done in the matching
		// character's data.
		if(Application.loadedLevelName == "1-0-2"){
			GameDataManager.instance.LoadEdnaData().SetTutorialDone();
		}
		if(Application.loadedLevelName == "1-0-3"){
			GameDataManager.instance.LoadAlasterData().SetTutorialDone();
		}

		state = GAME_STATE.HOLD;
		screenFade.SetTrigger("fadeout");
		GameDataManager.instance.conversation.GameScene(false);
		PlayerPrefs.SetInt("stageId", stage.stageIndex);
		// For this scene, saved progress and stageId are overwritten with fixed values instead of
		// the current stage index.
		if(Application.loadedLevelName == "3-0"){
			GameDataManager.instance.SetStageProgress(24);
			PlayerPrefs.SetInt("stageId", 22);
		}
		yield return new WaitForSeconds(1f);
		PlayerPrefs.SetString("loadLevel", RoomManager.instance.nextStageId);
		Application.LoadLevel("load");
	}
	IEnumerator RetrySeq(){
		activeChr.GetComponent<PlayerHealth>().Refresh();
		state = GAME_STATE.HOLD;
		screenFade.SetTrigger("fadeout");
		GameDataManager.instance.conversation.GameScene(false);
		yield return new WaitForSeconds(1f);
		PlayerPrefs.SetString("loadLevel", Application.loadedLevelName);
		Application.LoadLevel("load");	
	}
	public void ReturnToMenu(){
		StartCoroutine(StageEndSeq());
	}

	public void GoToNextRoom(){
		StartCoroutine(NextRoomSeq());
	}
	IEnumerator NextRoomSeq(){
		screenFade.SetTrigger("fadeout");
		yield return new WaitForSeconds(0.5f);
		room.GoToNextRoom();
		// Uses stage.roomData, so this path needs StageData and does not fit the endless fortress,
		// which has its own EF_NextRoomSeq.
		Transform spawnPoint = stage.roomData[room.currentRoom].playerSpawn;
		ActivePlayer.instance.transform.position = spawnPoint.position;
		ActivePlayer.instance.transform.rotation = spawnPoint.rotation;

		yield return new WaitForSeconds(1f);
		screenFade.SetTrigger("fadein");
		// SpawnChest has an empty body, so no chest appears.
		SpawnChest();
	}
	void SpawnChest(){
	}
	public void SetBossTheme(){
		if(!win && !lose){
			MainCamSound.instance.ChangeBgm(bossTheme);
		}
	}
	public void SetWaveTxt(int current, int max){
		// current is zero-based: SetWaveTxt(0, 3) shows "Wave 1/3".
		if(!!waveText)
			waveText.text = "Wave " + (current + 1) + "/" + max;
	}
	IEnumerator EF_NextRoomSeq(){
		yield return new WaitForSeconds(0.5f);
		screenFade.SetTrigger("fadeout");
		yield return new WaitForSeconds(0.5f);
		room.GoToNextRoom();
		Transform spawnPoint = room.fort.center;
		ActivePlayer.instance.transform.position = spawnPoint.position;
		ActivePlayer.instance.transform.rotation = spawnPoint.rotation;
		// floorStats needs an entry for every floor index that currentRoom can reach after
		// GoToNextRoom.
		averageLevel = ef.floorStats[room.currentRoom].level;
		averageDmg = ef.floorStats[room.currentRoom].dmg;
		averageHp = ef.floorStats[room.currentRoom].hp;
		averageDef = ef.floorStats[room.currentRoom].def;
		averageExp = ef.floorStats[room.currentRoom].exp;
		averageGold = ef.floorStats[room.currentRoom].gold;
		yield return new WaitForSeconds(0.5f);
		screenFade.SetTrigger("fadein");
	}

	/// <summary>
	/// Example: SetTimeScale(0.2f, false) locks the scale at 0.2. A later SetTimeScale(1f, true) is
	/// ignored, but another non-interruptible call still overrides it. ReturnTime or NormalizeTime
	/// unlocks.
	/// </summary>
	public void SetTimeScale(float scale, bool interruptible){
		if(m_interruptible){
			Time.timeScale = scale;
			m_interruptible = interruptible;
		}
		else if(!interruptible){
			Time.timeScale = scale;
			m_interruptible = false;
		}
		else
			return;
	}

	/// <summary>
	/// Unlocks without restoring the scale, unlike NormalizeTime.
	/// </summary>
	public void ReturnTime(){
		m_interruptible = true;
	}
	public void NormalizeTime(){
		m_interruptible = true;
		Time.timeScale = baseTimeScale;
	}
	public void PauseButtonState(bool state){
		pauseBtn.SetActive(state);
	}

	public void GetExp(float amount){
		expEarned += amount;
	}
	public void GetGold(int amount){
		goldEarned += amount;
	}
	public void Kill(Transform src){
		killCount++;
		// The death effect appears 1.5 units above the killed transform.
		if(!!dieFx)
			Instantiate(dieFx, src.position + Vector3.up * 1.5f, dieFx.transform.rotation);
	}
	public void BossKill(){
		bossKill++;
	}

	/// <summary>
	/// Waits a second before the panel tween, then looks up every result widget by child path.
	/// Time, kills, exp and gold count up in turn, and a tally is skipped when it is zero. The
	/// buttons are set up only if SkipResult has not already done it.
	/// </summary>
	IEnumerator SetValues(){
		m_result.gameObject.SetActive(true);
		yield return new WaitForSeconds(1);
		m_result.PlayForward();
		countAudio = m_result.GetComponent<AudioSource>();		
		result_victory = m_result.transform.Find("win").gameObject;
		result_defeat = m_result.transform.Find("lose").gameObject;
		m_kill = m_result.transform.Find("kill/val").GetComponent<UILabel>();
		m_exp = m_result.transform.Find("exp/val").GetComponent<UILabel>();
		m_gold = m_result.transform.Find("gold/val").GetComponent<UILabel>();
		m_time = m_result.transform.Find("time/val").GetComponent<UILabel>();
		m_menu = m_result.transform.Find("menu").gameObject;
		m_retry = m_menu.transform.Find("double").gameObject;
		m_next = m_result.transform.Find("next").gameObject;
		m_bonus = m_result.transform.Find("bonus").gameObject;
		if(lose)
			result_victory.SetActive(false);
		if(win)
			result_defeat.SetActive(false);
		enableSkip = true;
		if(!resultDone){
			m_time.gameObject.SetActive(true);
		}
		// iTween calls UpdateTime on this GameObject each step; the kill, exp and gold counters
		// below work the same way.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", clearTime, "time", 1.5f, "onupdate", "UpdateTime"));
		yield return new WaitForSeconds(2f);
		if(killCount > 0 && !resultDone){
			m_kill.gameObject.SetActive(true);
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", killCount, "time", 1, "onupdate", "UpdateKill"));
			yield return new WaitForSeconds(1f);
		}
		if(Mathf.FloorToInt(expEarned) > 0 && !resultDone){
			m_exp.gameObject.SetActive(true);
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", (int)expEarned, "time", 1, "onupdate", "UpdateExp"));
			yield return new WaitForSeconds(1f);
		}
		if(goldEarned > 0 && !resultDone){
			m_gold.gameObject.SetActive(true);
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", goldEarned, "time", 1, "onupdate", "UpdateGold"));
			yield return new WaitForSeconds(1f);
		}
		ShowBonusGold();
		if(!resultDone){
			SaveCombatData();
			if(RoomManager.instance.isTutorial){
				m_menu.SetActive(false);
				m_next.SetActive(true);
			}
			else if(!string.IsNullOrEmpty(RoomManager.instance.nextStageId) && win){
				if(currentStageProgress == index){
					m_menu.SetActive(false);
					m_next.SetActive(true);
					m_retry.SetActive(false);
				}
				else{
					m_menu.SetActive(true);
					m_next.SetActive(false);
				}
			}
			else{
				m_menu.SetActive(true);
				m_next.SetActive(false);
			}
			// Retry is hidden on a first clear.
			if(currentStageProgress == index && win){	//	first time clear only
				m_retry.SetActive(false);
			}
			//	always enable retry on demonic isles
			if(currentStageProgress == 34){
				m_retry.SetActive(true);
			}
			resultDone = true;
		}
	}

	/// <summary>
	/// Shows only the Minutes and Seconds parts: 125 becomes "02:05".
	/// </summary>
	void UpdateTime(int val){
		// Each counter skips repeated values, so the tick sound plays only when the shown number
		// changes.
		if(val == ptime) return;
		ptime = val;
		TimeSpan inSec = TimeSpan.FromSeconds(val);
		m_time.text = string.Format("{0:D2}:{1:D2}", inSec.Minutes, inSec.Seconds);
		countAudio.Play();
	}
	void UpdateKill(int val){
		if(val == pkill) return;
		pkill = val;
		m_kill.text = val.ToString();
		countAudio.Play();
	}
	void UpdateExp(int val){
		if(val == pexp) return;
		pexp = val;
		// The "#,0" format adds group separators, so 12345 is shown as "12,345" in a culture that
		// uses commas.
		m_exp.text = string.Format("{0:#,0}", val);
		countAudio.Play();
	}
	void UpdateGold(int val){
		if(val == pgold) return;
		pgold = val;
		m_gold.text = string.Format("{0:#,0}", val);
		countAudio.Play();
	}

	/// <summary>
	/// Stops the running tally and writes the final values straight away. It then repeats the save
	/// and button logic of SetValues, because resultDone keeps SetValues from reaching it. The
	/// widget fields must already be set, which SetValues does before enabling skips.
	/// </summary>
	public void SkipResult(){
		if(resultDone) return;
		resultDone = true;
		StopCoroutine("SetValues");
		iTween.Stop(gameObject);
		
		TimeSpan inSec = TimeSpan.FromSeconds(clearTime);
		m_time.text = string.Format("{0:D2}:{1:D2}", inSec.Minutes, inSec.Seconds);
		m_kill.text = killCount.ToString();
		m_exp.text = string.Format("{0:#,0}", (int)expEarned);
		m_gold.text = string.Format("{0:#,0}", goldEarned);
		ShowBonusGold();
		SaveCombatData();
		if(RoomManager.instance.isTutorial){
			m_menu.SetActive(false);
			m_next.SetActive(true);
		}
		else if(!string.IsNullOrEmpty(RoomManager.instance.nextStageId) && win){
			if(currentStageProgress == index){
				m_menu.SetActive(false);
				m_next.SetActive(true);
				m_retry.SetActive(false);
			}
			else{
				m_menu.SetActive(true);
				m_next.SetActive(false);
			}
		}
		else{
			m_menu.SetActive(true);
			m_next.SetActive(false);
		}
		if(currentStageProgress == index && win){	//	first time clear only
			m_retry.SetActive(false);
		}
		//	always enable retry on demonic isles
		if(currentStageProgress == 34){
			m_retry.SetActive(true);
		}
	}
	public void DoubleGold(){
		// Despite the name, this only reloads the current scene through RetrySeq.
		StartCoroutine(RetrySeq());
	}
	public void BonusGold(){
		m_bonus.SetActive(false);
		AdManager.instance.BonusGold();
	}
	public void ApplyBonusGold(){
		// Grants an extra half of the gold earned, rounded down, and animates the counter up to
		// one and a half times. For example, 101 gold adds 50 and counts from 101 to 151.
		GameDataManager.instance.AddGold(Mathf.FloorToInt(goldEarned * 0.5f));
		iTween.ValueTo(gameObject, iTween.Hash("from", goldEarned, "to", Mathf.FloorToInt(goldEarned * 1.5f), "time", 1, "onupdate", "UpdateGold"));
	}
	public void GoToNextStage(){
		StartCoroutine(NextStageSeq());
	}
	void SaveCombatData(){
		// The buttons may be null when they were never assigned and the lookup in Spawn failed.
		if(consumeA != null){
			consumeA.AfterClearRestock();
		}
		if(consumeB != null){
			consumeB.AfterClearRestock();
		}
		TimedBuff.instance.CheckBuff();
		InventoryManager.instance.SetCombat(false);
		GameDataManager.instance.SaveData();
		InventoryManager.instance.SaveInventoryData();
	}
	void ShowBonusGold(){
		// The ad flag is stored on every result screen. The bonus button appears only when gold
		// was earned, the stage is not a tutorial and an ad is ready.
		PlayerPrefs.SetInt("adBoxReady", 1);
		if(goldEarned > 0 && !RoomManager.instance.isTutorial && AdManager.instance.IsReady()){
			m_bonus.SetActive(true);
		}
	}

	public void SetEnergyLeechConversion(float val){
		EL_conversion = val;
	}
	public float GetElConversionValue(){
		return EL_conversion;
	}
	public void StartInteraction(){
		state = GAME_STATE.HOLD;
	}
	public void EndInteraction(){
		state = GAME_STATE.PLAYING;
		// The first EndInteraction starts enemy spawning; enemySpawned keeps later interactions
		// from starting it again.
		if(!enemySpawned){
			RoomManager.instance.StartSpawning();
			GameConversationListener.instance.SpawnBegin();
			enemySpawned = true;
		}
	}
	public void MaxFury(){
		ActivePlayer.instance.GetComponent<PlayerStatus>().MaxFury();
	}
	public void BossReturnState(){
		PauseButtonState(true);
		// Control stays on hold while dialogue runs or after a loss.
		if(GameDataManager.instance.IsConversationRunning())
			return;
		//	dialogue
		if(lose)
			return;
		StartCoroutine(ReturnPlayCheck());
	}
	IEnumerator ReturnPlayCheck(){
		// Forces PLAYING every frame until a frame ends with state no longer HOLD, overriding
		// anything that sets HOLD again in the meantime.
		while(state == GAME_STATE.HOLD){
			state = GAME_STATE.PLAYING;
			yield return new WaitForEndOfFrame();
		}
	}
}
