/*
 * Attaching this component has no effect: both Unity callbacks are empty.
 */
using UnityEngine;

public class ScreenFader : MonoBehaviour {

	void Start () 
	{
	}

	void Update () 
	{
	}
}
