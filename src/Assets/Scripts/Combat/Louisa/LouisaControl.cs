/*
 * Drives a Unity player character's bow combat. Each frame, Update reads a virtual joystick and
 * buttons, moves or turns the character, and advances the sprint, composure and slow-motion
 * timers. Button handlers are wired lazily in SettingInput. They check game state, stun, silence,
 * cooldown and MP, then set Animator parameters and lock flags. Damage methods such as Shoot,
 * RapidShot, ArcShot, ArrowRain and DecisiveShot roll damage and crits and spawn pooled or
 * instantiated projectiles. The shared flags canMove, canSkill, canRoll and commandInput gate
 * which input is accepted, and paired methods like DisableMove/EnableMove and UsingSkill/SkillOver
 * toggle them.
 */
using System;
using System.Collections;
using UnityEngine;
using EZ_Pooling;

public class LouisaControl : CharacterControl
{
    public Transform normalAtk;
    public Transform finalAtk;
    public Transform rapidArrow;
    public Transform arcArrow;
    public Transform arrowRainInit;
    public GameObject powerStomp;
    public GameObject arrowRain;
    /// <summary>
    /// Indexed directly by the shot methods: 0 rapid shots and Shoot, 1 and 2 for effects and the
    /// final shot, 3 for traps, 5 for the first arrow-rain arrow, so the array needs at least six
    /// entries.
    /// </summary>
    public Transform[] projectileSource;
    public GameObject trapObject;
    public GameObject targetCircle;
    public bool autoTarget;
    public float siegeRotateSpeed;

    public AudioClip[] clips;

    ParticleSystem comp_start;
    ParticleSystem comp_loop;
    ParticleSystem comp_end;
    ParticleSystem[] shootFx;

    PlayerStatus status;
    PlayerHealth health;
    Animator anim;
    AudioSource m_audio;
    Transform spawnCircle;
    SkillButton ts, ss, rs, ds;

    bool holdZ;
    bool holdRain;
    bool canMove;
    bool stunned;
    public bool overrideMove = true;
    int atkIndex;
    /// <summary>
    /// Raw joystick axes, refreshed every unpaused Update; zero on both means the stick is idle,
    /// which several targeting branches test for.
    /// </summary>
    float h, v;
    float siegeChargeTime;
    float siegeTime;
    /// <summary>
    /// Number of arrows fired in the current rapid-shot hold; RapidShot stops the skill once it
    /// reaches 20, and StopRapidShot resets it.
    /// </summary>
    float rapidShotCount;
    /// <summary>
    /// Seconds spent not walking, added up by UpdateComposure until the 2-second threshold turns
    /// the crit bonus on.
    /// </summary>
    float composureTime;
    bool composure;

    VCAnalogJoystickBase dpad;
    VCButtonBase btnAttack, btnRoll, btnTs, btnSs, btnRs, btnDs;

    bool allSkillInitialized;
    /// <summary>
    /// Five muzzle points for ArcShot: Arc1 found under projectileSource[2], and Arc2 to Arc5 found
    /// as children of Arc1.
    /// </summary>
    private Transform[] arcShotSrc = new Transform[5];

    /// <summary>
    /// Slow-motion state: hitting is set when time scale drops to 0.1, and count accumulates until
    /// it reaches duration, when UpdateTimeBreak restores the base time scale.
    /// </summary>
    bool hitting;
    float count;
    float duration = 0.015f;

    /// <summary>
    /// Gates UpdateTimeBreak; while false the slow-motion set by ArrowRain or TimeBreak is not
    /// restored by this class.
    /// </summary>
    public bool ultTimeBreak;

    public bool disableUpdate;

    private Camera mc;

    [Header("VFX Objects")]
    public GameObject ultLine;
    public GameObject ultVfx;
    public Transform ultPosition;
    GameObject ultLineObj;
    GameObject ultVfxObj;

    float sprintTimer;

    /// <summary>
    /// Length in seconds of the speed boost started by a roll; UpdateSprint ends it through
    /// health.SprintEnd.
    /// </summary>
    float sprintDuration = 2.3f;

    bool sprint;

    Transform closest;

