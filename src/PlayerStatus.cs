/*
 * Builds a player character's combat stats when the scene starts, then tracks level, experience,
 * mana and fury during play. Start loads the selected character's saved attributes from
 * GameDataManager. SetCharacterProperties then stacks saved stats, equipment options, that
 * character's passives and owned costumes onto the inspector values, and derives the four skill
 * records. Experience gain and skill use write progress back into the shared attributes object and
 * call DataUpdated after each change. Fury fills from hits dealt and taken, drains in Update once
 * activated, and adds temporary speed, crit and cooldown bonuses while active.
 */
using UnityEngine;

public class PlayerStatus : MonoBehaviour {

	/// <summary>
	/// Every per-character switch keys on this value: which saved data is loaded, which passive
	/// routine and costume keys apply, and which control component receives calls.
	/// </summary>
	public Character character;
	[HideInInspector]
	public int level;
	/// <summary>
	/// These inspector values act as a starting base; SetAllStatus, SetEquip, the passives and
	/// costumes add onto them, so after SetCharacterProperties they hold totals.
	/// </summary>
	public float hp;
	public float mp;
	public float defense;
	public float attackSpeed;
	public float damage;
	public float critical;
	public float moveSpeed;
	[HideInInspector]
	public float normalSpd;
	public float cd_Roll;

	/// <summary>
	/// Loaded save record for the current character; methods that change it follow with
	/// gdm.DataUpdated().
	/// </summary>
	PlayerAttributes attributes;

	public SkillDatabase skill;

	public GameObject levelUpFx;
	public GameObject mpRecoverFx;

	[HideInInspector]
	public SkillData skillA;
	[HideInInspector]
	public SkillData skillB;
	[HideInInspector]
	public SkillData skillC;
	[HideInInspector]
	public SkillData skillD;

	// Passive attribute 
	[HideInInspector]
	public float passive1ValA;
	/// <summary>
	/// Values A and B of passives 1 to 4 are filled by the SetPassive methods from the skill
	/// database, and only when that passive's tier is non-zero.
	/// </summary>
	[HideInInspector]
	public float passive1ValB;
	[HideInInspector]
	public float passive2ValA;
	[HideInInspector]
	public float passive2ValB;
	[HideInInspector]
	public float passive3ValA;
	[HideInInspector]
	public float passive3ValB;
	[HideInInspector]
	public float passive4ValA;
	[HideInInspector]
	public float passive4ValB;

	[HideInInspector]
	public float statHp;
	[HideInInspector]
	public float statDmg;
	[HideInInspector]
	public float statCrit;
	[HideInInspector]
	public float statDef;

	/// <summary>
	/// Per-skill snapshot: level and exp come from the save, damage, cooldown and attribute are
	/// interpolated from the database tier, and mp is the cost after burst and conserve.
	/// </summary>
	[System.Serializable]
	public struct SkillData
	{
		public int level;
		public int exp;
		public float damage;
		public float cooldown;
		public float attribute;
		public float mp;
	}

	/// <summary>
	/// Set to the exp table length plus one, so a table of N entries gives levels 1 to N+1; at
	/// maxLevel experience is no longer accepted.
	/// </summary>
	int maxLevel;
	/// <summary>
	/// Progress into the current level; on level-up one maxExp is subtracted and the rest carries
	/// over.
	/// </summary>
	float currentExp;
	float maxExp; 
	/// <summary>
	/// Starting block value; Alaster's first passive adds to it.
	/// </summary>
	public float block = 10;
	/// <summary>
	/// Spendable mana, held at or below mp by the recovery methods and never allowed below zero by
	/// HaveEnoughMP.
	/// </summary>
	float currentMp;

	/// <summary>
	/// Loaded from attributes in SetAllStatus; INT is also read by SetPassiveSoul to scale
	/// soulDmg_boost.
	/// </summary>
	int STR;
	int AGI;
	int INT;
	int VIT;
	public float hpRegen;
	public float mpRegen;
	public float stunResist;
	public float flameResist;
	public float iceResist;
	public float poisonResist;

	[HideInInspector]
	public GameManager manager;
	UISlider expBar;
	PlayerCombatStatusBar mpBar;
	UISlider furyBar;
	UILabel levelLbl;
	GameDataManager gdm;
	bool expLog;
	UILabel mpBarVal;

	[HideInInspector]
	public PlayerHealth health;

	/// <summary>
	/// Fury gauge from 0 to maxFury. A hit dealt adds furyOnAttack and opens a furyCd-second window
	/// in which further hits add only furyOnCd; taking a hit adds furyOnHit.
	/// </summary>
	float furyPoint;
	float maxFury = 100;
	float furyOnAttack = 2;
	float furyOnHit = 1.5f;
	float furyOnCd = 0.6f;
	float furyCd = 3;
	float furyCdCount;
	[HideInInspector]
	public float HLS_buff_pct;
	/// <summary>
	/// SetCharacterProperties replaces a 0 here with -999.
	/// </summary>
	[HideInInspector]
	public float HLS_hp_threshold;
	/// <summary>
	/// While true, Update drains fury and all fury gains are ignored.
	/// </summary>
	[HideInInspector]
	public bool furyActivated;
	/// <summary>
	/// True during the window after a full-value hit gain; Update clears it once furyCdCount passes
	/// furyCd.
	/// </summary>
	[HideInInspector]
	public bool chargeCooldown;
	/// <summary>
	/// Points drained per second, computed in Start from frenzy.
	/// </summary>
	float furyDepletion;

	/// <summary>
	/// SetPassiveAlaster adds to these defaults, or restores them when the third passive tier is 0.
	/// </summary>
	[HideInInspector]
	public float guardian_debuffLimit = 20;
	[HideInInspector]
	public float guardian_blockThreshold = 9999;
	[HideInInspector]
	public float AT_refresh;
	/// <summary>
	/// Percent; capped at 40 in SetCharacterProperties before the skill cooldowns are derived from
	/// it, and raised by 30 while fury is active.
	/// </summary>
	[HideInInspector]
	public float cooldownReduction;
	[HideInInspector]
	public float EF_burn_duration;
	[HideInInspector]
	public float EF_burn_amplify;

	[HideInInspector]
	public float avoid_death;

