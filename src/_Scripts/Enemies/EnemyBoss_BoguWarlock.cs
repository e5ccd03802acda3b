/*
 * Drives a boss that fires a magic projectile on a timer, teleports around the arena and grows a
 * ring of up to four elemental orbs whose types set its damage and special attacks. Update
 * advances the attack timer and any channeling, and each shot runs AttackReady, Shoot and then
 * TeleportCheck; every second shot fades the boss out so the animator can call Teleport or
 * TeleportMiddle. At the middle position it either channels behind a shield, gaining an orb if the
 * channel completes, or casts a special attack chosen from the orb debuffs, with odds that rise
 * per orb. spawnedOrbs, debuffs and orbCount are kept in step by AddAnOrb and RerollOrbs, which
 * rebuild debuffs and the magic circle after every change. Many steps are chained through Invoke
 * delays and animator calls, so their order depends on animation timing as well as on this code.
 */
using UnityEngine;

using System.Collections.Generic;

public class EnemyBoss_BoguWarlock : EnemyAI
{
    [Header("References")]
    public float rotationSpeed;
    public GameObject orbParent;
    public GameObject shield;
    public GameObject orbPopFx;
    public GameObject skillIndicator;
    public ParticleSystem shieldBreak;
    public ParticleSystem energyCharge;
    public GameObject[] orbsPrefab;
    /// <summary>
    /// The instance of orbParent made in Start; it follows the boss 3.5 units above it and holds
    /// the four orb slots.
    /// </summary>
    private GameObject orbs;
    /// <summary>
    /// Set at the fifty percent threshold; teleportCount then rises by two per teleport, so every
    /// teleport goes to the middle.
    /// </summary>
    private bool rage;

    [Header("Basic Attack")]
    public Transform projectileSource;
    public GameObject projectile;
    public ParticleSystem magCircle;

    [Header("Special Attack")]
    public GameObject flame2;
    public GameObject ice2;
    public GameObject thunder2;

    [Header("Sfx")]
    public AudioClip clip_Charge;

    [Header("minions")]
    public GameObject[] minions;
    public Transform spawnFx;

    [Header("Clips")]
    public AudioClip magicCircleClip;
    public AudioClip gatherOrbClip;
    public AudioClip shieldBreakClip;

    private GameManager manager;
    private Transform target;
    private MonsterSpawner spawner;
    private EnemyStatus status;
    private EnemyHealth health;
    private Animator anim;
    private Material body;
    private AudioSource m_audio;
    private bool canAttack;
    /// <summary>
    /// True from AttackReady until TeleportCheck ends a shot without teleporting or TeleportDone
    /// runs; while true, the attack timer does not advance.
    /// </summary>
    private bool isAttacking;
    /// <summary>
    /// Cleared for the middle teleport so the facing set in TeleportMiddle is kept;
    /// SpecialAttackEnd, ChannelingSucceed, ShieldBreak and TeleportDone turn it back on.
    /// </summary>
    private bool trackTarget;
    private bool channeling;
    /// <summary>
    /// Shots since the last teleport; the second shot triggers one.
    /// </summary>
    private int basicAtkCount;
    /// <summary>
    /// Teleports since the last middle teleport; reaching 2 sends the boss to the middle.
    /// </summary>
    private int teleportCount;
    /// <summary>
    /// Live orb count, 0 to 4, which is also the index of the next free slot in orbsPos.
    /// </summary>
    private int orbCount;
    private float attackTimer;
    private float channelingTimer;

    /// <summary>
    /// Slot index matches an orb's position in spawnedOrbs.
    /// </summary>
    private Transform[] orbsPos = new Transform[4];
    private List<GameObject> spawnedOrbs = new List<GameObject>();
    /// <summary>
    /// Indexes 0 to 2 line up with orbsPrefab indexes in AddAnOrb; index 3 plays on a reroll.
    /// </summary>
    private ParticleSystem[] popFxs = new ParticleSystem[4];
    private ParticleSystem[] skillFxs = new ParticleSystem[3];
    private GameObject[] circles = new GameObject[3];
    /// <summary>
    /// One entry per orb, in the same order as spawnedOrbs, rebuilt by SetDebuffs.
    /// </summary>
    private List<DebuffType> debuffs = new List<DebuffType>();
    private WarlockSkill selectedSkill;

