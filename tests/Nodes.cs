using UnityEngine;

// Scene-building shorthand for the tests: the object at a path under a parent that is still inactive, made with the
// missing parts of the path, as a scene file holds it.
public static class Nodes {
	public static GameObject Child(GameObject parent, string path, bool active = true) {
		Transform root = parent.transform;
		// Each segment reuses a child that already exists, so "PrizeBox/ready" and "PrizeBox/ads"
		// end up under one shared PrizeBox node.
		foreach (string name in path.Split('/')) {
			Transform next = root.Find(name);
			if (next == null) {
				next = new GameObject(name).transform;
				// With worldPositionStays false, the new node keeps an identity local position,
				// rotation and scale under its parent.
				next.SetParent(root, false);
			}
			root = next;
		}
		// Only the last node of the path is made inactive. Any parents created on the way stay
		// active.
		if (!active)
			root.gameObject.SetActive(false);
		return root.gameObject;
	}

	public static T Child<T>(GameObject parent, string path, bool active = true) where T : Component {
		return Child(parent, path, active).AddComponent<T>();
	}

	// Sets a serialized field by its name, as the inspector does.
	public static T Field<T>(object target, string field, T value) {
		target.GetType().GetField(field).SetValue(target, value);
		return value;
	}
}