	/// <summary>
	/// Percent chance, rolled in HaveEnoughMP, that a cast costs no mana.
	/// </summary>
	[HideInInspector]
	public float free_spell;

	[HideInInspector]
	public float crit_boost;

	/// <summary>
	/// Set to 120 by SetPassiveLouisa or SetPassiveSoul when no passive has raised it.
	/// </summary>
	[HideInInspector]
	public float powershot_mod = 0;
	[HideInInspector]
	public float powershot_chance = 0;
	[HideInInspector]
	public float composure_crit;

	[HideInInspector]
	public float soulAtk_chance;
	[HideInInspector]
	public float soulDmg_boost;
	[HideInInspector]
	public float soulReserve_chance;
	[HideInInspector]
	public float curse_duration;
	[HideInInspector]
	public float curse_dmgPerStack;

	/// <summary>
	/// Gear stats from AddValueTo: burst raises skill MP cost 2% per point and conserve lowers it
	/// 1% per point, frenzy lengthens fury, focus adds crit during fury, temper scales fury gain
	/// from hits dealt.
	/// </summary>
	[HideInInspector]
	public float burst;
	[HideInInspector]
	public float conserve;
	[HideInInspector]
	public float frenzy;
	[HideInInspector]
	public float focus;
	[HideInInspector]
	public float temper;

	/* Equip specific */
	[HideInInspector]
	public float lifesteal;
	[HideInInspector]
	public float manasteal;
	/// <summary>
	/// Filled in SetEquip in the order armor, glove, shoes, weapon; several passives read the
	/// weapon's main option from eq[3].
	/// </summary>
	Equipment[] eq;

	/// <summary>
	/// Order matters: UI references are cached first so later stat setup can update the bars. Stats
	/// are built next, and furyDepletion is derived only afterwards because equipment may have
	/// raised frenzy.
	/// </summary>
	void Start(){
		gdm = GameDataManager.instance;
		// Reads the stored int; only the value 1 turns this on.
		expLog = PlayerPrefs.GetInt("explog") == 1 ? true: false;
		manager = GameManager.instance;
		health = GetComponent<PlayerHealth>();
		// Without a GameManager the bar and label fields stay null, and the bar update methods
		// skip their UI.
		if (manager) {
			expBar = manager.playerExpBar.GetComponent<UISlider> ();
			mpBar = manager.playerMpBar.GetComponent<PlayerCombatStatusBar> ();
			mpBarVal = mpBar.transform.Find("value").GetComponent<UILabel> ();
			levelLbl = manager.playerLevel;
			furyBar = manager.furyBar.GetComponent<UISlider> ();
			UpdateFuryBar ();
		}

		switch(character){
		case Character.Alaster:
			attributes = gdm.LoadAlasterData ();
			SetCharacterProperties ();
			// The control's initializer is wrapped so a missing component or an exception there
			// does not stop the rest of Start.
			try{
				GetComponent<AlasterControl>().AllSkillInitialized();
			}catch{
			}
			break;
		case Character.Edna:
			attributes = gdm.LoadEdnaData ();
			SetCharacterProperties ();
			try{
				GetComponent<EdnaControl>().AllSkillInitialized();
			}catch{
			}
			break;
		case Character.Louisa:
			attributes = gdm.LoadLouisaData ();
			SetCharacterProperties ();
			try{
				GetComponent<LouisaControl>().AllSkillInitialized();
			}catch{
			}
			break;
		case Character.Soul:
			attributes = gdm.LoadSoulData ();
			SetCharacterProperties ();
			try{
				GetComponent<SoulControl>().AllSkillInitialized();
			}catch{
			}
			break;
		}

		// Example: frenzy 0 gives 20 s and 5 points per second; frenzy 50 gives 30 s and about
		// 3.33 points per second to drain a full 100.
		float depleteTime = 20f + 20f * frenzy/100f;
		furyDepletion = 100f / depleteTime;
		try{
			// PlayerHealth reads its status only after every stat bonus has been applied.
			GetComponent<PlayerHealth>().SetStatus();
		}catch{

		}

        // Assigning through .material gives each renderer its own material instance before tinting
        // it white.
        SkinnedMeshRenderer[] skinnedMesh = GetComponentsInChildren<SkinnedMeshRenderer>();

        for (int i = 0; i < skinnedMesh.Length; i++)
        {
            skinnedMesh[i].material.color = Color.white;
        }

    }

	/// <summary>
	/// Stats are stacked in a fixed order: saved attributes, equipment, passive, costume. Passives
	/// must follow SetEquip because several read eq[3], and Edna's first passive scales the damage
	/// already accumulated. Every step adds onto the current fields, so a second call stacks the
	/// bonuses again.
	/// </summary>
	public void SetCharacterProperties(){
		switch(character){
		case Character.Alaster:
			SetAllStatus();
			SetEquip ();
			SetPassiveAlaster ();
			SetCostume ();
			break;
		case Character.Edna:
			SetAllStatus ();
			SetEquip ();
			SetPassiveEdna ();
			SetCostume ();
			break;
		case Character.Louisa:
			SetAllStatus ();
			SetEquip ();
			SetPassiveLouisa ();
			SetCostume ();
			break;
		case Character.Soul:
			SetAllStatus ();
			SetEquip ();
			SetPassiveSoul ();
			SetCostume ();
			break;
		}

		// A loaded level above 99 is treated as invalid: level drops to 1 and the core stats are
		// zeroed or set to 1, overriding all bonuses just added.
		if (level > 99) {
			level = 1;
			STR = AGI = INT = VIT = 0;
			hp = 1;
			mp = 1;
			damage = 0;
			defense = 0;
		}

		// A 0 means Alaster's fourth passive set no threshold, and -999 is used instead.
		if (HLS_hp_threshold == 0)
			HLS_hp_threshold = -999;
		
		// With the cap at 40, derived skill cooldowns stay at 60% or more of their base.
		if (cooldownReduction > 40)
			cooldownReduction = 40;

		// Mana is floored and refilled to full, e.g. 512.7 becomes 512.
		currentMp = mp = Mathf.FloorToInt(mp);

		if (mpBar) {
			mpBar.SetMaxVal (Mathf.RoundToInt (mp));
			UpdateMpBar ();
		}

		// Built last so the records see the final burst, conserve and capped cooldownReduction.
		skillA = SetSkillAttributes (1);
		skillB = SetSkillAttributes (2);
		skillC = SetSkillAttributes (3);
		skillD = SetSkillAttributes (4);

		normalSpd = moveSpeed;
	}

