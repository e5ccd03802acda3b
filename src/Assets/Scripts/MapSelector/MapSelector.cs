/*
 * Drives the stage map. Start highlights the marker for the saved progress, capped at maxStage,
 * and types its name. SelectMap moves the highlight. The Go methods fade out and load a scene, and
 * the loading one first saves the chosen stage number under loadLevel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class MapSelector : MonoBehaviour {

	public static MapSelector instance;

	public GameObject mapRoot;
	public UILabel stageName;

	public TweenAlpha fader;

	MapStage current;

	TypewriterEffect writer;


	public int maxStage = 5;

	void Awake () 
	{
		instance = this;
	}

	void Start () 
	{
		writer = stageName.GetComponent<TypewriterEffect>();
		int index = GameDataManager.instance.stageProgress - 1;
		
		MapStage[] allmap = mapRoot.GetComponentsInChildren<MapStage>();
		foreach(MapStage temp in allmap)
		{
			// Example: stageProgress 7 with maxStage 5 gives index 6, so marker 5 is chosen;
			// progress 3 picks marker 3.
			if(index + 1 >= maxStage)
			{
				if(temp.stageNumber == maxStage)
				{
					current = temp;
					break;
				}
			}
			else if(temp.stageNumber == index + 1)
			{
				current = temp;
				break;
			}
		}

		current.selectNotif.SetActive(true);
		current.GetComponent<UICenterOnClick>().Focus();

		stageName.text = current.stageName;
		writer.ResetToBeginning();
	}

	public void SelectMap(MapStage stage)
	{
		current.selectNotif.SetActive(false);
		current = stage;
		current.selectNotif.SetActive(true);
		stageName.text = current.stageName;
		writer.ResetToBeginning();
	}

	public void GoToLoadingScreen()
	{
		PlayerPrefs.SetString("loadLevel", current.stageNumber.ToString());
		StartCoroutine(ChangeScene("load"));
	}

	public void GoToMainMenu()
	{
		
		StartCoroutine(ChangeScene("menu"));
	}

	IEnumerator ChangeScene(string load)
	{
		fader.PlayReverse();
		yield return new WaitForSeconds(0.5f);
		SceneManager.LoadScene(load);
	}
}
