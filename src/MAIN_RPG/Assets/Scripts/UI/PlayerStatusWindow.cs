/*
 * Drives a character status window. It loads the selected character's saved attributes and adds up
 * bonuses from four equipped items, the character's passive and any unlocked costumes. These are
 * written into labels, either as a base value with a green bonus or as combined totals. Init is
 * the central refresh: it finds the child UI nodes once, reloads player data on every call, zeroes
 * pending results, then runs SetBaseValues, SetEquipmentValues, the passive, SetCostume and
 * ShowInfo in that order. AddSTR, AddAGI, AddINT and AddVIT spend stat points one at a time into
 * preview values. Confirm saves them, Cancel reloads, and Reset restores base stats, while the
 * toggle methods switch between the details and abilities panels.
 */
using UnityEngine;
using System.Collections;

public class PlayerStatusWindow : MonoBehaviour {

	public PlayerEquip equip;		//assigned in inspector

	/// <summary>
	/// Notification objects switched on together by SetSPNotif whenever the point balance is not
	/// zero, and off when it is zero.
	/// </summary>
	public GameObject[] SpRemains;
	public GameObject defTooltip;
	public UILabel defLabel;

	//references
	PlayerStatus charReference;
	GameDataManager gdm;

	//SP Allocation
	UISlider exp;
	UILabel Level;
	UILabel Sp;
	
	//character main values
	UILabel Str;
	UILabel Agi;
	UILabel Int;
	UILabel Vit;
	
	//details values
	UILabel damage;
	UILabel defense;
	UILabel critical;
	UILabel aspd;
	UILabel maxHp;
	UILabel maxMp;
	UILabel HpRegen;
	UILabel MpRegen;
	UILabel CdRed;
	UILabel stunRes;
	UILabel FireRes;
	UILabel IceRes;
	UILabel PoisonRes;

	//Buttons
	GameObject reset;
	GameObject cancel;
	GameObject confirm;
	GameObject combine;

	//private references
	PlayerEquip playerEq;
	Transform main;
	Transform detail;
	Transform ability;
	/// <summary>
	/// Nine slots filled from Abilities/sv/Table/Ability0 to Ability8; ShowAbilitiesValues can fill
	/// at most nine, one per ability option it checks, so its index stays within the array.
	/// </summary>
	Transform[] abilities = new Transform[9];
	
	//temporary player
	[HideInInspector]
	public PlayerAttributes player;
	
	//initialize result values
	int SP;		//result value	
	int tempLv;
	/// <summary>
	/// Displayed attribute totals: base value plus equipment bonus plus points added since the last
	/// Init, so the pending allocation for a stat is its temp value minus the base value minus the
	/// equipment bonus.
	/// </summary>
	int tempStr;
	int tempAgi;
	int tempInt;
	int tempVit;
	bool isReset = false;

	/// <summary>
	/// Chooses ShowCombinedStats over ShowSeparatedValues in ShowInfo; every Add method clears it
	/// before previewing.
	/// </summary>
	bool showCombined = false;

	UILabel detailToggle;
	UILabel abilityToggle;
	UILabel expDetail;

	bool detailOpen = false;
	/// <summary>
	/// Guards the one-time child lookup in Init, so later calls only reload data and redraw.
	/// </summary>
	bool isInited = false;
	bool abilityOpen = false;

	//result values
	float hp;
	float mp;
	float dmg;
	float crit;
	float def;
	float atkSpeed;
	/// <summary>
	/// Attribute values from the player getters, without equipment; SetEquipmentValues adds the
	/// equipment bonus to them to form the temp totals.
	/// </summary>
	int STR, AGI, INT, VIT;
	float hpRegen;
	float mpRegen;
	float stunResist;
	float flameResist;
	float iceResist;
	float poisonResist;
	float cdRed;

	//Equipment values
	int eq_STR, eq_AGI, eq_INT, eq_VIT;
	float eq_hp, eq_mp, eq_dmg, eq_crit, eq_def, eq_atkSpeed, eq_hpRegen, eq_mpRegen;
	float eq_stunResist;
	float eq_flameResist;
	float eq_iceResist;
	float eq_poisonResist;
	float eq_cdRed;

	/// <summary>
	/// NGUI colour markup: a bonus of 12 renders as a green "(+12)" appended to the base value,
	/// with the closing tag ending the colour.
	/// </summary>
	string bonusPrefix = "[00ff00](+";
	string bonusSuffix = ")[-]";

	/// <summary>
	/// Read from PlayerPrefs only on the first Init; a lowercase match picks the loader and
	/// passive, and any value other than edna, louisa or soul falls through to the Alaster
	/// branches.
	/// </summary>
	string selected;
	
	//Passive values
	float p_dmg;
	float p_crit;
	float p_stun;
	float p_cd;
	float p_aspd;
	
	//Abilities
	float eq_burst;
	float eq_conserve;
	float eq_recharge;
	float eq_frenzy;
	float eq_focus;
	float eq_temper;
	float eq_lifesteal;
	float eq_manasteal;
	float eq_resistance;

	//start
	void Start () {
		// Defers Init to the end of the current frame, after the Start methods of other objects
		// active in that frame have run.
		StartCoroutine(DelayInit());
	}

	IEnumerator DelayInit() {
		yield return new WaitForEndOfFrame();
		Init();
	}
	
