/*
 * Runs a stage's rooms and waves. Start loads the first room from the StageData singleton, or
 * takes an EndlessFortress component in endless mode. StartSpawning launches the first wave, and
 * EnemyKill counts enemyCount down until the next wave, the room portal or the stage clear
 * follows. GoToNextRoom removes tagged leftovers, swaps the active room and spawns again.
 * Boss-rush stages ignore kills and advance through WaveCleared instead. Rooms that are cleared at
 * once go to RoomCleared, whose AfterClear loop keeps spawning random enemies until the quota runs
 * out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoomManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake so other scripts can reach the room manager; a second instance would
	/// overwrite it.
	/// </summary>
	public static RoomManager instance;
	GameObject portal;
	RadarIcon radar;
	[HideInInspector]
	public int currentRoom;
	/// <summary>
	/// Zero-based index into the current room's waves; GoToNextRoom resets it to 0.
	/// </summary>
	int currentWave;

	/// <summary>
	/// Enemies still alive in the current wave. SpawnWave sets it from the burst length, EnemyKill
	/// lowers it and AfterClear raises it with each extra spawn.
	/// </summary>
	int enemyCount;
	/// <summary>
	/// Extra spawns AfterClear may still make in this room.
	/// </summary>
	int enemyQuota;

	StageData stage;
	/// <summary>
	/// Once set, EnemyKill stops advancing waves, so kills of extra spawns after the clear trigger
	/// nothing.
	/// </summary>
	bool clear;
	/// <summary>
	/// Keeps AfterClear looping until the quota is used up.
	/// </summary>
	bool afterclear;

	public bool isField;
	public bool isBossFight;
	public bool isBossRush;

	public string nextStageId;

	public string next2;

	public bool isTutorial;
	
	public bool isEndlessFortress;

	public string clearDialogSuffix;
	public EndlessFortress fort;

	/// <summary>
	/// Spawn spots already taken in the current endless wave; SpawnWave clears it before each wave.
	/// </summary>
	List<int> usedSpot = new List<int>();
	int randomEnemyCount;

	void Awake ()
	{
		instance = this;
	}

	void Start () 
	{
		if(!isEndlessFortress)
		{
			stage = StageData.instance;
			currentRoom = 0;
			enemyQuota = stage.roomData[currentRoom].enemyQuota;
			portal = stage.roomData[currentRoom].portal;
			GameManager.instance.SetWaveTxt(currentWave, stage.roomData[currentRoom].waves.Length);

			// Only the first room is checked: if it has no waves, the whole stage is a field and
			// StartSpawning skips waves.
			if(stage.roomData[0].waves.Length == 0)
			{
				isField = true;
			}
			else
			{
				isField = false;
			}
		}
		else
		{
			fort = GetComponent<EndlessFortress>();
		}

		if(PlayerPrefs.GetString("selected") == "alaster")
		{
			if(!string.IsNullOrEmpty(next2))
			{
				nextStageId = next2;
			}
		}


	}

	public void StartSpawning()
	{
		if(!isField)
		{
			StartCoroutine(SpawnWave());
		}
		else
		{
			// A field has no waves, so the room counts as cleared at once. AfterClear only starts
			// if the room's configured enemyQuota is above zero, and this large value then keeps
			// it spawning.
			enemyQuota = 99999;
			RoomCleared();
		}
	}

	public void GoToNextRoom()
	{
		clear = false;
		currentWave = 0;
		if(!isEndlessFortress)
		{
			// Reads the next room's wave count, so it must run before currentRoom is incremented
			// below.
			GameManager.instance.SetWaveTxt(currentWave, stage.roomData[currentRoom + 1].waves.Length);
		}
		
		// Halts any pending SpawnWave or AfterClear of the old room before its objects are
		// destroyed.
		StopAllCoroutines();

		GameObject[] items = GameObject.FindGameObjectsWithTag("Enemy");
		foreach(GameObject temp in items)
		{
			Destroy(temp);
		}

		items = GameObject.FindGameObjectsWithTag("Dead");
		foreach(GameObject temp in items)
		{
			Destroy(temp);
		}

		items = GameObject.FindGameObjectsWithTag("NotPersistent");
		foreach(GameObject temp in items)
		{
			Destroy(temp);
		}

		items = GameObject.FindGameObjectsWithTag("Chest");
		foreach(GameObject temp in items)
		{
			Destroy(temp);
		}

		ActivePlayer.instance.ChangeRoom();

		if(!isEndlessFortress)
		{
			// The old portal is destroyed and the old room hidden, then the next room's portal and
			// quota are loaded before its first wave.
			Destroy(portal.gameObject);
			stage.roomData[currentRoom].room.SetActive(false);
			currentRoom++;
			portal = stage.roomData[currentRoom].portal;
			stage.roomData[currentRoom].room.SetActive(true);
			enemyQuota = stage.roomData[currentRoom].enemyQuota;
			
			StartCoroutine(SpawnWave());
		}
		else
		{
			// Endless mode has no room objects to swap; only the counter advances.
			currentRoom++;
			StartCoroutine(SpawnWave());
		}

		

		
	}



	/// <summary>
	/// Spawns the wave at currentWave after a delay. It sets enemyCount to the burst length so that
	/// EnemyKill can tell when the wave is empty.
	/// </summary>
	IEnumerator SpawnWave()
	{
		if(!isEndlessFortress)
		{
			if(isBossRush)
			{
				yield return new WaitForSeconds(1);
				// From the second boss-rush wave on, leftover enemies are killed first, so the
				// next burst comes 5 s after the call.
				if(currentWave > 0)
				{
					GameManager.instance.KillAllEnemy();
					yield return new WaitForSeconds(4);
				}
				MonsterSpawner.instance.BurstSpawn(stage.roomData[currentRoom].waves[currentWave]);
				enemyCount = stage.roomData[currentRoom].waves[currentWave].burst.Length;
			}
			else
			{
				yield return new WaitForSeconds(1.5f);
				MonsterSpawner.instance.BurstSpawn(stage.roomData[currentRoom].waves[currentWave]);
				enemyCount = stage.roomData[currentRoom].waves[currentWave].burst.Length;
			}

			
		}
		else
		{
			// Endless waves are built here: 1 to 6 random mobs, each on its own spawn spot.
			// enemyCount is set before the wait.
			usedSpot.Clear();
			randomEnemyCount = GetNormalMobsCount();
			enemyCount = randomEnemyCount;

			yield return new WaitForSeconds(0.5f);
			StageData.Waves wave = new StageData.Waves();
			wave.burst = new StageData.BurstSpawn[randomEnemyCount];
			for(int i = 0; i < randomEnemyCount; i++)
			{
				wave.burst[i].enemyPrefab = fort.GetRandomMobs();
				wave.burst[i].spawnPosNumber = GetUniqSpawnSpot();
			}

			MonsterSpawner.instance.BurstSpawn(wave);
		}

		


	}





	/// <summary>
	/// Boss fights and boss rush ignore kills; boss rush advances through WaveCleared instead.
	/// </summary>
	public void EnemyKill()
	{
		if(isBossFight)
		{
			return;
		}

		if(isBossRush)
		{
			return;
		}

		enemyCount--;
		// For example, with 3 waves, the last kill of wave index 2 makes currentWave 3, which is
		// not below 3, so the portal opens or the stage ends.
		if(!clear && enemyCount == 0)
		{
			if(!isEndlessFortress)
			{
				currentWave++;
				if(currentWave < stage.roomData[currentRoom].waves.Length)
				{
					GameManager.instance.SetWaveTxt(currentWave, stage.roomData[currentRoom].waves.Length);
					StartCoroutine(SpawnWave());
				}
				else
				{
					// The last room ends the stage; any other room reveals its portal with a radar
					// icon.
					if(currentRoom == stage.roomData.Length - 1)
					{
						GameManager.instance.StageClear();
					}
					else
					{
						if(portal)
						{
							portal.SetActive(true);
							RadarSystem.instance.CreateIcon(portal.transform, RadarType.portal, out radar);
						}
						GameManager.instance.RoomClear();
					}
				}
			}
			else
			{
				EndlessFortressRoomClear();
			}

			
		}
		
	}

	/// <summary>
	/// Advances boss-rush waves with the same logic as EnemyKill, but it is driven by a wave event
	/// rather than by kill counts.
	/// </summary>
	public void WaveCleared()
	{
		if(!isBossRush)
		{
			return;
		}

		currentWave++;
		if(currentWave < stage.roomData[currentRoom].waves.Length)
		{
			GameManager.instance.SetWaveTxt(currentWave, stage.roomData[currentRoom].waves.Length);
			StartCoroutine(SpawnWave());
		}
		else
		{
			if(currentRoom == stage.roomData.Length - 1)
			{
				GameManager.instance.StageClear();
			}
			else
			{
				portal.SetActive(true);
				RadarSystem.instance.CreateIcon(portal.transform, RadarType.portal, out radar);
				GameManager.instance.RoomClear();
			}
			
		}
	}

	public void RoomCleared()
	{
		clear = true;
		afterclear = true;

		// The extra-spawn loop only starts when the room's configured quota is positive.
		if(stage.roomData[currentRoom].enemyQuota > 0)
		{
			StartCoroutine(AfterClear());
		}
	}

	IEnumerator AfterClear()
	{
		while(clear && afterclear)
		{
			// With maxSpawned 5 and 5 alive, this tick spawns nothing; after one kill the next
			// tick adds one. The integer Random.Range waits 1 to 4 s.
			if(enemyCount < stage.roomData[currentRoom].maxSpawned)
			{
				GameObject[] possiblelist = stage.roomData[currentRoom].possibleSpawn;
				GameObject newMob = possiblelist[Random.Range(0, possiblelist.Length)];

				MonsterSpawner.instance.SpawnAtRandomPos(newMob);
				enemyCount++;
				enemyQuota--;

				if(enemyQuota <= 0)
				{
					afterclear = false;
				}
			}

			yield return new WaitForSeconds(Random.Range(1, 5));
		}
	}

	/// <summary>
	/// In boss rush, the flag is forced false while waves remain and set true with the boss theme
	/// only after the last wave; otherwise the theme plays for either state.
	/// </summary>
	public void SetBossFight(bool state)
	{
		isBossFight = state;
		if(isBossRush)
		{
			if(currentWave < stage.roomData[currentRoom].waves.Length)
			{
				isBossFight = false;
			}
			else
			{
				isBossFight = true;
				GameManager.instance.SetBossTheme();
			}
		}
		else
		{
			GameManager.instance.SetBossTheme();
		}
	}
	
	
	
	/// <summary>
	/// In endless mode, clearing any room ends the stage at once.
	/// </summary>
	public void EndlessFortressRoomClear()
	{
		clear = true;
		GameManager.instance.StageClear();
	}

	/// <summary>
	/// Returns the level of the active difficulty's stats; abyss is fixed at 50, and any other
	/// value gives 0.
	/// </summary>
	public int CurrentStageAverageLevel(){
		int average = 0;
		switch (DifficultyManager.instance.difficulty) {
			case Difficulty.normal:
				average = stage.normal.level;
				
			break;
			case Difficulty.hard:
				average = stage.hard.level;
				
			break;
			case Difficulty.hell:
				average = stage.hell.level;
				
				break;

			case Difficulty.abyss:
				average = 50;
				
			break;

		}

		return average;
	}



	/// <summary>
	/// Picks 1-based spot numbers from 1 to the number of positions, because the integer upper
	/// bound is exclusive. It retries until it finds an unused spot, so a wave must ask for no more
	/// spots than exist or the loop never ends.
	/// </summary>
	int GetUniqSpawnSpot()
	{
		int totalPos = MonsterSpawner.instance.spawnPos.Length;

		int randomPos = 0;

		do
		{
			randomPos = Random.Range(1, totalPos+1);
		}while(usedSpot.Contains(randomPos));

		usedSpot.Add(randomPos);

		return randomPos; 
	}


	

	/// <summary>
	/// Weighted count: 65% gives 3 or 4, 20% gives 2 or 5 and 15% gives 1 or 6, each pair split
	/// evenly, for a mean of 3.5.
	/// </summary>
	int GetNormalMobsCount()
	{
		int count = 4;

		float rand = Random.Range(0f, 100f);
		if(rand >= 0 && rand < 65){
			count = RandomBetween(3, 4);
		}else if(rand >= 65 && rand < 85){
			count = RandomBetween(2, 5);
		}
		else if(rand >= 85 && rand <= 100){
			count = RandomBetween(1, 6);
		}

		return count;


	}

	/// <summary>
	/// Returns one of the two ends, never a value between them.
	/// </summary>
	int RandomBetween(int a, int b){
		

		int rand = Random.Range(0, 2);

		return rand == 0 ? a : b;
		
	}
	
}
