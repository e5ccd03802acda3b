using UnityEngine;

[System.Serializable]
public class StageData : MonoBehaviour {

	public static StageData instance;

	public int stageIndex;

	public bool hasClearDialog;

	public BaseStats normal;
	public BaseStats hard;
	public BaseStats hell;
	public BaseStats abyss;

	// room data is list of waves and the states of each room data upon arriving to the next room

	public Stage[] roomData;

	void Awake ()
	{
		instance = this;
	}
	
	[System.Serializable]
	public struct BaseStats
	{
		[HideInInspector]
		public bool showContent;

		public int level;
		public int dmg;
		public int hp;
		public int def;
		public int exp;
		public int gold;
	}

	[System.Serializable]
	public struct BurstSpawn
	{
		public GameObject enemyPrefab;
		public int spawnPosNumber;
	}

	[System.Serializable]
	public struct Stage
	{
		[HideInInspector]
		public bool showContent;
		public GameObject room; // the parent containing everything
		public GameObject portal;
		public Transform playerSpawn;
		public Waves[] waves;
		public GameObject[] possibleSpawn;
		public int enemyQuota;
		public int maxSpawned;
		
	}

	[System.Serializable]
	public struct Waves
	{
		[HideInInspector]
		public bool showContent;
		public BurstSpawn[] burst;
		
	}
}
