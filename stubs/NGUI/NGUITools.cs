// Stand-in for NGUI's NGUITools, NGUIMath and UICamera (the NGUI plug-in is not available here): our own code, written from the game's calls; no camera renders here.
using UnityEngine;

public static class NGUITools {
	// A copy of the prefab under the parent, keeping the prefab's local position, rotation and scale, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		// NGUI's own AddChild resets these to zero, identity and one instead.
		GameObject go = Object.Instantiate(prefab, parent != null ? parent.transform : null);
		if (parent != null)
			go.layer = parent.layer;
		return go;
	}
}

public static class NGUIMath {
	// NGUI projects the world position through both cameras; with nothing rendered the UI shares the world's space.
	public static void OverlayPosition(Transform trans, Vector3 worldPos, Camera worldCam, Camera uiCam) {
		trans.position = worldPos;
	}
}

// Sits on the camera that draws the UI.
public class UICamera : MonoBehaviour {
	public static Camera mainCamera {
		get {
			foreach (UICamera c in Object.FindObjectsOfType<UICamera>()) {
				Camera cam = c.enabled ? c.GetComponent<Camera>() : null;
				if (cam != null)
					return cam;
			}
			return null;
		}
	}
}
