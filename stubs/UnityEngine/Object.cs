// Stand-in for UnityEngine.Object (the Unity engine is not available here): our own code, written from the game's calls.
// Destroyed objects compare equal to null, as in Unity; Instantiate copies a GameObject tree with its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		static int lastId;
		static readonly Dictionary<int, WeakReference<Object>> byId = new Dictionary<int, WeakReference<Object>>();
		internal readonly int instanceId;
		internal bool destroyed;
		string m_name = "";

		public Object() {
			instanceId = ++lastId;
			byId[instanceId] = new WeakReference<Object>(this);
		}

		/// <summary>
		/// Reading or setting the name of a destroyed object works normally in this stub, unlike
		/// Unity, which throws MissingReferenceException.
		/// </summary>
		public virtual string name {
			get { return m_name; }
			set { m_name = value; }
		}

		public int GetInstanceID() {
			return instanceId;
		}

		internal static Object FromInstanceID(int id) {
			Object o;
			if (byId.TryGetValue(id, out var w) && w.TryGetTarget(out o) && !o.destroyed)
				return o;
			return null;
		}

		public override string ToString() {
			// This stub uses the short type name, so a GameObject named Cube prints as "Cube
			// (GameObject)", unlike Unity, which prints the namespace-qualified name "Cube
			// (UnityEngine.GameObject)".
			return name + " (" + GetType().Name + ")";
		}

		public override bool Equals(object other) {
			return ReferenceEquals(this, other) || (other == null && destroyed);
		}

		public override int GetHashCode() {
			return instanceId;
		}

		static bool Alive(Object o) {
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b) {
			if (ReferenceEquals(a, b))
				return true;
			if (ReferenceEquals(b, null))
				return !Alive(a);
			if (ReferenceEquals(a, null))
				return !Alive(b);
			return false;
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object o) {
			return Alive(o);
		}

		// ---- creation and destruction ----

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Clone(original, null, false, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			return (T)Clone(original, parent, false, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object {
			return (T)Clone(original, parent, instantiateInWorldSpace, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Clone(original, null, true, new Pose(position, rotation));
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
			return (T)Clone(original, parent, true, new Pose(position, rotation));
		}

		public static Object Instantiate(Object original) {
			return Clone(original, null, false, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Clone(original, null, true, new Pose(position, rotation));
		}

		internal class Pose {
			public Vector3 position;
			public Quaternion rotation;
			public Pose(Vector3 p, Quaternion r) { position = p; rotation = r; }
		}

		static Object Clone(Object original, Transform parent, bool worldStays, Pose pose) {
			if (!Alive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
				return ObjectCopier.CopyAsset(original);
			var map = new Dictionary<Object, Object>();
			GameObject copy = ObjectCopier.CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			Transform t = copy.transform;
			if (parent != null) {
				t.SetParentSilently(parent);
				if (pose == null && !worldStays) {
					t.localPosition = source.transform.localPosition;
					t.localRotation = source.transform.localRotation;
				}
			}
			if (pose != null) {
				t.position = pose.position;
				t.rotation = pose.rotation;
			}
			ObjectCopier.FillFields(map);
			Lifecycle.Activate(copy, true);
			return map[original];
		}

		public static void Destroy(Object obj) {
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t) {
			if (!Alive(obj))
				return;
			Lifecycle.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) {
			if (Alive(obj))
				Lifecycle.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type) {
			foreach (Object o in Lifecycle.LiveObjects(type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			var list = new List<T>();
			foreach (Object o in Lifecycle.LiveObjects(typeof(T)))
				list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type) {
			return new List<Object>(Lifecycle.LiveObjects(type)).ToArray();
		}
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject {
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Lifecycle.SendTo(so, "Awake", null);
			Lifecycle.SendTo(so, "OnEnable", null);
			return so;
		}
	}

	// Copies objects as Unity's Instantiate does: serialized fields only, references inside the copied tree remapped.
	static class ObjectCopier {
		static readonly List<(Object copy, Object original)> pending = new List<(Object, Object)>();

		public static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map) {
			var go = new GameObject(source.name, false);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelfRaw = source.activeSelf;
			map[source] = go;
			Transform st = source.transform, t = go.transform;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in source.components) {
				if (c is Transform)
					continue;
				Component nc = go.AddComponentSilently(c.GetType());
				map[c] = nc;
				if (c is Behaviour b)
					((Behaviour)nc).enabledRaw = b.enabled;
				if (c is Collider col)
					((Collider)nc).enabledRaw = col.enabled;
				if (c is Renderer r)
					((Renderer)nc).enabledRaw = r.enabled;
				pending.Add((nc, c));
			}
			for (int i = 0; i < st.childCount; i++) {
				GameObject child = CopyTree(st.GetChild(i).gameObject, map);
				child.transform.SetParentSilently(t);
				child.transform.localPosition = st.GetChild(i).localPosition;
				child.transform.localRotation = st.GetChild(i).localRotation;
				child.transform.localScale = st.GetChild(i).localScale;
			}
			return go;
		}

		public static void FillFields(Dictionary<Object, Object> map) {
			var work = new List<(Object copy, Object original)>(pending);
			pending.Clear();
			foreach (var (copy, original) in work)
				CopyFields(original, copy, map);
		}

		public static Object CopyAsset(Object original) {
			Object copy;
			if (original is ScriptableObject) {
				copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
			} else {
				copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>(), true);
			}
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all = false) {
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!all && !Serialization.IsSerialized(f))
						continue;
					f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, all));
				}
			}
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map, bool all) {
			if (value == null)
				return null;
			if (value is Object o)
				return map.TryGetValue(o, out var m) ? m : o;
			Type vt = value.GetType();
			if (vt.IsPrimitive || vt.IsEnum || value is string || value is Delegate)
				return value;
			if (value is Array arr) {
				Type et = vt.GetElementType();
				Array na = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++)
					na.SetValue(CopyValue(arr.GetValue(i), et, map, all), i);
				return na;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>)) {
				var nl = (IList)Activator.CreateInstance(vt);
				Type et = vt.GetGenericArguments()[0];
				foreach (object e in (IList)value)
					nl.Add(CopyValue(e, et, map, all));
				return nl;
			}
			if (!Serialization.IsSerializableClass(vt))
				return all ? value : null;
			object copy = vt.IsValueType ? value : Activator.CreateInstance(vt, true);
			if (!vt.IsValueType || vt.Assembly != typeof(Object).Assembly)
				CopyFields(value, copy, map, all);
			return copy;
		}
	}

	// Unity's serialization rules, shared by Instantiate and JsonUtility.
	public static class Serialization {
		public static bool IsSerialized(FieldInfo f) {
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
				return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
				return false;
			return IsSerializableType(f.FieldType);
		}

		public static bool IsSerializableType(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableType(t.GetGenericArguments()[0]);
			return IsSerializableClass(t);
		}

		public static bool IsSerializableClass(Type t) {
			return !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Attributes & TypeAttributes.Serializable) != 0 && t != typeof(decimal) && t != typeof(string);
		}
	}
}