    private void Start()
    {
        // First run stores auto-targeting as on; later runs read it back, with any value other
        // than 1 meaning off.
        if (!PlayerPrefs.HasKey("autotarget"))
        {
            PlayerPrefs.SetInt("autotarget", 1);
            autoTarget = true;
        }
        else
        {
            autoTarget = PlayerPrefs.GetInt("autotarget") == 1;
        }

        // On first run only the preference is written, so overrideMove keeps its field default of
        // true.
        if (!PlayerPrefs.HasKey("overrideMovement"))
        {
            PlayerPrefs.SetInt("overrideMovement", 1);
        }
        else
        {
            overrideMove = PlayerPrefs.GetInt("overrideMovement") == 1;
        }

        status = GetComponent<PlayerStatus>();
        health = GetComponent<PlayerHealth>();
        anim = GetComponent<Animator>();
        m_audio = GetComponent<AudioSource>();

        comp_start = transform.Find("ComposureBuff/Start").GetComponent<ParticleSystem>();
        comp_loop = transform.Find("ComposureBuff/Loop").GetComponent<ParticleSystem>();
        comp_end = transform.Find("ComposureBuff/End").GetComponent<ParticleSystem>();

        // Each index pairs with a projectileSource slot so Shoot(pos) can play shootFx[pos];
        // indices 1 and 2 both come from children of projectileSource[1].
        shootFx = new ParticleSystem[3]; // amount of fx types from louisa. 0: rapid, 1: arrowshot rain, 2: arc shot
        shootFx[0] = projectileSource[0].GetChild(0).GetComponent<ParticleSystem>();
        shootFx[1] = projectileSource[1].GetChild(0).GetComponent<ParticleSystem>();
        shootFx[2] = projectileSource[1].GetChild(1).GetComponent<ParticleSystem>();

        arcShotSrc[0] = projectileSource[2].Find("Arc1");
        arcShotSrc[1] = arcShotSrc[0].Find("Arc2");
        arcShotSrc[2] = arcShotSrc[0].Find("Arc3");
        arcShotSrc[3] = arcShotSrc[0].Find("Arc4");
        arcShotSrc[4] = arcShotSrc[0].Find("Arc5");

        mc = Camera.main;
    }

    private void Update()
    {
        // Both early exits skip input polling, movement and every timer, so sprint, composure and
        // slow-motion do not advance while disabled or stunned.
        if (disableUpdate)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        // Runs before the axes are read because dpad and the buttons are only looked up once
        // AllSkillInitialized has been called.
        SettingInput();

        h = dpad.AxisXRaw;
        v = dpad.AxisYRaw;

        holdZ = btnAttack.Pressed;

        if (status.manager)
        {
            // While the game is held the character is shown idle and nothing else in Update runs,
            // including steering of the arrow-rain circle.
            if (status.manager.state == GAME_STATE.HOLD)
            {
                anim.SetFloat("speed", 0);
                return;
            }

            UpdateMovement();
            UpdateSprint();
            UpdateCombat();
            UpdateTimeBreak();
        }

        if (holdRain)
        {
            // While the arrow-rain button is held, the stick steers the target circle at 20 units
            // per second along the raw stick direction, not camera-relative like Rotating, and the
            // character keeps facing it.
            if (spawnCircle)
            {
                if (h != 0 || v != 0)
                {
                    Vector3 dir = new Vector3(h, 0, v);
                    Quaternion newRotation = Quaternion.LookRotation(dir, Vector3.up);
                    spawnCircle.rotation = newRotation;

                    spawnCircle.Translate(Vector3.forward * 20f * Time.deltaTime);

                    transform.LookAt(spawnCircle);
                }
            }
        }
    }

    void UpdateMovement()
    {
        // Normal walking moves along the character's own forward axis after Rotating has turned
        // it, at status.moveSpeed units per second; walking cancels composure and standing still
        // builds it.
        if (rapidShooting == false)
        {
            // normal movement
            if (canSkill && canMove)
            {
                if (h != 0 || v != 0)
                {
                    Rotating(h, v);
                    transform.Translate(Vector3.forward * status.moveSpeed * Time.deltaTime);

                    
                    anim.SetFloat("speed", 1);
                    DisableComposure();
                }
                else
                {
                    
                    anim.SetFloat("speed", 0);
                    UpdateComposure();
                }
            }
            else
            {
                // Composure still builds while movement or skills are locked, because that branch
                // does not count as walking.
                UpdateComposure();
            }
        }
        else
        {
            // During a rapid-shot hold the character cannot walk; horizontal stick input only
            // turns it in place at siegeRotateSpeed degrees per second.
            UpdateComposure();
            if (h < 0)
            {
                transform.Rotate(Vector3.up * -siegeRotateSpeed * Time.deltaTime);
            }
            else if (h > 0)
            {
                transform.Rotate(Vector3.up * siegeRotateSpeed * Time.deltaTime);
            }
        }
    }

    void UpdateCombat()
    {
        if (status.manager.state != GAME_STATE.HOLD)
        {
            if (canSkill)
            {
                // The held attack button is mirrored into the "z" Animator bool every frame that
                // skills are allowed.
                anim.SetBool("z", holdZ);

                if (commandInput)
                {
                    // Keyboard Z follows the same combo rule as BtnAttackPressed: each press
                    // inside an open input window raises atkIndex and closes the window.
                    if (Input.GetKeyDown(KeyCode.Z)) // atk
                    {
                        atkIndex++;
                        if (atkIndex == 1)
                        {
                            EndCommandInput();
                        }

                        commandInput = false;
                    }
                }
            }
        }
    }

