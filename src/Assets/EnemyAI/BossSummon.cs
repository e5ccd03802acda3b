/*
 * Spawns a randomly chosen unit and a pooled effect at each spawner point listed in spawnPos, then
 * registers each new unit with this boss's EnemyAI; BerserkStart either fires the "summon"
 * animation trigger or summons at once.
 */
using UnityEngine;
using EZ_Pooling;

public class BossSummon : MonoBehaviour {

    public bool useAnimation;
    public Transform spawnFx;
    public GameObject[] randomSummonedUnit;
    public int[] spawnPos;

    //for initial spawn only
    public void BerserkStart()
    {
        if (useAnimation)
        {
            GetComponent<Animator>().SetTrigger("summon");
        }
        else
        {
            Summon();
        }
    }

    public void Summon()
    {
        if (spawnPos.Length == 0)
        {
            return;
        }

        MonsterSpawner spwn = MonsterSpawner.instance;
        for (int i = 0; i < spawnPos.Length; i++)
        {
            int rnd = UnityEngine.Random.Range(0, randomSummonedUnit.Length);
            // Entries in spawnPos are one-based indices into MonsterSpawner's spawnPos, so an
            // entry of 1 uses element 0; the unit type is drawn separately for each entry.
            GameObject unitSpawned = Instantiate(randomSummonedUnit[rnd], spwn.spawnPos[spawnPos[i] - 1].position,
                Quaternion.identity);
            EZ_PoolManager.Spawn(spawnFx, spwn.spawnPos[spawnPos[i] - 1].position, spawnFx.transform.rotation);
            unitSpawned.GetComponent<EnemyHealth>().SummonUnit(GetComponent<EnemyAI>());
        }
    }
}
