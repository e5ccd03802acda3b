using UnityEngine;

public class ChieftainShield : MonoBehaviour {

    private EnemyBoss_BoguChieftain parent;
    // Use this for initialization
    void Start () {
        parent = transform.parent.GetComponent<EnemyBoss_BoguChieftain>();
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Wall"))
        {
            //stops charging
            parent.ChargeFailed();
        }
        else if (other.CompareTag("Hero"))
        {
            //stops charging and perform attack
            parent.ChargeSucceed();
        }
    }
}
