/*
 * A pooled hazard that despawns lifetime seconds after spawning, or at once when a Hero touches it
 * and receives a fresh debuff instance.
 */
using UnityEngine;
using EZ_Pooling;

public class ElementalPond : MonoBehaviour {

    public float lifetime;
    public GameObject debuff;

    void OnSpawned()
    {
        Invoke("DelayDestroy", lifetime);
    }

    void OnTriggerEnter(Collider other)
    {
        if (debuff)
        {
            if (other.CompareTag("Hero"))
            {
                GameObject slw = Instantiate(debuff, Vector3.zero, Quaternion.identity);
                slw.GetComponent<PlayerDebuff>().InflictDebuff(other.transform, 0f, 3f);
                // Stops the pending timeout so it cannot despawn the reused instance later.
                CancelInvoke("DelayDestroy");
                EZ_PoolManager.Despawn(transform);
            }
        }
    }

    #region Immediate
    private void DelayDestroy()
    {
        EZ_PoolManager.Despawn(transform);
    }
    #endregion
}
