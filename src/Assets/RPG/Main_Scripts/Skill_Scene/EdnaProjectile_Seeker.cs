/*
 * Locks the parent EdnaProjectile onto the first non-wall collider it touches, then switches off
 * its own trigger.
 */
using UnityEngine;

public class EdnaProjectile_Seeker : MonoBehaviour
{
    private void OnTriggerEnter (Collider other)
    {
        if (!other.CompareTag("Wall"))
        {
            transform.parent.GetComponent<EdnaProjectile>().SetLockedTarget(other.transform);
        }

        GetComponent<Collider>().enabled = false;
    }
}
