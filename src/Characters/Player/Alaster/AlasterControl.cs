/*
 * Turns virtual joystick and button input into movement, facing and Animator parameters for one
 * player character, and spawns the damage effects of its skills. Update runs only after
 * AllSkillInitialized lets SettingInput find the on-screen controls, because it reads the joystick
 * and attack button directly. Button handlers check the game state, the flags and PlayerStatus,
 * then only set Animator triggers. Methods with no caller in this class then spawn prefabs, pay
 * costs and start cooldowns. The flags canMove, canSkill, canRoll and commandInput are shared by
 * all of these, and EnableMove, SkillOver, EnableRoll and CheckStunEnd turn them back on.
 */
using UnityEngine;
using MovementEffects;
using System.Collections;
using System.Collections.Generic;

public class AlasterControl : CharacterControl
{
    /// <summary>
    /// Prefabs for the skill effects. Most spawn methods multiply the character's rotation by the
    /// prefab's own rotation, so a prefab's authored tilt is kept whichever way the character
    /// faces.
    /// </summary>
    [Header("Skill VFX")]
    public GameObject slashFx;
    public GameObject thrustFx;
    public GameObject earthBreak;
    public GameObject shieldRush;
    public GameObject hurricaneSlash;
    public GameObject guardReady;
    public GameObject groundSlam;
    public GameObject shieldBlow;
    public GameObject powerStomp;

    /// <summary>
    /// Offset and Euler rotation for a slash effect, both applied in the character's local space. A
    /// relativePos of (0, 1, 2) spawns the effect 1 unit up and 2 units ahead of where the
    /// character faces.
    /// </summary>
    [System.Serializable]
    public struct SlashFXInfo
    {
        [Header("Relative Position (from sword)")]
        public Vector3 relativePos;
        [Header("Relative Rotation (from sword)")]
        public Vector3 relativeRot;
    }

    [Header("Slash VFX Info")]
    public SlashFXInfo slash1;
    public SlashFXInfo slash2;
    public SlashFXInfo slash3;
    public SlashFXInfo thrust;

    [Header("Sounds")]
    public AudioClip[] clips;

    PlayerStatus status;
    PlayerHealth health;
    Animator anim;

    AudioSource m_audio;

    /// <summary>
    /// Copied from the attack button every frame and sent to the Animator as the "z" bool.
    /// </summary>
    bool holdZ = false;
    bool stunned = false;
    /// <summary>
    /// Combo counter. Each accepted attack press adds one. EnableMove puts it back to 0.
    /// </summary>
    int atkIndex = 0;
    float h, v;
    /// <summary>
    /// Start overwrites this from PlayerPrefs once a value has been saved. Only
    /// LookAtClosestEnemySecondary reads it.
    /// </summary>
    public bool autoTarget = true; //default
    public bool overrideMove = true; //default
    /// <summary>
    /// Seconds spent in the current shield rush. Update ends the rush when this reaches 1.
    /// </summary>
    float rushTime;
    bool rush = false;
    public XftWeapon.XWeaponTrail buffTrail;
    /// <summary>
    /// While true, Slash1, Slash2, Slash3 and Thrust spawn no effect.
    /// </summary>
    bool buffed = false;

    VCAnalogJoystickBase dpad;
    VCButtonBase btnAttack, btnRoll;
    VCButtonBase btnGu, btnHs, btnSr, btnEb;
    /// <summary>
    /// Stays false until AllSkillInitialized is called. Until then SettingInput binds nothing.
    /// </summary>
    bool allSkillInitialized = false;
    public bool disableUpdate = false;

    /// <summary>
    /// sbA to sbD stay null while their skill is at level 0. They are assigned when SettingInput
    /// binds the button or when an Unlock method runs.
    /// </summary>
    SkillButton sbA, sbB, sbC, sbD, sbRoll;

    bool commandInput = true, canMove = true, canSkill = true, canRoll = true;
    /// <summary>
    /// The shield rush effect instance. RushEnd destroys it.
    /// </summary>
    GameObject wind;

    bool silenced = false;

