/*
 * Moves a player character from an on-screen joystick, on-screen buttons and the Z and T keys, and
 * drives an animator that starts attacks, a roll and four skills. Each button handler only checks
 * its gates (game state, canSkill, stun, silence, cooldown, MP) and sets an animator trigger.
 * Separate methods spawn the slash and skill prefabs, compute damage and set cooldowns. A soul
 * counter shown by SoulBeads is filled in batches by AddSoul and spent through CanUseSoul, mostly
 * while Violent Reap charges. The flags canMove, canSkill, canRoll and commandInput are shared by
 * the update loop, the handlers and the state methods; Die clears all of them. SettingInput looks
 * up the controls lazily and does nothing until AllSkillInitialized has been called.
 */
using System.Collections;
using UnityEngine;

public class SoulControl : CharacterControl {

  public bool autoTarget;
  public GameObject scratchFx;
  public AlasterControl.SlashFXInfo scratch;
  public AudioClip[] clips;
  [HideInInspector] public PlayerStatus status;

  /// <summary>
  /// Cached in Start, together with the animator and audio source, from components on the same
  /// GameObject.
  /// </summary>
  private PlayerHealth health;
  private Animator anim;
  private AudioSource m_audio;

  private SkillButton ss;
  private SkillButton vr;
  private SkillButton dc;
  private SkillButton se;

  private bool holdZ;
  private bool stunned;
  /// <summary>
  /// Attack presses counted since the last EnableMove; the first press goes straight to the
  /// animator's "attack" integer through EndCommandInput.
  /// </summary>
  private int atkIndex;
  private float h, v;
  private VCAnalogJoystickBase dpad;
  private VCButtonBase btnAttack;
  private VCButtonBase btnRoll;
  private VCButtonBase btnSs;
  private VCButtonBase btnVr;
  private VCButtonBase btnDc;
  private VCButtonBase btnSe;

  private bool allSkillInitialized;
  private bool hitting;
  private bool vreapCharge;

  private float count;
  private float duration = 0.015f;

  private float chargetimer;
  private float vreapThreshold = 0.3f;

  public bool disableUpdate;

  private SoulBeads soulBeads;
  [HideInInspector] public int soulAmount;

  /// <summary>
  /// Upper bound for soulAmount; UpdateSoulAcquirement clamps to it and AddSoul stops queueing once
  /// soulAmount has reached it.
  /// </summary>
  private int maxSoul = 10;
  /// <summary>
  /// Caps how many souls AddSoul can queue in one 0.2 second acquisition window.
  /// </summary>
  private int maxAcquiredSoul = 3;
  private int acquiredSoul;
  private float soulCdTimer;

  /// <summary>
  /// Number of successful charge ticks in the current Violent Reap hold; it is passed to the
  /// spawned reap in ViolentReap.
  /// </summary>
  private float vreapSoulLevel;
  private bool acquiringSoul;
  private bool isVreapCharging;

  [Header("Dodge Mech")]
  public GameObject[] objToHide;
  public ParticleSystem onDodgeStart;
  public ParticleSystem onDodgeEnd;

  [Header("Skills")]

  public GameObject slash1;
  public GameObject slash1Up;
  public GameObject slash2;
  public GameObject slash2Up;
  public AlasterControl.SlashFXInfo slash1pivot;
  public AlasterControl.SlashFXInfo slash2pivot;

  // A
  public GameObject soulSnatch;
  public AlasterControl.SlashFXInfo ssPivot;

  // B
  public GameObject violentReap;
  public Transform vreapFollow;
  public ParticleSystem vreapChargeFx;
  public ParticleSystem vreapChargeFx2;
  public ParticleSystem vreapAddFx;
  public ParticleSystem vreapAddFx2;

  // C
  public GameObject dreadChasm;
  private bool dreadChasmActive;

  // D
  public GameObject soulEruption;

  public GameObject powerStomp;

  public Transform blackHoleSrc;

  private TweenScale darkWings;
  private Transform closest;

