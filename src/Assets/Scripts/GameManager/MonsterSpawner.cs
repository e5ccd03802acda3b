using UnityEngine;

public class MonsterSpawner : MonoBehaviour
{
	public static MonsterSpawner instance;

	// spawn points of the arena; spawn numbers are 1-based (spawnPos[n-1])
	public Transform[] spawnPos;

	// arena bounds, for both x and z
	public float minRandom;
	public float maxRandom;

	void Awake()
	{
		instance = this;
	}

	public void BurstSpawn(StageData.Waves wave)
	{
		foreach(StageData.BurstSpawn burst in wave.burst)
		{
			Transform spot = spawnPos[burst.spawnPosNumber - 1];
			Instantiate(burst.enemyPrefab, spot.position, spot.rotation);
		}
	}

	public void SpawnAtRandomPos(GameObject prefab)
	{
		float randomX = Random.Range(minRandom, maxRandom);
		float randomZ = Random.Range(minRandom, maxRandom);
		Instantiate(prefab, new Vector3(randomX, 0, randomZ), Quaternion.identity);
	}
}
