using UnityEngine;

// Scene-building shorthand for the tests: a child made under a parent that is still inactive, as a scene file holds it.
public static class Nodes {
	public static GameObject Child(GameObject parent, string name, bool active = true) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		go.SetActive(active);
		return go;
	}

	public static T Child<T>(GameObject parent, string name, bool active = true) where T : Component {
		return Child(parent, name, active).AddComponent<T>();
	}

	// Sets a serialized field by its name, as the inspector does.
	public static T Field<T>(object target, string field, T value) {
		target.GetType().GetField(field).SetValue(target, value);
		return value;
	}
}