	//get references to be used and juggle values
	public void Init() {

		// Child paths must match the window's hierarchy exactly; a missing node makes Find return
		// null and the following GetComponent call throw.
		if(!isInited){

			charReference = MainMenu.instance.charRef;
			gdm = GameDataManager.instance;

			selected = PlayerPrefs.GetString("selected");

			//references
			playerEq = transform.Find("Equip").GetComponent<PlayerEquip>();
			
			main = transform.Find("Main");
			ability = transform.Find("Abilities");
			detail = transform.Find("Details");

			Level = main.Find("level").GetComponent<UILabel>();
			exp = Level.transform.Find("exp").GetComponent<UISlider>();
			expDetail = exp.transform.Find("expLabel").GetComponent<UILabel>();
			Sp = main.transform.Find("SP").GetComponent<UILabel>();

			Str = main.Find ("str/val").GetComponent<UILabel>();
			Agi = main.Find ("agi/val").GetComponent<UILabel>();
			Int = main.Find ("int/val").GetComponent<UILabel>();
			Vit = main.Find ("vit/val").GetComponent<UILabel>();

			detailToggle = main.Find("detail").GetComponent<UILabel>();
			abilityToggle = main.Find("ability").GetComponent<UILabel>();

			reset = main.Find("btnReset").gameObject;
			cancel = main.Find("btnCancel").gameObject;
			confirm = main.Find("btnConfirm").gameObject;
			
			damage = detail.Find ("Damage/val").GetComponent<UILabel>();
			defense = detail.Find ("Defense/val").GetComponent<UILabel>();
			critical = detail.Find ("Critical/val").GetComponent<UILabel>();	
			aspd = detail.Find ("AttackSpeed/val").GetComponent<UILabel>();
			maxHp = detail.Find ("MaxHP/val").GetComponent<UILabel>();		
			maxMp = detail.Find ("MaxMP/val").GetComponent<UILabel>();
			HpRegen = detail.Find ("HpRegen/val").GetComponent<UILabel>();
			MpRegen = detail.Find ("MpRegen/val").GetComponent<UILabel>();	
			CdRed = detail.Find("CdRed/val").GetComponent<UILabel>();
			stunRes = detail.Find ("Stun/val").GetComponent<UILabel>();
			FireRes = detail.Find ("Fire/val").GetComponent<UILabel>();
			IceRes = detail.Find ("Ice/val").GetComponent<UILabel>();
			PoisonRes = detail.Find ("Poison/val").GetComponent<UILabel>();

			combine = detail.Find("combine").gameObject;

			for(int i = 0; i < abilities.Length; ++i) {
				abilities[i] = transform.Find("Abilities/sv/Table/Ability"+i);
			}
			
			
			isInited = true;
		}

		// Player data is reloaded from GameDataManager on every call, discarding any unsaved
		// changes to player fields; Cancel and Confirm rely on this to redraw from saved data.
		switch(selected.ToLower()){
		case "edna":
			player = gdm.LoadEdnaData();
			break;
		case "louisa":
			player = gdm.LoadLouisaData();
			break;
		case "soul":
			player = gdm.LoadSoulData();
			break;
		default:
			player = gdm.LoadAlasterData();
			break;
		}

		// Zeroing the previews here is what makes Confirm's greater-than checks skip stats whose
		// Add method was not used after this Init.
		dmg = def = crit = atkSpeed = hp = hpRegen = mp = mpRegen = cdRed = stunResist = flameResist = iceResist = poisonResist = 0;
		cancel.SetActive(false);
		confirm.SetActive(false);
		
		// Order matters: SetBaseValues sets STR to VIT used for the temp totals,
		// SetEquipmentValues resets and fills the eq sums the passives read, SetCostume adds to
		// those sums after the reset, and ShowInfo reads everything last.
		SetBaseValues();
		SetEquipmentValues();
		
		//different passive per character
		switch(selected.ToLower()){
		case "edna":
			SetEdnaPassive();
			break;
		case "louisa":
			SetLouPassive();
			break;
		case "soul":
			SetSoulPassive();
			break;
		default:
			SetAlsPassive();
			break;
		}
		
		SetCostume ();
		
		ShowInfo();
	}
	
	void ShowInfo(){


		if(showCombined){
			ShowCombinedStats();
		}else{
			ShowSeparatedValues();
		}

		defLabel.text = GetDef();
	}
	
	void SetBaseValues() {
		Level.text = "Lv " + player.level;
		
		//if lvl not reached maximum then bind and show to exp bar
		if(player.level <= gdm.expTable.table.Length) {
			//exp
			float expRequired = gdm.expTable.table[player.level - 1].nextLevelExp;
			// Bar fill is a fraction of the next-level requirement: exp 450 against 1000 gives
			// 0.45, and the label reads 450/1,000 with the culture's group separator.
			exp.value = player.exp/expRequired;
			string a = string.Format("{0:#,0}",player.exp);
			string b = string.Format("{0:#,0}", expRequired);
			expDetail.text = a + "/" + b;
		}else{
			//if lvl = max lvl show full
			exp.value = 1;
			expDetail.text = "MAX";
		}

		STR = player.GetSTR();
		AGI = player.GetAGI();
		INT = player.GetINT();
		VIT = player.GetVIT();
		
		int total = player.Str + player.Agi + player.Int + player.Vit;
		// Three points per level gained, minus points already allocated: level 10 with 5, 4, 0 and
		// 6 allocated gives 27 minus 15, so 12 points remain.
		SP = ((player.level-1) * 3) - total;
		
		Sp.text = "SP : " + SP;

		if(SP==0){
			SetSPNotif(false);
		}else{
			SetSPNotif(true);
		}
		
	}

