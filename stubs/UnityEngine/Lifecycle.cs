// Stand-in for the Unity engine's player loop (the engine is not available here): our own code.
// It calls Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy as Unity does, runs coroutines and Invoke,
// destroys objects at the end of the frame and loads scenes. The host drives it through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {

	internal static class Lifecycle {
		internal class PendingInvoke {
			public readonly string method;
			public float due;
			public readonly float rate;
			public PendingInvoke(string method, float due, float rate) { this.method = method; this.due = due; this.rate = rate; }
		}

		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<(Object obj, float due)> toDestroy = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static readonly List<Action> frameHooks = new List<Action>();

		internal static void Register(GameObject go) { gameObjects.Add(go); }

		internal static void Register(Component c) {
			if (c is MonoBehaviour m)
				behaviours.Add(m);
		}

		internal static IEnumerable<GameObject> ActiveGameObjects() {
			foreach (GameObject go in gameObjects.ToArray())
				if (!go.destroyed && go.activeInHierarchy && !go.InPrefab)
					yield return go;
		}

		internal static IEnumerable<Object> LiveObjects(Type type) {
			foreach (GameObject go in ActiveGameObjects()) {
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		internal static IEnumerable<GameObject> AllGameObjects() {
			return gameObjects.ToArray();
		}

		// ---- messages ----

		static MethodInfo[] Find(Type type, string name) {
			if (methods.TryGetValue((type, name), out var found))
				return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			}
			found = list.ToArray();
			methods[(type, name)] = found;
			return found;
		}

		// Calls a method by name, as SendMessage and Invoke do; returns its result.
		internal static object Call(object target, string name, object arg) {
			MethodInfo[] ms = Find(target.GetType(), name);
			if (ms.Length == 0)
				return null;
			MethodInfo m = Pick(ms, arg);
			if (m == null) {
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the argument does not match");
				return null;
			}
			return Invoke(target, m, arg);
		}

		internal static bool SendTo(object target, string name, object arg, bool report = true) {
			MethodInfo[] ms = Find(target.GetType(), name);
			if (ms.Length == 0)
				return false;
			MethodInfo m = Pick(ms, arg);
			if (m == null) {
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the argument does not match");
				return true;
			}
			object result = Invoke(target, m, arg);
			if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
				mb.StartCoroutine(routine);
			return true;
		}

		static MethodInfo Pick(MethodInfo[] ms, object arg) {
			foreach (MethodInfo m in ms) {
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
					return m;
			}
			foreach (MethodInfo m in ms)
				if (m.GetParameters().Length == 0)
					return m;
			foreach (MethodInfo m in ms)
				if (arg == null)
					return m;
			return null;
		}

		static object Invoke(object target, MethodInfo m, object arg) {
			try {
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// ---- activation ----

		internal static List<(GameObject go, bool was)> ActiveStates(GameObject root) {
			var list = new List<(GameObject, bool)>();
			Collect(root, list);
			return list;
		}

		static void Collect(GameObject go, List<(GameObject, bool)> list) {
			list.Add((go, go.activeInHierarchy && !go.InPrefab));
			foreach (Transform c in go.transform.children)
				Collect(c.gameObject, list);
		}

		internal static void ApplyActiveChanges(List<(GameObject go, bool was)> before) {
			foreach (var (go, was) in before) {
				bool now = go.activeInHierarchy && !go.InPrefab;
				if (now == was || go.destroyed)
					continue;
				foreach (Component c in go.components.ToArray()) {
					if (!(c is MonoBehaviour m) || c.destroyed)
						continue;
					if (now) {
						if (!m.awoken) {
							m.awoken = true;
							SendTo(m, "Awake", null);
						}
						if (m.enabledRaw && go.activeInHierarchy)
							SendTo(m, "OnEnable", null);
					} else {
						if (m.awoken && m.enabledRaw)
							SendTo(m, "OnDisable", null);
						m.StopAllCoroutines();
					}
				}
			}
		}

		// Awake/OnEnable for a new tree (Instantiate) or a new component (AddComponent).
		internal static void Activate(GameObject root, bool fresh) {
			var states = ActiveStates(root);
			for (int i = 0; i < states.Count; i++)
				states[i] = (states[i].go, false);
			ApplyActiveChanges(states);
		}

		internal static void ComponentAdded(Component c) {
			if (!(c is MonoBehaviour m) || !c.gameObject.activeInHierarchy || c.gameObject.InPrefab)
				return;
			m.awoken = true;
			SendTo(m, "Awake", null);
			if (m.enabledRaw && !m.destroyed && m.gameObject.activeInHierarchy)
				SendTo(m, "OnEnable", null);
		}

		internal static void EnabledChanged(Behaviour b) {
			if (!(b is MonoBehaviour m) || !m.gameObject.activeInHierarchy || m.gameObject.InPrefab || !m.awoken)
				return;
			SendTo(m, b.enabledRaw ? "OnEnable" : "OnDisable", null);
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float t) {
			toDestroy.Add((obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed)
				return;
			if (obj is GameObject go) {
				var states = ActiveStates(go);
				foreach (var (g, was) in states)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour m && was && m.awoken && m.enabledRaw)
							SendTo(m, "OnDisable", null);
				foreach (var (g, was) in states)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour m && m.awoken)
							SendTo(m, "OnDestroy", null);
				foreach (var (g, was) in states) {
					foreach (Component c in g.components)
						Kill(c);
					g.destroyed = true;
				}
				go.transform.SetParentSilently(null);
			} else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (obj is Component comp) {
				if (comp is MonoBehaviour m && m.awoken) {
					if (m.enabledRaw && m.gameObject.activeInHierarchy)
						SendTo(m, "OnDisable", null);
					SendTo(m, "OnDestroy", null);
				}
				Kill(comp);
				comp.gameObject.components.Remove(comp);
			} else {
				// Objects that are neither GameObjects nor components are only marked destroyed
				// and get no OnDisable or OnDestroy, unlike Unity, which sends both to a
				// ScriptableObject when it is destroyed.
				obj.destroyed = true;
			}
		}

		static void Kill(Component c) {
			c.destroyed = true;
			if (c is MonoBehaviour m) {
				m.StopAllCoroutines();
				m.invokes.Clear();
			}
		}

		static void ProcessDestroys() {
			var due = toDestroy.FindAll(d => d.due <= Time.time);
			toDestroy.RemoveAll(d => d.due <= Time.time);
			foreach (var (obj, t) in due)
				DestroyNow(obj);
			gameObjects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		// ---- scenes ----

		internal static void UnloadScene() {
			foreach (GameObject go in gameObjects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad && !go.isPrefab)
					DestroyNow(go);
			toDestroy.RemoveAll(d => d.obj.destroyed);
			gameObjects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		internal static void DestroyEverything() {
			foreach (GameObject go in gameObjects.ToArray())
				if (!go.destroyed && go.transform.parent == null)
					DestroyNow(go);
			toDestroy.Clear();
			gameObjects.Clear();
			behaviours.Clear();
			frameHooks.Clear();
		}

		// ---- the frame ----

		internal static void RunFrame() {
			SceneManager.ProcessPending();
			RunStarts();
			// Physics.Step is called exactly once per frame, ahead of Update, whereas Unity steps
			// physics on a fixed timestep, zero or more times per frame.
			Physics.Step();
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (m.started && !m.destroyed && m.isActiveAndEnabled)
					SendTo(m, "Update", null);
			foreach (Action hook in frameHooks.ToArray())
				hook();
			RunCoroutines(false);
			RunInvokes();
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (m.started && !m.destroyed && m.isActiveAndEnabled)
					SendTo(m, "LateUpdate", null);
			// WaitForEndOfFrame coroutines resume right after LateUpdate, since nothing is
			// rendered here; in Unity they resume only once the frame has been rendered.
			RunCoroutines(true);
			ProcessDestroys();
			SceneManager.ProcessPending();
		}

		static void RunStarts() {
			for (int pass = 0; pass < 10; pass++) {
				bool any = false;
				foreach (MonoBehaviour m in behaviours.ToArray()) {
					if (m.started || m.destroyed || !m.awoken || !m.isActiveAndEnabled || m.gameObject.InPrefab)
						continue;
					m.started = true;
					any = true;
					SendTo(m, "Start", null);
				}
				if (!any)
					return;
			}
		}

		static void RunCoroutines(bool endOfFrame) {
			foreach (MonoBehaviour m in behaviours.ToArray()) {
				if (m.destroyed)
					continue;
				foreach (Coroutine co in m.coroutines.ToArray()) {
					if (co.done || co.waitFrame >= Time.frameCount && !(endOfFrame && co.waitingOn is WaitForEndOfFrame))
						continue;
					if (Ready(co, endOfFrame))
						Step(co);
				}
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame) {
			object w = co.waitingOn;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= co.resumeAt;
			if (w is Coroutine other)
				return other.done;
			if (w is IEnumerator custom)
				return !custom.MoveNext();
			if (w is AsyncOperation op)
				return op.isDone;
			return true;
		}

		internal static void Step(Coroutine co) {
			while (!co.done) {
				IEnumerator top = co.stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					co.Stop();
					return;
				}
				if (co.done)
					return;
				if (!moved) {
					co.stack.Pop();
					if (co.stack.Count == 0) {
						co.Stop();
						return;
					}
					continue;
				}
				object y = top.Current;
				co.waitFrame = Time.frameCount;
				co.waitingOn = y;
				if (y is WaitForSeconds ws)
					co.resumeAt = Time.time + ws.seconds;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) {
					co.stack.Push(nested);
					continue;
				}
				return;
			}
		}

		static void RunInvokes() {
			foreach (MonoBehaviour m in behaviours.ToArray()) {
				if (m.destroyed)
					continue;
				foreach (PendingInvoke inv in m.invokes.ToArray()) {
					if (inv.due > Time.time || !m.invokes.Contains(inv))
						continue;
					if (inv.rate > 0f)
						inv.due += inv.rate;
					else
						m.invokes.Remove(inv);
					if (!m.destroyed)
						Call(m, inv.method, null);
				}
			}
		}
	}
}
