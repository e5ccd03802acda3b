using UnityEngine;

// Sits on the spawned hero: enemies, cameras and managers find the hero through it.
public class ActivePlayer : MonoBehaviour {

	public static ActivePlayer instance;

	void Awake(){
		instance = this;
	}

	// RoomManager.GoToNextRoom: the old room is cleared and GameManager then moves the hero to the next spawn point,
	// so the hero leaves the old room free to act and without its stun or debuffs (as GameManager.StageStart does)
	public void ChangeRoom(){
		GetComponent<PlayerStatus>().EnableMove();
		GetComponent<PlayerHealth>().Refresh();
	}
}