    void UpdateSprint()
    {
        if (sprint)
        {
            sprintTimer += Time.deltaTime;

            // sprintTimer only advances while sprint is set. For example, at 60 frames per second
            // the sprint ends after about 138 frames, once 2.3 seconds have accumulated.
            if (sprintTimer >= sprintDuration)
            {
                sprintTimer = 0;
                sprint = false;

                health.SprintEnd();
            }
        }
    }

    void UpdateTimeBreak()
    {
        if (!ultTimeBreak)
        {
            return;
        }

        // The time scale passed to SetTimeScale elsewhere is 0.1, so this restore usually comes
        // one or a few frames after the slowdown, depending on how deltaTime reflects it.
        if (hitting)
        {
            count += Time.deltaTime;

            if (count >= duration)
            {
                status.manager.SetTimeScale(status.manager.baseTimeScale, true);

                count = 0;
                hitting = false;
            }
        }
    }

    void UpdateComposure()
    {
        // Runs once per activation: after composure is on, it returns early until DisableComposure
        // clears it, so the crit bonus is never added twice.
        if (composure)
        {
            return;
        }

        // A zero bonus means the composure effect is not owned, so no timer or visuals run.
        if (status.composure_crit == 0)
        {
            return;
        }

        composureTime += Time.deltaTime;

        if (composureTime >= 2) // after 2 seconds standing still, composure bonus will be ON
        {
            composure = true;
            status.critical += status.composure_crit;
            comp_start.Play();
            comp_loop.gameObject.SetActive(true);
        }
    }

    void DisableComposure()
    {
        // The timer is reset even when composure was never reached, so the 2-second wait always
        // restarts from the last movement or roll.
        composureTime = 0;

        if (!composure)
        {
            return;
        }

        // Removes exactly the amount UpdateComposure added, keeping status.critical balanced as
        // long as composure_crit has not changed in between.
        composure = false;
        status.critical -= status.composure_crit;
        comp_loop.gameObject.SetActive(false);
        comp_end.Play();
    }

    /// <summary>
    /// Turns stick input into a camera-relative facing. The stick vector is transformed by the main
    /// camera's rotation and flattened to the ground plane, so pushing up always faces away from
    /// the camera.
    /// </summary>
    void Rotating(float horizontal, float vertical)
    {
        Vector3 dir = new Vector3(horizontal, 0, vertical);
        Vector3 camTransformed = Camera.main.transform.TransformDirection(dir);
        camTransformed.y = 0;

        Quaternion newRotation = Quaternion.LookRotation(camTransformed, Vector3.up);
        transform.rotation = newRotation;
    }

    /// <summary>
    /// Searches a 50-unit sphere on the Enemy and Chest layers and returns the transform of the
    /// nearest collider hit, or null when nothing is in range.
    /// </summary>
    Transform GetClosestEnemy()
    {
        Transform tMin = null;
        float minDist = Mathf.Infinity;

        Collider[] hits = Physics.OverlapSphere(transform.position, 50, 1 << LayerMask.NameToLayer("Enemy") | 
                                                                        1 << LayerMask.NameToLayer("Chest"));
        
        foreach(Collider hit in hits)
        {
            float dist = (hit.transform.position - transform.position).magnitude;

            if(dist < minDist)
            {
                minDist = dist;
                tMin = hit.transform;
            }
        }

        return tMin;
    }

    void LookAtClosestEnemy()
    {
        // Auto-aim only applies when the stick is idle; with the stick held, the decision passes
        // to CheckOverrideMove.
        if(h == 0 && v == 0)
        {
            Transform closest = GetClosestEnemy();

            if (closest)
            {
                transform.LookAt(new Vector3(closest.position.x, transform.position.y, closest.position.z));
            }
        }
        else
        {
            CheckOverrideMove();
        }
    }

    /// <summary>
    /// Same as LookAtClosestEnemy but does nothing at all when the auto-target setting is off.
    /// </summary>
    void LookAtClosestEnemySecondary()
    {
        if(autoTarget == false)
        {
            return;
        }

        if (h == 0 && v == 0)
        {
            Transform closest = GetClosestEnemy();

            if (closest)
            {
                transform.LookAt(new Vector3(closest.position.x, transform.position.y, closest.position.z));
            }
        }
        else
        {
            CheckOverrideMove();
        }
    }