    /// <summary>
    /// Each preference follows the same rule. If the key is missing, 1 is written and the field
    /// keeps its inspector value. If the key exists, the field becomes true only when the stored
    /// value equals 1.
    /// </summary>
    void Start()
    {
        if (!PlayerPrefs.HasKey("autotarget"))
        {
            PlayerPrefs.SetInt("autotarget", 1);
        }
        else
        {
            autoTarget = (PlayerPrefs.GetInt("autotarget") == 1) ? true : false;
        }
        if (!PlayerPrefs.HasKey("overrideMovement"))
        {
            PlayerPrefs.SetInt("overrideMovement", 1);
        }
        else
        {
            overrideMove = (PlayerPrefs.GetInt("overrideMovement") == 1) ? true : false;
        }

        status = GetComponent<PlayerStatus>();
        health = GetComponent<PlayerHealth>();
        anim = GetComponent<Animator>();
        m_audio = GetComponent<AudioSource>();
        // Needs buffTrail to be assigned in the inspector, because StartBuff and EndBuff use it
        // without checking.
        buffTrail.Init();
    }

    /// <summary>
    /// The checks run in order: disableUpdate, then stun, then binding and input reading, then the
    /// HOLD state. HOLD also zeroes the Animator "speed" so the character does not keep its run
    /// pose while frozen.
    /// </summary>
    void Update()
    {
        if (disableUpdate)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        // Runs every frame but only searches for controls that are still missing. Each control is
        // therefore bound once, on the first frame it can be found.
        SettingInput();

        h = dpad.AxisXRaw;
        v = dpad.AxisYRaw;

        holdZ = btnAttack.Pressed;

        // While status.manager is unset, the character reads input but neither moves nor attacks.
        if (status.manager)
        {
            if (status.manager.state == GAME_STATE.HOLD)
            {
                anim.SetFloat("speed", 0);
                return;
            }
            UpdateMovement();
            UpdateCombat();
            // The rush runs for at most about one second of scaled time. If the button is still
            // held, RushEnd is called here. Releasing the button calls it through EndShieldRush
            // instead.
            if (rush)
            {
                rushTime += Time.deltaTime;
                if (rushTime >= 1)
                {
                    RushEnd();
                }
            }
        }
    }

    /// <summary>
    /// Both branches can run in the same frame. During a rush the character moves forward at 1.5
    /// times moveSpeed unless a wall is close. ShieldRush clears canSkill, so joystick steering and
    /// normal speed are skipped until SkillOver runs.
    /// </summary>
    void UpdateMovement()
    {
        if (rush)
        {
            if (!WallFront(1))
            {
                transform.Translate(Vector3.forward * status.moveSpeed * 1.5f * Time.deltaTime);
            }
            anim.SetFloat("speed", 1);
        }

        if (canSkill && canMove)
        {
            if (h != 0 || v != 0)
            {
                Rotating(h, v);
                // Translate works in local space, so this moves along the facing that Rotating has
                // just set.
                transform.Translate(Vector3.forward * status.moveSpeed * Time.deltaTime);
                anim.SetFloat("speed", 1);
            }
            else
            {
                anim.SetFloat("speed", 0);
            }
        }
    }

