using UnityEngine;

public class RadarIcon : MonoBehaviour
{
	Transform target;

	public void SetTarget(Transform theTarget)
	{
		target = theTarget;
	}

	// place the icon by the target's offset from the hero, kept inside the radar's rim
	void LateUpdate()
	{
		if(!target)
		{
			Remove();
			return;
		}

		if(!ActivePlayer.instance)
		{
			return;
		}

		RadarSystem radar = RadarSystem.instance;
		Vector3 offset = target.position - ActivePlayer.instance.transform.position;
		Vector3 pos = new Vector3(offset.x, offset.z, 0) * (radar.radius / radar.range);
		if(pos.magnitude > radar.radius)
		{
			pos = pos.normalized * radar.radius;
		}
		transform.localPosition = pos;
	}

	public void Remove()
	{
		Destroy(gameObject);
	}
}