  private SkillButton sbRoll;
  [HideInInspector] public bool empoweredSlash;
  private GameObject vreap;

  public Transform weaponHolder;
  private MeshFilter wpMesh;
  private MeshRenderer wpRenderer;
  private GameObject dchasm;

  private bool silenced;
  
  public bool overrideMove = true;
  /// <summary>
  /// Gate flags read by the update loop and the handlers; methods such as DisableMove/EnableMove
  /// and UsingSkill/SkillOver toggle them, and Die clears all four.
  /// </summary>
  bool commandInput = true;
  bool canMove = true;
  bool canSkill = true;
  bool canRoll = true;

  void Start () {

    // On first run both preferences are written as 1. autoTarget is set true explicitly, while
    // overrideMove keeps its field default.
    if(!PlayerPrefs.HasKey("autotarget")){

      PlayerPrefs.SetInt("autotarget", 1);
      autoTarget = true;

    }else{

      autoTarget = PlayerPrefs.GetInt("autotarget") == 1 ? true : false;
    }

    if(!PlayerPrefs.HasKey("overrideMovement")){

      PlayerPrefs.SetInt("overrideMovement", 1);

    }else{

      overrideMove = PlayerPrefs.GetInt("overrideMovement") == 1 ? true : false;
    }

    status = GetComponent<PlayerStatus>();
    health = GetComponent<PlayerHealth>();
    anim = GetComponent<Animator>();
    m_audio = GetComponent<AudioSource>();
    soulBeads = GameManager.instance.soulBeads.GetComponent<SoulBeads>();

    soulBeads.Draw(soulAmount);



    // Requires objToHide to hold at least five entries, with a TweenScale on the fifth; StartWings
    // and EndWings play it forward and in reverse.
    darkWings = objToHide[4].GetComponent<TweenScale>();
  }

  void Update () {

    if(disableUpdate)
      return;

    // A stun freezes all per-frame input, including the joystick read, until CheckStunEnd clears
    // the flag.
    if(stunned)
      return;

    SettingInput();

    h = dpad.AxisXRaw;
    v = dpad.AxisYRaw;
    holdZ = btnAttack.Pressed;

    if(status.manager){

      // In the HOLD state, speed is forced to 0 so the run animation stops, and movement, combat,
      // soul and charge updates are all skipped.
      if(status.manager.state == GAME_STATE.HOLD){

        anim.SetFloat("speed", 0);
        return;
      }

      UpdateMovement();
      UpdateCombat();
      UpdateSoulAcquirement();
      UpdateViolentReapCharge();
    }

    // Pressing T fills souls to maxSoul, redraws the beads and folds the wings. This check runs
    // even when status.manager is null.
    if(Input.GetKeyDown(KeyCode.T)){

      soulAmount = maxSoul;
      soulBeads.Draw(soulAmount);
      EndWings();
    }
  }

  void UpdateMovement(){

    // Movement needs both flags, so skills and attack animations that clear either one pin the
    // character in place.
    if(canSkill && canMove){

      if (h != 0 || v != 0) {

        Rotating(h, v);
        // Translates along local forward after Rotating has turned the character toward the input,
        // so speed is the same in every direction.
        transform.Translate(Vector3.forward * status.moveSpeed * Time.deltaTime);
        anim.SetFloat("speed", 1);

      }else{

        anim.SetFloat("speed", 0);
      }
    }
  }

  void UpdateCombat(){

    if (status.manager.state != GAME_STATE.HOLD) {
      if(canSkill){

        anim.SetBool("z",holdZ);

        // Only the first Z press while commandInput is open sends the attack index to the animator
        // at once. Later presses only raise atkIndex, which reaches the animator the next time
        // EndCommandInput runs.
        if(commandInput){

          if(Input.GetKeyDown(KeyCode.Z)){

            atkIndex++;

            if(atkIndex == 1){

              EndCommandInput();
            }

            commandInput = false;
          }
        }
      }
    }
  }

