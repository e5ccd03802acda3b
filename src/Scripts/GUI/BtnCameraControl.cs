/*
 * Forwards press and release on this widget to the camera's Press.
 */
using UnityEngine;

public class BtnCameraControl : MonoBehaviour {
	public MouseOrbit cam;

	private void OnPress (bool pressed) {
		cam.Press(pressed);
	}
}
