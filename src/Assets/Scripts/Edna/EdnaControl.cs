/*
 * Reads the on-screen joystick and buttons (and the Z key) each frame, moves and turns the
 * character relative to the camera, and drives the Animator's speed, attack and skill parameters.
 * Animation events then call back into this class to lock or unlock movement, skills and rolling,
 * and to spawn projectiles, waves, pillars and fields whose damage comes from PlayerStatus. The
 * flags canMove, canSkill, canRoll, commandInput, stunned and silenced are shared by Update, the
 * button handlers and those events. Controls are looked up lazily by SettingInput, and only after
 * AllSkillInitialized has been called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// Edna Control
/// Input and attack logic
public class EdnaControl : CharacterControl
{
    /// <summary>
    /// Spawn points for basic attacks: LaunchAttack fires from left or right on combo hits and from
    /// mid on the finisher. The left and right objects double as the hand flames that the *FlameLit
    /// and HideHandFlame events show and hide.
    /// </summary>
    public Transform left;
    public Transform right;
    public Transform mid;
    public Transform pyroWaveStart;
    public GameObject normalAtk;
    public GameObject finalAtk;
    /// <summary>
    /// The skill prefab arrays are indexed by skill level minus one, so each needs three entries
    /// for levels 1 to 3. Any other level spawns nothing.
    /// </summary>
    public GameObject[] flameStrike;
    public GameObject[] pyroWave;
    public GameObject[] flamePillar;
    public GameObject[] burningField;
    public GameObject pyroStorm;
    /// <summary>
    /// Template cloned when a flame pillar charge begins. The clone is kept in spawnCircle and
    /// marks where the pillar lands.
    /// </summary>
    public GameObject targetCircle;
    public bool autoTarget = false;
    public bool overrideMove = true;

    public AudioClip[] clips;
    /// <summary>
    /// Percent chance, compared by EdnaFlameStrike.BurnProc against an integer roll of 0 to 99. A
    /// value of 25 gives 25 of the 100 rolls.
    /// </summary>
    public float burnChance;

    private PlayerStatus status;
    private PlayerHealth health;

    private Animator anim;
    private AudioSource m_audio;
    /// <summary>
    /// Set only from a flame pillar press until the FlamePillar event destroys it. The release
    /// handler and the steering code in Update both test it.
    /// </summary>
    private Transform spawnCircle;

    private SkillButtonEdna fs;
    private SkillButtonEdna pw;
    private SkillButtonEdna fp;
    private SkillButtonEdna bf;

    /// <summary>
    /// holdFp is true while the flame pillar button is held. Update steers spawnCircle only while
    /// it is set.
    /// </summary>
    bool holdZ;
    bool holdFp;
    bool canMove = true;
    /// <summary>
    /// Opens the combo input window. Each accepted press clears it until an animation event calls
    /// StartCommandInput or EnableMove.
    /// </summary>
    bool commandInput = true;
    bool stunned;
    bool canSkill = true;
    bool canRoll = true;

    /// <summary>
    /// Combo step counter. Presses raise it, EndCommandInput pushes it to the Animator's "attack"
    /// integer, and EnableMove resets it to 0.
    /// </summary>
    int atkIndex = 0;

    float h, v;

    VCAnalogJoystickBase dpad;
    VCButtonBase btnAttack;
    VCButtonBase btnRoll;
    VCButtonBase btnPw;
    VCButtonBase btnFp;
    VCButtonBase btnFs;
    VCButtonBase btnBf;

    /// <summary>
    /// Set by AllSkillInitialized. Until then SettingInput does nothing and no control is looked
    /// up.
    /// </summary>
    bool allSkillInitialized = false;
    public bool disableUpdate;

    Transform closest;
    SkillButton sbRoll;

    void Start()
    {
        // On first run the pref is written as 1 and auto-targeting starts on. Otherwise any stored
        // value other than 1 turns it off.
        if (!PlayerPrefs.HasKey("autotarget"))
        {
            PlayerPrefs.SetInt("autotarget", 1);
            autoTarget = true;
        }                
        else
        {
            autoTarget = PlayerPrefs.GetInt("autotarget") == 1 ? true : false;
        }

        // On first run only the pref is written, and overrideMove keeps its inspector value (true
        // by default). Later runs read the stored value.
        if (!PlayerPrefs.HasKey("overrideMovement"))
        {
            PlayerPrefs.SetInt("overrideMovement", 1);
        }
        else
        {
            overrideMove = PlayerPrefs.GetInt("overrideMovement") == 1 ? true : false;
        }

        status = GetComponent<PlayerStatus>();
        health = GetComponent<PlayerHealth>();
        anim = GetComponent<Animator>();
        m_audio = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        // stunned freezes all input, including the flame pillar steering below.
        if (disableUpdate)
            return;

        if (stunned)
            return;

        //Retrieve user inputs
        SettingInput();

        // Raw axes give -1, 0 or 1 with no smoothing. Any nonzero value counts as "moving" in the
        // checks throughout the class.
        h = dpad.AxisXRaw;
        v = dpad.AxisYRaw;

        holdZ = btnAttack.Pressed;

        // With no manager, movement and combat are skipped, but circle steering still runs. In
        // HOLD the early return also stops steering and forces the idle animation.
        if (status.manager)
        {
            if (status.manager.state == GAME_STATE.HOLD)
            {
                anim.SetFloat("speed", 0);
                return;
            }

            UpdateMovement();
            UpdateCombat();
        }

        //Check if player is holding FP attack
        if (holdFp && spawnCircle)
        {
            //Check if player tries to change destination
            if (h != 0 || v != 0)
            {
                // The circle turns to the joystick in world axes, not camera-relative like
                // Rotating, and then moves along its own forward at 20 units per second.
                Vector3 targetDirection = new Vector3(h, 0.0f, v);
                Quaternion targetRotation = Quaternion.LookRotation(targetDirection, Vector3.up);
                spawnCircle.rotation = targetRotation;

                spawnCircle.Translate(Vector3.forward * 20 * Time.deltaTime);
            }
        }
    }

    void UpdateMovement()
    {
        // Movement needs both flags: canSkill is cleared by UsingSkill and canMove by DisableMove.
        // The character moves along its own forward after Rotating has turned it.
        if (canSkill && canMove)
        {
            if (h != 0 || v != 0)
            {
                Rotating(h, v);
                transform.Translate(Vector3.forward * status.moveSpeed * Time.deltaTime);
                anim.SetFloat("speed", 1);
            }
            else
            {
                anim.SetFloat("speed", 0);
            }   
        }
    }

    void UpdateCombat()
    {
        // The "z" bool mirrors whether the attack button is held on every frame skills are
        // allowed, so the Animator can loop or chain while it is held.
        if (status.manager.state != GAME_STATE.HOLD && canSkill)
        {
            //Combat Input
            anim.SetBool("z", holdZ);

            // The keyboard Z key follows the same combo path as BtnAttackPressed. The first press
            // pushes attack=1 at once. Later presses only raise atkIndex until EndCommandInput
            // runs again.
            if (commandInput && Input.GetKeyDown(KeyCode.Z))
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

    void Rotating(float horizontal, float vertical)
    {
        var targetDirection = new Vector3(horizontal, 0f, vertical);

        // Maps joystick input into camera space, then zeroes y so the character stays upright. For
        // example, pushing up faces the camera's forward flattened onto the ground.
        Vector3 requiredDir = Camera.main.transform.TransformDirection(targetDirection);
        requiredDir.y = 0;
        Quaternion targetRotation = Quaternion.LookRotation(requiredDir, Vector3.up); //Create rotation to that direction
        transform.rotation = targetRotation;
    }

    //Method for finding the closest enemy position
    Transform GetClosestEnemy()
    {
        Transform closest = null;
        float distance = Mathf.Infinity;

        // Searches 50 units on the Enemy and Chest layers. The nearest collider is chosen by
        // distance between transform centres. The result is null when nothing is in range.
        Collider[] targets = Physics.OverlapSphere(transform.position, 50, (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("Chest")));

        foreach (Collider col in targets)
        {
            float dist = (col.transform.position - transform.position).magnitude;

            if (dist < distance)
            {
                distance = dist;
                closest = col.transform;
            }
        }

        return closest;
    }

    void LookAtClosestEnemy()
    {
        // With no joystick input the character snaps to the nearest target. The target point uses
        // the character's own y so it only turns about the vertical axis.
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
            //Check if player tries to change destination
            CheckOverrideMove();
        }
    }

    void LookAtClosestEnemySecondary()
    {
        // This variant is gated by the autoTarget preference. LookAtClosestEnemy ignores that
        // preference.
        if (!autoTarget)
            return;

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
            //Check if player tries to change destination
            CheckOverrideMove();
        }
    }

    void CheckOverrideMove()
    {
        // Even while the joystick is held, overrideMove makes the character face the nearest
        // target instead of the input direction.
        if (overrideMove)
        {
            Transform closest = GetClosestEnemy();

            if (closest)
            {
                transform.LookAt(new Vector3(closest.position.x, transform.position.y, closest.position.z));
            }
        }
    }

    public void AllSkillInitialized()
    {
        allSkillInitialized = true;
    }

    public void SettingInput()
    {
        if (!allSkillInitialized)
        {
            return;
        }
        
        // Each control is fetched only while its field is still null. After a successful lookup
        // the block is skipped, so delegates are bound once.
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

        if (!btnFs)
        {
            btnFs = VCButtonBase.GetInstance("Btn_FS");

            if (btnFs)
            {
                // A skill at level 0 has its button hidden and left unbound, and its
                // SkillButtonEdna field stays null. The matching UnlockSkill method binds it
                // later.
                if (status.skillA.level == 0)
                {
                    btnFs.gameObject.SetActive(false);
                }
                else
                {
                    btnFs.gameObject.SetActive(true);
                    btnFs.OnPress = BtnFlameStrikePressed;
                    fs = btnFs.GetComponent<SkillButtonEdna>();
                    // Cooldown after reduction: base minus cooldownReduction percent. For example,
                    // base 10 with reduction 20 gives 10 - 0.2*10 = 8 seconds. Each skill uses the
                    // same formula.
                    fs.Init(status.skillA.cooldown - (status.cooldownReduction / 100f) * status.skillA.cooldown);
                }
            }
        }

        if (!btnPw)
        {
            btnPw = VCButtonBase.GetInstance("Btn_PW");

            if (btnPw)
            {
                if (status.skillB.level == 0)
                {
                    btnPw.gameObject.SetActive(false);
                }
                else
                {
                    btnPw.gameObject.SetActive(true);
                    btnPw.OnPress = BtnPyroWavePressed;
                    pw = btnPw.GetComponent<SkillButtonEdna>();
                    pw.Init(status.skillB.cooldown - (status.cooldownReduction / 100f) * status.skillB.cooldown);
                }
            }
        }

        if (!btnBf)
        {
            btnBf = VCButtonBase.GetInstance("Btn_BF");

            if (btnBf)
            {
                if (status.skillD.level == 0)
                {
                    btnBf.gameObject.SetActive(false);
                }
                else
                {
                    btnBf.gameObject.SetActive(true);
                    btnBf.OnPress = BtnBurningFieldPressed;
                    bf = btnBf.GetComponent<SkillButtonEdna>();
                    bf.Init(status.skillD.cooldown - (status.cooldownReduction / 100f) * status.skillD.cooldown);
                }
            }
        }

        if (!btnFp)
        {
            btnFp = VCButtonBase.GetInstance("Btn_FP");

            if (btnFp)
            {
                if (status.skillC.level == 0)
                {
                    btnFp.gameObject.SetActive(false);
                }
                else
                {
                    btnFp.gameObject.SetActive(true);
                    btnFp.OnPress = BtnFlamePillarPressed;
                    // Flame pillar is the only skill that also binds a release handler, because
                    // charging lasts while the button is held.
                    btnFp.OnRelease = BtnFlamePillarRelease;
                    fp = btnFp.GetComponent<SkillButtonEdna>();
                    fp.Init(status.skillC.cooldown - (status.cooldownReduction / 100f) * status.skillC.cooldown);
                }
            }
        }
    }

    ///Combat-related events
    void LeftAttack()
    {
        // Hides the hand flame as its projectile leaves. LeftFlameLit and RightFlameLit show the
        // flames again for the next swing.
        left.gameObject.SetActive(false);
        LaunchAttack(true, left);
    }

    void LeftFlameLit()
    {
        left.gameObject.SetActive(true);
    }

    void HideHandFlame()
    {
        right.gameObject.SetActive(false);
        left.gameObject.SetActive(false);
    }

    void RightAttack()
    {
        right.gameObject.SetActive(false);
        LaunchAttack(true, right);
    }

    void RightFlameLit()
    {
        right.gameObject.SetActive(true);
    }

    void MidAttack()
    {
        left.gameObject.SetActive(false);
        right.gameObject.SetActive(false);
        // The finisher fires from mid with the heavier finalAtk profile and hides both hand
        // flames.
        LaunchAttack(false, mid);
    }

    ///Place to put stuff to do on every edna animation beginning
    void DisableMove()
    {
        // Also snaps the facing to current joystick input, so an attack or skill starting now
        // points where the player is pushing.
        canMove = false;

        if (h != 0 || v != 0)
        {
            Rotating(h, v);
        }
    }

    public void EnableMove()
    {
        canMove = true;
        // Re-enabling movement closes out the combo, so the next press starts again at step 1.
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

    void NormalState()
    {
        gameObject.layer = 8; //Change back to player layer
    }

    void StartCommandInput()
    {
        commandInput = true;
    }

    void EndCommandInput()
    {
        commandInput = false;
        // Publishes the current combo step to the Animator and closes the input window.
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

    ///Button-related events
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
        
        // A press is accepted only while the window is open. Only the first press of a combo
        // pushes the step at once; later ones wait for EndCommandInput.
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

    void BtnRollPressed(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }
        
        // The cooldown popup is shown before the stun and canRoll checks, so it appears even while
        // stunned.
        if (!sbRoll.IsReady())
        {
            HudManager.instance.PopCooldown(transform, 3, sbRoll.remainingTime);
            return;
        }

        //If player is under stun, cancel roll
        if (stunned)
        {
            return;
        }

        if (!canRoll)
        {
            return;
        }

        //Check roll direction
        ///If player is moving, check joystick rotation

        if (h != 0 || v != 0)
        {
            Rotating(h, v);
        }

        anim.SetTrigger("roll");
        // Roll cooldown uses the same percentage reduction as the skills, applied to
        // status.cd_Roll.
        btnRoll.GetComponent<SkillButton>().SetCooldown(status.cd_Roll - (status.cooldownReduction / 100f) * status.cd_Roll);

        //Disable any camera target change if any
        CombatCamera.instance.ReturnTarget();
    }

    void BtnFlameStrikePressed(VCButtonBase btn)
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

        // Checks run in a fixed order: game HOLD, canSkill, stun, silence (with popup), cooldown
        // (with popup), then MP. Only the first failing check acts.
        if (silenced)
        {
            HudManager.instance.PopSilenced(transform, 3f);
            return;
        }

        if (!fs.IsReady())
        {
            HudManager.instance.PopCooldown(transform, 3, fs.remainingTime);

            return;
        }

        // The argument passed to HaveEnoughMP differs per skill: 1 for flame strike, 2 for pyro
        // wave, 3 for flame pillar and 4 for burning field.
        if (!status.HaveEnoughMP(1))
        {
            return;
        }

        if (canSkill)
        {
            anim.SetTrigger("flamestrike");
        }
    }

    void BtnPyroWavePressed(VCButtonBase btn)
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

        if (!pw.IsReady())
        {
            HudManager.instance.PopCooldown(transform, 3, pw.remainingTime);
            return;
        }

        if (!status.HaveEnoughMP(2))
        {
            return;
        }

        if (canSkill)
        {
            anim.SetTrigger("pyrowave");
        }
    }

    public void BtnPyroStormPressed()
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

        // Pyro storm has no cooldown, silence or MP check here. It clears the manager's fury
        // readiness at once, and the PyroStorm event later activates fury.
        anim.SetTrigger("pyrostorm");
        status.manager.UnreadyFury();
        health.StunResOn(true);
    }
    
    void BtnBurningFieldPressed(VCButtonBase btn)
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

        if (!bf.IsReady())
        {
            HudManager.instance.PopCooldown(transform, 3, bf.remainingTime);
            return;
        }

        if (!status.HaveEnoughMP(4))
        {
            return;
        }
        if (canSkill)
        {
            anim.SetTrigger("burningfield");
        }
    }

    void BtnFlamePillarPressed(VCButtonBase btn)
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

        if (!fp.IsReady())
        {
            HudManager.instance.PopCooldown(transform, 3, fp.remainingTime);
            return;
        }

        if (!status.HaveEnoughMP(3))
        {
            return;
        }

        if (canSkill)
        {
            // Charging sets stun resistance, locks movement and rolling, and faces the nearest
            // target before spawning the aim circle at the character's feet. FlamePillar undoes
            // the stun resistance and roll lock when it fires.
            health.StunResOn(true);
            DisableMove();
            DisableRoll();
            LookAtClosestEnemy();

            GameObject circle = Instantiate(targetCircle, transform.position, Quaternion.identity);
            circle.SetActive(true);
            spawnCircle = circle.transform;

            holdFp = true;

            //Start charging
            anim.SetBool("flamepillar", true);
            // The bool plus trigger enters the charge state. Release clears the bool and fires the
            // same trigger to leave it.
            anim.SetTrigger("fptrigger");
        }
    }

    void BtnFlamePillarRelease(VCButtonBase btn)
    {
        if (status.manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        // Release acts only if a charge spawned a circle. A release with no prior valid press does
        // nothing.
        if (spawnCircle != null)
        {
            holdFp = false;
            anim.SetBool("flamepillar", false);
            anim.SetTrigger("fptrigger");
        }
    }

    void FlamePillarCamera()
    {
        // Moves the camera target from the character to the aim circle. FlamePillar and
        // BtnRollPressed return it.
        CombatCamera.instance.TransferTarget(transform, spawnCircle);
    }
    #region SkillInstantiations
    ///Field for skill instantiated from animation events
    public void PlaySoundFromThisObject(int index)
    {
        // The index comes from the animation event and must be within clips.
        m_audio.PlayOneShot(clips[index]);
    }

    void LaunchAttack(bool normal, Transform source)
    {
        GameObject projToSpawn = normal ? normalAtk : finalAtk;

        //Get damage value
        float damageFinal = Random.Range(0.95f * status.damage, 1.05f * status.damage);
        damageFinal += normal ? 0 : 0.3f * status.damage;

        //Get critical status
        float critRoll = Random.Range(0, 100);
        bool critical = critRoll < status.critical ? true : false;

        //Get projectile knockback and explosion delay
        float knockback = normal ? 1 : 2.5f;
        float explosionDelay = normal ? .01f : 0.05f;

        GameObject proj = Instantiate(projToSpawn, source.position, transform.rotation);
        proj.GetComponent<EdnaProjectile>().Shoot(transform, damageFinal, critical, knockback, explosionDelay);
    }

    void PyroWave()
    {
        GameObject wave;

        //Get jutsu initial damage
        float dmg = status.damage * (status.skillB.damage / 100f);
        
        //Add Burst Damage
        dmg += dmg * status.burst / 100f;

        switch (pw.level)
        {
            case 1:
                wave = Instantiate(pyroWave[0], pyroWaveStart.position, transform.rotation);
                // The level 1 prefab is set through its child named "collider". Levels 2 and 3 set
                // every EdnaPyroWave found in the children.
                wave.transform.FindChild("collider").GetComponent<EdnaPyroWave>().SetDamage(transform, dmg, status.critical);
                break;
            case 2:
                wave = Instantiate(pyroWave[1], pyroWaveStart.position, transform.rotation);
                EdnaPyroWave[] waves = wave.GetComponentsInChildren<EdnaPyroWave>();

                foreach (EdnaPyroWave part in waves)
                {
                    part.SetDamage(transform, dmg, status.critical);
                }

                break;
            case 3:
                wave = Instantiate(pyroWave[2], pyroWaveStart.position, transform.rotation);
                EdnaPyroWave[] wave2 = wave.GetComponentsInChildren<EdnaPyroWave>();

                foreach (EdnaPyroWave part in wave2)
                {
                    part.SetDamage(transform, dmg, status.critical);
                }

                break;
            default:
                wave = null;
                break;
        }

        // Cooldown and skill use are recorded only when a wave was spawned, so an unknown level
        // costs nothing.
        if (wave)
        {
            // With probability AT_refresh percent, ResetCdUse is called instead of Use. The same
            // roll appears in each skill spawn.
            bool refresh = Random.Range(0, 100) < status.AT_refresh;

            if (refresh)
            {
                btnPw.GetComponent<SkillButtonEdna>().ResetCdUse();
            }
            else
            {
                btnPw.GetComponent<SkillButtonEdna>().Use();
            }

            status.SkillUseB();
        }
    }

    void FlameStrike()
    {
        // The local fs holds the prefab, while this.fs is the skill button whose level picks it.
        GameObject fs;

        //Get jutsu initial damage
        float dmg = status.damage * (status.skillA.damage / 100f);

        //Add Burst Damage
        dmg += dmg * status.burst / 100f;
        bool crit = Random.Range(0, 100) < status.critical ? true : false;

        float explosionDelay = new float();
        float knockback = new float();

        switch (this.fs.level)
        {
            case 1:
                fs = flameStrike[0];
                HideHandFlame();
                explosionDelay = 0.1f;
                knockback = 2.5f;
                break;
            case 2:
                fs = flameStrike[1];
                // Higher levels multiply the boosted damage: level 2 ×1.1 and level 3 ×1.2. They
                // also raise knockback from 2.5 to 3.25 and then 4.
                dmg *= 1.1f;
                HideHandFlame();
                explosionDelay = 0.15f;
                knockback = 3.25f;
                break;
            case 3:
                fs = flameStrike[2];
                dmg *= 1.2f;
                HideHandFlame();
                explosionDelay = 0.15f;
                knockback = 4;
                break;
            default:
                fs = null;
                break;
        }

        if (fs)
        {
            GameObject wave = Instantiate(fs, mid.position, transform.rotation);
            wave.GetComponent<EdnaProjectile>().Shoot(transform, dmg, crit, knockback, explosionDelay);

            bool refresh = Random.Range(0, 100) < status.AT_refresh;

            if (refresh)
            {
                btnFs.GetComponent<SkillButtonEdna>().ResetCdUse();
            }
            else
            {
                btnFs.GetComponent<SkillButtonEdna>().Use();
            }

            status.SkillUseA();
        }
    }

    void PyroStorm()
    {
        // Fury is activated when the storm actually spawns. The storm's damage is a fixed 40% of
        // base damage, without burst.
        status.manager.ActivateFury();

        GameObject wave = Instantiate(pyroStorm, transform.position, pyroStorm.transform.rotation);

        wave.GetComponent<EdnaPyroStorm>().SetDamage(transform, status.damage * 0.4f, status.critical);
    }

    void FlamePillar()
    {
        GameObject fp;

        //Get jutsu initial damage
        float dmg = status.damage * (status.skillC.damage / 100f);
        //Add Burst Damage
        dmg += dmg * status.burst / 100f;

        //Reset mechanics when not holding fp attack
        health.StunResOn(false);
        EnableRoll();

        switch (this.fp.level)
        {
            case 1:
                fp = flamePillar[0];
                break;
            case 2:
                fp = flamePillar[1];
                break;
            case 3:
                fp = flamePillar[2];
                break;
            default:
                fp = null;
                break;
        }

        if (fp)
        {
            // The pillar appears where the steered circle ended up. The circle is then destroyed,
            // which ends steering in Update.
            GameObject pillar = Instantiate(fp, spawnCircle.transform.position, fp.transform.rotation);
            pillar.GetComponent<EdnaFlamePillar>().SetDamage(transform, dmg, status.critical);

            Destroy(spawnCircle.gameObject);

            bool refresh = Random.Range(0, 100) < status.AT_refresh;

            if (refresh)
            {
                btnFp.GetComponent<SkillButtonEdna>().ResetCdUse();
            }
            else
            {
                btnFp.GetComponent<SkillButtonEdna>().Use();
            }
            status.SkillUseC();
        }

        // The charge bool is cleared even when no pillar was spawned.
        anim.SetBool("flamepillar", false);

        //Camera movement
        CombatCamera.instance.ReturnTarget();

    }

    void BurningField()
    {
        GameObject bf;
        //Get jutsu initial damage
        float dmg = status.damage * (status.skillD.damage / 100f);
        //Add Burst Damage
        dmg += dmg * status.burst / 100f;

        switch (this.bf.level)
        {
            case 1:
                bf = burningField[0];
                break;
            case 2:
                bf = burningField[1];
                break;
            case 3:
                bf = burningField[2];
                break;
            default:
                bf = null;
                break;
        }

        if (bf)
        {
            GameObject field = Instantiate(bf, transform.position, bf.transform.rotation);
            field.GetComponent<EdnaBurningField>().SetDamage(transform, dmg, status.critical);

            bool refresh = Random.Range(0, 100) < status.AT_refresh;

            if (refresh)
            {
                btnBf.GetComponent<SkillButtonEdna>().ResetCdUse();
            }
            else
            {
                btnBf.GetComponent<SkillButtonEdna>().Use();
            }
            status.SkillUseD();
        }
    }

    public void RefreshCooldown()
    {
        // Only skills with level above 0 have an initialised button field, so the others are
        // skipped. The roll button is always refreshed.
        if (status.skillA.level > 0)
        {
            fs.Refresh();
        }
        if (status.skillB.level > 0)
        {
            pw.Refresh();
        }
        if (status.skillC.level > 0)
        {
            fp.Refresh();
        }
        if (status.skillD.level > 0)
        {
            bf.Refresh();
        }

        sbRoll.Refresh();
    }
    #endregion

    public override void UnlockSkillB()
    {
        // Relies on btnPw having been found by SettingInput, which left it hidden and unbound
        // while skillB was at level 0.
        status.skillB = status.SetSkillAttributes(2);

        btnPw.gameObject.SetActive(true);
        btnPw.OnPress = BtnPyroWavePressed;
        pw = btnPw.GetComponent<SkillButtonEdna>();
        pw.Init(status.skillB.cooldown - (status.cooldownReduction / 100f) * status.skillB.cooldown);
        BattleLog.instance.CreateLog("[[ffff00]Pyro Wave[-]] unlocked!");
    }

    public override void UnlockSkillC()
    {
        status.skillC = status.SetSkillAttributes(3);

        btnFp.gameObject.SetActive(true);
        btnFp.OnPress = BtnFlamePillarPressed;
        btnFp.OnRelease = BtnFlamePillarRelease;
        fp = btnFp.GetComponent<SkillButtonEdna>();
        fp.Init(status.skillC.cooldown - (status.cooldownReduction / 100f) * status.skillC.cooldown);
        BattleLog.instance.CreateLog("[[ffff00]Flame Pillar[-]] unlocked!");
    }

    public override void UnlockSkillD()
    {
        status.skillD = status.SetSkillAttributes(4);

        btnBf.gameObject.SetActive(true);
        btnBf.OnPress = BtnBurningFieldPressed;
        bf = btnBf.GetComponent<SkillButtonEdna>();
        bf.Init(status.skillD.cooldown - (status.cooldownReduction / 100f) * status.skillD.cooldown);
        BattleLog.instance.CreateLog("[[ffff00]Burning Field[-]] unlocked!");
    }

    public override void Stunned(bool state)
    {
        if (state)
        {
            stunned = true;
        }
        else
        {
            // Unstunning is deferred to a coroutine rather than cleared directly.
            StartCoroutine(CheckStunEnd());
        }
    }

    IEnumerator CheckStunEnd()
    {
        // Each frame it forces stunned off and canMove and canSkill on. It stops once a frame
        // starts with all three already in that state.
        while (stunned || !canMove || !canSkill)
        {
            stunned = false;
            canMove = true;
            canSkill = true;
            yield return null;
        }
    }

    bool silenced;

    public override void Die()
    {
        commandInput = false;
        canSkill = false;
        canMove = false;
        canRoll = false;
    }

    public override void Silence(bool state)
    {
        // While fury is active, silence requests are turned into unsilence.
        if (status.furyActivated)
            state = false;

        silenced = state;
    }
}
