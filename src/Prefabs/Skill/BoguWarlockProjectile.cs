/*
 * Flies straight along its local forward axis after Shoot and destroys itself after destroyTime
 * seconds. Shoot receives a list of debuff types and hangs a matching orb under each orbPos slot
 * in list order. A trigger contact waits to the end of the frame, disables the collider and deals
 * damage. Unless the hero blocks or guards, it then applies at most one burn and one freeze
 * debuff, each lasting longer the more often that type appears, plus any stun. After a hit the
 * projectile keeps flying with its collider off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoguWarlockProjectile : MonoBehaviour {
	public float travelSpeed;
	public float destroyTime;
	float debuffDuration;
	float stunduration;
    public GameObject[] debuffList;
    public Transform[] orbPos;
    public GameObject[] orbPrefab;

	bool traveling;
	float time;
	int count;
	Transform projSource;
	Transform target;
	Collider col;
	float damage;
	
	Transform lockedTarget;
	float turnRate = 0.5f;
	float maxTurn = 30;
    List<DebuffType> debuff = new List<DebuffType>();

    void Awake()
    {
        col = GetComponent<Collider>();
    }
	
	void Update () {
		if(!traveling) return;

		transform.Translate(new Vector3(0, 0, travelSpeed*Time.deltaTime));

		time += Time.deltaTime;
		if (time > destroyTime) {
            DestroyProjectile();
		}
	}

    public void Shoot(Transform source, float dmg, float stunTime, List<DebuffType> debuffs, float debuffTime)
    {
        projSource = source;
        damage = dmg;
        traveling = true;
        col.enabled = true;
        stunduration = stunTime;
        debuffDuration = debuffTime;
        // The list is kept as given; orbPos needs at least as many slots as the list has entries.
        debuff = debuffs;

        for (int i = 0; i < debuff.Count; i++)
        {
            GameObject x = null;
            // burn, freeze and none pick orbPrefab 0, 1 and 2.
            switch (debuff[i])
            {
                case DebuffType.burn:
                    x = orbPrefab[0];
                    break;
                case DebuffType.freeze:
                    x = orbPrefab[1];
                    break;
                case DebuffType.none:
                    x = orbPrefab[2];
                    break;
            }

            var y = Instantiate(x, orbPos[i].position, Quaternion.identity);
            y.transform.parent = orbPos[i];
        }
    }

    void OnTriggerEnter(Collider other)
    {
        StartCoroutine(CommenceAttack(other.transform));
    }

    IEnumerator CommenceAttack(Transform target)
    {
        PlayerHealth targetHealth = target.GetComponent<PlayerHealth>();
        int burnCount = 0;
        int freezeCount = 0;
        yield return new WaitForEndOfFrame();
        // Disabling the collider after the end-of-frame wait stops further trigger contacts from
        // this projectile.
        col.enabled = false;

        try
        {
            targetHealth.TakeDamage(projSource, damage);

            if (targetHealth.block || targetHealth.guard) { }
            else
            {
                for (int i = 0; i < debuff.Count; i++)
                {
                    if (debuff[i] == DebuffType.burn)
                    {
                        burnCount++;
                    }
                    else if (debuff[i] == DebuffType.freeze)
                    {
                        freezeCount++;
                    }
                }
                if (burnCount > 0 && target.CompareTag("Hero"))
                {
                    GameObject x = Instantiate(debuffList[0], Vector3.zero, Quaternion.identity);
                    // Example: burn, burn, freeze with debuffTime 2 gives a 4 s burn and a 2 s
                    // freeze.
                    x.GetComponent<PlayerDebuff>().InflictDebuff(target, damage, debuffDuration * burnCount);
                }
                if (freezeCount > 0 && target.CompareTag("Hero"))
                {
                    GameObject x = Instantiate(debuffList[1], Vector3.zero, Quaternion.identity);
                    x.GetComponent<PlayerDebuff>().InflictDebuff(target, damage, debuffDuration * freezeCount);
                }

                if (stunduration > 0)
                {
                    targetHealth.Stun(stunduration);
                }
            }
        }
        catch { }
    }

    public void DestroyProjectile()
    {
        time = 0;
        traveling = false;
        // The object is not returned to a pool; it is destroyed.
        Destroy(gameObject);
    }

    public void SetLockedTarget(Transform x)
    {
        lockedTarget = x;
        // Turns only around y toward the given transform over turnRate seconds.
        iTween.LookTo(gameObject, iTween.Hash("looktarget", lockedTarget, "axis", "y", "time", turnRate));
    }
}
