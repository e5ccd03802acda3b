/*
 * Shows collected souls as a row of beads, lighting one bead per soul.
 */
using UnityEngine;

public class SoulBeads : MonoBehaviour
{
	public GameObject[] beads;
	GameObject[] soul;
	
	TweenAlpha[] flash;
	ParticleSystem[] fx;

	void Awake()
	{
		soul = new GameObject[10];
		
		for(int i=0;i<10;i++){
			// Caches the "bead" child of each of the first ten entries.
			soul[i] = beads[i].transform.Find("bead").gameObject;
		}
	}

	public void Draw(int amt)	//Souls on level
	{
		for(int i=0;i<beads.Length;i++){
			// Bead i is shown when i < amt, so amt 3 lights beads 0 to 2.
			soul[i].SetActive( i < amt ? true : false );
		}
	}
}
