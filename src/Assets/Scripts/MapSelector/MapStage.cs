/*
 * Stage marker that hides itself while saved progress is below its number and passes clicks to
 * MapSelector.
 */
using UnityEngine;

public class MapStage : MonoBehaviour {

	public int stageNumber;
	public string stageName;

	public GameObject selectNotif;

	// Use this for initialization
	void Start () 
	{

		if(GameDataManager.instance.GetStageProgress() < stageNumber)
		{
			gameObject.SetActive(false);
		}
		
	}
	
	void OnClick()
	{
		MapSelector.instance.SelectMap(this);
	}
}
