/*
 * Melee area skill that sticks to a followed transform and strikes everything within radius maxHit
 * times, 0.12 seconds apart. SetDamage sets the mesh, material and damage from the soul level and
 * starts CommenceAttack. Each hit that finds colliders shakes the camera and, with timeBreak,
 * slows time until Update restores it after duration. The object destroys itself 5 seconds after
 * Start, or shortly after SkillEnd, which also stops the attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoulViolentReap : MonoBehaviour
{
    public int maxHit;
    public float radius;
    public AudioClip hitSound, critSound;
    public GameObject secondStage;
    public Transform hitFx;

    public bool timeBreak;
    public float duration;

    public LayerMask layerMask;

    public MeshRenderer meshRenderer;
    private MeshFilter m_mesh;

    private Transform source;
    private AudioSource m_audio;

    private GameManager manager;
    private float damage, critical, count;
    private bool hitting;

    private Transform _follow;

    void Start()
    {
        manager = GameManager.instance;

        Destroy(gameObject, 5f);
    }

    void Update()
    {
        if (!timeBreak)
        {
            return;
        }

        if (hitting)
        {
            count += Time.deltaTime;

            if (count >= duration)
            {
                manager.SetTimeScale(manager.baseTimeScale, true);
                count = 0;
                hitting = false;
            }
        }
    }

    /// <summary>
    /// Runs after the frame's other updates so the effect sits on the followed position for that
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        if(_follow)
        {
            transform.position = _follow.position;
        }
    }

    public void SetDamage(Transform src, float dmg, float crit, Transform follow, float soulLevel, Mesh mesh, Material mat)
    {
        manager = GameManager.instance;
        m_audio = GetComponent<AudioSource>();

        damage = dmg;
        critical = crit;
        source = src;
        _follow = follow;

        m_mesh = meshRenderer.GetComponent<MeshFilter>();
        m_mesh.mesh = mesh;
        meshRenderer.material = mat;

        // Each soul level adds 10 percent: level 3 multiplies damage by 1.3, level 5 by 1.5.
        damage *= (1 + (soulLevel / 10));

        // From level 5 the second stage shows and the radius grows to 9, which CommenceAttack
        // reads as the big-hit flag.
        if (soulLevel >= 5)
        {
            secondStage.SetActive(true);
            radius = 9;
        }

        StartCoroutine(CommenceAttack());
    }

    IEnumerator CommenceAttack()
    {
        for (int i = 0; i < maxHit; i++)
        {
            float finDmg = Random.Range(0.95f * damage, 1.05f * damage);
            float critRdm = Random.Range(0, 100);
            bool critHit = critRdm < critical ? true : false;

            Collider[] victims = Physics.OverlapSphere(transform.position, radius, layerMask);

            foreach (Collider vic in victims)
            {
                if (vic.CompareTag("Enemy"))
                {
                    bool big = radius == 9 ? true : false;
                    bool dead;
                    vic.GetComponent<EnemyHealth>().TakeDamage(source, finDmg, critHit, 0.5f, big, out dead);

                    if (critHit)
                    {
                        HudManager.instance.CritFx(vic.transform, true, AttackType.slash);
                    }

                    // The last hit passes null instead of this transform, releasing enemies from
                    // the pull toward the effect.
                    if (i == maxHit - 1)
                    {
                        vic.GetComponent<EnemyAI>().Pull(null, 5f, 20f);
                    }
                    else
                    {
                        vic.GetComponent<EnemyAI>().Pull(transform, 5f, 20f);
                    }
                }

                if (vic.CompareTag("Chest"))
                {
                    vic.GetComponent<TreasureChest>().Open();
                }

                // Sound plays once per collider, with the crit sound preferred when it is
                // assigned.
                if(critHit && critSound)
                {
                    m_audio.PlayOneShot(critSound);
                }
                else if(hitSound)
                {
                    m_audio.PlayOneShot(hitSound);
                }

                if(hitFx)
                {
                    Transform fx = EZ_Pooling.EZ_PoolManager.Spawn(hitFx, vic.transform.position + Vector3.up * 3f, hitFx.transform.rotation);
                    // The int overload gives whole degrees from 0 to 179.
                    fx.GetComponent<ParticleSystem>().startRotation = Random.Range(0, 180);
                }
            }

            if (victims.Length > 0)
            {
                CamShaker.instance.Shake(3f, .1f);
                hitting = true;

                if (timeBreak)
                {
                    manager.SetTimeScale(0.1f, true);
                }
            }            

            yield return new WaitForSeconds(.12f);
        }

    }

    public void SkillEnd()
    {
        // Stopping the coroutine first keeps a pending hit from slowing time again after the
        // reset.
        StopAllCoroutines();
        manager.SetTimeScale(manager.baseTimeScale, true);

        Destroy(gameObject, .1f);
    }
}