	/// <summary>
	/// All four slots must return an item, since each one's options are read directly.
	/// </summary>
	void SetEquipmentValues() {
		InitEqAttributes();

		Equipment[] eq = new Equipment[4];
		eq[0] = player.GetArmor();
		eq[1] = player.GetGlove();
		eq[2] = player.GetShoes();
		eq[3] = player.GetWeapon();
		
		// Main options are scaled by the item's enhance level through
		// InventoryManager.GetEnhancedValue; sub options and both sockets are added unscaled.
		for(int i = 0; i < eq.Length; ++i){
			//get enhancement main option value
			AddValueTo(eq[i].mainOption1.option,InventoryManager.GetEnhancedValue(eq[i].mainOption1.value, eq[i].enhanceLevel));
			AddValueTo(eq[i].mainOption2.option,InventoryManager.GetEnhancedValue(eq[i].mainOption2.value, eq[i].enhanceLevel));
			//get normal sub option value
			AddValueTo(eq[i].subOption1.option,eq[i].subOption1.value);
			AddValueTo(eq[i].subOption2.option,eq[i].subOption2.value);
			AddValueTo(eq[i].subOption3.option,eq[i].subOption3.value);
			AddValueTo(eq[i].socket1.option,eq[i].socket1.value);
			AddValueTo(eq[i].socket2.option,eq[i].socket2.value);
		}
		
		tempStr = STR + eq_STR;
		tempAgi = AGI + eq_AGI;
		tempInt = INT + eq_INT;
		tempVit = VIT + eq_VIT;
		
		Str.text = tempStr.ToString();
		Agi.text = tempAgi.ToString();
		Int.text = tempInt.ToString();
		Vit.text = tempVit.ToString();

		// Converts equipment attribute bonuses into derived bonuses at the player's per-point
		// rates; if Patk returned 2 and eq_STR were 5, eq_dmg would gain 10. STR adds attack
		// damage for three characters, INT adds it for Edna only.
		if(player.character == Character.Alaster || player.character == Character.Louisa || player.character == Character.Soul) {
			eq_dmg += player.Patk() * eq_STR;
		}
		
		eq_def += player.Def() * eq_STR;
		eq_stunResist += player.Stun() * eq_STR;
		eq_crit += player.Crit() * eq_AGI;
		eq_cdRed += player.CdRed() * eq_AGI;
		eq_atkSpeed += player.Aspd() * eq_AGI;
		
		if(player.character == Character.Edna) {
			eq_dmg += player.Matk() * eq_INT;
		}
		
		eq_mp += player.Mp() * eq_INT;
		eq_mpRegen += player.MpRegen() * eq_INT;

		// VIT raises all three elemental resistances by the same EleRes rate.
		eq_flameResist += player.EleRes() * eq_VIT;
		eq_iceResist += player.EleRes() * eq_VIT;
		eq_poisonResist += player.EleRes() * eq_VIT;
		eq_hp += player.Hp() * eq_VIT;
		eq_hpRegen += player.HpRegen() * eq_VIT;
	}

	/// <summary>
	/// Passive damage is a floored percentage of the equipment damage bonus: passive1ValA of 10
	/// with eq_dmg 55 gives floor(5.5), so 5. Values come from charReference, not from the loaded
	/// player data.
	/// </summary>
	void SetAlsPassive() {
		p_dmg = Mathf.FloorToInt(charReference.passive1ValA/100f * eq_dmg);
	}
	
	void SetEdnaPassive() {
		// Edna's percentage also covers base damage, and her cooldown bonus is taken directly from
		// passive3ValA.
		p_dmg = Mathf.FloorToInt(charReference.passive1ValA/100f * (player.damage+eq_dmg));
		p_cd = charReference.passive3ValA;
	}
	
	void SetLouPassive() {
		p_dmg = Mathf.FloorToInt(charReference.passive1ValA/100f * (eq_dmg));
		// Louisa also gets a flat attack speed bonus from passive1ValB.
		p_aspd = charReference.passive1ValB;
	}
	
	void SetSoulPassive() {
		p_dmg = Mathf.FloorToInt(charReference.passive1ValA/100f * eq_dmg);
	}

	/// <summary>
	/// Branches on charReference.character rather than the selected string. Every owned costume's
	/// flat bonus stacks, so Alaster with costumes 1 and 2 gains 700 HP, 400 MP and 5 crit.
	/// </summary>
	void SetCostume() {
		switch(charReference.character){
		case Character.Alaster:
			if(PlayerPrefs.GetInt ("costume_alaster_1") == 1 ){
				eq_hp += 400;
				eq_mp += 250;
			}
			if(PlayerPrefs.GetInt ("costume_alaster_2") == 1 ){
				eq_hp += 300;
				eq_mp += 150;
				eq_crit += 5;
			}
			if(PlayerPrefs.GetInt ("costume_alaster_3") == 1 ){
				eq_hp += 400;
				eq_mp += 250;
			}
			if(PlayerPrefs.GetInt ("costume_alaster_4") == 1 ){
				eq_hp += 500;
				eq_mp += 200;
				eq_stunResist += 10f;
				eq_flameResist += 10f;
				eq_iceResist += 10f;
				eq_poisonResist += 10f;
			}
			break;
			
		case Character.Edna:
			if(PlayerPrefs.GetInt ("costume_edna_1") == 1 ){
				eq_hp += 400;
				eq_mp += 250;
			}
			if(PlayerPrefs.GetInt ("costume_edna_2") == 1 ){
				eq_hp += 300;
				eq_mp += 150;
				eq_crit += 5;
			}
			if(PlayerPrefs.GetInt ("costume_edna_3") == 1 ){
				eq_hp += 400;
				eq_mp += 250;
			}
			if(PlayerPrefs.GetInt ("costume_edna_4") == 1 ){
				eq_hp += 500;
				eq_mp += 200;
				eq_stunResist += 10f;
				eq_flameResist += 10f;
				eq_iceResist += 10f;
				eq_poisonResist += 10f;
			}
			break;
		case Character.Louisa:
			if(PlayerPrefs.GetInt ("costume_louisa_1") == 1 ){
				eq_hp += 400;
				eq_mp += 250;
			}
			if(PlayerPrefs.GetInt ("costume_louisa_2") == 1 ){
				eq_hp += 300;
				eq_mp += 150;
				eq_crit += 5;
			}
			if(PlayerPrefs.GetInt ("costume_louisa_3") == 1 ){
				eq_hp += 400;
				eq_mp += 250;
				
			}
			if(PlayerPrefs.GetInt ("costume_louisa_4") == 1 ){
				eq_hp += 500;
				eq_mp += 200;
				eq_stunResist += 10f;
				eq_flameResist += 10f;
				eq_iceResist += 10f;
				eq_poisonResist += 10f;
			}
			break;
			
		case Character.Soul:
			if(PlayerPrefs.GetInt ("costume_soul_1") == 1 ){
				eq_hp += 500;
				eq_mp += 200;
				eq_stunResist += 10f;
				eq_flameResist += 10f;
				eq_iceResist += 10f;
				eq_poisonResist += 10f;
			}
			break;
		}
	}

