/*
 * Snaps to the target plus offset, or eases toward it, each frame after Update; destroys itself
 * once the target is gone.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour {
	Vector3 offset;
	Transform target;
	public bool useLerp;
	public float smoothing;
	
	void LateUpdate () {
		if(target) {
            if (useLerp)
            {
                // This path ignores offset and closes smoothing×deltaTime of the gap; e.g. 5 ×
                // 0.02s closes 10%.
                transform.position = Vector3.Lerp(transform.position, target.position, smoothing * Time.deltaTime);
            }else transform.position = target.position + offset;
		} else {
			Destroy(gameObject);
		}
	}
	
	public void SetTarget(Transform x) {
		target = x;
	}
	
	public void SetTarget(Transform x, Vector3 ofs) {
		target = x;
		offset = ofs;
	}
}
