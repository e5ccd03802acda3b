/*
 * Runs a pooled lobbed bomb. Shoot scatters a landing point, moves the root there in a straight
 * line while iTween raises and lowers the core to fake an arc, and calls Explode on arrival.
 * Explode damages heroes in range, may debuff them, shakes the camera, spawns effects, and returns
 * the bomb to the pool after destroyTime. OnSpawned turns back on the visuals Explode hid, so a
 * reused bomb starts whole.
 */
using UnityEngine;

public class EnemyBomb : MonoBehaviour {


    private Transform projSource;
    private Vector3 targetPos;

    public Animator anim;
    public GameObject particle;
    public GameObject core;
    public Transform hitFx;
    public float travelSpeed;
    public float travelSpeedMax;
    public float lobHeight = 4f;
    public float lobRandomDist;
    public float explosionRadius;
    public float destroyTime;
    public bool disableAnimator;
    public bool randomizeSpeed;
    public GameObject debuff;
    public Transform pond;
    public Transform warningArea;
    public float debuffDuration;
    public bool hardShake;
    private Transform warning;
    private float damage;

    public void Shoot(Transform source, float dmg, Vector3 target)
    {
        projSource = source;
        damage = dmg;
        // Scatters the landing point by up to lobRandomDist on each axis: with target x 10 and
        // lobRandomDist 2, x falls between 8 and 12.
        float randomX = target.x - UnityEngine.Random.Range(-1f, 1f) * lobRandomDist;
        float randomZ = target.z - UnityEngine.Random.Range(-1f, 1f) * lobRandomDist;
        targetPos = new Vector3(randomX, 0.01f, randomZ);

        if (warningArea)
        {
            warning = EZ_Pooling.EZ_PoolManager.Spawn(warningArea, targetPos, Quaternion.identity);
        }

        // This value is passed to iTween as a time, so larger means slower. With 2, the core rises
        // for 1 second and falls for 1 second while the root travels for 2.
        float speed = randomizeSpeed ? (UnityEngine.Random.Range(travelSpeed, travelSpeedMax)) : travelSpeed;
        iTween.MoveBy(core,
            iTween.Hash("y", lobHeight, "time", speed / 2, "easeType", iTween.EaseType.easeOutSine));
        iTween.MoveBy(core, iTween.Hash("y", -lobHeight, "time", speed / 2, "delay", speed / 2, "easeType",
            iTween.EaseType.easeInCubic));
        iTween.MoveTo(gameObject, iTween.Hash("position", targetPos, "time", speed,
            "easeType", iTween.EaseType.linear, "oncomplete", "Explode"));


    }

    void Explode()
    {
        // Only colliders on the Hero layer are gathered.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, explosionRadius,
            1 << LayerMask.NameToLayer("Hero"));

        if (hitColliders.Length > 0)
        {
            foreach (Collider hitCollider in hitColliders)
            {
                // A collider without PlayerHealth throws here, and the empty catch skips to the
                // next collider.
                try
                {
                    PlayerHealth hp = hitCollider.GetComponent<PlayerHealth>();
                    hp.TakeDamage(projSource, damage);
                    if (debuff && hitCollider.CompareTag("Hero"))
                    {
                        // Damage is already applied above; blocking or guarding only prevents the
                        // debuff.
                        if (hp.block == false && hp.guard == false)
                        {
                            GameObject pd = Instantiate(debuff, Vector3.zero, Quaternion.identity);
                            pd.GetComponent<PlayerDebuff>().InflictDebuff(hitCollider.transform, damage,
                                debuffDuration);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        if (hardShake)
        {
            CamShaker.instance.ShakeWithParam(0.3f, 0.3f);
        }
        else
        {
            CamShaker.instance.Shake(1, 1);
        }

        if (hitFx)
        {
            EZ_Pooling.EZ_PoolManager.Spawn(hitFx, transform.position, transform.rotation);
        }

        if (pond)
        {
            EZ_Pooling.EZ_PoolManager.Spawn(pond, transform.position, Quaternion.identity);
        }

        if (warning)
        {
            EZ_Pooling.EZ_PoolManager.Despawn(warning);
        }

        // Hides the animated visuals while the bomb waits destroyTime before returning to the
        // pool.
        if (disableAnimator)
        {
            anim.enabled = false;
            particle.SetActive(false);
        }

        Invoke("DelayDestroy", destroyTime);
    }

    void DelayDestroy()
    {
        EZ_Pooling.EZ_PoolManager.Despawn(transform);
    }

    /// <summary>
    /// Restores what Explode turned off when the pool hands this bomb out again.
    /// </summary>
    void OnSpawned()
    {
        if (disableAnimator)
        {
            anim.enabled = true;
            particle.SetActive(true);
        }
    }
}
