/*
 * Shows a tutorial button only once progress reaches its number; clicking it at exactly that
 * progress advances progress and reveals the next button.
 */
using UnityEngine;

public class Menu_TutorialButton : MonoBehaviour
{

	public int progressNum;
	public GameObject nextBtn;

	private GameDataManager gdm;

	void Start(){
		gdm = GameDataManager.instance;
		if (progressNum > gdm.tutorialProgress){
			gameObject.SetActive(false);
		}
	}

	void OnClick(){
		if (progressNum == gdm.tutorialProgress){
			gdm.SetTutorialProgress(progressNum + 1);
			if (nextBtn){
				nextBtn.SetActive(true);
			}
		}
	}

}
