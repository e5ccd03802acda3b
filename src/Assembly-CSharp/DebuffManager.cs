using UnityEngine;

public class DebuffManager : MonoBehaviour {

	public static DebuffManager instance;
	public GameObject	debuf;			// debuff gameobject

	Transform	m_target;				// target receiving this debuff

	void Awake(){
		instance = this;
	}

	public void InflictDebuff(Transform target, Debuff type, float duration, float amount){
		// create debuff gameobject based on which debuff to add
		switch (type) {
		case Debuff.burn:
			GameObject tmp = GameObject.Instantiate (debuf, Vector3.zero, Quaternion.identity);
			tmp.GetComponent<DebuffScript> ().StartBurn (target, duration, amount);
			break;
		default:
			break;
		}
	}

}
