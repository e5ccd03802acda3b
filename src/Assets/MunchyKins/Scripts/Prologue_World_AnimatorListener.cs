/*
 * Forwards an animation end event to the Prologue_World on the parent object.
 */
using UnityEngine;

public class Prologue_World_AnimatorListener : MonoBehaviour
{

	public void AnimationEnd(){
		transform.parent.GetComponent<Prologue_World>().AnimationEnd();
	}

}