    /// <summary>
    /// With overrideMove on, the nearest target wins even while the stick is held. With it off, the
    /// facing from stick input is kept.
    /// </summary>
    void CheckOverrideMove()
    {
        if (overrideMove)
        {
            Transform closest = GetClosestEnemy();

            if (closest)
            {
                transform.LookAt(new Vector3(closest.position.x, transform.position.y, closest.position.z));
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
    /// Called every frame from Update, this retries each control lookup until it succeeds. Once a
    /// button is found it is never looked up again, even if it was hidden for an unlearned skill.
    /// </summary>
    public void SettingInput()
    {
        if (allSkillInitialized == false)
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
                sbRoll = btnRoll.GetComponent<SkillButton>();
                btnRoll.OnPress = BtnRollPressed;
            }
        }

        if (!btnTs)
        {
            btnTs = VCButtonBase.GetInstance("Btn_TS");

            if (btnTs)
            {
                // A skill at level 0 keeps its button hidden and unbound, and its SkillButton
                // field stays unset; the matching UnlockSkill method binds it later.
                if (status.skillA.level == 0)
                {
                    btnTs.gameObject.SetActive(false);
                }
                else
                {
                    btnTs.gameObject.SetActive(true);
                    btnTs.OnPress = BtnTrapPressed;
                    ts = btnTs.GetComponent<SkillButton>();
                }
            }
        }

        if (!btnSs)
        {
            btnSs = VCButtonBase.GetInstance("Btn_SS");

            if (btnSs)
            {
                if (status.skillC.level == 0)
                {
                    btnSs.gameObject.SetActive(false);
                }
                else
                {
                    btnSs.gameObject.SetActive(true);
                    btnSs.OnPress = BtnArrowRainPressed;
                    btnSs.OnRelease = BtnArrowRainReleased;
                    ss = btnSs.GetComponent<SkillButton>();
                }
            }
        }

        if (!btnRs)
        {
            btnRs = VCButtonBase.GetInstance("Btn_RS");

            if (btnRs)
            {
                if (status.skillB.level == 0)
                {
                    btnRs.gameObject.SetActive(false);
                }
                else
                {
                    btnRs.gameObject.SetActive(true);
                    btnRs.OnPress = BtnRapidShotPressed;
                    btnRs.OnRelease = BtnRapidShotReleased;
                    rs = btnRs.GetComponent<SkillButton>();
                }
            }
        }

        if (!btnDs)
        {
            btnDs = VCButtonBase.GetInstance("Btn_DS");

            if (btnDs)
            {
                if (status.skillD.level == 0)
                {
                    btnDs.gameObject.SetActive(false);
                }
                else
                {
                    btnDs.gameObject.SetActive(true);
                    btnDs.OnPress = BtnDecisiveShot;
                    ds = btnDs.GetComponent<SkillButton>();
                }
            }
        }
    }

    /// <summary>
    /// Locks walking but first applies the current stick direction as a facing, so a skill started
    /// while moving points where the player was steering.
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
    /// Reopens movement and also resets the attack combo to its start and reopens the input window.
    /// </summary>
    public void EnableMove()
    {
        canMove = true;
        atkIndex = 0;
        commandInput = true;
    }

    void UsingSkill()
    {
        canSkill = false;
    }

    public void SkillOver()
    {
        canSkill = true;
    }

    void InvulnerableState()
    {
        GetComponent<PlayerHealth>().ChangeInvulnerableState();
    }

    private void NormalState()
    {
        gameObject.layer = 8;
    }

    void StartCommandInput()
    {
        commandInput = true;
    }

    /// <summary>
    /// Pushes the combo index to the Animator and closes the input window until StartCommandInput
    /// reopens it.
    /// </summary>
    void EndCommandInput()
    {
        commandInput = false;
        anim.SetInteger("attack", atkIndex);
    }

    void LookAtClosest()
    {
        LookAtClosestEnemy();
    }

    bool commandInput = true;
    bool canSkill = true;
    bool canRoll = true;

    void DisableRoll()
    {
        canRoll = false;
    }

    void EnableRoll()
    {
        canRoll = true;
    }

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

        // Only the first press in a window writes the index to the Animator. Later presses raise
        // atkIndex, which the next EndCommandInput call sends to the Animator.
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

    SkillButton sbRoll;

    void BtnRollPressed(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        // Cooldown is checked before stun here, so a stunned player pressing roll on cooldown
        // still sees the cooldown popup.
        if (sbRoll.IsReady() == false)
        {
            HudManager.instance.PopCooldown(transform, 3, sbRoll.remainingTime);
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

        // The cooldown is the base roll cooldown reduced by cooldownReduction divided by 100 of
        // itself. The same formula is used for every skill in this class.
        btnRoll.GetComponent<SkillButton>().SetCooldown(status.cd_Roll - ((status.cooldownReduction/100) * status.cd_Roll));

        CombatCamera.instance.ReturnTarget();

        DisableComposure();

        ForceExitSiege();

        // A roll also starts a sprint at 1.3 times normalSpd, with animation speed 1.1, which
        // UpdateSprint ends after sprintDuration.
        sprint = true;
        status.moveSpeed = status.normalSpd * 1.3f;
        GetComponent<Animator>().SetFloat("mspdMod", 1.1f);        
    }

    void BtnTrapPressed(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (canSkill == false)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        if (silenced)
        {
            HudManager.instance.PopSilenced(transform, 3);
            return;
        }

        if (ts.IsReady() == false)
        {
            HudManager.instance.PopCooldown(transform, 3, ts.remainingTime);
            return;
        }

        // Only checks that enough MP is available; ArcShot calls status.SkillUseA when the arrows
        // actually fire.
        if (status.HaveEnoughMP(1) == false)
        {
            return;
        }

        if (canSkill)
        {
            anim.SetTrigger("arcShot");
            
            ForceExitSiege();

            // AT_refresh is a percent chance, compared against a roll of 0 to 99, to replace the
            // full cooldown with 0.5 seconds. For example, AT_refresh 25 succeeds on rolls 0 to
            // 24.
            bool refresh = UnityEngine.Random.Range(0, 100) < status.AT_refresh;

            if (refresh)
            {
                btnTs.GetComponent<SkillButton>().SetCooldown(0.5f);
            }
            else
            {
                btnTs.GetComponent<SkillButton>().SetCooldown(status.skillA.cooldown - ((status.cooldownReduction/100) * status.skillA.cooldown));
            }            
        }
    }

    void BtnSiegePressed(VCButtonBase btn)
    {
    }

    void BtnArrowRainPressed(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (canSkill == false)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        if (silenced)
        {
            HudManager.instance.PopSilenced(transform, 3);
            return;
        }

        if (ss.IsReady() == false)
        {
            HudManager.instance.PopCooldown(transform, 3, ss.remainingTime);
            return;
        }


        if (status.HaveEnoughMP(3) == false)
        {
            return;
        }

        if (canSkill)
        {
            // Starts aiming: movement and roll are locked, stun resistance turns on, and a target
            // circle is spawned at the character's feet for Update to steer while the camera
            // follows it.
            health.StunResOn(true);
            DisableMove();
            DisableRoll();

            GameObject target = Instantiate(targetCircle, transform.position, Quaternion.identity);
            target.SetActive(true);
            spawnCircle = target.transform;
            holdRain = true;

            anim.SetBool("arrowrain", true);
            anim.SetTrigger("rainshot");

            CombatCamera.instance.TransferTarget(transform, spawnCircle);
        }
    }

    void BtnArrowRainReleased(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        // Release only ends aiming if a circle exists; ArrowRain later fires at the circle,
        // destroys it and returns the camera.
        if (spawnCircle != null)
        {
            holdRain = false;

            anim.SetBool("arrowrain", false);
            anim.SetTrigger("rainshot");
        }
    }

    bool rapidShooting;

    void BtnRapidShotPressed(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (canSkill == false)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        if (silenced)
        {
            HudManager.instance.PopSilenced(transform, 3);
            return;
        }


        if (rs.IsReady() == false)
        {
            HudManager.instance.PopCooldown(transform, 3, rs.remainingTime);
            return;
        }

        // No MP is checked at press; RapidShot checks HaveEnoughMP(2) before every arrow and ends
        // the skill when it fails.
        if (canSkill)
        {
            health.StunResOn(true);
            status.SkillUseB();

            rapidShooting = true;

            ForceExitSiege();
            DisableMove();
            DisableRoll();
            UsingSkill();
            LookAtClosestEnemy();

            anim.SetBool("rapidHold", true);
        }
    }

    void BtnRapidShotReleased(VCButtonBase btn)
    {
        // Ignores releases when no rapid shot is active, such as a release after RapidShot already
        // stopped at its arrow limit.
        if (rapidShooting == false)
        {
            return;
        }

        StopRapidShot();
    }

    void BtnDecisiveShot(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (canSkill == false)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        if (silenced)
        {
            HudManager.instance.PopSilenced(transform, 3);
            return;
        }


        if (ds.IsReady() == false)
        {
            HudManager.instance.PopCooldown(transform, 3, ds.remainingTime);
            return;
        }

        // The damage roll and cooldown come later in DecisiveShot, which needs ultVfxObj from
        // UltStart to exist.
        if (status.HaveEnoughMP(4) == false)
        {
            return;
        }

        if (canSkill)
        {
            health.StunResOn(true);
            anim.SetTrigger("ult");
            ForceExitSiege();
        }
    }

    public void BtnAwakenPressed()
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (canSkill == false)
        {
            return;
        }

        if (stunned)
        {
            return;
        }
        
        // Fury is marked unready here; PowerStomp later activates it when the stomp lands.
        anim.SetTrigger("berserk");
        status.manager.UnreadyFury();

        health.StunResOn(true);
    }

    public void PlaySoundFromThisObject(int index)
    {
        // Indexes clips with no bounds check, so index must be below clips.Length.
        m_audio.PlayOneShot(clips[index]); // 4 = arcshot
    }

    public void ForceExitSiege()
    {
    }

    public void SiegeShotReady()
    {
    }

    /// <summary>
    /// Undoes everything BtnRapidShotPressed locked: stun resistance, shot count, movement, roll
    /// and skill use, then puts the rapid-shot button on cooldown.
    /// </summary>
    void StopRapidShot()
    {
        health.StunResOn(false);

        rapidShooting = false;
        rapidShotCount = 0;
        EnableMove();
        EnableRoll();
        SkillOver();
        anim.SetBool("rapidHold", false);

        bool refresh = UnityEngine.Random.Range(0, 100) < status.AT_refresh;

        if (refresh)
        {
            btnRs.GetComponent<SkillButton>().SetCooldown(0.5f);
        }
        else
        {
            btnRs.GetComponent<SkillButton>().SetCooldown(status.skillB.cooldown - ((status.cooldownReduction/100) * status.skillB.cooldown));
        }        
    }

    void UltStart()
    {
        // The line effect is spawned at ultPosition and then unparented so it stays in place in
        // the world, while the main effect stays parented to the character.
        ultLineObj = Instantiate(ultLine, ultPosition);
        ultLineObj.transform.parent = null;

        ultVfxObj = Instantiate(ultVfx, transform);
        ultVfxObj.transform.position = ultPosition.position;
    }

    void UltEnd()
    {
        // Requires UltStart to have run first, since both ultVfxObj and ultLineObj are created
        // there.
        ultVfxObj.GetComponent<LouisaAssassinate>().EndSkill();
        health.StunResOn(false);

        Destroy(ultLineObj);
    }

    void PowerStomp()
    {
        status.manager.ActivateFury();
        GameObject temp = Instantiate(powerStomp, transform.position, powerStomp.transform.rotation);
        // The stomp deals 60 percent of base damage, with the current crit value passed through.
        temp.GetComponent<AlasterPowerStomp>().SetDamage(transform, status.damage * 0.6f, status.critical);
    }

    void Shoot(int pos)
    {
        // Damage varies 5 percent either way. For example, damage 100 gives 95 to 105, and a
        // bullseye multiplies that by 1.5, for up to 157.5.
        float dmg = UnityEngine.Random.Range(0.95f * status.damage, 1.05f * status.damage);

        int chance = UnityEngine.Random.Range(0, 100);
        bool crit = chance < status.critical;

        // A bullseye needs two passing rolls: first the crit roll against critical, then a second
        // roll against crit_boost.
        if (crit && UnityEngine.Random.Range(0, 100) < status.crit_boost)
        {
            HudManager.instance.PopBullseye(transform);
            dmg *= 1.5f;
        }

        Transform proj = EZ_PoolManager.Spawn(normalAtk, projectileSource[pos].position, projectileSource[pos].rotation);
        proj.GetComponent<LouisaProjectile>().Shoot(transform, dmg, crit);

        shootFx[pos].Play();
    }

    void FinalShoot()
    {
        CamShaker.instance.ShakeWithParam(0.5f, 0.2f);
        float dmg = UnityEngine.Random.Range(0.95f, 1.05f) * status.damage;

        int chance = UnityEngine.Random.Range(0, 100);
        bool crit = chance < status.critical ? true : false;

        if (crit && UnityEngine.Random.Range(0, 100) < status.crit_boost)
        {
            HudManager.instance.PopBullseye(transform);
            dmg *= 1.5f;
        }

        // Applied after the bullseye multiplier, so powershot_mod scales the whole rolled damage.
        dmg *= status.powershot_mod / 100;

        Transform proj = EZ_PoolManager.Spawn(finalAtk, projectileSource[2].position, projectileSource[2].rotation);
        proj.GetComponent<LouisaProjectile>().Shoot(transform, dmg, crit);
    }

    void SiegeShoot()
    {
    }

    void PlantTrap()
    {
        GameObject trap = Instantiate(trapObject, projectileSource[3].position, trapObject.transform.rotation);
        // The trap gets base damage and crit without the 5 percent variance used by arrows.
        trap.GetComponent<LouisaTrap>().Setup(status.damage, status.critical, 5);
    }

    void RapidShot()
    {
        // Caps one hold at 20 arrows and stops the skill as soon as MP runs short, before any
        // arrow is spawned.
        if (rapidShotCount >= 20f || !status.HaveEnoughMP(2))
        {
            StopRapidShot();
            return;
        }

        rapidShotCount++;

        if (rapidShotCount > 20f)
        {
            StopRapidShot();
            return;
        }
        
        // Each rapid arrow independently has a powershot_chance percent chance to become the
        // heavier final arrow, which also gets the powershot_mod multiplier and a camera shake.
        bool finalShot = UnityEngine.Random.Range(0, 100) < status.powershot_chance;
        Transform proj = finalShot ? finalAtk : rapidArrow;

        // Damage is base damage times the skill's damage percent, with 5 percent variance, then
        // raised by burst percent. For example, damage 100, skillB.damage 80 and burst 10 give
        // about 88.
        float dmg = UnityEngine.Random.Range(0.95f, 1.05f) * status.damage * (status.skillB.damage / 100);
        dmg += dmg * status.burst / 100;

        int chance = UnityEngine.Random.Range(0, 100);
        bool crit = chance < status.critical;

        if (crit && UnityEngine.Random.Range(0, 100) < status.crit_boost)
        {
            HudManager.instance.PopBullseye(transform);
            dmg *= 1.5f;
        }

        if (proj == finalAtk)
        {
            dmg *= status.powershot_mod / 100;
            CamShaker.instance.ShakeWithParam(0.5f,0.2f);
        }

        Transform spawned = EZ_PoolManager.Spawn(proj, projectileSource[0].position, projectileSource[0].rotation);
        spawned.GetComponent<LouisaProjectile>().Shoot(transform, dmg, crit);

        shootFx[0].Play();
    }

    void DecisiveShot()
    {
        status.SkillUseD();
        //before ultimate
        CamShaker.instance.ShakeWithParam(0.8f, 0.25f);

        // The skill's damage and attribute values act as the low and high ends of a roll, with avg
        // as their midpoint.
        float min = status.skillD.damage;
        float max = status.skillD.attribute;
        float avg = (min + max) / 2;
        float sDmg = 0;

        int roll = UnityEngine.Random.Range(0, 100);

        // The roll is 0 to 99: 0 to 49 gives avg scaled by 0.8 to 1.2, 50 to 79 gives a perfect
        // hit between 1.5 times avg and max, and 80 to 99 falls back to min. For example, min 100
        // and max 400 give a perfect range of 375 to 400.
        if (roll >= 0 && roll < 50) //50%
        {
            sDmg = UnityEngine.Random.Range(0.8f, 1.2f) * avg;
        }
        else if (roll >= 50 && roll < 80) //30%    (min + max) / 2 * 1.5
        {
            sDmg = UnityEngine.Random.Range(avg * 1.5f, max);
            HudManager.instance.PopPerfect(transform);
        }
        else
        {
            sDmg = min;
            HudManager.instance.PopMiss(transform);
        }

        // sDmg acts as a percent of base damage. For example, damage 50 and sDmg 300 give about
        // 150, and burst 20 raises it to about 180.
        float dmg = UnityEngine.Random.Range(0.95f, 1.05f) * status.damage * (sDmg / 100);
        dmg += dmg * status.burst / 100;

        int chance = UnityEngine.Random.Range(0, 100);
        bool crit = chance < status.critical;

        if (crit && UnityEngine.Random.Range(0, 100) < status.crit_boost)
        {
            HudManager.instance.PopBullseye(transform);
            dmg *= 1.5f;
        }

        // The damage is handed to the ult effect object rather than a projectile.
        ultVfxObj.GetComponent<LouisaAssassinate>().SetDamage(transform, dmg, crit);

        bool refresh = UnityEngine.Random.Range(0, 100) < status.AT_refresh;

        if (refresh)
        {
            btnDs.GetComponent<SkillButton>().SetCooldown(0.5f);
        }
        else
        {
            btnDs.GetComponent<SkillButton>().SetCooldown(status.skillD.cooldown - ((status.cooldownReduction/100) * status.skillD.cooldown));
        }
        
    }

    void ArrowRain()
    {
        //Shoot arrow first, to know where the enemy is when its being attacked
        CamShaker.instance.ShakeWithParam(0.8f, 0.25f);
        // Drops time scale to 0.1 and sets hitting, so UpdateTimeBreak restores it when
        // ultTimeBreak is on.
        status.manager.SetTimeScale(0.1f, true);

        hitting = true;

        float dmg = UnityEngine.Random.Range(0.95f * status.damage, 1.05f * status.damage);

        int chance = UnityEngine.Random.Range(0, 100);
        bool crit = chance < status.critical;

        if (crit && UnityEngine.Random.Range(0, 100) < status.crit_boost)
        {
            HudManager.instance.PopBullseye(transform);
            dmg *= 1.5f;
        }

        Transform proj = EZ_PoolManager.Spawn(arrowRainInit, projectileSource[5].position, projectileSource[5].rotation);
        proj.GetComponent<LouisaProjectile>().Shoot(transform, dmg, crit);

        // The rain area uses skill damage without variance or bullseye. Only the first arrow above
        // rolls those.
        dmg = status.damage * (status.skillC.damage / 100);
        dmg += dmg * status.burst / 100;

        health.StunResOn(false);
        EnableRoll();

        // Uses spawnCircle, so this must run while the circle from BtnArrowRainPressed still
        // exists; it is destroyed right after.
        GameObject temp = Instantiate(arrowRain, spawnCircle.transform.position, arrowRain.transform.rotation);
        temp.transform.GetChild(0).GetComponent<LouisaRain>().SetDamage(dmg, status.critical);
        Destroy(spawnCircle.gameObject);


        bool refresh = UnityEngine.Random.Range(0, 100) < status.AT_refresh;

        if (refresh)
        {
            btnSs.GetComponent<SkillButton>().SetCooldown(0.5f);
        }
        else
        {
            btnSs.GetComponent<SkillButton>().SetCooldown(status.skillC.cooldown - ((status.cooldownReduction/100) * status.skillC.cooldown));
        }

        status.SkillUseC();
        anim.SetBool("arrowrain", false);

        CombatCamera.instance.ReturnTarget();
    }

    void ArcShot()
    {
        status.SkillUseA();
        float dmg = status.damage * (status.skillA.damage / 100);
        dmg += dmg * status.burst / 100;

        // One crit roll is shared by all five arrows, and there is no damage variance or bullseye
        // for them.
        bool crit = UnityEngine.Random.Range(0, 100) < status.critical;

        for (int i = 0; i < 5; i++)
        {
            Transform proj = EZ_PoolManager.Spawn(arcArrow, arcShotSrc[i].position, arcShotSrc[i].rotation);
            proj.GetComponent<LouisaProjectile>().Shoot(transform, dmg, crit);
        }

        shootFx[2].Play();
        m_audio.PlayOneShot(clips[4]);

        CamShaker.instance.ShakeWithParam(0.05f,0.1f);
    }

    public void TimeBreak()
    {
        CamShaker.instance.Shake(0, 0);
        hitting = true;
        status.manager.SetTimeScale(0.1f, true);
    }

    /// <summary>
    /// Each skill button is refreshed only if its skill is learned, because its SkillButton field
    /// is set only then. The roll button is always refreshed.
    /// </summary>
    public void RefreshCooldown()
    {
        if (status.skillA.level > 0)
        {
            ts.Refresh();
        }

        if (status.skillB.level > 0)
        {
            rs.Refresh();
        }

        if (status.skillC.level > 0)
        {
            ss.Refresh();
        }

        if (status.skillD.level > 0)
        {
            ds.Refresh();
        }

        sbRoll.Refresh();
    }

    /// <summary>
    /// Mirrors the binding SettingInput skips for a level-0 skill. This needs btnRs to have been
    /// found already.
    /// </summary>
    public override void UnlockSkillB()
    {
        status.skillB = status.SetSkillAttributes(2);
        btnRs.gameObject.SetActive(true);
        btnRs.OnPress = BtnRapidShotPressed;
        btnRs.OnRelease = BtnRapidShotReleased;
        rs = btnRs.GetComponent<SkillButton>();
    }

    public override void UnlockSkillC()
    {
        status.skillC = status.SetSkillAttributes(3);
        btnSs.gameObject.SetActive(true);
        btnSs.OnPress = BtnArrowRainPressed;
        btnSs.OnRelease = BtnArrowRainReleased;
        ss = btnSs.GetComponent<SkillButton>();
    }

    public override void UnlockSkillD()
    {
        status.skillD = status.SetSkillAttributes(4);
        btnDs.gameObject.SetActive(true);
        btnDs.OnPress = BtnDecisiveShot;
        ds = btnDs.GetComponent<SkillButton>();
    }

    /// <summary>
    /// Stunning blocks Update and most button handlers through the stunned flag. Ending a stun is
    /// deferred to a coroutine.
    /// </summary>
    public override void Stunned(bool state)
    {
        if(state)
        {
            stunned = true;
            ForceExitSiege();
        }
        else
        {
            StartCoroutine(CheckStunEnd());
        }
    }

    IEnumerator CheckStunEnd()
    {
        // Each pass clears the stun, movement and skill locks, then waits one frame and checks
        // again. If anything set them back during that frame, they are cleared again.
        while (stunned == true || canMove == false || canSkill == false)
        {
            stunned = false;
            canMove = true;
            canSkill = true;

            yield return null;
        }
    }

    public override void Die()
    {
        // The rapid shot is stopped first because StopRapidShot re-enables movement, roll and
        // skills, and the line after it must then clear them all.
        if (rapidShooting)
        {
            StopRapidShot();
        }
        commandInput = canSkill = canMove = canRoll = false;
    }

    bool silenced = false;

    public override void Silence(bool state)
    {
        // While fury is active, any incoming silence is turned into an unsilence.
        if (status.furyActivated)
        {
            state = false;
        }

        silenced = state;
    }
}
