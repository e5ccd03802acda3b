// Stand-in for UnityEngine.GameObject (the Unity engine is not available here): our own code, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfRaw = true;
		internal bool dontDestroyOnLoad;
		internal bool isPrefab;
		Transform m_transform;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) : this(name, true) {
		}

		public GameObject(string name, params Type[] components) : this(name, true) {
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool register) {
			this.name = name;
			m_transform = new Transform();
			m_transform.Attach(this);
			components.Add(m_transform);
			Lifecycle.Register(this);
		}

		public Transform transform {
			get { return m_transform; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return activeSelfRaw; }
		}

		public bool activeInHierarchy {
			get {
				if (!activeSelfRaw || destroyed)
					return false;
				Transform p = m_transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		internal bool InPrefab {
			get { return m_transform.root.gameObject.isPrefab; }
		}

		public bool active {
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value) {
			if (activeSelfRaw == value || destroyed)
				return;
			var before = Lifecycle.ActiveStates(this);
			activeSelfRaw = value;
			Lifecycle.ApplyActiveChanges(before);
		}

		public bool CompareTag(string t) {
			// Any string is compared as it is here; Unity rejects a tag that is not defined in the
			// project's tag list with an error.
			return tag == t;
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			Component c = AddComponentSilently(type);
			Lifecycle.ComponentAdded(c);
			return c;
		}

		internal Component AddComponentSilently(Type type) {
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			Lifecycle.Register(c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					return t;
			return default(T);
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public Component GetComponent(string type) {
			foreach (Component c in components)
				if (c.GetType().Name == type && !c.destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() {
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive) {
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list) {
			if (!includeInactive && !go.activeInHierarchy)
				return;
			list.AddRange(go.GetComponents<T>());
			for (int i = 0; i < go.transform.childCount; i++)
				Collect(go.transform.GetChild(i).gameObject, includeInactive, list);
		}

		public T GetComponentInParent<T>() {
			for (Transform t = m_transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		// ---- messages ----

		public void SendMessage(string methodName) {
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value) {
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options) {
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!activeInHierarchy)
				return;
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					received |= Lifecycle.SendTo(c, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) {
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object value) {
			BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
			// The options argument is ignored, so a broadcast that finds no receiver reports
			// nothing, unlike Unity, where the default RequireReceiver logs an error.
			foreach (MonoBehaviour m in GetComponentsInChildren<MonoBehaviour>())
				Lifecycle.SendTo(m, methodName, value, true);
		}

		// ---- finding ----

		public static GameObject Find(string name) {
			if (name.Contains("/")) {
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in Lifecycle.ActiveGameObjects())
					if (go.transform.parent == null && go.name == parts[0]) {
						Transform t = go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy)
							return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in Lifecycle.ActiveGameObjects())
				if (go.name == name)
					return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) {
			// A tag that is not defined simply finds nothing here; Unity throws for a tag that is
			// not defined.
			foreach (GameObject go in Lifecycle.ActiveGameObjects())
				if (go.tag == tag)
					return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			return FindWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			var list = new List<GameObject>();
			foreach (GameObject go in Lifecycle.ActiveGameObjects())
				if (go.tag == tag)
					list.Add(go);
			return list.ToArray();
		}
	}
}