	/// <summary>
	/// Drains fury while it is active and times the reduced-gain window, which ends after furyCd
	/// seconds (3 by default).
	/// </summary>
	void Update(){
		if (furyActivated) {
			DepleteFury ();
		}
		if(chargeCooldown){
			furyCdCount += Time.deltaTime;
			if(furyCdCount > furyCd){
				chargeCooldown = false;
				furyCdCount = 0;
			}
		}
	}

	/// <summary>
	/// The amount gains 50% for each of manager.moreExp and manager.premium, so 10 with both
	/// becomes 20, and the manager receives ten times the boosted amount. At most one level-up
	/// happens per call; any surplus stays in currentExp.
	/// </summary>
	public void GainExp(float amount){
		if (level == maxLevel)
			return;
		
		if (amount == 0)
			return;
		
		float bonusExp = 0;
		if (manager.moreExp)
			bonusExp += amount * 0.5f;
		if (manager.premium)
			bonusExp += amount * 0.5f;

		amount += bonusExp;

		manager.GetExp (amount * 10);
		currentExp += amount;
		if (currentExp >= maxExp) {
			currentExp -= maxExp;
			LevelUp ();
		}
		UpdateEXPBar ();
		attributes.exp = currentExp;
		gdm.DataUpdated ();
	}

	/// <summary>
	/// Adds a percentage of the current level's requirement, e.g. 25 with maxExp 400 adds 100; no
	/// bonus applies, and the manager receives the amount unscaled.
	/// </summary>
	public void GainExpByPct(float pct){
		if (level == maxLevel)
			return;


		float amount = pct/100 * maxExp;
		manager.GetExp (amount);
		currentExp += amount;
		if (currentExp >= maxExp) {
			currentExp -= maxExp;
			LevelUp ();
		}
		UpdateEXPBar ();
		attributes.exp = currentExp;
		gdm.DataUpdated ();
	}

	/// <summary>
	/// Grows each stat group by one point, fills fury, and advances the level. maxExp comes from
	/// table index level-1, so going from 4 to 5 reads table[4]. Then it runs the unlocks, calls
	/// the health component's LevelUp and refills mana to the new mp.
	/// </summary>
	void LevelUp(){
		if (level == maxLevel)
			return;
		
		IncreaseAllAttribute ();
		MaxFury();
		level++;
		// Guarded because the table holds maxLevel-1 entries, so at the cap there is no next
		// entry.
		if (level < maxLevel)
			maxExp = gdm.expTable.table [level - 1].nextLevelExp;
		attributes.level = level;
		gdm.DataUpdated ();
		// At the cap the saved exp is cleared, since no further experience is accepted.
		if (level == maxLevel) {
			attributes.exp = 0;
			gdm.DataUpdated ();
		}
		levelLbl.text = level.ToString ();
		if(levelUpFx){
			GameObject go = Instantiate (levelUpFx, this.transform.position, levelUpFx.transform.rotation);
			go.GetComponent<FollowObject> ().SetTarget (this.transform);
		}

		CheckLevelUpUnlocks ();

		GetComponent<PlayerHealth>().LevelUp();
		currentMp = mp;
		mpBar.SetMaxVal (Mathf.RoundToInt (mp));
		UpdateMpBar ();
	}

	void IncreaseAllAttribute(){
		IncreaseSTR (1);
		IncreaseAGI (1);
		IncreaseINT (1);
		IncreaseVIT (1);
	}

	/// <summary>
	/// Damage from Patk is added only for Alaster, Louisa and Soul; Edna gains damage from Matk in
	/// IncreaseINT.
	/// </summary>
	void IncreaseSTR(int amount){
		if (character == Character.Alaster || character == Character.Louisa || character == Character.Soul) {
			damage += attributes.Patk () * amount;
		}
		defense += attributes.Def () * amount;
		stunResist += attributes.Stun () * amount;
	}

	void IncreaseAGI(int amount){
		critical += attributes.Crit () * amount;
		cooldownReduction += attributes.CdRed () * amount;
		attackSpeed += attributes.Aspd () * amount;
	}

	void IncreaseINT(int amount){
		INT += amount;
		if (character == Character.Edna) {
			damage += attributes.Matk () * amount;
		}
		mp += attributes.Mp () * amount;
		mpRegen += attributes.MpRegen () * amount;
	}

	/// <summary>
	/// One EleRes value is added to each of the three element resistances.
	/// </summary>
	void IncreaseVIT(int amount){
		flameResist += attributes.EleRes () * amount;
		iceResist += attributes.EleRes () * amount;
		poisonResist += attributes.EleRes () * amount;
		hp += attributes.Hp () * amount;
		hpRegen += attributes.HpRegen () * amount;
	}

	void UpdateEXPBar(){
		// At the cap the bar shows full instead of a ratio.
		float val = level < maxLevel ? currentExp / maxExp : 1;
		if (expBar) {
			expBar.value = val;
		}
	}

	void UpdateFuryBar(){
		float val = furyPoint/maxFury;
		if(furyBar){
			furyBar.value = val;
		}
	}

	/// <summary>
	/// Fills the gauge and signals readiness only when fury is inactive and not already full.
	/// </summary>
	public void MaxFury(){
		if (!furyActivated) {
			if (furyPoint < maxFury) {
				furyPoint = maxFury;
				manager.FuryReady();
				UpdateFuryBar();
			}
		}
	}

	/// <summary>
	/// Example with temper 50: the first hit adds 2 + 1 = 3 and starts the window, and hits inside
	/// it add 0.6 + 0.3 = 0.9. A gain can push points past maxFury.
	/// </summary>
	public void HittingEnemy(){
		if (!furyActivated) {
			if (furyPoint < maxFury) {
				if (chargeCooldown) {
					furyPoint += furyOnCd + furyOnCd * temper/100;
				} else {
					furyPoint += furyOnAttack + furyOnAttack * temper/100;
					chargeCooldown = true;
				}
				if (furyPoint >= maxFury) {
					manager.FuryReady ();
				}
				UpdateFuryBar ();
			}
		}
	}

