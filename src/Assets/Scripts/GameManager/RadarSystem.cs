using UnityEngine;

public class RadarSystem : MonoBehaviour
{
	public static RadarSystem instance;

	// radar panel on the UI and the icon of each radar type
	public GameObject container;
	public GameObject enemyIcon;
	public GameObject portalIcon;

	// world distance shown at the rim of the radar, and the rim's radius on the UI
	public float range = 30;
	public float radius = 100;

	void Awake()
	{
		instance = this;
	}

	public void CreateIcon(Transform target, RadarType type, out RadarIcon icon)
	{
		GameObject prefab = type == RadarType.portal ? portalIcon : enemyIcon;
		icon = NGUITools.AddChild(container, prefab).GetComponent<RadarIcon>();
		icon.SetTarget(target);
	}
}
