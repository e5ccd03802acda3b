/*
 * Lobs a projectile toward a randomly shifted ground point and, on landing, damages every
 * Hero-layer collider within explosionRadius. Shoot starts three iTween tweens: the core child
 * rises then falls, each for half of travelSpeed, while the root moves linearly for the full time.
 * The move's oncomplete calls Explode, which also shakes the camera and spawns the optional hit
 * effect.
 */
using UnityEngine;

public class EnemyThrowingAxe : MonoBehaviour {
	public GameObject core;
	public GameObject hitFx;
	public float travelSpeed;
	public float lobHeight = 4;
	public float lobRandomDist;
	public float explosionRadius;
	public float destroyTime;
	
	Transform projSource;
	Vector3 targetPos;
	float damage;
	
	public void Shoot(Transform source, float dmg, Vector3 target) {
		projSource = source;
		damage = dmg;
		// Each axis shifts by up to lobRandomDist either way; e.g. target x 10, lobRandomDist 2,
		// Random 0.5 gives 9.
		float randomX = target.x - (Random.Range(-1f,1f) * lobRandomDist);
		float randomZ = target.z - (Random.Range(-1f,1f) * lobRandomDist);
		targetPos = new Vector3(randomX, 0.01f, randomZ);
		iTween.MoveBy(core, iTween.Hash("y", lobHeight, "time", travelSpeed/2, "easeType", iTween.EaseType.easeOutQuad));
		iTween.MoveBy(core, iTween.Hash("y", -lobHeight, "time", travelSpeed/2, "delay", travelSpeed/2, "easeType", iTween.EaseType.easeInCubic));
		iTween.MoveTo(gameObject, iTween.Hash("position", targetPos, "time", travelSpeed, "easeType", iTween.EaseType.linear, "oncomplete", "Explode"));
	}
	
	void Explode() {
		// Shifting 1 by the layer index builds a mask matching only the Hero layer.
		Collider[] hitList = Physics.OverlapSphere(transform.position, explosionRadius, 1<<LayerMask.NameToLayer("Hero"));
		foreach(Collider hit in hitList) {
			hit.GetComponent<PlayerHealth>().TakeDamage(projSource, damage);
		}
		
		CamShaker.instance.Shake(1,1);
		
		if(hitFx)
			Instantiate(hitFx, transform.position, transform.rotation);
		
		Destroy(gameObject, destroyTime);
	}
}
