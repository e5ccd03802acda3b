/*
 * Applies a sword hit when its trigger touches an object tagged Enemy or Chest: it rolls damage
 * and a crit, damages enemies or opens chests, then plays sounds and effects. A final-attack hit
 * drops the time scale to 0.1, and Update restores the base scale once hitting has run 0.015
 * seconds of deltaTime, but only when timeBreak is set.
 */
using UnityEngine;

public class PlayerSword : MonoBehaviour
{
	PlayerStatus status;
	AudioSource m_audio;
	GameManager gm;

	public AudioClip hitSound;
	public AudioClip critSound;
	public Transform hitFx;
	public float yOffset;
	public bool timeBreak;
	float count;
	bool hitting;

	//Soul Collector only
	[Header("Soul Collector only")]
	public bool isSoul;
	public GameObject soulHitFx;
	public bool isFinalAtk;
	public AudioClip clawHit;
	SoulControl soulControl;

	void Start()
	{
		// Status and audio are read from the hierarchy root, so the sword must sit under the
		// player's root object.
		status = transform.root.GetComponent<PlayerStatus>();
		m_audio = transform.root.GetComponent<AudioSource>();
		gm = GameManager.instance;

		if(isSoul){
			soulControl = status.GetComponent<SoulControl>();
		}
	}

	void Update()
	{
		if(!timeBreak) return;

		if(hitting){
			count += Time.deltaTime;
			if(count >= 0.015f){
				gm.SetTimeScale(gm.baseTimeScale, true);
				count = 0;
				hitting = false;
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		string name = other.transform.tag;

		if(name == "Enemy" || name == "Chest")
		{
			bool busy;

			// The roll stays within 5% of the stat, e.g. damage 100 yields 95 to 105.
			float damage = Random.Range(0.95f * status.damage, 1.05f * status.damage);
			// The integer overload excludes 100, giving 0 to 99, so a critical of 25 crits on 25
			// of the 100 values.
			float rand = Random.Range(0,100);
			bool crit = rand < status.critical ? true : false;

			if(isFinalAtk){
				hitting = true;
				gm.SetTimeScale(0.1f, true);
			}

			//Check if the player has empowered slash or is doing the final atk
			bool showFx = false;
			if(soulControl){
				showFx = soulControl.empoweredSlash;
			}
			if(isFinalAtk){
				showFx = true;
			}

			float lifesteal = status.lifesteal;

			if(isSoul){
				// Each soul adds two points of lifesteal chance, e.g. 5 souls add 10.
				lifesteal += soulControl.soulAmount * 2f;
			}
		
			try{
			Transform target = other.transform;
			if(target.CompareTag("Enemy"))
			{
				target.GetComponent<EnemyHealth>().TakeDamage(status.transform, damage, crit, 1, showFx, out busy);
					if(crit){	//Crit fx
						HudManager.instance.CritFx(other.transform, false, AttackType.slash);
					}
				//Lifesteal
				if(Random.Range(0,100) < lifesteal){
					// The integer range excludes 5, so this heals 3 or 4.
					status.health.Heal(Random.Range(3, 5));
				}
					//Manasteal
					if(Random.Range(0,100) < status.manasteal){
						status.RecoverMP(Random.Range(3, 5));
					}
			}
			if(target.CompareTag("Chest")){
				target.GetComponent<TreasureChest>().Open();
			}
	
				if(crit && critSound && !isFinalAtk){		//CRIT
					m_audio.PlayOneShot(critSound);
				}else{
					if(hitSound && !isFinalAtk){	//NORMAL
						m_audio.PlayOneShot(hitSound);
					}
				}

				//Soul collector -> Increment soul
				if(isFinalAtk){
					// soulControl is set only when isSoul is true, so final attacks need isSoul as
					// well.
					soulControl.AddSoul();	//Hit final atk
					Instantiate(soulHitFx, target.position+Vector3.up*3f, Quaternion.identity);
					if(clawHit){
						m_audio.PlayOneShot(clawHit);
					}
					CamShaker.instance.Shake(3f, 0.1f);
				}else{
					if(showFx){
						soulControl.AddSoul();	//Hit basic skill, when empowered
						Instantiate(soulHitFx, target.position+Vector3.up*3f, Quaternion.identity);
						if(clawHit){
							m_audio.PlayOneShot(clawHit);
						}
					CamShaker.instance.Shake(3f, 0.1f);
					}
				}

			if(hitFx && !isFinalAtk)
			EZ_Pooling.EZ_PoolManager.Spawn(hitFx, target.position+Vector3.up*3f, hitFx.transform.rotation);
			}catch(System.Exception e){ Debug.LogException(e); }
		}
	}
}
