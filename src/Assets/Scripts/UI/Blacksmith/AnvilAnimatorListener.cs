/*
 * Forwards Punch calls to the Anvil component on the parent transform.
 */
using UnityEngine;

class AnvilAnimatorListener : MonoBehaviour {
	
	public void Punch()
	{
		transform.parent.GetComponent<Anvil>().Punch();
	}

}