	/// <summary>
	/// Unlike hits dealt, this gain is not scaled by temper.
	/// </summary>
	public void GetHit(){
		if (!furyActivated) {
			if (furyPoint < maxFury) {
				furyPoint += furyOnHit;
				UpdateFuryBar ();
				if (furyPoint >= maxFury) {
					manager.FuryReady ();
				}
			}
		}
	}

	/// <summary>
	/// Called each frame from Update while active; at zero or below it ends fury.
	/// </summary>
	public void DepleteFury(){
		furyPoint -= furyDepletion * Time.deltaTime;
		UpdateFuryBar ();
		if (furyPoint <= 0) {
			DeactivateFury ();
		}
	}

	/// <summary>
	/// Routes the button to the current character's control; Edna's route is BtnPyroStormPressed.
	/// </summary>
	public void TriggerActivation(){
		switch (character) {
		case Character.Alaster:
			GetComponent<AlasterControl>().BtnAwakenPressed();
			break;
		case Character.Edna:
			GetComponent<EdnaControl>().BtnPyroStormPressed();
			break;
		case Character.Louisa:
			GetComponent<LouisaControl>().BtnAwakenPressed();
			break;
		case Character.Soul:
			GetComponent<SoulControl>().BtnAwakenPressed();
			break;
		default:
			break;
		}
	}
		
	/// <summary>
	/// DeactivateFury subtracts the same expressions, so these totals return to their prior values
	/// as long as focus is unchanged meanwhile.
	/// </summary>
	public void ActivateFury(){
		furyActivated = true;
		health.SetFury (true);
		moveSpeed += 2;
		critical += 30 + focus;
		cooldownReduction += 30;
	}

	/// <summary>
	/// Resets points to 0, removes the fury bonuses, and tells the manager and health component;
	/// Soul also ends its wings.
	/// </summary>
	void DeactivateFury(){
		furyPoint = 0;
		furyActivated = false;
		manager.DeactivateFury ();
		health.SetFury (false);
		moveSpeed -= 2;
		critical -= 30 + focus;
		cooldownReduction -= 30;
		if (character == Character.Soul) {
			GetComponent<SoulControl> ().EndWings ();
		}
	}

	/// <summary>
	/// Subtracts with no clamp; DepleteFury ends fury once points reach zero or below while it is
	/// active.
	/// </summary>
	public void UseFuryPoint(float amt){
		furyPoint -= amt;
	}

	void UpdateMpBar(){
		if(mpBar){
			mpBar.UpdateVal(Mathf.RoundToInt(currentMp));
		}
	}

	/// <summary>
	/// Adds the flat mpRegen per call and caps the result at mp.
	/// </summary>
	public void RegenMp(){
		currentMp += mpRegen;
		if (currentMp > mp) {
			currentMp = mp;
		}
		UpdateMpBar ();
	}

	/// <summary>
	/// Example: pct 20 with mp 500 restores 100. The popup shows the full amount even when the cap
	/// cuts it short.
	/// </summary>
	public void RecoverMP(float pct){
		float amt = pct / 100.0f * mp;
		if (currentMp + amt >= mp) {
			currentMp = mp;
		} else {
			currentMp += amt;
		}
		HudManager.instance.PopHealMP(this.transform, 0f, amt);
		if(mpRecoverFx){
			GameObject go = Instantiate (mpRecoverFx, this.transform.position, mpRecoverFx.transform.rotation);
			go.GetComponent<FollowObject> ().SetTarget (this.transform);
		}
		UpdateMpBar ();
	}

	/// <summary>
	/// Same capping as RecoverMP, but with a flat amount and optional effect.
	/// </summary>
	public void RecoverMPFixed(float amount, bool useFx){
		if (currentMp + amount >= mp) {
			currentMp = mp;
		} else {
			currentMp += amount;
		}
		HudManager.instance.PopHealMP(this.transform, 0f ,amount);
		if(useFx){
			if(mpRecoverFx){
				GameObject go = Instantiate (mpRecoverFx, this.transform.position, mpRecoverFx.transform.rotation);
				go.GetComponent<FollowObject> ().SetTarget (this.transform);
			}
		}
		UpdateMpBar ();
	}

	/// <summary>
	/// Copies level and exp from the save, derives maxLevel and maxExp, then adds the saved stat
	/// values onto the inspector base.
	/// </summary>
	void SetAllStatus(){
		level = attributes.level;
		currentExp = attributes.exp;
		if (levelLbl) {
			levelLbl.text = level.ToString ();
		}
		maxLevel = gdm.expTable.table.Length + 1;
		if(level < maxLevel)
			maxExp = gdm.expTable.table [level - 1].nextLevelExp;
		UpdateEXPBar ();

		STR = attributes.GetSTR ();
		AGI = attributes.GetAGI ();
		INT = attributes.GetINT ();
		VIT = attributes.GetVIT ();

		damage += attributes.damage;
		defense += attributes.defense;
		critical += attributes.critical;
		attackSpeed += attributes.attackSpeed;
		// attackSpeed is capped here, before equipment and passives can add to it.
		if (attackSpeed > 40)
			attackSpeed = 40;
		hp += attributes.hp;
		hpRegen += attributes.hpRegen;
		mp += attributes.mp;
		// The combined regen is scaled by 1000, so 0.002 + 0.003 gives 5 per RegenMp call.
		mpRegen = (mpRegen + attributes.mpRegen) * 1000;
		stunResist += attributes.stunResist;
		flameResist += attributes.flameResist;
		iceResist += attributes.iceResist;
		poisonResist += attributes.poisonResist;
		cooldownReduction += attributes.cooldownRed;
	}

	/// <summary>
	/// Level 5 unlocks skill B, 10 skill C, and 20 skill D. Level 15 sets every passive tier to 1
	/// in the save; passive stats are applied only by SetCharacterProperties.
	/// </summary>
	void CheckLevelUpUnlocks(){
		if(level == 5){
			UnlockSkillB ();
		}
		if(level == 10){
			UnlockSkillC ();
		}
		if(level == 15){
			attributes.passiveA = 1;
			attributes.passiveB = 1;
			attributes.passiveC = 1;
			attributes.passiveD = 1;
		}
		if(level == 20){
			UnlockSkillD ();
		}
		gdm.DataUpdated();
	}