    /// <summary>
    /// Seconds a channel must last to succeed; FiftyThresholdBreached cuts it to 1.8.
    /// </summary>
    private float channelTime = 3.5f;

    private void Start()
    {
        manager = GameManager.instance;
        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();

        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        target = ActivePlayer.instance.transform;
        spawner = MonsterSpawner.instance;
        // Renderer.material gives this renderer its own material instance, so the fade in
        // UpdateAlpha affects only this boss.
        body = transform.Find("body").GetComponent<Renderer>().material;
        m_audio = GetComponent<AudioSource>();

        circles[0] = magCircle.transform.Find("Flame").gameObject;
        circles[1] = magCircle.transform.Find("Ice").gameObject;
        circles[2] = magCircle.transform.Find("Thunder").gameObject;

        popFxs[0] = orbPopFx.transform.Find("Flame").GetComponent<ParticleSystem>();
        popFxs[1] = orbPopFx.transform.Find("Ice").GetComponent<ParticleSystem>();
        popFxs[2] = orbPopFx.transform.Find("Thunder").GetComponent<ParticleSystem>();
        popFxs[3] = orbPopFx.transform.Find("Void").GetComponent<ParticleSystem>();

        skillFxs[0] = skillIndicator.transform.Find("FlameII").GetComponent<ParticleSystem>();
        skillFxs[1] = skillIndicator.transform.Find("IceII").GetComponent<ParticleSystem>();
        skillFxs[2] = skillIndicator.transform.Find("ThunderII").GetComponent<ParticleSystem>();


        trackTarget = true;
        orbs = Instantiate(orbParent, transform.position, Quaternion.identity);
        orbs.GetComponent<FollowObject>().SetTarget(transform, Vector3.up * 3.5f);

        orbsPos[0] = orbs.transform.Find("Orb1");
        orbsPos[1] = orbs.transform.Find("Orb2");
        orbsPos[2] = orbs.transform.Find("Orb3");
        orbsPos[3] = orbs.transform.Find("Orb4");

        // debuffs is still empty here, so this switches every circle off.
        SetMagicCircle();
    }

