/*
 * Runs a delayed area spell: Set stores the caster and damage, places an optional warning marker
 * and schedules Attack after delay seconds. Attack shakes the camera, removes the marker, spawns
 * the particle and checks the Hero layer within range. Only the first collider found takes damage,
 * and unless it blocks or guards it also gets the debuff and stun; the spell then destroys itself,
 * hit or not.
 */
using UnityEngine;

public class MageSpell : MonoBehaviour {
	public GameObject particle;
	public GameObject warningPrefab;
	public float delay;
	public float range;
	public GameObject debuff;
    public float debuffDuration = 3;
	public float stunDuration;
    public bool isFlame;

	GameObject warning;
	Transform src;
	float dmg;
    public float shakeMagnitude = 0.2f;
    public float shakeDuration = 0.2f;

	public void Set(Transform source, float damage) {
		src = source;
		dmg = damage;

		if(warningPrefab) {
			warning = Instantiate(warningPrefab, transform.position, transform.rotation);
		}

		Invoke("Attack", delay);
	}
	
	void Attack() {
        CamShaker.instance.EarthQuake(shakeMagnitude, shakeDuration);

		if(warning) {
			Destroy(warning.gameObject);
		}

		Instantiate(particle, transform.position, particle.transform.rotation);
		Collider[] hitList = Physics.OverlapSphere(transform.position, range, 1<<LayerMask.NameToLayer("Hero"));

        if(hitList.Length > 0){
            try
            {
                // A missing PlayerHealth throws into the empty catch, so the Destroy below still
                // runs.
                PlayerHealth hp = hitList[0].GetComponent<PlayerHealth>();
                hp.TakeDamage(src, dmg);
                if (hp.block || hp.guard)
                { }
                else{
                    if(debuff){
                        GameObject debuffObj = Instantiate(debuff, Vector3.zero, Quaternion.identity);
                        debuffObj.GetComponent<PlayerDebuff>().InflictDebuff(hitList[0].transform, dmg, debuffDuration);
                    }
                    if(stunDuration > 0)
                        hitList[0].GetComponent<PlayerHealth>().Stun(stunDuration);
                }
            }
            catch { }
        }
        
		Destroy(gameObject);
	}
}