	/// <summary>
	/// Every sum here grows with += in AddValueTo and SetCostume, so it must be cleared first or
	/// each Init would add the bonuses again.
	/// </summary>
	void InitEqAttributes() {
		eq_STR = 0;
		eq_AGI = 0;
		eq_INT = 0;
		eq_VIT = 0;
		
		//equip attribs
		eq_dmg = 0;
		eq_def = 0;
		eq_crit = 0;
		eq_atkSpeed = 0;
		eq_hp = 0;
		eq_mp = 0;
		eq_hpRegen = 0;
		eq_mpRegen = 0;
		
		eq_cdRed = 0;
		
		eq_stunResist = 0;
		eq_flameResist = 0;
		eq_iceResist = 0;
		eq_poisonResist = 0;
		
		eq_burst = 0;
		eq_conserve = 0;
		eq_recharge = 0;
		eq_frenzy = 0;
		eq_focus = 0;
		eq_temper = 0;
		eq_lifesteal = 0;
		eq_manasteal = 0;
		eq_resistance = 0;
	}
	
	/// <summary>
	/// Attribute options are floored per option line before adding, so 2.9 STR adds 2 and two lines
	/// of 0.5 STR add nothing; options without a case are ignored.
	/// </summary>
	void AddValueTo(Options opt, float val) {
		switch(opt){
		case Options.ATK:
			eq_dmg += val;
			break;
		case Options.DEF:
			eq_def += val;
			break;
		case Options.CRIT:
			eq_crit += val;
			break;
		case Options.ASPD:
			eq_atkSpeed += val;
			break;
		case Options.HP:
			eq_hp += val;
			break;
		case Options.MP:
			eq_mp += val;
			break;
		case Options.HP_regen:
			eq_hpRegen += val;
			break;
		case Options.MP_regen:
			eq_mpRegen += val;
			break;
		case Options.STR:
			eq_STR += Mathf.FloorToInt(val);
			break;
		case Options.AGI:
			eq_AGI += Mathf.FloorToInt(val);
			break;
		case Options.INT:
			eq_INT += Mathf.FloorToInt(val);
			break;
		case Options.VIT:
			eq_VIT += Mathf.FloorToInt(val);
			break;
		case Options.CooldownReduce:
			eq_cdRed += val;
			break;
		case Options.StunResist:
			eq_stunResist += val;
			break;
		case Options.FlameResist:
			eq_flameResist += val;
			break;
		case Options.IceResist:
			eq_iceResist += val;
			break;
		case Options.PoisonResist:
			eq_poisonResist += val;
			break;
		case Options.Burst:
			eq_burst += val;
			break;
		case Options.Conserve:
			eq_conserve += val;
			break;
		case Options.Recharge:
			eq_recharge += val;
			break;
		case Options.Frenzy:
			eq_frenzy += val;
			break;
		case Options.Focus:
			eq_focus += val;
			break;
		case Options.Temper:
			eq_temper += val;
			break;
		case Options.LifeSteal:
			eq_lifesteal += val;
			break;
		case Options.ManaSteal:
			eq_manasteal += val;
			break;
		case Options.Resistance:
			eq_resistance += val;
			break;
		default:
			break;
		}
		
	}

	/// <summary>
	/// Base values come from player and a green bonus is appended only when it is positive. The
	/// damage bonus includes the passive, but it appears only when eq_dmg is above zero: base
	/// 120.7, eq_dmg 30 and p_dmg 3 give "120(+33)".
	/// </summary>
	void ShowSeparatedValues() {
		damage.text =  Mathf.FloorToInt(player.damage).ToString();
		defense.text =  Mathf.FloorToInt(player.defense).ToString();	
		critical.text = player.critical.ToString("F2") + "%";
		aspd.text = player.attackSpeed.ToString("F2") + "%";
		maxHp.text =  Mathf.FloorToInt(player.hp).ToString();	
		HpRegen.text = player.hpRegen.ToString("F2");	
		maxMp.text =  Mathf.FloorToInt(player.mp).ToString();	
		MpRegen.text = player.mpRegen.ToString("F2");

		CdRed.text =  player.cooldownRed.ToString("F2") + "%";	
		stunRes.text = player.stunResist.ToString("F2") + "%";	
		FireRes.text = player.flameResist.ToString("F2") + "%";	
		IceRes.text = player.iceResist.ToString("F2") + "%";
		PoisonRes.text = player.poisonResist.ToString("F2") + "%";

		if(eq_dmg > 0) {
			damage.text += bonusPrefix + (Mathf.FloorToInt(eq_dmg+p_dmg)) + bonusSuffix;
		}
		
		if(eq_def > 0) {
			defense.text += bonusPrefix + (Mathf.FloorToInt(eq_def)) + bonusSuffix;
		}
		
		if(eq_crit > 0 || p_crit > 0) {
			critical.text += bonusPrefix + (eq_crit+p_crit).ToString("F2") + "%" + bonusSuffix;
		}
		
		if(eq_atkSpeed > 0 || p_aspd > 0) {
			aspd.text += bonusPrefix + (eq_atkSpeed+p_aspd).ToString("F2") + "%" + bonusSuffix;
		}
		
		if(eq_hp > 0) {
			maxHp.text += bonusPrefix + (Mathf.FloorToInt(eq_hp)) + bonusSuffix;
		}
		
		if(eq_hpRegen > 0) {
			HpRegen.text += bonusPrefix + eq_hpRegen.ToString("F2") + bonusSuffix;
		}
		
		if(eq_mp > 0) {
			maxMp.text += bonusPrefix + (Mathf.FloorToInt(eq_mp)) + bonusSuffix;
		}
		
		if(eq_mpRegen > 0) {
			MpRegen.text += bonusPrefix + eq_mpRegen.ToString("F2") + bonusSuffix;
		}
		
		if(eq_cdRed > 0 || p_cd > 0) {
			CdRed.text += bonusPrefix + (eq_cdRed+p_cd).ToString("F2") + "%" + bonusSuffix;
		}
		
		if(eq_stunResist > 0 || p_stun > 0 || eq_resistance > 0){
			stunRes.text += bonusPrefix + (eq_stunResist+p_stun+eq_resistance).ToString("F2") + "%" + bonusSuffix;
		}
		
		if(eq_flameResist > 0 || eq_resistance > 0) {
			FireRes.text += bonusPrefix + (eq_flameResist+eq_resistance).ToString("F2") + "%" + bonusSuffix;
		}
		
		if(eq_iceResist > 0 || eq_resistance > 0) {
			IceRes.text += bonusPrefix + (eq_iceResist+eq_resistance).ToString("F2") + "%" + bonusSuffix;
		}
		
		if(eq_poisonResist > 0 || eq_resistance > 0) {
			PoisonRes.text += bonusPrefix + (eq_poisonResist+eq_resistance).ToString("F2") + "%" + bonusSuffix;
		}
	}

