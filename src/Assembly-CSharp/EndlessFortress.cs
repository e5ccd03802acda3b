using System.Collections.Generic;
using UnityEngine;

public class EndlessFortress : MonoBehaviour {

	public Transform			center;				// center of the map
	public List<StageData.BaseStats>	floorStats;	// enemy stat scaling
	// regular and boss mobs prefab that will spawn in abyss tower
	public GameObject[]		normalMobs;
	public GameObject[]		bosses;

	// get a random regular mob to spawn
	public GameObject GetRandomMobs(){
		// Random.Range with int arguments excludes the max, so every index can be picked; an empty
		// array throws.
		return normalMobs [Random.Range (0, normalMobs.Length)];
	}
}
