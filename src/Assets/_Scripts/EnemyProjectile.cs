/*
 * Moves an enemy projectile along its local forward axis once Shoot arms it, optionally turning it
 * on the horizontal plane toward the active player, and retires it after destroyTime seconds
 * either to the EZ_Pooling pool or by destroying it. A trigger contact starts CommenceAttack,
 * which waits to the end of the frame, disables the collider, then damages the contact's
 * PlayerHealth and may add a debuff or stun. With destroyOnCollide off, the projectile spawns its
 * hit effect, keeps flying and re-enables its collider a second later.
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;

public class EnemyProjectile : MonoBehaviour {
	public Transform hitFx;
	public float travelSpeed;
	public float destroyTime;
	public float stunduration;
	public GameObject debuff;
	public float debuffDuration;
    public bool isFlame;
    public XftWeapon.XWeaponTrail trail;
	public bool homing;
	public float rotateSpeed;

	bool traveling;
	float time;
	int count;
	Transform projSource;
	Transform target;
	Collider col;
	float damage;
	
	Transform lockedTarget;
    public bool destroyOnCollide = true;
    public bool destroyToPool = true;
    float turnRate = 0.5f;
    float maxTurn = 30f;
	
	void Awake(){
		col = GetComponent<Collider>();
	}
	
	void Update () {
		if(!traveling) return;

		if(homing) {
			// The target's height is replaced by the projectile's own, so the turn is only around
			// the vertical axis, at most rotateSpeed degrees per second.
			Vector3 targetPos = new Vector3(target.position.x, transform.position.y, target.position.z);
			Quaternion targetRot = Quaternion.LookRotation(targetPos - transform.position);
			transform.eulerAngles = Quaternion.RotateTowards(transform.rotation, targetRot, rotateSpeed * Time.deltaTime).eulerAngles;
		}

        transform.Translate(new Vector3(0, 0, travelSpeed*Time.deltaTime));

        time += Time.deltaTime;
        if (time > destroyTime) {
            // Clearing time and traveling here matters for pooled reuse, since Shoot does not
            // reset time.
            time = 0;
            traveling = false;
            if (trail)
            {
                trail.Deactivate();
            }
            if (destroyToPool)
                EZ_PoolManager.Despawn(transform);
            else Destroy(gameObject);
        }
	}
	
	public void Shoot(Transform source, float dmg) {
		projSource = source;
		damage = dmg;
		traveling = true;
		col.enabled = true;
        if (trail)
        {
            trail.Activate();
        }
        if (homing) target = ActivePlayer.instance.transform;
    }

    void OnTriggerEnter(Collider other)
    {
        StartCoroutine(CommenceAttack(other.transform));
    }
	
	IEnumerator CommenceAttack(Transform target) {
		// If the contact has no PlayerHealth, TakeDamage throws inside the try and the empty catch
		// skips the rest of it, but the hit effect and destroy steps below still run.
		PlayerHealth targetHealth = target.GetComponent<PlayerHealth>();
		yield return new WaitForEndOfFrame();
		col.enabled = false;

        try
        {
            targetHealth.TakeDamage(projSource, damage);

            if (debuff && target.CompareTag("Hero"))
            {
                // Damage has already landed; blocking, guarding or an active silence notice
                // suppresses only the debuff.
                if(targetHealth.block || targetHealth.guard)
                { 
                }else if (debuff.GetComponent<PlayerDebuff>().type == DebuffType.silence && BuffNotif.instance.silenceInstanced)
                { }
                else
                {
                    GameObject debuffObj = Instantiate(debuff, Vector3.zero, Quaternion.identity);
                    debuffObj.GetComponent<PlayerDebuff>().InflictDebuff(target, damage, debuffDuration);
                }
            }


            if (stunduration > 0)
            {
                targetHealth.Stun(stunduration);
            }
        }
        catch { }

		if(hitFx && !destroyOnCollide)
			EZ_PoolManager.Spawn(hitFx, transform.position, transform.rotation);

		if(destroyOnCollide)
			DestroyProjectile();
        else
        {
            yield return new WaitForSeconds(1);
            col.enabled = true;
        }
	}
	
	public void DestroyProjectile() {
		time = 0;
		traveling = false;
		
		if(hitFx)
			EZ_PoolManager.Spawn(hitFx, transform.position, transform.rotation);
		
		if(trail) {
			trail.Deactivate();
		}
		
		if(destroyToPool)
			EZ_PoolManager.Despawn(transform);
		else
			Destroy(gameObject);
	}

	public void SetLockedTarget(Transform x){
		lockedTarget = x;
		iTween.LookTo(gameObject, iTween.Hash("looktarget", lockedTarget, "axis","y", "time", turnRate));
	}
}