	/// <summary>
	/// Labels are overwritten only for stats with a nonzero bonus. Others keep their current text,
	/// which is the bare base value left by ShowSeparatedValues. Negative bonuses are applied here,
	/// while the separated view shows only positive ones.
	/// </summary>
	void ShowCombinedStats() {

		if(eq_dmg != 0) {
			damage.text = (Mathf.FloorToInt(player.damage + eq_dmg + p_dmg)).ToString();
		}
		
		if(eq_def != 0) {
			defense.text = (Mathf.FloorToInt(player.defense + eq_def)).ToString();
		}
		
		if(eq_crit != 0 || p_crit != 0) {
			critical.text = (player.critical + eq_crit + p_crit).ToString("F2") + "%";
		}
		
		if(eq_atkSpeed != 0 || p_aspd != 0) {
			aspd.text = (player.attackSpeed + eq_atkSpeed + p_aspd).ToString("F2") + "%";
		}
		
		if(eq_hp != 0) {
			maxHp.text = (Mathf.FloorToInt(player.hp + eq_hp)).ToString();
		}
		
		if(eq_hpRegen != 0) {
			HpRegen.text = (player.hpRegen + eq_hpRegen).ToString("F2");
		}
		
		if(eq_mp != 0) {
			maxMp.text = (Mathf.FloorToInt(player.mp + eq_mp)).ToString();
		}
		
		if(eq_mpRegen != 0) {
			MpRegen.text = (player.mpRegen + eq_mpRegen).ToString("F2");
		}
		
		if(eq_cdRed != 0 || p_cd != 0) {
			CdRed.text = (player.cooldownRed + eq_cdRed + p_cd).ToString("F2") + "%";
		}
		
		if(eq_stunResist != 0 || p_stun != 0 || eq_resistance != 0){
			stunRes.text = (player.stunResist + eq_stunResist + p_stun + eq_resistance).ToString("F2") + "%";
		}
		
		if(eq_flameResist != 0 || eq_resistance != 0) {
			FireRes.text = (player.flameResist + eq_flameResist + eq_resistance).ToString("F2") + "%";
		}
		
		if(eq_iceResist != 0 || eq_resistance != 0) {
			IceRes.text = (player.iceResist + eq_iceResist + eq_resistance).ToString("F2") + "%";
		}
		
		if(eq_poisonResist != 0 || eq_resistance != 0) {
			PoisonRes.text = (player.poisonResist + eq_poisonResist + eq_resistance).ToString("F2") + "%";
		}
	}

	/// <summary>
	/// All slots are hidden first, then filled in a fixed order with no gaps: with no Burst,
	/// Conserve 5 and Frenzy 10, slot 0 shows Conserve and slot 1 shows Frenzy.
	/// </summary>
	void ShowAbilitiesValues() {

		for(int i = 0; i < abilities.Length; ++i) {
			abilities[i].gameObject.SetActive(false);
		}

		int index = 0;
		if(eq_burst > 0){
			SetAbilityDesc(index, Options.Burst, eq_burst);
			index++;
		}
		
		if(eq_conserve > 0){
			SetAbilityDesc(index, Options.Conserve, eq_conserve);
			index++;
		}
		if(eq_recharge > 0){
			SetAbilityDesc(index, Options.Recharge, eq_recharge);
			++index;
		}
		if(eq_frenzy > 0){
			SetAbilityDesc(index, Options.Frenzy, eq_frenzy);
			index++;
		}
		if(eq_focus > 0){
			SetAbilityDesc(index, Options.Focus, eq_focus);
			index++;
		}
		if(eq_temper > 0){
			SetAbilityDesc(index, Options.Temper, eq_temper);
			index++;
		}
		
		if(eq_lifesteal > 0){
			SetAbilityDesc(index, Options.LifeSteal, eq_lifesteal);
			index++;
		}
		if(eq_manasteal > 0){
			SetAbilityDesc(index, Options.ManaSteal, eq_manasteal);
			index++;
		}
		if(eq_resistance > 0){
			SetAbilityDesc(index, Options.Resistance, eq_resistance);
			index++;
		}
	}

