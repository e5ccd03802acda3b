/*
 * Sets up an enemy's stats and reactions. Start rolls attackDelay and moveSpeed within ±20% and
 * copies GameManager averages, scaled by the stage modifiers, into level, damage, hp, defense, exp
 * and gold. It then seeds EnemyHealth with hp, caches the body materials, registers a radar icon
 * and starts a loop that zeroes the rigidbody's velocity every second. A boss gains five levels,
 * flags a boss fight and runs a camera highlight. Ensnare zeroes moveSpeed until Update counts
 * snareDuration down, and Release restores the rolled speed and notifies EnemyAI.
 */
using UnityEngine;
using System.Collections;

public class EnemyStatus : MonoBehaviour {
	public string m_name;
	[HideInInspector] public int level;
	[HideInInspector] public float hp;
	[HideInInspector] public float damage;
	[HideInInspector] public float defense;
	public float moveSpeed;
	public float attackRange;
	public float attackDelay;
	public float visionRange;
	public AudioClip[] hitclip;
	public AudioClip dieclip;
	public AudioClip atkclip;
	[HideInInspector] public float exp;
	[HideInInspector] public float gold;
	public bool boss;
    public bool clearOnDie;
	[HideInInspector] public AudioSource m_audio;
	GameManager manager;
	
	[HideInInspector] public Renderer body;
	[HideInInspector] public Material thisMat;
	[HideInInspector] public Material hitMat;
	[HideInInspector] public Material readyMat;
	
	EnemyHealth health;
    Rigidbody rb;

    public bool antipull;
    public bool antiKnockback;
    public bool antiSnare;

    [HideInInspector] public string spawnSpeech;
    [HideInInspector] public string deadSpeech;

    public float stageDmgModifier = 1;
    public float stageHealthModifier = 1;
    public float stageDefModifier = 1;
    public float stageExpModifier = 1;
    public float stageGoldModifier = 1;

    public bool snared;
    float snareDuration;
    float normalSpeed;
    Coroutine qap;

    [HideInInspector]public RadarIcon _radar;
	
	void Start () {
		visionRange = 100;
		attackDelay *= Random.Range (0.8f, 1.2f);
		manager = GameManager.instance;
		m_audio = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody>();

		level = manager.averageLevel;
		// Example: averageDmg 50 with stageDmgModifier 1.5 gives damage 75.
		damage = manager.averageDmg * stageDmgModifier;
		hp = manager.averageHp * stageHealthModifier;
		defense = manager.averageDef * stageDefModifier;
		exp = manager.averageExp * stageExpModifier;
		gold = manager.averageGold * stageGoldModifier;
		
		health = GetComponent<EnemyHealth>();
		health.SetHP(hp);
		
		// This needs a child named body with a Renderer; Renderer.material returns this renderer's
		// own material instance, so the color changes in Hit and Ready tint only this enemy.
		body = transform.FindChild("body").GetComponent<Renderer>();
		thisMat = body.material;
		hitMat = manager.hitMat;
		readyMat = manager.readyMat;

		moveSpeed *= Random.Range (0.8f, 1.2f);
		normalSpeed = moveSpeed;

		if(boss) {
            level += 5;
            StartCoroutine(BossHighlight());
			RoomManager.instance.SetBossFight(true);
		}

        RadarSystem.instance.CreateIcon(gameObject.transform, RadarType.enemy, out _radar);

        StartCoroutine(VelocityClamp());
	}

    void Update()
    {
        if (snared)
        {
            snareDuration -= Time.deltaTime;
            if(snareDuration <= 0) Release();
        }
    }

    IEnumerator VelocityClamp()
    {
        while (true)
        {
            // Velocity is zeroed only once a second, so any push keeps moving the body for up to a
            // second.
            rb.velocity = Vector3.zero;
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator BossHighlight()
	{
        // Timeline: the game holds, 0.5 s later the camera moves to the boss for 3 s, and 1 s
        // after it returns the normal state is restored, 4.5 s in all.
        manager.PauseButtonState(false);
		manager.state = GAME_STATE.HOLD;
		yield return new WaitForSeconds (0.5f);
		CombatCamera.instance.TransferTarget(ActivePlayer.instance.transform, transform);
		yield return new WaitForSeconds(3);
		CombatCamera.instance.ReturnTarget();
		yield return new WaitForSeconds(1);
		manager.BossReturnState();
	}
	
	void PlayHit () {
		m_audio.clip = hitclip[Random.Range(0, hitclip.Length)];
		m_audio.Play();
	}
	
	void PlayDie() {
		m_audio.PlayOneShot(dieclip);
	}
	
	void PlayAtk() {
		m_audio.PlayOneShot(atkclip);
	}
	
	public void GetHit() {
		StartCoroutine(Hit());
	}
	
	public IEnumerator Hit() {
		body.material = hitMat;
		yield return new WaitForSeconds(0.15f);
		body.material = thisMat;
        if (health.debuff) thisMat.color = Color.red;
        else thisMat.color = Color.white;
	}
	
	public void GetReady() {
	}
	
	public IEnumerator Ready() {
		body.material = readyMat;
		yield return new WaitForSeconds(0.1f);
		body.material = thisMat;
        if (health.debuff) thisMat.color = Color.red;
        else thisMat.color = Color.white;
	}

    public void QuickAntiPull()
    {
        // A running timer is restarted for a fresh 2 s; with no timer but antipull already set,
        // the flag is left alone so a permanent antipull is not cleared.
        if (qap != null) StopCoroutine(qap);
        else if (antipull) return;
        qap = StartCoroutine(QAP());
    }

    IEnumerator QAP()
    {
        antipull = true;
        yield return new WaitForSeconds(2);
        antipull = false;
        qap = null;
    }
	
    public void Ensnare(float duration)
    {
        if (antiSnare) return;
        snared = true;
        // A new snare overwrites the remaining time rather than adding to it.
        snareDuration = duration;
        moveSpeed = 0;
        GetComponent<EnemyAI>().ForceSnare();
    }

    void Release()
    {
        snared = false;
        moveSpeed = normalSpeed;
        GetComponent<EnemyAI>().Release();
    }
}