  void UpdateSoulAcquirement(){

    if(!acquiringSoul)
      return;

    // Souls from AddSoul are committed 0.2 seconds after the window opens. For example, with
    // soulAmount 9 and three queued souls, min(9 + 3, 10) gives 10.
    soulCdTimer += Time.deltaTime;

    if(soulCdTimer >= .2f){

      soulAmount = Mathf.Min(soulAmount + acquiredSoul, maxSoul);

      soulBeads.Draw(soulAmount);

      soulCdTimer = 0;
      acquiringSoul = false;
      acquiredSoul = 0;
    }
  }

  void UpdateViolentReapCharge(){

    if(!isVreapCharging)
      return;

    // One charge tick every vreapThreshold (0.3) seconds; holding for about 1.5 seconds with
    // enough resources gives five ticks and shows the second charge effects.
    chargetimer += Time.deltaTime;

    if(chargetimer >= vreapThreshold){

      chargetimer = 0;

      // Because of short-circuiting, CanUseSoul, which can deduct a soul, is reached only after
      // the soul-or-fury check and the MP check pass.
      if((status.furyActivated || soulAmount >= 1) && status.HaveEnoughMP(2) && CanUseSoul(1)){

        vreapSoulLevel++;

        m_audio.PlayOneShot(clips[8]);
        
        if(vreapSoulLevel >= 5){

          vreapChargeFx2.gameObject.SetActive(true);

          vreapAddFx2.gameObject.SetActive(true);
        }

        vreapAddFx.Play();
      
      }else{

        // When a tick can't be paid, the charge releases on its own, the same way
        // BtnViolentReapReleased does.
        if(vreapChargeFx)
          vreapChargeFx.Stop();

        health.StunResOn(false);
        
        isVreapCharging = false;
        
        anim.SetTrigger("release");
      }
    }
  }

  public bool CanUseSoul(int amt){

    // While fury is active, souls are never deducted and UseFuryPoint(0) is called instead.
    if(status.furyActivated){

      status.UseFuryPoint(0);

      return true;
    }

    //soul reserve chance
    if(soulAmount - amt >= 0){

      float reserveChance = Random.Range(0,100f);

      if(reserveChance > status.soulReserve_chance){

        soulAmount -= amt;
      }

      soulBeads.Draw(soulAmount);

      return true;
    }

    return false;
  }

  void Rotating(float horizontal,float vertical){
    // Create a new vector of the horizontal and vertical inputs.
    Vector3 targetDirection = new Vector3(horizontal, 0,vertical);

    // Input is turned into camera space and flattened so the character only yaws. Callers guard
    // against zero input, because LookRotation of a zero vector gives no usable facing.
    Vector3 relativeDirection = Camera.main.transform.TransformDirection(targetDirection);
    relativeDirection.y = 0;
    Quaternion targetRotation = Quaternion.LookRotation(relativeDirection, Vector3.up);
    transform.rotation = targetRotation;
  }