	/// <summary>
	/// Expects a slot whose children are named stat and desc; options without a case leave the slot
	/// active with its previous text.
	/// </summary>
	void SetAbilityDesc(int index, Options opt, float val) {
		abilities[index].gameObject.SetActive(true);
		UILabel stat = abilities[index].Find("stat").GetComponent<UILabel>();
		UILabel desc = abilities[index].Find("desc").GetComponent<UILabel>();
		
		switch(opt) {
		case Options.Burst:
			stat.text = "[FF5555]Limit Break + " +val.ToString("F2") + "%";
			// The shown MP cost increase is twice the bonus, so 7.5 reads as 15.00.
			desc.text = "Boost skill damage by [FFFF00]" + val.ToString("F2") + "%[-], but increase MP Consumption by [FFFF00]" + (val*2f).ToString("F2") + "%[-]";
			break;
		case Options.Conserve:
			stat.text = "[FF5555]Conserve + " +val.ToString("F2") + "%";
			desc.text = "Decrease MP consumption for all skills by [FFFF00]" + val.ToString("F2") + "%[-]" ;
			break;
		case Options.Recharge:
			stat.text = "[FF5555]Recharge + " +val.ToString("F2") + "%";
			desc.text = "Skills have [FFFF00]" + val.ToString("F2") + "%[-] chance of cooldown reset upon use";
			break;
		case Options.Frenzy:
			// Fury lasts 20 seconds, extended by val percent: 25 gives 20 + 5, shown as 25.00s.
			float dur = 20f + (20f*(val/100f));
			stat.text = "[FFAE00]Frenzy + " +val.ToString("F2") + "%";
			desc.text = "Fury duration increase to [FFFF00]" + dur.ToString("F2") + "s[-]";
			break;
		case Options.Focus:
			stat.text = "[FFAE00]Focus + " +val.ToString("F2") + "%";
			// The shown crit boost is a flat 30 plus the bonus, so 4 reads 34.00%.
			desc.text = "While on Fury, Critical rate is boosted by [FFFF00]" + (30f + val).ToString("F2") + "%[-]";
			break;
		case Options.Temper:
			stat.text = "[FFAE00]Temper + " +val.ToString("F2") + "%";
			desc.text = "Speeds Fury Gauge build up by [FFFF00]" + val.ToString("F2") + "%[-]";
			break;
		case Options.LifeSteal:
			stat.text = "[FF62FB]Life Steal + " +val.ToString("F2") + "%";
			desc.text = "Basic attacks have [FFFF00]" + val.ToString("F2") + "%[-] chance to recover a small portion of HP";
			break;
		case Options.ManaSteal:
			stat.text = "[FF62FB]Mana Steal + " +val.ToString("F2") + "%";
			desc.text = "Basic attacks have [FFFF00]" + val.ToString("F2") + "%[-] chance to recover a small portion of MP";
			break;
		case Options.Resistance:
			stat.text = "[FF62FB]Resistance + " +val.ToString("F2") + "%";
			desc.text = "Increase Stun and Elemental resistance by [FFFF00]" + val.ToString("F2") + "%[-]";
			break;
		}
	}
	
	//Add Stat Logic ---------
	public void AddSTR() {
		// Spending stops at zero points; Confirm, Cancel and ToggleCombine call Init, which
		// recomputes the balance.
		if(SP<=0) return;
		//if combined go back to show separated first
		if(showCombined){
			showCombined=false;
			ShowInfo();
		}

		// The combine toggle stays hidden while points are pending; Confirm and Cancel show it
		// again.
		combine.SetActive(false);

		tempStr+=1;
		Str.text = "[00ff00]" + tempStr;
		
		//damage increase by str
		if(player.character == Character.Alaster || player.character == Character.Louisa || player.character == Character.Soul) {
			// Pending points are the temp total minus base and equipment: with STR 20 and eq_STR
			// 5, two clicks make tempStr 27 and add twice the per-point rate to the saved damage.
			dmg = player.damage + (player.Patk() * (tempStr - STR - eq_STR));
			damage.text = "[00ff00]" + Mathf.FloorToInt(dmg);
			if(eq_dmg > 0) {
				damage.text += bonusPrefix + Mathf.FloorToInt(eq_dmg+p_dmg) + bonusSuffix;
			}
		}
		
		//defense
		def = player.defense + (player.Def() * (tempStr - STR - eq_STR));
		defense.text = "[00ff00]" + Mathf.FloorToInt(def);
		if(eq_def > 0) {
			defense.text += bonusPrefix + Mathf.FloorToInt(eq_def) + bonusSuffix;
		}
		
		//stun resistance increase by str
		stunResist = player.stunResist + (player.Stun() * (tempStr - STR - eq_STR));
		stunRes.text =  "[00ff00]" + stunResist.ToString("F2") + "%";	
		if(eq_stunResist > 0 || p_stun > 0){
			stunRes.text += bonusPrefix + (eq_stunResist + p_stun).ToString("F2") + "%" + bonusSuffix;
		}
		
		DecreaseSP();
	}
	
	public void AddAGI() {
		if(SP<=0) return;
		if(showCombined){
			showCombined=false;
			ShowInfo();
		}
		
		combine.SetActive(false);

		tempAgi+=1;
		Agi.text = "[00ff00]" + tempAgi;
		
		//attackSpeed
		atkSpeed = player.attackSpeed + (player.Aspd() * (tempAgi - AGI - eq_AGI));
		aspd.text = "[00ff00]" + atkSpeed.ToString("F2") + "%";
		if(eq_atkSpeed > 0){
			aspd.text += bonusPrefix + eq_atkSpeed.ToString("F2") + "%" + bonusSuffix;
		}
		
		//critical
		crit = player.critical + (player.Crit() * (tempAgi - AGI - eq_AGI));
		critical.text = "[00ff00]" + crit.ToString("F2") + "%";
		if(eq_crit > 0) {
			critical.text += bonusPrefix + eq_crit.ToString("F2") + "%" + bonusSuffix;
		}
		
		//cooldown reduction
		cdRed = player.cooldownRed + (player.CdRed() * (tempAgi - AGI - eq_AGI));
		CdRed.text = "[00ff00]" + cdRed.ToString("F2") + "%";
		if(eq_cdRed > 0) {
			CdRed.text += bonusPrefix + eq_cdRed.ToString("F2") + "%" + bonusSuffix;
		}
		
		DecreaseSP();
	}
	
