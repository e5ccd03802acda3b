/*
 * Receives animation events that end an effect, either destroying it or despawning it to the EZ
 * pool according to endType, and that remove or burn its child named "collider".
 */
using UnityEngine;
using VacuumShaders.TerrainToMesh;
using EZ_Pooling;

public class AnimationEventListener : MonoBehaviour {

    public ShurikenEnd endType;

	void Destroy(){
        switch (endType)
        {
            case ShurikenEnd.destroy:
                Destroy(gameObject);
                break;
            case ShurikenEnd.ezPooling:
                EZ_PoolManager.Despawn(transform);
                break;
            default:
                break;
        }
    }

    void DestroyChildCollider(){
        // Any exception here, such as from a missing child, is swallowed.
        try{
            Destroy(transform.FindChild("collider").gameObject);
        }
        catch(System.Exception e){}
    }

    void Burn(){
        try{
            transform.FindChild("collider").GetComponent<EdnaPyroWave>().Burn();
        }
        catch(System.Exception e){}
    }
}
