/*
 * Moves a thrown weapon out to a point near the target and back to its thrower, damaging heroes it
 * touches along the way. Shoot stores the thrower, damage and target and starts the Go flight.
 * When the return flight ends, GetWeapon tells the thrower's boss or boomer script to take the
 * weapon back and destroys the projectile.
 */
using System.Collections;
using UnityEngine;

public class EnemyBoomerang : MonoBehaviour
{

    private float delay;
    private int count;
    private Transform projSource;
    private Vector3 targetPos;
    public Transform hitFx;
    public AudioClip hitsound;
    public float travelSpeed;
    public float stationaryTime;
    public bool soulScythe;
    Collider col;
    private AudioSource m_audio;

    private float timer;
    float damage;
    /// <summary>
    /// Toggling the collider every 0.1 seconds lets OnTriggerEnter fire again for a hero who stays
    /// inside it, so a lingering hit repeats.
    /// </summary>
    private float interval = 0.1f;

    void Start()
    {
        col = GetComponent<Collider>();

        if (hitsound) m_audio = gameObject.AddComponent<AudioSource>();
    }

    void Update()
    {
        timer += Time.deltaTime;

        if (timer >= interval)
        {
            col.enabled = !col.enabled;
            timer = 0f;
        }
    }

    public void Shoot(Transform source, float dmg, Vector3 target)
    {
        targetPos = target;
        projSource = source;
        damage = dmg;

        StartCoroutine(Go());
    }

    IEnumerator Go()
    {
        // The landing point is scattered up to 2 units on x and z around the target, at the
        // projectile's own height.
        float randomX = targetPos.x - UnityEngine.Random.Range(-1f, 1f) * 2;
        float randomZ = targetPos.z - UnityEngine.Random.Range(-1f, 1f) * 2;
        Vector3 target =
            new Vector3(randomX, transform.position.y, randomZ);

        iTween.MoveTo(gameObject, iTween.Hash("position", target, "speed", travelSpeed,
            "easetype", iTween.EaseType.linear));
        // stationaryTime is counted from launch, not from arrival, so it covers the outward flight
        // plus any hover.
        yield return new WaitForSeconds(stationaryTime);
        try
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", projSource.position, "speed", travelSpeed,
                "easetype", iTween.EaseType.linear, "oncomplete", "GetWeapon"));
        }
        catch
        {
            // If the thrower has been destroyed, reading its position throws, and the projectile
            // is removed instead of returning.
            Destroy(gameObject);
        }
    }

    void GetWeapon()
    {
        if (soulScythe)
        {
            try
            {
                projSource.GetComponent<EnemyBoss_SoulCollector>().GetWeapon();
            }
            catch
            {
            }
        }
        else
        {
            try
            {
                projSource.GetComponent<EnemyAI_Boomer>().GetWeapon();
            }
            catch
            {
            }
        }


        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Hero"))
        {
            // The damage is credited to the thrower, not the projectile, and the hit effect spawns
            // 3 units above the projectile.
            other.GetComponent<PlayerHealth>().TakeDamage(projSource, damage);
            if (hitFx)
            {
                EZ_Pooling.EZ_PoolManager.Spawn(hitFx, transform.position + Vector3.up * 3,
                    hitFx.transform.rotation);
            }
            if (hitsound) m_audio.PlayOneShot(hitsound);
        }
    }
}