	public void AddINT() {
		if(SP<=0) return;
		if(showCombined){
			showCombined=false;
			ShowInfo();
		}
		
		combine.SetActive(false);

		tempInt+=1;
		Int.text = "[00ff00]" + tempInt;
		
		//damage increase by int
		if(player.character==Character.Edna) {
			dmg = player.damage + (player.Matk() * (tempInt - INT - eq_INT));
			damage.text = "[00ff00]" + Mathf.FloorToInt(dmg);
			if(eq_dmg > 0) {
				damage.text += bonusPrefix + Mathf.FloorToInt(eq_dmg+p_dmg) + bonusSuffix;
			}
		}
		
		//mp & mpRegen increase by int
		mp = player.mp + (player.Mp() * (tempInt - INT - eq_INT));
		maxMp.text = "[00ff00]" + mp;
		if(eq_mp > 0) {
			maxMp.text += bonusPrefix + eq_mp + bonusSuffix;
		}
		
		//mp regen
		mpRegen = player.mpRegen + (player.MpRegen() * (tempInt - INT - eq_INT));
		MpRegen.text = "[00ff00]" + mpRegen.ToString("F2");
		if(eq_mpRegen > 0) {
			MpRegen.text += bonusPrefix + eq_mpRegen + bonusSuffix;
		}
		
		DecreaseSP();
	}
	
	public void AddVIT() {
		if(SP<=0) return;
		if(showCombined){
			showCombined=false;
			ShowInfo();
		}
		
		combine.SetActive(false);

		tempVit+=1;
		Vit.text = "[00ff00]" + tempVit;

		//hp & hpRegen
		hp = player.hp + (player.Hp() * (tempVit - VIT - eq_VIT));
		maxHp.text = "[00ff00]" + hp;
		if(eq_hp > 0) {
			maxHp.text += bonusPrefix + eq_hp + bonusSuffix;
		}
		
		//hp regen
		hpRegen =  player.hpRegen + (player.HpRegen() * (tempVit - VIT - eq_VIT));
		HpRegen.text = "[00ff00]" + hpRegen.ToString("F2");
		if(eq_hpRegen > 0) {
			HpRegen.text += bonusPrefix + eq_hpRegen + bonusSuffix;
		}
		
		//element resistances
		flameResist = player.flameResist + (player.EleRes() * (tempVit - VIT - eq_VIT));
		FireRes.text =  "[00ff00]" + flameResist.ToString("F2") + "%";
		if(eq_flameResist > 0) {
			FireRes.text += bonusPrefix + eq_flameResist.ToString("F2") + "%" + bonusSuffix;
		}
		
		iceResist = player.iceResist + (player.EleRes() * (tempVit - VIT - eq_VIT));
		IceRes.text = "[00ff00]" + iceResist.ToString("F2") + "%";
		if(eq_iceResist > 0) {
			IceRes.text += bonusPrefix + eq_iceResist.ToString("F2") + "%" + bonusSuffix;
		}
		
		poisonResist = player.poisonResist + (player.EleRes() * (tempVit - VIT - eq_VIT));
		PoisonRes.text = "[00ff00]" + poisonResist.ToString("F2") + "%";
		if(eq_poisonResist > 0) {
			PoisonRes.text += bonusPrefix + eq_poisonResist.ToString("F2") + "%" + bonusSuffix;
		}
		
		DecreaseSP();
	}
	
	void DecreaseSP() {
		//show details radio button
		ShowDetails();
		
		//set sp
		SP--;
		Sp.text = "SP : " + SP;
		
		//setup buttons
		reset.SetActive(false);
		cancel.SetActive(true);
		confirm.SetActive(true);

		if(SP==0){
			SetSPNotif(false);
		}else{
			SetSPNotif(true);
		}
	}
	
	public void Cancel() {
		//cancel pressed
		//if SP not yet saved, revert to previous
		
		Init();

		combine.SetActive(true);
		
		//setup buttons
		reset.SetActive(true);
		cancel.SetActive(false);
		confirm.SetActive(false);
		
	}
	
	public void Confirm() {
		//ok pressed
		//load all changes
		player.Str = tempStr - player.level - eq_STR;
		player.Agi = tempAgi - player.level - eq_AGI;
		player.Int = tempInt - player.level - eq_INT;
		player.Vit = tempVit - player.level - eq_VIT;

		// Only previews above the saved value are copied, because untouched previews were zeroed
		// by Init.
		if(dmg > player.damage) player.damage = dmg;
		if(def > player.defense) player.defense = def;
		if(crit > player.critical) player.critical = crit;
		if(atkSpeed > player.attackSpeed) player.attackSpeed = atkSpeed;
		
		if(hp > player.hp) player.hp = hp;
		if(hpRegen > player.hpRegen) player.hpRegen = hpRegen;
		if(mp > player.mp) player.mp = mp;
		if(mpRegen > player.mpRegen) player.mpRegen = mpRegen;
		
		if(cdRed > player.cooldownRed) player.cooldownRed = cdRed;
		
		if(stunResist > player.stunResist) player.stunResist = stunResist;
		if(flameResist > player.flameResist) player.flameResist = flameResist;
		if(iceResist > player.iceResist) player.iceResist = iceResist;
		if(poisonResist > player.poisonResist) player.poisonResist = poisonResist;
		
		// Saves before Init, because Init reloads player from GameDataManager and would otherwise
		// lose these edits.
		player.SaveAll ();

		Init();

		combine.SetActive(true);
		
		//setup buttons
		reset.SetActive(true);
		cancel.SetActive(false);
		confirm.SetActive(false);
		
	}
	
	public void Reset() {
		//reset pressed
		//set all allocated stats to 0 and restore base values
		
		PlayerAttributes pAttr = gdm.tempData;
		pAttr.LoadBaseStats();

		//initialize
		player.Str = 0;
		player.Agi = 0;
		player.Int = 0;
		player.Vit = 0;
		
		player.hp = pAttr.hp;
		player.mp = pAttr.mp;
		player.damage = pAttr.damage;
		player.critical = pAttr.critical;
		player.defense = pAttr.defense;
		player.attackSpeed = pAttr.attackSpeed;
		player.hpRegen = pAttr.hpRegen;
		player.mpRegen = pAttr.mpRegen;
		player.stunResist = pAttr.stunResist;
		player.flameResist = pAttr.flameResist;
		player.iceResist = pAttr.iceResist;
		player.poisonResist = pAttr.poisonResist;
		player.cooldownRed = pAttr.cooldownRed;
		
		player.SaveAll();

		showCombined = false;
		// Clears combined mode before Init so the labels are rebuilt in the separated format.
		Init();
		
		//Set SP remain notif
		SetSPNotif(SP != 0);
	}
	
