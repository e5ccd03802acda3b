/*
 * On first trigger contact, passes any non-wall collider to the parent projectile as its locked
 * target, then disables the trigger.
 */
using UnityEngine;

public class EnemyProjectile_Seeker : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Wall"))
        {
            transform.parent.GetComponent<EnemyProjectile>().SetLockedTarget(other.transform);
        }
        GetComponent<Collider>().enabled = false;
    }
}
