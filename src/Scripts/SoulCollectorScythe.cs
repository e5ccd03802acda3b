/*
 * Damage trigger on an enemy weapon. Only colliders tagged Hero are hit: damage is rolled near the
 * owning EnemyStatus value and passed to PlayerHealth with the enemy as source, then a sound plays
 * and a pooled effect spawns. With timeBreak on, Update restores the base time scale 0.02 s after
 * hitting is set.
 */
using UnityEngine;

public class SoulCollectorScythe : MonoBehaviour
{
	EnemyStatus status;
	AudioSource m_audio;
	GameManager gm;

	public AudioClip hitSound;
	public Transform hitFx;
	public float yOffset;
	public bool timeBreak;
	float count;
	bool hitting;
	
	void Start()
	{
		// Status and audio come from the root object, so this collider must sit under an enemy
		// with both components.
		status = transform.root.GetComponent<EnemyStatus>();
		m_audio = transform.root.GetComponent<AudioSource>();
		gm = GameManager.instance;
	}

	void Update()
	{
		if(!timeBreak) return;

		if(hitting){
			count += Time.deltaTime;
			if(count >= 0.02f){
				gm.SetTimeScale(gm.baseTimeScale, true);
				count = 0;
				hitting = false;
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		string name = other.transform.tag;
		
		if(name == "Hero")
		{

			// Rolls within 5% of base damage, e.g. 100 gives 95 to 105.
			float damage = Random.Range(0.95f * status.damage, 1.05f * status.damage);
			
			try{
			Transform target = other.transform;
			if(target.CompareTag("Hero"))
			{
				PlayerHealth playerHealth = target.GetComponent<PlayerHealth>();
				playerHealth.TakeDamage(status.transform, damage);
			}
			
			if(hitSound){	//NORMAL
				m_audio.PlayOneShot(hitSound);
			}

			if(hitFx)
				EZ_Pooling.EZ_PoolManager.Spawn(hitFx, target.position+Vector3.up*3f, hitFx.transform.rotation);
			}catch{}
		}
	}
}
