/*
 * Carries a hopping enemy. Hop picks a landing point scattered around the target, shows a warning
 * marker there, and lifts and drops the core with two iTween moves while sliding this parent
 * linearly. iTween's oncomplete then calls Explode, which clears the marker and makes the child
 * smash. While idle, the core is pinned to the parent, and once core is gone the parent destroys
 * itself.
 */
using UnityEngine;

public class HopperParentObj : MonoBehaviour {
	public GameObject core;
	public float lobHeight = 4;
	public float travelSpeed;
	public float lobRandomDist;
	public GameObject warningArea;
	public bool isHopping;
	
	GameObject warning;
	Vector3 targetPos;
	EnemyAI_Hopper child;
	
	void Start () {
		child = transform.GetChild(0).GetComponent<EnemyAI_Hopper>();
	}
	
	void Update () {
		if(core != null) {
			if(!isHopping) {
				core.transform.localPosition = Vector3.zero;
				DestroyWarning();
			}
		} else {
			DestroyWarning();
			Destroy(gameObject);
		}
	}
	
	public void Hop (Vector3 target) {
		isHopping = true;
		// Example: target x 10, lobRandomDist 2 and a roll of 0.5 give x 9.
		float randomX = target.x - (Random.Range(-1f,1f) * lobRandomDist);
		float randomZ = target.z - (Random.Range(-1f,1f) * lobRandomDist);
		targetPos = new Vector3(randomX, 0.01f, randomZ);
		
		if(warningArea)
			warning = Instantiate(warningArea, targetPos, Quaternion.identity);
		
		iTween.MoveBy(core, iTween.Hash("y", lobHeight, "time", travelSpeed/2,	"easeType", iTween.EaseType.easeOutQuad));
		iTween.MoveBy(core, iTween.Hash("y", -lobHeight, "time", travelSpeed/2, "delay", travelSpeed/2, "easeType", iTween.EaseType.easeInCubic));
		iTween.MoveTo(gameObject, iTween.Hash("position", targetPos, "time", travelSpeed, "easeType", iTween.EaseType.linear, "oncomplete", "Explode"));
	}
	
	void Explode () {
		if(warning)
			Destroy(warning);
		isHopping = false;
		child.Smash();
	}
	
	public void DestroyWarning () {
		if(warning)
			Destroy(warning);
	}
}