	/// <summary>
	/// Updates the save, the in-memory record's level and the control; B, C and D follow the same
	/// pattern.
	/// </summary>
	void UnlockSkillB(){
		attributes.skillB_lv = 1;
		skillB.level = 1;
		GetComponent<CharacterControl>().UnlockSkillB ();
	}

	void UnlockSkillC(){
		attributes.skillC_lv = 1;
		skillC.level = 1;
		GetComponent<CharacterControl>().UnlockSkillC ();
	}

	void UnlockSkillD(){
		attributes.skillD_lv = 1;
		skillD.level = 1;
		GetComponent<CharacterControl>().UnlockSkillD ();
	}


	/// <summary>
	/// Stat options go through IncreaseX with the value floored, so 2.7 STR counts as 2. Resistance
	/// adds to all four resistances, Recharge maps to AT_refresh, and unmatched options are
	/// ignored.
	/// </summary>
	void AddValueTo(Options opt ,float val){
		switch(opt){
		case Options.ATK:
			damage += val;
			break;
		case Options.DEF:
			defense += val;
			break;
		case Options.CRIT:
			critical += val;
			break;
		case Options.ASPD:
			attackSpeed += val;
			break;
		case Options.HP:
			hp += val;
			break;
		case Options.MP:
			mp += val;
			break;
		case Options.HP_regen:
			hpRegen += val;
			break;
		case Options.MP_regen:
			mpRegen += val;
			break;
		case Options.STR:
			IncreaseSTR (Mathf.FloorToInt(val));
			break;
		case Options.AGI:
			IncreaseAGI (Mathf.FloorToInt(val));
			break;
		case Options.INT:
			IncreaseINT (Mathf.FloorToInt(val));
			break;
		case Options.VIT:
			IncreaseVIT (Mathf.FloorToInt(val));
			break;
		case Options.CooldownReduce:
			cooldownReduction += val;
			break;
		case Options.StunResist:
			stunResist += val;
			break;
		case Options.FlameResist:
			flameResist += val;
			break;
		case Options.IceResist:
			iceResist += val;
			break;
		case Options.PoisonResist:
			poisonResist += val;
			break;
		case Options.Burst:
			burst += val;
			break;
		case Options.Conserve:
			conserve += val;
			break;
		case Options.Recharge:
			AT_refresh += val;
			break;
		case Options.Frenzy:
			frenzy += val;
			break;
		case Options.Focus:
			focus += val;
			break;
		case Options.Temper:
			temper += val;
			break;
		case Options.LifeSteal:
			lifesteal += val;
			break;
		case Options.ManaSteal:
			manasteal += val;
			break;
		case Options.Resistance:
			stunResist += val;
			flameResist += val;
			iceResist += val;
			poisonResist += val;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Main options are scaled by the item's enhanceLevel through GetEnhancedValue, while sub
	/// options and sockets add their raw values: seven options for each of the four items.
	/// </summary>
	void SetEquip(){
		eq = new Equipment[4];
		eq [0] = attributes.GetArmor ();
		eq [1] = attributes.GetGlove ();
		eq [2] = attributes.GetShoes ();
		eq [3] = attributes.GetWeapon ();
		for(int i=0; i < eq.Length; i++){
			AddValueTo(eq[i].mainOption1.option, InventoryManager.GetEnhancedValue(eq[i].mainOption1.value, eq[i].enhanceLevel));
			AddValueTo(eq[i].mainOption2.option, InventoryManager.GetEnhancedValue(eq[i].mainOption2.value, eq[i].enhanceLevel));
			AddValueTo (eq[i].subOption1.option, eq [i].subOption1.value);
			AddValueTo(eq[i].subOption2.option, eq [i].subOption2.value);
			AddValueTo(eq[i].subOption3.option, eq [i].subOption3.value);
			AddValueTo(eq[i].socket1.option, eq [i].socket1.value);
			AddValueTo(eq[i].socket2.option, eq [i].socket2.value);
		}
	}

	/// <summary>
	/// Each costume whose stored int equals 1 adds a fixed bonus, and owned costumes stack; Soul
	/// has a single costume key.
	/// </summary>
	void SetCostume(){
		switch (character) {
		case Character.Alaster:
			if(PlayerPrefs.GetInt("costume_alaster_1") == 1){
				hp += 400;
				mp += 250;
			}
			if(PlayerPrefs.GetInt("costume_alaster_2") == 1){
				hp += 300;
				mp += 150;
				critical += 5;
			}
			if(PlayerPrefs.GetInt("costume_alaster_3") == 1){
				hp += 400;
				mp += 250;
			}
			if(PlayerPrefs.GetInt("costume_alaster_4") == 1){
				hp += 500;
				mp += 200;
				stunResist += 10;
				flameResist += 10;
				iceResist += 10;
				poisonResist += 10;
			}
			break;
		case Character.Edna:
			if(PlayerPrefs.GetInt("costume_edna_1") == 1){
				hp += 400;
				mp += 250;
			}
			if(PlayerPrefs.GetInt("costume_edna_2") == 1){
				hp += 300;
				mp += 150;
				critical += 5;
			}
			if(PlayerPrefs.GetInt("costume_edna_3") == 1){
				hp += 400;
				mp += 250;
			}
			if(PlayerPrefs.GetInt("costume_edna_4") == 1){
				hp += 500;
				mp += 200;
				stunResist += 10;
				flameResist += 10;
				iceResist += 10;
				poisonResist += 10;
			}
			break;
		case Character.Louisa:
			if(PlayerPrefs.GetInt("costume_louisa_1") == 1){
				hp += 400;
				mp += 250;
			}
			if(PlayerPrefs.GetInt("costume_louisa_2") == 1){
				hp += 300;
				mp += 150;
				critical += 5;
			}
			if(PlayerPrefs.GetInt("costume_louisa_3") == 1){
				hp += 400;
				mp += 250;
			}
			if(PlayerPrefs.GetInt("costume_louisa_4") == 1){
				hp += 500;
				mp += 200;
				stunResist += 10;
				flameResist += 10;
				iceResist += 10;
				poisonResist += 10;
			}
			break;
		case Character.Soul:
			if(PlayerPrefs.GetInt("costume_soul_1") == 1){
				hp += 500;
				mp += 200;
				stunResist += 10;
				flameResist += 10;
				iceResist += 10;
				poisonResist += 10;
			}
			break;
		}
	}

	/// <summary>
	/// Level 1 uses base values and level 7 uses final values; other levels interpolate, so level 3
	/// gets damage base + 2 × delta and cooldown base − 2 × delta. A tier outside 1 to 4 gives
	/// level 0 on the tier1 data.
	/// </summary>
	public SkillData SetSkillAttributes(int tier){
		SkillData data = new SkillData ();
		SkillDatabase.Skill baseSkill = skill.tier1;
		switch (tier) {
		case 1:
			data.level = attributes.skillA_lv;
			data.exp = attributes.skillA_exp;
			baseSkill = skill.tier1;
			break;
		case 2:
			data.level = attributes.skillB_lv;
			data.exp = attributes.skillB_exp;
			baseSkill = skill.tier2;
			break;
		case 3:
			data.level = attributes.skillC_lv;
			data.exp = attributes.skillC_exp;
			baseSkill = skill.tier3;
			break;
		case 4:
			data.level = attributes.skillD_lv;
			data.exp = attributes.skillD_exp;
			baseSkill = skill.tier4;
			break;
		default:
			data.level = 0;
			break;
		}
		switch(data.level){
		case 1:
			data.damage = baseSkill.baseDamageModifier;
			data.cooldown = baseSkill.baseCooldown;
			data.attribute = baseSkill.baseCustomAttribute;
			break;
		case 7:
			data.damage = baseSkill.finalDamageModifier;
			data.cooldown = baseSkill.finalCooldown;
			data.attribute = baseSkill.finalCustomAttribute;
			break;
		default:
			data.damage = baseSkill.baseDamageModifier + baseSkill.deltaDamagModifier * (data.level - 1);
			data.cooldown = baseSkill.baseCooldown - baseSkill.deltaCooldown * (data.level - 1);
			data.attribute = baseSkill.baseCustomAttribute + baseSkill.deltaCustomAttribute * (data.level - 1);
			break;
		}

		// Example: burst 5 and conserve 4 give reduceAmount 6, so the cost becomes 106% of
		// mpUsage.
		float gearBonus = 2 * burst;
		float reduceAmount = gearBonus - conserve;
		data.mp = baseSkill.mpUsage + baseSkill.mpUsage * reduceAmount / 100;

		// Example: cooldownReduction 20 scales the cooldown to 80%.
		if (cooldownReduction > 0) {
			data.cooldown = (100 - cooldownReduction) / 100 * data.cooldown;
		}
		return data;
	}

	/// <summary>
	/// Each use adds one exp to the record and the save, and level 7 is the cap. Once exp reaches
	/// nextExp[level-1], the saved level rises, saved exp resets and the record is rebuilt from the
	/// save.
	/// </summary>
	public void SkillUseA(){
		if(skillA.level == 7){
			return;
		}
		skillA.exp ++;
		attributes.skillA_exp ++;
		if(skillA.exp >= skill.nextExp[skillA.level - 1]){
			attributes.skillA_lv ++;
			attributes.skillA_exp = 0;
			skillA = SetSkillAttributes(1);
			BattleLog.instance.CreateLog("[[ffff00]" + skill.tier1.name + "[-]] level up!");
		}
		gdm.DataUpdated ();
	}

	/// <summary>
	/// Same progression as SkillUseA, for tier 2.
	/// </summary>
	public void SkillUseB(){
		if(skillB.level == 7){
			return;
		}
		skillB.exp ++;
		attributes.skillB_exp ++;
		if(skillB.exp >= skill.nextExp[skillB.level - 1]){
			attributes.skillB_lv ++;
			attributes.skillB_exp = 0;
			skillB = SetSkillAttributes(2);
			BattleLog.instance.CreateLog("[[ffff00]" + skill.tier2.name + "[-]] level up!");
		}
		gdm.DataUpdated ();
	}

	/// <summary>
	/// Same progression as SkillUseA, for tier 3.
	/// </summary>
	public void SkillUseC(){
		if(skillC.level == 7){
			return;
		}
		skillC.exp ++;
		attributes.skillC_exp ++;
		if(skillC.exp >= skill.nextExp[skillC.level - 1]){
			attributes.skillC_lv ++;
			attributes.skillC_exp = 0;
			skillC = SetSkillAttributes(3);
			BattleLog.instance.CreateLog("[[ffff00]" + skill.tier3.name + "[-]] level up!");
		}
		gdm.DataUpdated ();
	}

	/// <summary>
	/// Same progression as SkillUseA, for tier 4.
	/// </summary>
	public void SkillUseD(){
		if(skillD.level == 7){
			return;
		}
		skillD.exp ++;
		attributes.skillD_exp ++;
		if(skillD.exp >= skill.nextExp[skillD.level - 1]){
			attributes.skillD_lv ++;
			attributes.skillD_exp = 0;
			skillD = SetSkillAttributes(4);
			BattleLog.instance.CreateLog("[[ffff00]" + skill.tier4.name + "[-]] level up!");

		}
		gdm.DataUpdated ();
	}

	/// <summary>
	/// Checks and spends in one call. If mana is short it shows the deficit and returns false
	/// without spending. Otherwise Random.Range(0, 100) yields 0 to 99, so free_spell 15 skips the
	/// cost 15% of the time.
	/// </summary>
	public bool HaveEnoughMP(int num){
		float usage;
		switch(num){
		case 1:
			usage = skillA.mp;
			break;
		case 2:
			usage = skillB.mp;
			break;
		case 3:
			usage = skillC.mp;
			break;
		case 4:
			usage = skillD.mp;
			break;
		default:
			usage = 0;
			break;
		}
		if (currentMp - usage < 0) {
			HudManager.instance.PopLowMp (this.transform, 3f, usage - currentMp);
			return false;
		}
		if (Random.Range (0, 100) < free_spell) {
			
		} else {
			currentMp -= usage;			
		}
		UpdateMpBar();
		return true;
	}

	/// <summary>
	/// In each of the four passives, tier 20 takes the final values, tiers 1 to 19 take base +
	/// delta × (tier − 1), and tier 0 adds nothing. Example: the first passive with A 10 on a
	/// weapon main value of 200 adds 20 damage.
	/// </summary>
	public void SetPassiveAlaster(){
		int pTier = attributes.passiveA;
		if(pTier == 20){
			passive1ValA = skill.p1.finalAttributeA;
			passive1ValB = skill.p1.finalAttributeB;
			damage += passive1ValA / 100f * InventoryManager.GetEnhancedValue(eq[3].mainOption1.value, eq[3].enhanceLevel);
			block += passive1ValB;
		}else if(pTier != 0){
			passive1ValA = skill.p1.baseAttributeA + skill.p1.deltaAttributeA * (pTier-1);
			passive1ValB = skill.p1.baseAttributeB + skill.p1.deltaAttributeB * (pTier-1);
			damage +=  passive1ValA / 100f * InventoryManager.GetEnhancedValue(eq[3].mainOption1.value, eq[3].enhanceLevel);
			block += passive1ValB;
		}
		int pTier2 = attributes.passiveB;
		if(pTier2 == 20){
			passive2ValA = skill.p2.finalAttributeA;
			passive2ValB = skill.p2.finalAttributeB;
			// Scales moveSpeed by a percent of itself, e.g. 5 on 6 gives 6.3.
			moveSpeed += passive2ValA/100f * moveSpeed;
			AT_refresh += passive2ValB;
		}else if(pTier2 != 0){
			passive2ValA = skill.p2.baseAttributeA + skill.p2.deltaAttributeA * (pTier2-1);
			passive2ValB = skill.p2.baseAttributeB + skill.p2.deltaAttributeB * (pTier2-1);
			moveSpeed += passive2ValA/100f * moveSpeed;
			AT_refresh += passive2ValB;
		}

		int pTier3 = attributes.passiveC;
		if(pTier3 == 20){
			passive3ValA = skill.p3.finalAttributeA;
			passive3ValB = skill.p3.finalAttributeB;
			guardian_blockThreshold += passive3ValA;
			guardian_debuffLimit += passive3ValB;
		}else if(pTier3 != 0){
			passive3ValA = skill.p3.baseAttributeA + skill.p3.deltaAttributeA * (pTier3-1);
			passive3ValB = skill.p3.baseAttributeB + skill.p3.deltaAttributeB * (pTier3-1);
			guardian_blockThreshold += passive3ValA;
			guardian_debuffLimit += passive3ValB;
		} else {
			guardian_blockThreshold = 9999;
			guardian_debuffLimit = 20;
		}

		int pTier4 = attributes.passiveD;
		if(pTier4 == 20){
			passive4ValA = skill.p4.finalAttributeA;
			passive4ValB = skill.p4.finalAttributeB;
			HLS_buff_pct += passive4ValA;
			HLS_hp_threshold += passive4ValB;
		}else if(pTier4 != 0){
			passive4ValA = skill.p4.baseAttributeA + skill.p4.deltaAttributeA * (pTier4-1);
			passive4ValB = skill.p4.baseAttributeB + skill.p4.deltaAttributeB * (pTier4-1);
			HLS_buff_pct += passive4ValA;
			HLS_hp_threshold += passive4ValB;
		}
	}

	/// <summary>
	/// The first passive multiplies damage accumulated so far, e.g. 300 with A 10 becomes 330.
	/// Edna's second passive passes a fraction to the manager, so 25 becomes 0.25.
	/// </summary>
	public void SetPassiveEdna(){
		int pTier = attributes.passiveA;
		if(pTier == 20){
			passive1ValA = skill.p1.finalAttributeA;
			passive1ValB = skill.p1.finalAttributeB;
			damage += passive1ValA/100f * damage;
			// Wrapped so a missing EdnaControl skips the burn bonus instead of stopping stat
			// setup.
			try{	
				GetComponent<EdnaControl>().burnChance += passive1ValB;
			}catch{
			}
		}else if(pTier != 0){
			passive1ValA = skill.p1.baseAttributeA + skill.p1.deltaAttributeA * (pTier-1);
			passive1ValB = skill.p1.baseAttributeB + skill.p1.deltaAttributeB * (pTier-1);
			damage +=  passive1ValA/100f * damage;
			try{	
				GetComponent<EdnaControl>().burnChance += passive1ValB;
			}catch{

			}
		}
		int pTier2 = attributes.passiveB;
		if(pTier2 == 20){
			passive2ValA = skill.p2.finalAttributeA;
			if(manager){
				manager.SetEnergyLeechConversion(passive2ValA/100);
			}
		}else if(pTier2 != 0){
			passive2ValA = skill.p2.baseAttributeA + skill.p2.deltaAttributeA * (pTier2-1);
			if(manager){
				manager.SetEnergyLeechConversion(passive2ValA/100);
			}
		}

		int pTier3 = attributes.passiveC;
		if(pTier3 == 20){
			passive3ValA = skill.p3.finalAttributeA;
			passive3ValB = skill.p3.finalAttributeB;
			cooldownReduction += passive3ValA;
			free_spell += passive3ValB;
		}else if(pTier3 != 0){
			passive3ValA = skill.p3.baseAttributeA + skill.p3.deltaAttributeA * (pTier3-1);
			passive3ValB = skill.p3.baseAttributeB + skill.p3.deltaAttributeB * (pTier3-1);
			cooldownReduction += passive3ValA;
			free_spell += passive3ValB;
		}

		int pTier4 = attributes.passiveD;
		if(pTier4 == 20){
			passive4ValA = skill.p4.finalAttributeA;
			passive4ValB = skill.p4.finalAttributeB;
			EF_burn_duration += passive4ValA;
			EF_burn_amplify += passive4ValB;
		}else if(pTier4 != 0){
			passive4ValA = skill.p4.baseAttributeA + skill.p4.deltaAttributeA * (pTier4-1);
			passive4ValB = skill.p4.baseAttributeB + skill.p4.deltaAttributeB * (pTier4-1);
			EF_burn_duration += passive4ValA;
			EF_burn_amplify += passive4ValB;
		}
	}

	/// <summary>
	/// Follows the same tier rule as the other passive routines. The first passive adds damage from
	/// the weapon's main option and raises attack speed.
	/// </summary>
	public void SetPassiveLouisa(){
		int pTier = attributes.passiveA;
		if(pTier == 20){
			passive1ValA = skill.p1.finalAttributeA;
			passive1ValB = skill.p1.finalAttributeB;
			damage += passive1ValA / 100f * InventoryManager.GetEnhancedValue(eq[3].mainOption1.value, eq[3].enhanceLevel);
			attackSpeed += passive1ValB;
		}else if(pTier != 0){
			passive1ValA = skill.p1.baseAttributeA + skill.p1.deltaAttributeA * (pTier-1);
			passive1ValB = skill.p1.baseAttributeB + skill.p1.deltaAttributeB * (pTier-1);
			damage += passive1ValA / 100f * InventoryManager.GetEnhancedValue(eq[3].mainOption1.value, eq[3].enhanceLevel);
			attackSpeed += passive1ValB;
		}
		int pTier2 = attributes.passiveB;
		if(pTier2 == 20){
			passive2ValA = skill.p2.finalAttributeA;
			crit_boost += passive2ValA;
		}else if(pTier2 != 0){
			passive2ValA = skill.p2.baseAttributeA + skill.p2.deltaAttributeA * (pTier2-1);
			crit_boost += passive2ValA;
		}

		int pTier3 = attributes.passiveC;
		if(pTier3 == 20){
			passive3ValA = skill.p3.finalAttributeA;
			passive3ValB = skill.p3.finalAttributeB;
			powershot_mod += passive3ValA;
			powershot_chance += passive3ValB;
		}else if(pTier3 != 0){
			passive3ValA = skill.p3.baseAttributeA + skill.p3.deltaAttributeA * (pTier3-1);
			passive3ValB = skill.p3.baseAttributeB + skill.p3.deltaAttributeB * (pTier3-1);
			powershot_mod += passive3ValA;
			powershot_chance += passive3ValB;
		}
		if (powershot_mod == 0) {
			powershot_mod = 120;
		}
		int pTier4 = attributes.passiveD;
		if(pTier4 == 20){
			passive4ValA = skill.p4.finalAttributeA;
			composure_crit += passive4ValA;
		}else if(pTier4 != 0){
			passive4ValA = skill.p4.baseAttributeA + skill.p4.deltaAttributeA * (pTier4-1);
			composure_crit += passive4ValA;
		}
	}

	/// <summary>
	/// Follows the same tier rule. The second passive adds A percent of INT, so A 5 with INT 40
	/// adds 2 to soulDmg_boost.
	/// </summary>
	public void SetPassiveSoul(){
		int pTier = attributes.passiveA;
		if(pTier == 20){
			passive1ValA = skill.p1.finalAttributeA;
			passive1ValB = skill.p1.finalAttributeB;
			damage += passive1ValA / 100f * InventoryManager.GetEnhancedValue(eq[3].mainOption1.value, eq[3].enhanceLevel);
			soulAtk_chance += passive1ValB;
		}else if(pTier != 0){
			passive1ValA = skill.p1.baseAttributeA + skill.p1.deltaAttributeA * (pTier-1);
			passive1ValB = skill.p1.baseAttributeB + skill.p1.deltaAttributeB * (pTier-1);
			damage += passive1ValA / 100f * InventoryManager.GetEnhancedValue(eq[3].mainOption1.value, eq[3].enhanceLevel);
			soulAtk_chance += passive1ValB;
		}
		int pTier2 = attributes.passiveB;
		if(pTier2 == 20){
			passive2ValA = skill.p2.finalAttributeA;
			passive2ValB = skill.p2.finalAttributeB;
			soulDmg_boost += passive2ValA/100 * INT;
		}else if(pTier2 != 0){
			passive2ValA = skill.p2.baseAttributeA + skill.p2.deltaAttributeA * (pTier2-1);
			passive2ValB = skill.p2.baseAttributeB + skill.p2.deltaAttributeB * (pTier2-1);
			soulDmg_boost += passive2ValA/100*INT;
		}

		int pTier3 = attributes.passiveC;
		if(pTier3 == 20){
			passive3ValA = skill.p3.finalAttributeA;
			passive3ValB = skill.p3.finalAttributeB;
			curse_duration += passive3ValA;
			curse_dmgPerStack += passive3ValB;
		}else if(pTier3 != 0){
			passive3ValA = skill.p3.baseAttributeA + skill.p3.deltaAttributeA * (pTier3-1);
			passive3ValB = skill.p3.baseAttributeB + skill.p3.deltaAttributeB * (pTier3-1);
			curse_duration += passive3ValA;
			curse_dmgPerStack += passive3ValB;
		}
		if (powershot_mod == 0) {
			powershot_mod = 120;
		}
		int pTier4 = attributes.passiveD;
		if(pTier4 == 20){
			passive4ValA = skill.p4.finalAttributeA;
			soulReserve_chance += passive4ValA;
		}else if(pTier4 != 0){
			passive4ValA = skill.p4.baseAttributeA + skill.p4.deltaAttributeA * (pTier4-1);
			soulReserve_chance += passive4ValA;
		}
	}

	/// <summary>
	/// Forwards to the current character's control component.
	/// </summary>
	public void EnableMove(){
		if(character == Character.Alaster){
			GetComponent<AlasterControl>().EnableMove();
		}
		if(character == Character.Edna){
			GetComponent<EdnaControl>().EnableMove();
		}
		if(character == Character.Louisa){
			GetComponent<LouisaControl>().EnableMove();
		}
		if (character == Character.Soul) {
			GetComponent<SoulControl>().EnableMove();
		}
	}

	/// <summary>
	/// Fills progress to the threshold without levelling; the next GainExp with a non-zero amount
	/// crosses it.
	/// </summary>
	public void SetExpMax(){
		currentExp = maxExp;
	}

	/// <summary>
	/// Levels up directly, leaving currentExp as it is.
	/// </summary>
	public void InstaLevelUp(){
		LevelUp ();
	}

	/// <summary>
	/// Removes the current character's saved attribute key; stats already in memory are left
	/// unchanged.
	/// </summary>
	public void ResetCharacterData(){
		switch(character){
		case Character.Alaster:
			PlayerPrefs.DeleteKey ("alaster_attributes");
			break;
		case Character.Edna:
			PlayerPrefs.DeleteKey ("edna_attributes");
			break;
		case Character.Louisa:
			PlayerPrefs.DeleteKey ("louisa_attributes");
			break;
		case Character.Soul:
			PlayerPrefs.DeleteKey ("soul_attributes");
			break;
		}
	}
}
