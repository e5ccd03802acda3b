/*
 * Unlocks stage buttons up to the saved progress and tracks one selected stage. Selecting a stage
 * shows its marker, centers its button and retypes its name.
 */
using UnityEngine;

public class StageSelectManager : MonoBehaviour
{
	public static StageSelectManager instance;

	// the stages in order: index = stage number - 1
	public StageEntry[] stages;
	public UILabel stageName;

	int current = -1;
	TypewriterEffect writer;

	[System.Serializable]
	public struct StageEntry
	{
		public string stageName;
		public GameObject button;		// with UICenterOnClick
		public GameObject selectNotif;
	}

	void Awake()
	{
		instance = this;
		writer = stageName.GetComponent<TypewriterEffect>();
	}

	void Start()
	{
		// stages beyond the progress stay locked
		int progress = GameDataManager.instance.GetStageProgress();
		for(int i = 0; i < stages.Length; i++)
		{
			// With progress 3, buttons 0 to 2 stay active and the rest are hidden.
			stages[i].button.SetActive(i < progress);
		}
	}

	public void SelectByIndex(int index)
	{
		// An out-of-range index picks the first or last stage. The previous marker is hidden
		// before the new one shows.
		index = Mathf.Clamp(index, 0, stages.Length - 1);
		if(current >= 0)
		{
			stages[current].selectNotif.SetActive(false);
		}
		current = index;
		stages[current].selectNotif.SetActive(true);
		stages[current].button.GetComponent<UICenterOnClick>().Focus();

		stageName.text = stages[current].stageName;
		if(writer)
		{
			writer.ResetToBeginning();
		}
	}
}