    /// <summary>
    /// Casts a ray forward twice as long as amt against layers 15 and 19. WallFront(1) stops the
    /// rush when one of those layers is within 2 units ahead.
    /// </summary>
    bool WallFront(float amt)
    {
        if (Physics.Raycast(transform.position, transform.forward, amt * 2.0f, (1 << 15) | (1 << 19)))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The keyboard Z branch copies BtnAttackPressed but also needs canSkill. Only the first press
    /// writes "attack", through EndCommandInput. In a combo the first press sets atkIndex 1 and
    /// writes it. After StartCommandInput opens input again, a second press sets atkIndex 2, and
    /// the Animator sees that value only at the next EndCommandInput call.
    /// </summary>
    void UpdateCombat()
    {
        //Performing attack
        if (status.manager.state != GAME_STATE.HOLD)
        {
            if (canSkill)
            {
                anim.SetBool("z", holdZ);
                if (commandInput)
                {
                    //using keyboard for testing
                    if (Input.GetKeyDown(KeyCode.Z))
                    {
                        atkIndex++;
                        if(atkIndex == 1)
                        {
                            EndCommandInput();
                        }
                        commandInput = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Treats the joystick vector as camera-relative and flattens it onto the ground before
    /// turning. With h = 1 and v = 0 the character faces the camera's right direction projected
    /// onto the ground. Callers only pass non-zero input.
    /// </summary>
    void Rotating(float horizontal, float vertical)
    {
        Vector3 targetDir = new Vector3(horizontal, 0.0f, vertical);
        targetDir = Camera.main.transform.TransformDirection(targetDir);
        targetDir.y = 0;
        Quaternion targetRotation = Quaternion.LookRotation(targetDir, Vector3.up);
        transform.rotation = targetRotation;
    }

    /// <summary>
    /// Searches a 50-unit sphere on the Enemy and Chest layers. Distance is measured in 3D,
    /// including height. Returns null when nothing is found. Because the comparison is strict, a
    /// tie keeps the collider found first.
    /// </summary>
    Transform GetClosestEnemy()
    {
        Transform bestTarget = null;
        float closestDistance = Mathf.Infinity;

        Collider[] targets = Physics.OverlapSphere(transform.position, 50, 1 << LayerMask.NameToLayer("Enemy") 
            | 1 << LayerMask.NameToLayer("Chest"));
        foreach (Collider potentialTarget in targets)
        {
            float distToTarget = (potentialTarget.transform.position - transform.position).magnitude;
            if (distToTarget < closestDistance)
            {
                closestDistance = distToTarget;
                bestTarget = potentialTarget.transform;
            }
        }

        return bestTarget;
    }

    /// <summary>
    /// With no joystick input, the character turns to the nearest target. The target's position is
    /// flattened to the character's own height so it only turns around the vertical axis. With
    /// input, CheckOverrideMove decides whether the target still overrides the joystick direction.
    /// autoTarget is not consulted here.
    /// </summary>
    void LookAtClosestEnemy()
    {
        if(h == 0 && v == 0)
        {
            Transform targetLook = GetClosestEnemy();
            if (targetLook)
            {
                transform.LookAt(new Vector3(targetLook.position.x, this.transform.position.y, targetLook.position.z));
            }
        }
        else
        {
            CheckOverrideMove();
        }
    }

    /// <summary>
    /// Same as LookAtClosestEnemy, except that it does nothing at all when autoTarget is off.
    /// </summary>
    void LookAtClosestEnemySecondary()
    {
        //GU, HS, SR, EB
        if (!autoTarget)
        {
            return;
        }

        if (h == 0 && v == 0)
        {
            Transform targetLook = GetClosestEnemy();
            if (targetLook)
            {
                transform.LookAt(new Vector3(targetLook.position.x, this.transform.position.y, targetLook.position.z));
            }
        }
        else
        {
            CheckOverrideMove();
        }
    }

    /// <summary>
    /// When overrideMove is on, the nearest target wins over the joystick direction. When it is
    /// off, the character keeps its current facing.
    /// </summary>
    void CheckOverrideMove()
    {
        if (overrideMove)
        {
            Transform targetLook = GetClosestEnemy();
            if (targetLook)
            {
                transform.LookAt(new Vector3(targetLook.position.x, this.transform.position.y, targetLook.position.z));
            }
        }
        else
        {
            return;
        }
    }

    public void AllSkillInitialized()
    {
        allSkillInitialized = true;
    }

    /// <summary>
    /// Each control is looked up by name. A skill button whose level is 0 is hidden, left unbound
    /// and not looked up again, because the field is already set. UnlockSkillB, UnlockSkillC and
    /// UnlockSkillD bind their buttons later. Skill A has no unlock method here.
    /// </summary>
    public void SettingInput()
    {
        if (!allSkillInitialized)
        {
            return;
        }

        if (!dpad)
        {
            dpad = VCAnalogJoystickBase.GetInstance("DPad");
        }

        if (!btnAttack)
        {
            btnAttack = VCButtonBase.GetInstance("Btn_Atk");
            if (btnAttack)
            {
                btnAttack.OnPress = BtnAttackPressed;
            }
        }
        if (!btnRoll)
        {
            btnRoll = VCButtonBase.GetInstance("Btn_Roll");
            if (btnRoll)
            {
                // sbRoll is assigned only when the roll button is found. BtnRollPressed and
                // RefreshCooldown use it without checking.
                sbRoll = btnRoll.GetComponent<SkillButton>();
                btnRoll.OnPress = BtnRollPressed;
            }
        }
        if (!btnGu)
        {
            btnGu = VCButtonBase.GetInstance("Btn_GU");
            if (btnGu)
            {
                if (status.skillA.level == 0)
                {
                    btnGu.gameObject.SetActive(false);
                }
                else
                {
                    btnGu.gameObject.SetActive(true);
                    sbA = btnGu.GetComponent<SkillButton>();
                    btnGu.OnPress = BtnGuardPressed;
                }
            }
        }

        if (!btnHs)
        {
            btnHs = VCButtonBase.GetInstance("Btn_HS");
            if (btnHs)
            {
                if (status.skillB.level == 0)
                {
                    btnHs.gameObject.SetActive(false);
                }
                else
                {
                    btnHs.gameObject.SetActive(true);
                    sbB = btnHs.GetComponent<SkillButton>();
                    btnHs.OnPress = BtnHurricanePressed;
                }
            }
        }

        if (!btnSr)
        {
            btnSr = VCButtonBase.GetInstance("Btn_SR");
            if (btnSr)
            {
                if (status.skillC.level == 0)
                {
                    btnSr.gameObject.SetActive(false);
                }
                else
                {
                    btnSr.gameObject.SetActive(true);
                    sbC = btnSr.GetComponent<SkillButton>();
                    btnSr.OnPress = BtnRushPressed;
                    // Shield rush also listens for release, so the rush lasts only as long as the
                    // button is held, up to the one-second limit.
                    btnSr.OnRelease = BtnRushRelease;
                }
            }
        }
        if (!btnEb)
        {
            btnEb = VCButtonBase.GetInstance("Btn_EB");
            if (btnEb)
            {
                if (status.skillD.level == 0)
                {
                    btnEb.gameObject.SetActive(false);
                }
                else
                {
                    btnEb.gameObject.SetActive(true);
                    sbD = btnEb.GetComponent<SkillButton>();
                    btnEb.OnPress = BtnEarthBreakPressed;
                }
            }
        }
    }

    /// <summary>
    /// Turns the character toward any current joystick input once more, just before movement is
    /// locked.
    /// </summary>
    void DisableMove()
    {
        canMove = false;
        if (h != 0 || v != 0)
        {
            Rotating(h, v);
        }
    }

    /// <summary>
    /// Resets the combo so the next attack press starts again at atkIndex 1.
    /// </summary>
    public void EnableMove()
    {
        canMove = true;
        atkIndex = 0;
        commandInput = true; //Enable combo system again
    }

    void UsingSkill()
    {
        canSkill = false;
    }

    void SkillOver()
    {
        canSkill = true;
    }

    void InvulnerableState()
    {
        GetComponent<PlayerHealth>().ChangeInvulnerableState();
    }

    void NormalState()
    {
        gameObject.layer = 8;
    }

    void StartCommandInput()
    {
        commandInput = true;
    }

    void EndCommandInput()
    {
        commandInput = false;
        anim.SetInteger("attack", atkIndex);
    }

    void LookAtClosest()
    {
        LookAtClosestEnemy();
    }

    void DisableRoll()
    {
        canRoll = false;
    }

    void EnableRoll()
    {
        canRoll = true;
    }

    //Skill
    void StartGuard()
    {
        anim.SetTrigger("guard");
        LookAtClosestEnemy();
        status.SkillUseA();
        bool refresh = Random.Range(0, 100) < status.AT_refresh;
        if (refresh)
        {
            btnGu.GetComponent<SkillButton>().SetCooldown(0.5f);
        }
        else
        {
            btnGu.GetComponent<SkillButton>().SetCooldown(status.skillA.cooldown - status.cooldownReduction / 100 * status.skillA.cooldown);
        }

        if (guardReady)
        {
            guardReady.SetActive(true);
        }
    }

    /// <summary>
    /// Only starts the animation. Whirlwind spends the skill and starts the cooldown.
    /// </summary>
    void StartHurricaneSlash()
    {
        anim.SetTrigger("hurricane");
        LookAtClosestEnemy();
    }

    /// <summary>
    /// Clears a leftover "release" trigger before setting "rush". A release from an earlier RushEnd
    /// would otherwise end the new rush as soon as it starts.
    /// </summary>
    void StartShieldRush()
    {
        anim.ResetTrigger("release");
        anim.SetTrigger("rush");
        LookAtClosestEnemy();
        ShieldRush();
    }

    /// <summary>
    /// The guard stops a button release after the timer has already ended the rush from running
    /// RushEnd a second time. A second run would start the cooldown again and fire "release" again.
    /// </summary>
    public void EndShieldRush()
    {
        if (rush)
        {
            RushEnd();
        }
    }

    /// <summary>
    /// Only starts the animation, without aiming. GrandCross spends the skill and starts the
    /// cooldown.
    /// </summary>
    void StartEarthBreak()
    {
        anim.SetTrigger("cross");
    }

    //Input button functions
    void BtnAttackPressed(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        if (commandInput)
        {
            atkIndex++;
            if (atkIndex == 1)
            {
                EndCommandInput();
            }
            commandInput = false;
        }
    }

    /// <summary>
    /// The cooldown popup comes before the stun and canRoll checks. A stunned player pressing roll
    /// during its cooldown therefore still sees the remaining time.
    /// </summary>
    void BtnRollPressed(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (!sbRoll.IsReady())
        {
            HudManager.instance.PopCooldown(transform, 3f, sbRoll.remainingTime);
            return;
        }

        if (stunned)
        {
            return;
        }

        if (!canRoll)
        {
            return;
        }

        if (h != 0 || v != 0)
        {
            Rotating(h, v);
        }

        anim.SetTrigger("roll");
        // The roll cooldown is cd_Roll, reduced by cooldownReduction percent of itself. Unlike the
        // skills, it never gets the refresh roll.
        btnRoll.GetComponent<SkillButton>().SetCooldown(status.cd_Roll - status.cooldownReduction / 100 * status.cd_Roll);
    }

    /// <summary>
    /// The checks run in a fixed order: HOLD, canSkill, stun, silence, cooldown, then MP. The
    /// earlier checks fail silently. Silence and cooldown show a popup. Lack of MP also fails
    /// silently.
    /// </summary>
    void BtnGuardPressed(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (!canSkill)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        if (silenced)
        {
            HudManager.instance.PopSilenced(transform, 3f);
            return;
        }

        if (!sbA.IsReady())
        {
            HudManager.instance.PopCooldown(transform, 3f, sbA.remainingTime);
            return;
        }

        // The argument is the same value the other handlers use to identify their skill: 1 here,
        // 2, 3 and 4 below.
        if(!status.HaveEnoughMP(1))
        {
            return;
        }

        StartGuard();
    }

    void BtnHurricanePressed(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (!canSkill)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        if (silenced)
        {
            HudManager.instance.PopSilenced(transform, 3f);
            return;
        }

        if (!sbB.IsReady())
        {
            HudManager.instance.PopCooldown(transform, 3f, sbB.remainingTime);
            return;
        }

        if (!status.HaveEnoughMP(2))
        {
            return;
        }

        StartHurricaneSlash();
    }

    void BtnRushPressed(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (!canSkill)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        if (silenced)
        {
            HudManager.instance.PopSilenced(transform, 3f);
            return;
        }

        if (!sbC.IsReady())
        {
            HudManager.instance.PopCooldown(transform, 3f, sbC.remainingTime);
            return;
        }

        if (!status.HaveEnoughMP(3))
        {
            return;
        }

        StartShieldRush();
    }

    void BtnRushRelease(VCButtonBase btn)
    {
        EndShieldRush();
    }

    void BtnEarthBreakPressed(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (!canSkill)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        if (silenced)
        {
            HudManager.instance.PopSilenced(transform, 3f);
            return;
        }

        if (!sbD.IsReady())
        {
            HudManager.instance.PopCooldown(transform, 3f, sbD.remainingTime);
            return;
        }

        if (!status.HaveEnoughMP(4))
        {
            return;
        }

        StartEarthBreak();
    }

    /// <summary>
    /// Public and bound to no button here. There is no silence, cooldown or MP check. The handler
    /// triggers "berserk", tells the manager through UnreadyFury, and turns stun resistance on.
    /// </summary>
    public void BtnAwakenPressed()
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (!canSkill)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        anim.SetTrigger("berserk");
        status.manager.UnreadyFury();
        health.StunResOn(true);
    }

    /// <summary>
    /// index has to be a valid position in clips.
    /// </summary>
    void PlaySoundFromThisObject(int index)
    {
        m_audio.PlayOneShot(clips[index]);
    }

    void Slash1()
    {
        if(!buffed)
            Instantiate(slashFx, transform.position + transform.TransformDirection(slash1.relativePos), transform.rotation * Quaternion.Euler(slash1.relativeRot));
    }

    void Slash2()
    {
        if (!buffed)
            Instantiate(slashFx, transform.position + transform.TransformDirection(slash2.relativePos), transform.rotation * Quaternion.Euler(slash2.relativeRot));
    }

    void Slash3()
    {
        if (!buffed)
            Instantiate(slashFx, transform.position + transform.TransformDirection(slash3.relativePos), transform.rotation * Quaternion.Euler(slash3.relativeRot));
    }

    void Thrust()
    {
        if (!buffed)
            Instantiate(thrustFx, transform.position + transform.TransformDirection(thrust.relativePos), transform.rotation * Quaternion.Euler(thrust.relativeRot));
    }

    /// <summary>
    /// Spawns the effect 1.5 units ahead and gives every AlasterEarthBreak part under it the same
    /// damage. Damage is skill D's percentage of base damage, then increased by burst percent of
    /// itself. The skill is spent and its cooldown starts here, not when the button is pressed.
    /// </summary>
    void GrandCross()
    {
        GameObject cross = Instantiate(earthBreak, transform.position + transform.TransformDirection(Vector3.forward * 1.5f), transform.rotation * earthBreak.transform.rotation);
        AlasterEarthBreak[] crosses = cross.transform.GetComponentsInChildren<AlasterEarthBreak>();
        float skillDmg = (status.damage * (status.skillD.damage / 100));
        skillDmg = skillDmg + skillDmg * status.burst / 100;
        foreach (AlasterEarthBreak ab in crosses)
        {
            ab.SetDamage(transform, skillDmg, status.critical);
        }

        status.SkillUseD();
        bool refresh = Random.Range(0, 100) < status.AT_refresh;
        if (refresh)
        {
            btnEb.GetComponent<SkillButton>().SetCooldown(0.5f);
        }
        else
        {
            btnEb.GetComponent<SkillButton>().SetCooldown(status.skillD.cooldown - status.cooldownReduction / 100 * status.skillD.cooldown);
        }
    }

    /// <summary>
    /// Activates fury and spawns the stomp at the character's feet with the prefab's own rotation.
    /// Its damage is a fixed 60% of base damage and gets no burst bonus.
    /// </summary>
    void PowerStomp()
    {
        status.manager.ActivateFury();
        GameObject stomp = Instantiate(powerStomp, transform.position, powerStomp.transform.rotation);
        stomp.GetComponent<AlasterPowerStomp>().SetDamage(transform, status.damage * 0.6f, status.critical);
    }

    /// <summary>
    /// Starts the rush state that UpdateMovement and Update act on. RushEnd does not undo the extra
    /// 100 block or the stun resistance; ShieldBlow does.
    /// </summary>
    void ShieldRush()
    {
        DisableRoll();
        UsingSkill();
        GetComponent<PlayerHealth>().StunResOn(true);
        status.block += 100;
        rush = true;
        // Needs clips to hold at least six entries.
        m_audio.PlayOneShot(clips[5]);

        //Shield Rush Effect with damage
        wind = Instantiate(shieldRush, transform.position + Vector3.up * 1.8f, shieldRush.transform.rotation);
        float skillDmg = (status.damage * (status.skillC.damage / 100));
        skillDmg = skillDmg + skillDmg * status.burst / 100;
        wind.GetComponent<AlasterShieldRush>().SetDamage(transform, skillDmg, status.critical);

        status.SkillUseC();
    }

    /// <summary>
    /// The cooldown starts when the rush ends, not when it starts. A refresh gives 1 second, where
    /// the other skills get 0.5. The method also sets the time scale back to the manager's base
    /// value and swaps the "rush" trigger for "release".
    /// </summary>
    public void RushEnd()
    {
        rush = false;
        rushTime = 0;
        bool refresh = Random.Range(0, 100) < status.AT_refresh;
        if (refresh)
        {
            btnSr.GetComponent<SkillButton>().SetCooldown(1.0f);
        }
        else
        {
            btnSr.GetComponent<SkillButton>().SetCooldown(status.skillC.cooldown - status.cooldownReduction / 100 * status.skillC.cooldown);
        }
        EnableRoll();
        SkillOver();
        Destroy(wind);
        status.manager.SetTimeScale(status.manager.baseTimeScale, true); //set back to normal
        anim.ResetTrigger("rush");
        anim.SetTrigger("release");
    }

    /// <summary>
    /// Spawns the effect at the character's feet. It spends skill B and starts its cooldown, with
    /// the same refresh roll as StartGuard.
    /// </summary>
    void Whirlwind()
    {
        GameObject slash = Instantiate(hurricaneSlash, transform.position, hurricaneSlash.transform.rotation);
        float skillDmg = (status.damage * (status.skillB.damage / 100));
        skillDmg = skillDmg + skillDmg * status.burst / 100;
        slash.GetComponent<AlasterHurricane>().SetDamage(transform, skillDmg, status.critical);

        status.SkillUseB();
        bool refresh = Random.Range(0, 100) < status.AT_refresh;
        if (refresh)
        {
            btnHs.GetComponent<SkillButton>().SetCooldown(0.5f);
        }
        else
        {
            btnHs.GetComponent<SkillButton>().SetCooldown(status.skillB.cooldown - status.cooldownReduction / 100 * status.skillB.cooldown);
        }
    }

    /// <summary>
    /// Hits 2.5 units ahead with twice skill C's damage percentage. It takes back the 100 block and
    /// the stun resistance that ShieldRush added.
    /// </summary>
    void ShieldBlow()
    {
        float distance = 2.5f;
        GameObject blow = Instantiate(shieldBlow, transform.position + transform.TransformDirection(Vector3.forward * distance), transform.rotation * shieldBlow.transform.rotation);
        float skillDmg = (status.damage * (status.skillC.damage * 2 / 100));
        skillDmg = skillDmg + skillDmg * status.burst / 100;
        blow.GetComponent<AlasterShieldBlow>().SetDamage(transform, skillDmg, status.critical);

        GetComponent<PlayerHealth>().StunResOn(false);
        status.block -= 100;
    }

    /// <summary>
    /// Sets the layer back to 8 and clears invulnerable before hitting. The distance for slam idx
    /// is idx × 2.5 + (idx − 1) × 2: idx 1 gives 2.5 and idx 2 gives 7. At skill A level 3 or
    /// higher, a chain starts from this slam.
    /// </summary>
    void GroundSlam(int idx)
    {
        gameObject.layer = 8;
        health.invulnerable = false;
        float distance = (idx * 2.5f) + ((idx - 1) * 2);
        GameObject slam = Instantiate(groundSlam, transform.position + transform.TransformDirection(Vector3.forward * distance), transform.rotation * groundSlam.transform.rotation);
        float skillDmg = (status.damage * (status.skillA.damage / 100));
        skillDmg = skillDmg + skillDmg * status.burst / 100;
        slam.GetComponent<AlasterGroundSlam>().SetDamage(transform, skillDmg, status.critical);

        if (status.skillA.level >= 3)
        {
            StartCoroutine(GsChain(idx, slam.transform));
        }
    }

    /// <summary>
    /// Waits 0.3 seconds, then spawns the next ring around prev with the index raised by one.
    /// </summary>
    IEnumerator GsChain(int idx, Transform prev)
    {
        yield return new WaitForSeconds(0.3f);
        GroundSlamChain(idx+1, prev);
    }

    /// <summary>
    /// Spawns two slams diagonally ahead of source at (−dist, 0, dist) and (dist, 0, dist), where
    /// dist = 2.5 + (idx − 1). At level 6 or higher it also spawns one straight ahead and repeats
    /// while idx &lt; 3. For GroundSlam(1) at level 6, idx 2 uses dist 3.5, then idx 3 uses dist
    /// 4.5 around the centre slam, and the chain stops. At levels 3 to 5 there is a single ring of
    /// two slams.
    /// </summary>
    void GroundSlamChain(int idx, Transform source)
    {
        float skillDmg = (status.damage * (status.skillA.damage / 100));
        skillDmg = skillDmg + skillDmg * status.burst / 100;
        float dist = (2.5f + (idx - 1));
        GameObject temp = Instantiate(groundSlam, source.position + source.TransformDirection(new Vector3(-dist, 0, dist)), source.rotation * groundSlam.transform.rotation);
        temp.GetComponent<AlasterGroundSlam>().SetDamage(transform, skillDmg, status.critical);
        temp = Instantiate(groundSlam, source.position + source.TransformDirection(new Vector3(dist, 0, dist)), source.rotation * groundSlam.transform.rotation);
        temp.GetComponent<AlasterGroundSlam>().SetDamage(transform, skillDmg, status.critical);
        if (status.skillA.level >= 6)
        {
            temp = Instantiate(groundSlam, source.position + source.TransformDirection(new Vector3(0, 0, dist)), source.rotation * groundSlam.transform.rotation);
            temp.GetComponent<AlasterGroundSlam>().SetDamage(transform, skillDmg, status.critical);
        }
        if (status.skillA.level >= 6 && idx < 3)
        {
            StartCoroutine(GsChain(idx, temp.transform));
        }
    }

    //Potion
    public void RefreshCooldown()
    {
        if (status.skillA.level > 0)
        {
            sbA.Refresh();
        }
        if (status.skillB.level > 0)
        {
            sbB.Refresh();
        }
        if (status.skillC.level > 0)
        {
            sbC.Refresh();
        }
        if (status.skillD.level > 0)
        {
            sbD.Refresh();
        }
        sbRoll.Refresh();
    }

    //Skill point
    public override void UnlockSkillB()
    {
        status.skillB = status.SetSkillAttributes(2);
        btnHs.gameObject.SetActive(true);
        btnHs.OnPress = BtnHurricanePressed;
        sbB = btnHs.GetComponent<SkillButton>();

        //log
        BattleLog.instance.CreateLog("[[ffff00]Savage Rend[-]] unlocked!");
    }

    public override void UnlockSkillC()
    {
        status.skillC = status.SetSkillAttributes(3);
        btnSr.gameObject.SetActive(true);
        btnSr.OnPress = BtnRushPressed;
        btnSr.OnRelease = BtnRushRelease;
        sbC = btnSr.GetComponent<SkillButton>();

        //log
        BattleLog.instance.CreateLog("[[ffff00]Shield Rush[-]] unlocked!");
    }

    public override void UnlockSkillD()
    {
        status.skillD = status.SetSkillAttributes(4);
        btnEb.gameObject.SetActive(true);
        btnEb.OnPress = BtnEarthBreakPressed;
        sbD = btnEb.GetComponent<SkillButton>();

        //log
        BattleLog.instance.CreateLog("[[ffff00]Earth Break[-]] unlocked!");
    }

    //Attack power buff
    public override void StartBuff()
    {
        if (buffed)
        {
            return;
        }
        
        buffTrail.Activate();
        buffed = true;

        //Show buff mark
        BuffNotif.instance.CreateNotif(buffTrail.transform, "powerup");
    }

    public override void EndBuff()
    {
        buffTrail.StopSmoothly(0.3f);
        buffed = false;

        //End buff mark
        BuffNotif.instance.DeleteNotif(buffTrail.transform);
    }

    /// <summary>
    /// Stunning takes effect at once. Recovery is handed to CheckStunEnd, which also turns movement
    /// and skills back on.
    /// </summary>
    public override void Stunned(bool state)
    {
        if(state)
        {
            stunned = true;
        }
        else
        {
            StartCoroutine(CheckStunEnd());
        }
    }

    /// <summary>
    /// Before each yield it clears the stun and turns movement and skills back on. It stops only
    /// after a frame ends with none of them changed back, so it wins over anything that disables
    /// them again during the same frames.
    /// </summary>
    IEnumerator CheckStunEnd()
    {
        while(stunned || !canMove || !canSkill)
        {
            stunned = false;
            canMove = true;
            canSkill = true;
            yield return null;
        }
    }

    /// <summary>
    /// Closes every input flag. Nothing in this class opens them again except EnableMove,
    /// SkillOver, EnableRoll, StartCommandInput and CheckStunEnd.
    /// </summary>
    public override void Die()
    {
        commandInput = canSkill = canMove = canRoll = false;
    }

    /// <summary>
    /// While fury is active, silence is ignored. A call to silence during fury actually clears
    /// silenced.
    /// </summary>
    public override void Silence(bool state)
    {
        if(status.furyActivated)
        {
            state = false;
        }
        silenced = state;
    }
}