  Transform GetClosestEnemy(){

    Transform closest = null;

    float closestDistance = Mathf.Infinity;

    // Searches within 50 units on the Enemy and Chest layers; << binds tighter than |, so the mask
    // is the union of both layer bits.
    Collider[] objects = Physics.OverlapSphere(transform.position,50f,1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Chest"));

    foreach (Collider obj in objects)
    {
      float distance = (obj.transform.position - transform.position).magnitude;

      // A strict comparison keeps the first collider found at equal distance; with no hits the
      // method returns null.
      if (distance < closestDistance) {

        closestDistance = distance;
        closest = obj.transform;
      }
    }

    return closest;
  }

  /// <summary>
  /// Always snaps to the closest target when there is no directional input. With input, facing is
  /// left to CheckOverrideMove.
  /// </summary>
  void LookAtClosestEnemy(){

    if(h == 0 && v == 0){
      
      Transform _closest = GetClosestEnemy();

      if(_closest){

        // Uses the character's own y so LookAt never tilts it up or down.
        transform.LookAt(new Vector3(_closest.position.x, transform.position.y, _closest.position.z));
      }
      
    }else{

      CheckOverrideMove();
    }
  }

  /// <summary>
  /// Same as LookAtClosestEnemy, but does nothing at all when the autoTarget preference is off.
  /// </summary>
  void LookAtClosestEnemySecondary(){

    if(!autoTarget)
      return;

    if(h == 0 && v == 0){
      
      Transform _closest = GetClosestEnemy();
      
      if(_closest){

        transform.LookAt(new Vector3(_closest.position.x, transform.position.y, _closest.position.z));
      }
      
    }else{

      CheckOverrideMove();
    }
  }

  void CheckOverrideMove(){

    // With overrideMove on, the closest target wins over the joystick direction; with it off,
    // facing is left to the input.
    if(overrideMove){

      Transform _closest = GetClosestEnemy();

      if(_closest){

        transform.LookAt(new Vector3(_closest.position.x, transform.position.y, _closest.position.z));
      }
    }else{

      return;
    }
  }

  public void AllSkillInitialized(){

    allSkillInitialized = true;
  }

  /// <summary>
  /// Called every frame from Update. Each control is looked up once and skipped after that. A skill
  /// button whose level is 0 is hidden and gets no handler or SkillButton, so the matching ss, vr,
  /// dc or se stays null until an Unlock method fills it.
  /// </summary>
  public void SettingInput(){

    if(!allSkillInitialized)
      return;

    if(!dpad){

      dpad = VCAnalogJoystickBase.GetInstance("DPad");
    }

    if(!btnAttack){

      btnAttack = VCButtonBase.GetInstance("Btn_Atk");

      if(btnAttack)
        btnAttack.OnPress = BtnAttackPressed;
    }

    if(!btnRoll){

      btnRoll = VCButtonBase.GetInstance("Btn_Roll");

      if(btnRoll){

        sbRoll = btnRoll.GetComponent<SkillButton>();

        btnRoll.OnPress = BtnRollPressed;
      }
    }

    if(!btnSs){

      btnSs = VCButtonBase.GetInstance("Btn_SS");

      if(btnSs){

        if(status.skillA.level == 0){
          
          btnSs.gameObject.SetActive(false);
        
        }else{

          btnSs.gameObject.SetActive(true);
          btnSs.OnPress = BtnSoulSnatchPressed;

          ss = btnSs.GetComponent<SkillButton>();
        }
        
      }
    }

    if(!btnVr){

      btnVr = VCButtonBase.GetInstance("Btn_VR");

      if(btnVr){

        if(status.skillB.level == 0){

          btnVr.gameObject.SetActive(false);
        }else{

          btnVr.gameObject.SetActive(true);
          btnVr.OnPress = BtnViolentReapPressed;
          // Violent Reap is the only skill with a release handler, because holding the button
          // charges it.
          btnVr.OnRelease = BtnViolentReapReleased;

          vr = btnVr.GetComponent<SkillButton>();
        }
        
      }
    }

    if(!btnDc){

      btnDc = VCButtonBase.GetInstance("Btn_DC");

      if(btnDc){

        if(status.skillC.level == 0){

          btnDc.gameObject.SetActive(false);
        }else{

          btnDc.gameObject.SetActive(true);
          btnDc.OnPress = BtnDreadChasmPressed;

          dc = btnDc.GetComponent<SkillButton>();
        }
        
      }
    }


    if(!btnSe){

      btnSe = VCButtonBase.GetInstance("Btn_SE");

      if(btnSe){

        if(status.skillD.level == 0){
          
          btnSe.gameObject.SetActive(false);
        
        }else{

          btnSe.gameObject.SetActive(true);

          btnSe.OnPress = BtnSoulEruptionPressed;

          se = btnSe.GetComponent<SkillButton>();
        }
      }
    }
  }

  /// <summary>
  /// Hides every object in objToHide and plays the dodge start effect; DashEnd reverses this, and
  /// Stunned calls DashEnd so a stun never leaves them hidden.
  /// </summary>
  void Dash(){

    foreach(GameObject obj in objToHide){

      obj.SetActive(false);
    }

    if(onDodgeStart){

      onDodgeStart.Play();
    }
  }

  public void DashEnd(){

    foreach(GameObject obj in objToHide){

      obj.SetActive(true);
    }

    if(onDodgeEnd){

      onDodgeEnd.Play();
    }
  }

  void DisableMove(){

    canMove = false;

    // Applies the current joystick direction once as movement locks, so the committed action faces
    // where the player is pushing.
    if (h != 0 || v != 0) {

      Rotating(h, v);
    }
  }

  public void EnableMove(){
    
    canMove = true;
    // Reopens the combo: atkIndex is reset and commandInput reopened along with movement.
    atkIndex = 0;
    commandInput = true;
  }

  void UsingSkill(){
    
    canSkill = false;
  }
  
  public void SkillOver(){
    
    canSkill = true;
  }

  void InvulnerableState(){

    GetComponent<PlayerHealth>().ChangeInvulnerableState();
  }

  void NormalState(){

    gameObject.layer = 8;
  }

  void StartCommandInput(){

    commandInput = true;
  }

  void EndCommandInput(){

    commandInput = false;

    anim.SetInteger("attack", atkIndex);

    // The empower roll happens only while atkIndex is below 3. For example, with soulAtk_chance
    // 25, rolls below 25 make the next Slash1 or Slash2 spawn its "Up" variant.
    if(atkIndex < 3){

      float empowerChance = Random.Range(0,100f);

      if(empowerChance < status.soulAtk_chance){

        empoweredSlash = true;

      }else{

        empoweredSlash = false;
      }
    }
  }

  void LookAtClosest(){

    LookAtClosestEnemy();
  }

  void DisableRoll(){

    canRoll = false;
  }

  void EnableRoll(){

    canRoll = true;
  }

  void BtnAttackPressed(VCButtonBase btn){

    if(status.manager.state == GAME_STATE.HOLD)
      return;

    if(stunned)
      return;

    if(commandInput){
        
      atkIndex++;

      if(atkIndex == 1){ EndCommandInput(); }

      commandInput = false;
    }
  }

  void BtnRollPressed(VCButtonBase btn){

    if(status.manager.state == GAME_STATE.HOLD)
      return;

    // The cooldown check comes before the stun check, so a stunned player pressing roll on
    // cooldown still sees the cooldown popup.
    if(!sbRoll.IsReady()){

      HudManager.instance.PopCooldown(transform,3,sbRoll.remainingTime);

      return;
    }

    if(stunned)
      return;

    if(!canRoll){
      
      return;
    }

    if (h != 0 || v != 0) {

      Rotating(h, v);
    }

    anim.SetTrigger("roll");

    // Cooldown reduction is applied as a percentage of the base; for example, cd_Roll 5 with
    // cooldownReduction 20 gives 5 − 0.2 × 5 = 4.
    btnRoll.GetComponent<SkillButton>().SetCooldown(status.cd_Roll - ((status.cooldownReduction / 100) * status.cd_Roll));

    CombatCamera.instance.ReturnTarget();

  }

  void BtnSoulSnatchPressed(VCButtonBase btn){

    if(status.manager.state == GAME_STATE.HOLD)
      return;

    if(!canSkill)
      return;

    if(stunned)
      return;

    if(silenced){

      HudManager.instance.PopSilenced(transform,3);

      return;
    }

    if(!ss.IsReady()){

      HudManager.instance.PopCooldown(transform,3,ss.remainingTime);

      return;
    }

    // MP is only checked here; nothing in this handler deducts it.
    if(!status.HaveEnoughMP(1)){

      return;
    }

    LookAtClosestEnemy();

    anim.SetTrigger("soulsnatch");
  }

  void BtnViolentReapPressed(VCButtonBase btn){

    if(status.manager.state == GAME_STATE.HOLD)
      return;

    if(!canSkill)
      return;

    if(stunned)
      return;

    if(silenced){

      HudManager.instance.PopSilenced(transform,3);

      return;
    }

    if(!vr.IsReady()){

      HudManager.instance.PopCooldown(transform,3,vr.remainingTime);

      return;
    }

    if(!status.HaveEnoughMP(2)){

      return;
    }

    // Starts the per-frame charge ticks in UpdateViolentReapCharge and turns on stun resistance
    // until release.
    isVreapCharging = true;

    health.StunResOn(true);

    if(vreapChargeFx)
      vreapChargeFx.Play();

    vreapChargeFx2.gameObject.SetActive(false);
    vreapAddFx2.gameObject.SetActive(false);

    vreapSoulLevel = 0;

    // Clears any leftover "release" trigger so an earlier release can't end this charge at once.
    anim.ResetTrigger("release");

    anim.SetTrigger("reap");

    LookAtClosestEnemy();
  }

  void BtnViolentReapReleased(VCButtonBase btn){

    if(!isVreapCharging)
      return;

    health.StunResOn(false);

    isVreapCharging = false;

    if(vreapChargeFx)
      vreapChargeFx.Stop();

    anim.SetTrigger("release");
  }

  void BtnDreadChasmPressed(VCButtonBase btn){

    // Pressing again while the chasm is active ends it before any other gate is checked, so it can
    // be ended even while stunned, silenced or in HOLD.
    if(dreadChasmActive){

      DreadChasmEnd();
      
      return;
    }

    if(status.manager.state == GAME_STATE.HOLD)
      return;

    if(!canSkill)
      return;

    if(stunned)
      return;

    if(silenced){

      HudManager.instance.PopSilenced(transform,3);

      return;
    }

    if(!dc.IsReady()){

      HudManager.instance.PopCooldown(transform,3,dc.remainingTime);

      return;
    }

    if(!status.HaveEnoughMP(3)){

      return;
    }

    if(!dreadChasmActive){

      anim.SetTrigger("chasm");
    }
  }

  void BtnSoulEruptionPressed(VCButtonBase btn){

    if(status.manager.state == GAME_STATE.HOLD)
      return;

    if(!canSkill)
      return;

    if(stunned)
      return;

    if(silenced){

      HudManager.instance.PopSilenced(transform,3);

      return;
    }

    if(!se.IsReady()){

      HudManager.instance.PopCooldown(transform,3,se.remainingTime);

      return;
    }

    if(!status.HaveEnoughMP(4)){

      return;
    }

    anim.SetTrigger("erupt");
  }

  /// <summary>
  /// Public entry for the berserk skill; it sets the animator trigger, marks fury as no longer
  /// ready and turns on stun resistance. PowerStomp then activates fury.
  /// </summary>
  public void BtnAwakenPressed(){

    if(status.manager.state == GAME_STATE.HOLD)
      return;

    if(!canSkill)
      return;

    if(stunned)
      return;

    anim.SetTrigger("berserk");

    status.manager.UnreadyFury();

    health.StunResOn(true);
  }

  void Slash1(){

    if(empoweredSlash){

      // Spawns at the pivot's offset turned into world space by the character's rotation, with the
      // pivot's rotation added on top of the character's.
      Instantiate(slash1Up,transform.position+(transform.TransformDirection(slash1pivot.relativePos)),transform.rotation*Quaternion.Euler(slash1pivot.relativeRot));

    }else{

      Instantiate(slash1,transform.position+(transform.TransformDirection(slash1pivot.relativePos)),transform.rotation*Quaternion.Euler(slash1pivot.relativeRot));
    }
  }

  void Slash2(){

    if(empoweredSlash){
      Instantiate(slash2Up,transform.position+(transform.TransformDirection(slash2pivot.relativePos)),transform.rotation*Quaternion.Euler(slash2pivot.relativeRot));

    }else{

      Instantiate(slash2,transform.position+(transform.TransformDirection(slash2pivot.relativePos)),transform.rotation*Quaternion.Euler(slash2pivot.relativeRot));
    }
  }

  void Scratch(){

    Instantiate(scratchFx,transform.position+(transform.TransformDirection(scratch.relativePos)),transform.rotation*Quaternion.Euler(scratch.relativeRot));
  }

  void SoulSnatch(){

    GameObject _ss = Instantiate(soulSnatch,transform.position+(transform.TransformDirection(ssPivot.relativePos)),transform.rotation*Quaternion.Euler(ssPivot.relativeRot));

    // Damage doubles at 5 or more souls. For example, damage 100, skill damage 150, m 2 and burst
    // 10: 100 × 1.5 × 2 = 300, then 300 + 30 = 330.
    float m = soulAmount >= 5 ? 2 : 1;

    float totalDmg = status.damage * (status.skillA.damage / 100) * m;

    totalDmg += (totalDmg * status.burst / 100);
 
    _ss.GetComponent<SoulSoulSnatch>().SetDamage(transform,totalDmg,status.critical);

    //refresh chance
    float refreshChance = Random.Range(0,100);

    if(refreshChance < status.AT_refresh){

      btnSs.GetComponent<SkillButton>().SetCooldown(.5f);

    }else{

      btnSs.GetComponent<SkillButton>().SetCooldown(status.skillA.cooldown - ((status.cooldownReduction / 100) * status.skillA.cooldown));
    }

    status.SkillUseA();
  }

  void ViolentReap(){

    // The weapon's first child MeshFilter and its MeshRenderer are cached on first use and handed
    // to the reap with the charge level.
    if(!wpMesh){
      wpMesh = weaponHolder.GetChild(0).GetComponent<MeshFilter>();
    }

    if(!wpRenderer){

      wpRenderer = wpMesh.GetComponent<MeshRenderer>();
    }

    float totalDmg = status.damage * (status.skillB.damage / 100);

    totalDmg += (totalDmg * status.burst / 100);

    // Kept in vreap so ViolentReapEnd can end the same instance; ViolentReapEnd needs ViolentReap
    // to have run first.
    vreap = Instantiate(violentReap,transform.position,violentReap.transform.rotation);

    vreap.GetComponent<SoulViolentReap>().SetDamage(transform,totalDmg,status.critical,vreapFollow,vreapSoulLevel,wpMesh.mesh,wpRenderer.material);

    //refresh chance
    float refreshChance = Random.Range(0,100);

    if(refreshChance < status.AT_refresh){

      btnVr.GetComponent<SkillButton>().SetCooldown(.5f);

    }else{

      btnVr.GetComponent<SkillButton>().SetCooldown(status.skillB.cooldown - ((status.cooldownReduction / 100) * status.skillB.cooldown));
    }

    status.SkillUseB();
  }

  void ViolentReapEnd(){

    vreap.GetComponent<SoulViolentReap>().SkillEnd();
  }

  void DreadChasm(){

    // Unlike the other skills, the cooldown is not set here but in DreadChasmEnd, so it starts
    // only when the chasm ends.
    dreadChasmActive = true;

    float totalDmg = status.damage * (status.skillC.damage / 100);

    totalDmg += (totalDmg * status.burst / 100);

    dchasm = Instantiate(dreadChasm,transform.position,dreadChasm.transform.rotation);

    dchasm.GetComponent<SoulDreadChasm>().SetDamage(transform,totalDmg,0);

    status.SkillUseC();
  }

  public void DreadChasmEnd(){

    dreadChasmActive = false;

    // Depends on dchasm having been set by DreadChasm.
    dchasm.GetComponent<SoulDreadChasm>().ForceEnd();
    
    //refresh chance
    float refreshChance = Random.Range(0,100);

    if(refreshChance < status.AT_refresh){

      btnDc.GetComponent<SkillButton>().SetCooldown(.5f);

    }else{

      btnDc.GetComponent<SkillButton>().SetCooldown(status.skillC.cooldown - ((status.cooldownReduction / 100) * status.skillC.cooldown));
    }
  }

  void SoulEruption(){

    float totalDmg = status.damage * (status.skillD.damage / 100);

    totalDmg += (totalDmg * status.burst / 100);

    // Spawned at blackHoleSrc with no rotation rather than at the character.
    GameObject se = Instantiate(soulEruption,blackHoleSrc.position,Quaternion.identity);

    se.GetComponent<SoulSoulEruption>().SetDamage(transform,totalDmg,status.critical);

    //refresh chance
    float refreshChance = Random.Range(0,100);

    if(refreshChance < status.AT_refresh){

      btnSe.GetComponent<SkillButton>().SetCooldown(.5f);

    }else{

      btnSe.GetComponent<SkillButton>().SetCooldown(status.skillD.cooldown  - ((status.cooldownReduction / 100) * status.skillD.cooldown));
    }

    status.SkillUseD();
  }

  public void AddSoul(){

    // Both limits are checked against committed souls and the pending batch, so hits beyond three
    // in one window are dropped.
    if(soulAmount >= maxSoul)
      return;

    if(acquiredSoul >= maxAcquiredSoul)
      return;

    acquiredSoul++;

    acquiringSoul = true;
  }

  void StartWings(){

    darkWings.PlayForward();

    GetComponent<DynamicBone>().enabled = true;
  }

  public void EndWings(){

    darkWings.PlayReverse();

    GetComponent<DynamicBone>().enabled = false;
  }

  void PowerStomp(){

    status.manager.ActivateFury();

    GameObject ps = Instantiate(powerStomp,transform.position,powerStomp.transform.rotation);

    // Damage is a fixed 60 percent of base damage, with no skill percentage or burst.
    ps.GetComponent<AlasterPowerStomp>().SetDamage(transform,status.damage*.6f,status.critical);

  }

  public void PlaySoundFromThisObject(int index){
    
    m_audio.PlayOneShot(clips[index]);
  }

  public void RefreshCooldown(){

    // Level checks match SettingInput, which caches a SkillButton only for skills above level 0;
    // the roll button is always refreshed.
    if(status.skillA.level > 0){

      ss.Refresh();
    }

    if(status.skillB.level > 0){

      vr.Refresh();
    }

    if(status.skillC.level > 0){

      dc.Refresh();
    }

    if(status.skillD.level > 0){

      se.Refresh();
    }

    sbRoll.Refresh();
  }

  /// <summary>
  /// Gives the skill attributes and wires the button at runtime, as SettingInput does for skills
  /// already leveled at startup; btnVr must already have been found.
  /// </summary>
  public override void UnlockSkillB(){

    status.skillB = status.SetSkillAttributes(2);

    btnVr.gameObject.SetActive(true);
    btnVr.OnPress = BtnViolentReapPressed;
    btnVr.OnRelease = BtnViolentReapReleased;

    vr = btnVr.GetComponent<SkillButton>();
  }

  public override void UnlockSkillC(){

    status.skillC = status.SetSkillAttributes(3);

    btnDc.gameObject.SetActive(true);
    btnDc.OnPress = BtnDreadChasmPressed;

    dc = btnDc.GetComponent<SkillButton>();
  }

  public override void UnlockSkillD(){

    status.skillD = status.SetSkillAttributes(4);

    btnSe.gameObject.SetActive(true);

    btnSe.OnPress = BtnSoulEruptionPressed;

    se = btnSe.GetComponent<SkillButton>();
  }

  public override void Stunned(bool state){

    if(state){

      stunned = true;

      DashEnd();

    }else{

      // Recovery is deferred to a coroutine instead of clearing the flags here.
      StartCoroutine(CheckStunEnd());
    }
  }

  IEnumerator CheckStunEnd(){

    // Forces stunned off and movement and skills back on. Since it sets all three itself, the loop
    // normally exits on the next frame unless something clears a flag in between.
    while(stunned || !canMove || !canSkill){

      stunned = false;

      canMove = true;

      canSkill = true;

      yield return null;
    }
  }

  public override void Die(){

    commandInput = canSkill = canMove = canRoll = false;
  }

  public override void Silence(bool state){

    // Fury makes the character immune to silence; any request is stored as false.
    if(status.furyActivated){

      state = false;
    }

    silenced = state;
  }
}
