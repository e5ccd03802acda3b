/*
 * Drops ten icicles 0.51 s apart while LateUpdate eases the parent toward the followed target, and
 * each drop also spawns a MageSpell burst at the parent with the caster's damage. StartAttack
 * caches the parent and target that LateUpdate uses and starts the rain. The rain first tells the
 * boss its special attack has ended, and it destroys the parent half a second after the last drop.
 */
using UnityEngine;
using System.Collections;

public class BoguWarlockIcicleShower : MonoBehaviour
{
    public GameObject iceDrop;
    public GameObject iceBurst;

    Transform projSource;
    Transform target;
    Transform parent;
    float dmg;
    public float smoothing;

    public void StartAttack(Transform source, float damage, Transform followTarget)
    {
        projSource = source;
        dmg = damage;
        target = followTarget;
        parent = transform.parent;

        StartCoroutine(IceRain());
    }

    void LateUpdate()
    {
        if (target)
            parent.position = Vector3.Lerp(parent.position, target.position, smoothing * Time.deltaTime);
    }

    IEnumerator IceRain()
    {
        projSource.GetComponent<EnemyBoss_BoguWarlock>().SpecialAttackEnd();

        for (var i = 0; i < 10; i++)
        {
            GameObject ice = Instantiate(iceDrop, transform.position, Quaternion.identity);
            iTween.MoveTo(ice, iTween.Hash("y", 0, "time", 0.5f, "easetype", iTween.EaseType.linear));
            Destroy(ice, 0.5f);

            GameObject burst = Instantiate(iceBurst, parent.position, Quaternion.identity);
            burst.GetComponent<MageSpell>().Set(projSource, dmg);

            yield return new WaitForSeconds(0.51f);
        }
        yield return new WaitForSeconds(0.5f);
        Destroy(parent.gameObject);
    }
}