    void Update()
    {
        // Returning here also pauses the attack and channel timers, since only Update advances
        // them.
        if (manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        UpdateAttack();
        UpdateChanneling();

        if (trackTarget)
        {
            LookatEnemy();
        }

        //for testing
        if (Input.GetKeyDown(KeyCode.Y))
        {
            AddAnOrb();
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            RerollOrbs();
        }
    }

    void UpdateChanneling()
    {
        if (channeling)
        {
            // If ShieldBreak clears channeling first, this timer stops and ChannelingSucceed is
            // never reached for that channel.
            channelingTimer += Time.deltaTime;
            if (channelingTimer >= channelTime)
            {
                channeling = false;
                channelingTimer = 0;

                ChannelingSucceed();
            }
        }
    }

    void UpdateAttack()
    {
        if (isAttacking)
        {
            return;
        }

        attackTimer += Time.deltaTime;
        if (attackTimer >= status.attackDelay)
        {
            attackTimer = 0;
            AttackReady();
        }
    }

    private void AttackReady()
    {
        isAttacking = true;
        // The projectile leaves 0.8 s after the circle starts.
        magCircle.Play();
        m_audio.PlayOneShot(magicCircleClip);
        Invoke("Shoot", 0.8f);
    }

    private void Shoot()
    {
        float extraDamage = 0;

        // Example: debuffs [burn, none, none] gives extraDamage 4, added on top of status.damage.
        for (int j = 0; j < debuffs.Count; j++)
        {
            if (debuffs[j] == DebuffType.none)
            {
                //add extra damage for non debuffed players
                extraDamage += 2;
            }
        }

        GameObject m = Instantiate(projectile, projectileSource.position, transform.rotation);
        m.GetComponent<BoguWarlockProjectile>().Shoot(transform, status.damage + extraDamage, 0f, debuffs, 3f);

        // Half a second after the shot, TeleportCheck either releases isAttacking or starts a
        // teleport.
        Invoke("TeleportCheck", 0.5f);
    }

    private void Flame2()
    {
        if (flame2 == null)
        {
            return;
        }

        GameObject fx = Instantiate(flame2, transform.position + Vector3.up * 3, flame2.transform.rotation);
        BoguWarlockLaser[] laser = fx.GetComponentsInChildren<BoguWarlockLaser>();

        for (int j = 0; j < laser.Length; j++)
        {
            // Every laser in the effect's children gets this boss as source and the base damage.
            laser[j].StartAttack(transform, status.damage);
        }

        CamShaker.instance.EarthQuake(.5f, 2f);

        Destroy(fx, 4);

        // The effect lives 4 s, but tracking and the follow-up teleport are scheduled after 2 s.
        Invoke("SpecialAttackEnd", 2);
    }

    private void Ice2()
    {
        if (ice2 == null)
        {
            return;
        }

        // Centred on the target; the icicle shower must sit on the first child. Ice2 does not
        // schedule SpecialAttackEnd itself.
        GameObject fx = Instantiate(ice2, target.position, ice2.transform.rotation);
        fx.transform.GetChild(0).GetComponent<BoguWarlockIcicleShower>().StartAttack(transform, status.damage, target);
    }

    private void Thunder2()
    {
        if (thunder2 == null)
        {
            return;
        }

        StartCoroutine(ThunderStrike());
    }

    /// <summary>
    /// SpecialAttackEnd runs before any burst, so its ForceTeleport fires about one second in while
    /// bursts keep spawning; later bursts around self use wherever the boss stands by then.
    /// </summary>
    private System.Collections.IEnumerator ThunderStrike()
    {
        //end this attack immediately
        SpecialAttackEnd();

        // Each of three rounds spawns 3 bursts near self and 3 near the target, 0.15 s apart: 18
        // bursts over about 2.7 s.
        for (int k = 0; k < 3; k++)
        {
            //first wave centered at self,
            //2nd wave centered at player current pos

            for (int j = 0; j < 3; j++)
            {
                // Up to 6 units off on each axis; y 0.01 keeps the burst just above the ground.
                float randomX = transform.position.x - Random.Range(-1f, 1f) * 6;
                float randomZ = transform.position.z - Random.Range(-1f, 1f) * 6;

                Vector3 newPosition = new Vector3(randomX, 0.01f, randomZ);

                GameObject burst = Instantiate(thunder2, newPosition, Quaternion.identity);
                burst.GetComponent<MageSpell>().Set(transform, status.damage);

                yield return new WaitForSeconds(0.15f);
            }

            for (int j = 0; j < 3; j++)
            {
                float randomX = target.position.x - Random.Range(-1f, 1f) * 5;
                float randomZ = target.position.z - Random.Range(-1f, 1f) * 5;

                Vector3 newPosition = new Vector3(randomX, 0.01f, randomZ);

                GameObject burst = Instantiate(thunder2, newPosition, Quaternion.identity);
                burst.GetComponent<MageSpell>().Set(transform, status.damage);

                yield return new WaitForSeconds(0.15f);
            }
        }
    }

    /// <summary>
    /// The values double as ints stored in availableSkills.
    /// </summary>
    enum WarlockSkill
    {
        flame2,
        ice2,
        thunder2
    }

    /// <summary>
    /// Each debuff type present adds one skill, however many orbs share it. Example: [burn, burn,
    /// none] gives [flame2, thunder2], each picked with odds of one half.
    /// </summary>
    private void SelectSpecialAttack()
    {
        int burn = 0;
        int freeze = 0;
        int none = 0;

        List<int> availableSkills = new List<int>();

        for (int j = 0; j < debuffs.Count; j++)
        {
            switch (debuffs[j])
            {
                case DebuffType.burn:
                    burn += 1;
                    break;
                case DebuffType.freeze:
                    freeze += 1;
                    break;
                case DebuffType.none:
                    none += 1;
                    break;
            }
        }

        if (burn > 0)
        {
            availableSkills.Add((int)WarlockSkill.flame2);
        }
        if (freeze > 0)
        {
            availableSkills.Add((int)WarlockSkill.ice2);
        }
        if (none > 0)
        {
            availableSkills.Add((int)WarlockSkill.thunder2);
        }

        // The int overload excludes the upper bound; this expects debuffs to hold at least one
        // entry.
        int j2 = Random.Range(0, availableSkills.Count);

        selectedSkill = (WarlockSkill)availableSkills[j2];
    }

    //call from animation
    void ShowIndicator()
    {
        switch (selectedSkill)
        {
            case WarlockSkill.flame2:
                skillFxs[0].Play();
                break;
            case WarlockSkill.ice2:
                skillFxs[1].Play();
                break;
            case WarlockSkill.thunder2:
                skillFxs[2].Play();
                break;
        }
    }

    void CommenceSpecialAttack()
    {
        //this method is called by the animation after 1.5 seconds
        //indicator will start playing directly
        switch (selectedSkill)
        {
            case WarlockSkill.flame2:
                Flame2();
                break;
            case WarlockSkill.ice2:
                Ice2();
                break;
            case WarlockSkill.thunder2:
                Thunder2();
                break;
        }

        // After the cast, the orbs are rerolled, keeping their count.
        RerollOrbs();
    }

    /// <summary>
    /// Called by Flame2 after two seconds and at the start of ThunderStrike.
    /// </summary>
    public void SpecialAttackEnd()
    {
        //enable tracking, teleport after 1 second.
        trackTarget = true;
        Invoke("ForceTeleport", 1);
    }

    void SummonMinion()
    {
        if (minions.Length == 0)
        {
            return;
        }

        float d = Vector3.Distance(transform.position, target.position);
        // Example: boss at (10,0,0), player at origin: distance 10, direction (1,0,0), cross gives
        // (0,0,1), so the minion appears at (5,0.01,1), one unit to the side of the midpoint.
        if (d > 8)
        {
            Vector3 playerToBoss = (transform.position - target.position).normalized;
            Vector3 perpendicularDirection = Vector3.Cross(playerToBoss, Vector3.up);

            Vector3 halfDistance = (transform.position + target.position) / 2;
            Vector3 spawnPosition = halfDistance + perpendicularDirection + Vector3.up * .01f;

            Instantiate(minions[Random.Range(0, minions.Length)], spawnPosition, Quaternion.identity);
            Instantiate(spawnFx, spawnPosition, spawnFx.transform.rotation);
        }
        else
        {
            // Within 8 units the spawner picks the spot and no spawn effect is made.
            spawner.SpawnAtRandomPos(minions[Random.Range(0, minions.Length)]);
        }
    }

    void TeleportCheck()
    {
        // Clears pending channel, break and idle triggers before a teleport trigger may be set.
        anim.ResetTrigger("channel");
        anim.ResetTrigger("break");
        anim.ResetTrigger("idle");

        basicAtkCount += 1;

        // Normal trace: shot 1 releases the timer, shot 2 teleports (teleportCount 1), shot 4
        // teleports again, and teleportCount 2 turns that into a middle teleport.
        if (basicAtkCount > 1)
        {
            //reset and disappear
            basicAtkCount = 0;
            anim.SetTrigger("teleport");
            Disappear();

            teleportCount += 1;
            if (rage)
            {
                teleportCount += 1;
            }

            if (teleportCount > 1)
            {
                //reset the count and enable teleport via mid
                teleportCount = 0;
                trackTarget = false;
                //this will call TeleportMiddle() to pass Teleport()
                anim.SetTrigger("teleportMid");
                Disappear();
            }
        }
        else
        {
            // Releasing isAttacking lets UpdateAttack count toward the next shot.
            isAttacking = false;
        }
    }

    void ForceTeleport()
    {
        // Resetting the shot count means the next cycle again takes two shots to teleport.
        basicAtkCount = 0;
        anim.SetTrigger("teleport");
        Disappear();
    }

    void Teleport()
    {
        // when disappear is complete, call this method
        Vector3 randomPosition;

        // Draws points in the spawner square until one is at least 6 units away, keeping the
        // current height; the range must allow such a point.
        do
        {
            float x = Random.Range(spawner.minRandom, spawner.maxRandom);
            float z = Random.Range(spawner.minRandom, spawner.maxRandom);
            randomPosition = new Vector3(x, transform.position.y, z);

        } while (Vector3.Distance(transform.position, randomPosition) < 6);

        transform.position = randomPosition;
        Appear();
        //TeleportDone() will be called by animation to set attack dealy
    }

    void TeleportDone()
    {
        isAttacking = false;
        trackTarget = true;
    }

    void TeleportMiddle()
    {
        // when disappear is complete, call this method
        Vector3 spawnPosition = spawner.spawnPos[21].position;

        // Always the same spawner slot, 21.
        transform.position = spawnPosition;
        // Faces a fixed 180 degree yaw; trackTarget is off, so LookatEnemy does not turn it back.
        transform.eulerAngles = Vector3.up * 180;
        Appear();

        //TeleportMiddleDone() will be called by animation
    }

    void TeleportMiddleDone()
    {
        //if we have enough orbs to change skill
        if (orbCount > 0)
        {
            // rolling value for each orb is 25
            // 1 orb = 25%, 2 orb = 50%, 3 orb = 75%, 4 orb = 100%
            float triggerChance = orbCount * 25;
            
            // Random.Range(0, 100) returns 0 to 99, so the test passes for exactly orbCount*25 of
            // the 100 values.
            if (Random.Range(0, 100) < triggerChance)
            {
                Invoke("ActivatingSkill", .5f);
            }
            else
            {
                Invoke("StartChanneling", .5f);
            }
        }
        else
        {
            Invoke("StartChanneling", .5f);
        }
    }

    void ActivatingSkill()
    {
        anim.SetTrigger("skill");
    }

    void StartChanneling()
    {
        SummonMinion();
        // Plays the AudioSource's own clip, stopped by ChannelingSucceed or ShieldBreak.
        m_audio.Play();
        health.ActivateShield(10);

        anim.SetTrigger("channel");
        energyCharge.Play();
        channelingTimer = 0;
        // The timer restarts at 0, so the full channelTime must pass without a shield break.
        channeling = true;
        shield.SetActive(true);
    }

    void ChannelingSucceed()
    {
        m_audio.Stop();

        energyCharge.Stop();
        shield.SetActive(false);
        shieldBreak.Play();
        health.EndForcedGuard();
        // Besides the Y test key, this is the only caller of AddAnOrb, so orbs grow only through
        // finished channels.
        AddAnOrb();
        //go back to idle
        anim.SetTrigger("idle");
        trackTarget = true;
        //force teleport after 1.5s
        Invoke("ForceTeleport", 1.5f);
    }

    void SetMagicCircle()
    {
        // All circles go off, then one comes on per debuff type present; duplicate types change
        // nothing and an empty list leaves all off.
        for (int j = 0; j < circles.Length; j++)
        {
            circles[j].SetActive(false);
        }

        for (int j = 0; j < debuffs.Count; j++)
        {
            switch (debuffs[j])
            {
                case DebuffType.burn:
                    circles[0].SetActive(true);
                    break;
                case DebuffType.freeze:
                    circles[1].SetActive(true);
                    break;
                case DebuffType.none:
                    circles[2].SetActive(true);
                    break;
            }
        }
    }

    void SetDebuffs()
    {
        debuffs.Clear();

        foreach (GameObject orb in spawnedOrbs)
        {
            DebuffType debuff;

            // Matches Unity's default instance name, the prefab name plus "(Clone)"; any orb other
            // than prefabs 0 and 1 counts as none.
            if (orb.name == orbsPrefab[0].name + "(Clone)")
            {
                debuff = DebuffType.burn;
            }
            else if (orb.name == orbsPrefab[1].name + "(Clone)")
            {
                debuff = DebuffType.freeze;
            }
            else
            {
                debuff = DebuffType.none;
            }

            debuffs.Add(debuff);
        }
    }

    void RerollOrbs()
    {
        // The count is kept so the same number of orbs respawn with new random types.
        int temp = orbCount;
        foreach (GameObject orb in spawnedOrbs)
        {
            Destroy(orb);
        }
        spawnedOrbs.Clear();
        orbCount = 0;

        for (int j = 0; j < temp; j++)
        {
            // The int overload returns 0 to 2, so only the first three prefabs can appear.
            int rng = Random.Range(0, 3);
            GameObject orbToSpawn = orbsPrefab[rng];

            GameObject newOrb = Instantiate(orbToSpawn, orbsPos[orbCount]);
            newOrb.transform.localPosition = Vector3.zero;

            spawnedOrbs.Add(newOrb);
            orbCount += 1;
        }
        popFxs[3].Play();
        SetDebuffs();
        SetMagicCircle();
    }

    void AddAnOrb()
    {
        //don't add it, there's no position left to hold it
        if (orbCount == 4)
        {
            return;
        }

        m_audio.PlayOneShot(gatherOrbClip);
        int rng = Random.Range(0, 3);
        GameObject orbToSpawn = orbsPrefab[rng];
        // One random index picks both the prefab and its matching pop effect.
        popFxs[rng].Play();
        GameObject newOrb = Instantiate(orbToSpawn, orbsPos[orbCount]);
        newOrb.transform.localPosition = Vector3.zero;

        spawnedOrbs.Add(newOrb);
        orbCount += 1;

        SetDebuffs();
        SetMagicCircle();
    }

    #region Indicator

    void Disappear()
    {
        // Fades the transparency value from 1 to 0 over 0.7 s.
        iTween.ValueTo(gameObject,
            iTween.Hash(
            "from", 1,
            "to", 0,
            "time", .7f,
            "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", "UpdateAlpha"));
    }

    void Appear()
    {
        // Fades back from 0 to 1 over 1.8 s, slower than Disappear.
        iTween.ValueTo(gameObject,
            iTween.Hash(
            "from", 0,
            "to", 1,
            "time", 1.8f,
            "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", "UpdateAlpha"));
    }

    void UpdateAlpha(float value)
    {
        body.SetFloat("_Transparency", value);
    }

    #endregion

    void LookatEnemy()
    {
        Vector3 direction = target.position - transform.position;
        Quaternion lookRotation = Quaternion.LookRotation(direction);
        // Each frame moves a rotationSpeed*deltaTime share of the remaining turn: with
        // rotationSpeed 5 at 60 fps, about 8 percent.
        Vector3 rotation = Quaternion.Slerp(transform.rotation, lookRotation, rotationSpeed * Time.deltaTime).eulerAngles;
        transform.eulerAngles = rotation;
    }

    void DisableAttack()
    {
        canAttack = false;
    }

    void EnableAttack()
    {
        canAttack = true;
    }

    public override void Dead()
    {
        // Cancels pending Shoot, TeleportCheck, ForceTeleport and similar calls so no step fires
        // after death.
        CancelInvoke();
        StopAllCoroutines();

        this.enabled = false;

        // Clearing the list leaves the orb objects themselves in the scene.
        spawnedOrbs.Clear();
        debuffs.Clear();
        //never destroys
    }

    public override void FiftyThresholdBreached()
    {
        //attack speed increased
        status.attackDelay = 1.5f;
        rage = true;

        //cast speed increased
        channelTime = 1.8f;
    }

    public override void UltQuarterThresholdBreached()
    {
        // Shortens the attack delay again, to 1 s.
        status.attackDelay = 1f;
    }

    public override void ShieldBreak()
    {
        m_audio.Stop();
        m_audio.PlayOneShot(shieldBreakClip);

        //no longer channeling, instead start timer from 0
        //so the player has to wait
        //no more shield
        shield.SetActive(false);
        energyCharge.Stop();
        shieldBreak.Play();
        channeling = false;
        trackTarget = true;
        channelingTimer = 0;
        health.EndForcedGuard();

        // No orb is gained, because clearing channeling keeps ChannelingSucceed from running.
        anim.SetTrigger("break");

        //force teleport after 1.5s
        Invoke("ForceTeleport", 1.5f);
    }

}