	public void OpenStatus() {
		// Reloads data on each open, so changes made elsewhere since the last open appear.
		Init();
		
		equip.Init(false);
		
		// The window is shown and hidden through its UIWidget alpha rather than by deactivating
		// it.
		GetComponent<UIWidget>().alpha = 1f;
		
		defLabel.text = GetDef();
	}
	
	public void CloseStatus() {
		//close btn pressed
		defTooltip.SetActive(false);

		GetComponent<UIWidget>().alpha = 0f;
		
		// Unity's null check skips hiding details if Init has never run and detail is unassigned.
		if(detail) {
			HideDetails();
		}
		
		CloseViewer();

	}
	
	
	/// <summary>
	/// Details and abilities are mutually exclusive: opening or closing one always closes the
	/// other.
	/// </summary>
	public void ToggleDetails() {
		detailOpen=!detailOpen;
		detail.gameObject.SetActive(detailOpen);
		
		abilityOpen = false;
		ability.gameObject.SetActive(false);

		if(detailOpen) detailToggle.text = "Hide details ";
		else detailToggle.text = "Show details ";
		abilityToggle.text = "Show abilities ";
	}
	
	public void ShowDetails() {
		detailOpen=true;
		
		abilityOpen=false;
		detail.gameObject.SetActive(true);
		ability.gameObject.SetActive(false);

		detailToggle.text = "Hide details ";
		abilityToggle.text = "Show abilities";

		equip.CloseViewer();
	}

	public void HideDetails(){
		detailOpen=false;
		defTooltip.SetActive(false);
		detail.gameObject.SetActive(false);
		
		detailToggle.text = "Show details ";
	}
	
	public void ToggleAbilities() {
		abilityOpen=!abilityOpen;
		ability.gameObject.SetActive(abilityOpen);
		
		detailOpen = false;
		defTooltip.SetActive(false);
		detail.gameObject.SetActive(false);
		
		if(abilityOpen) abilityToggle.text = "Hide abilities ";
		else abilityToggle.text = "Show abilities ";
		detailToggle.text = "Show details";
		// Slots are rebuilt on every toggle, including when the panel is being closed.
		ShowAbilitiesValues();
	}
	
	public void ShowAbilities() {
		abilityOpen=true;
		
		detailOpen = false;
		ability.gameObject.SetActive(true);
		detail.gameObject.SetActive(false);
		
		abilityToggle.text = "Hide abilities ";
		detailToggle.text = "Show details";
		ShowAbilitiesValues();
		equip.CloseViewer();
	}

	public void HideAbilities(){
		abilityOpen=false;
		ability.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Any exception is swallowed, so a call made before playerEq or its viewer exists does
	/// nothing.
	/// </summary>
	public void CloseViewer() {
		try {
		playerEq.viewer.gameObject.SetActive(false);
		}catch(System.Exception){

		}
	}
	
	public void ToggleCombine() {
		showCombined = !showCombined;

		// Turning combined mode off calls Init to rebuild the separated text, since the combined
		// view overwrote the labels.
		if(!showCombined){
			Init();
		}
		ShowInfo();
	}

	void SetSPNotif(bool state) {
		foreach(GameObject notif in SpRemains){
			notif.SetActive(state);
		}
	}

	public void ToggleTooltip() {
		defTooltip.SetActive(!defTooltip.activeSelf);
	}

	public void ShowDefTooltip() {
		defTooltip.SetActive(true);
	}

	public void HideDefTooltip() {
		defTooltip.SetActive(false);
	}

	/// <summary>
	/// Builds five tooltip lines for enemies 10 and 5 levels below, equal to, and 5 and 10 levels
	/// above the character. The two lower levels are clamped to 1, so level 8 lists enemy levels 1,
	/// 3, 8, 13 and 18.
	/// </summary>
	string GetDef() {
		string temp ;
		// Level comes from charReference, while defense comes from the loaded player data.
		int currentLevel = charReference.level;
		
		float levelValue;
		float dr;
		
		// Uses saved defense plus the equipment bonus; points still pending are not included.
		float playerDef = player.defense + eq_def;

		int enemyLvl;
		//level -10
		enemyLvl = currentLevel - 10;
		if (enemyLvl < 1) {
			enemyLvl = 1;
		}
		levelValue = GameUtility.GetLevelPoint(enemyLvl);
		// Defense is divided by the value GameUtility.GetLevelPoint returns for the enemy level,
		// then formatted to two decimals.
		dr = playerDef / levelValue;
		
		temp = "[ffff00]" + dr.ToString ("F2") + "%[-] damage reduction against enemy Lv" + enemyLvl  +"\n";
		
		//level -5
		enemyLvl = currentLevel - 5;
		if (enemyLvl < 1) {
			enemyLvl = 1;
		}
		levelValue = GameUtility.GetLevelPoint(enemyLvl);
		dr = playerDef / levelValue;
		temp+= "[ffff00]" + dr.ToString ("F2") + "%[-] damage reduction against enemy Lv" + enemyLvl  +"\n";
		
		//equal lvl
		enemyLvl = currentLevel;
		levelValue = GameUtility.GetLevelPoint(enemyLvl);
		dr = playerDef / levelValue;
		temp+= "[ffff00]" + dr.ToString ("F2") + "%[-] damage reduction against enemy Lv" + enemyLvl  +"\n";
		
		//level +5
		enemyLvl = currentLevel + 5;
		levelValue = GameUtility.GetLevelPoint(enemyLvl);
		dr = playerDef / levelValue;
		temp+= "[ffff00]" + dr.ToString ("F2") + "%[-] damage reduction against enemy Lv" + enemyLvl  +"\n";
		
		//level +10
		enemyLvl = currentLevel + 10;
		levelValue = GameUtility.GetLevelPoint(enemyLvl);
		dr = playerDef / levelValue;
		temp+= "[ffff00]" + dr.ToString ("F2") + "%[-] damage reduction against enemy Lv" + enemyLvl;

		return temp;
	}

}
