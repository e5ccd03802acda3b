/*
 * Exposes the most recently awakened instance through a static field.
 */
using UnityEngine;

public class ECUIRoot : MonoBehaviour
{

	public static ECUIRoot instance;

    private void Awake()
    {
		instance = this;
    }

}
