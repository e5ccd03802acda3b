/*
 * Calls the parent sprayer's Attack when a Hero-tagged collider enters, discarding any exception
 * it throws.
 */
using UnityEngine;

public class SprayerChild : MonoBehaviour {
	public EnemyAI_Sprayer parent;

	void OnTriggerEnter(Collider other) {
        if (other.transform.CompareTag("Hero"))
        {
			try {
				parent.Attack();
			}
			catch {}
        }
	}
}
