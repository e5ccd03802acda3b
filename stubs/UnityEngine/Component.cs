// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (the Unity engine is not available here): our own code, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Component : Object {
		[NonSerialized] GameObject m_gameObject;

		internal void Attach(GameObject go) {
			m_gameObject = go;
		}

		public GameObject gameObject {
			get { return m_gameObject; }
		}

		public Transform transform {
			get { return m_gameObject.transform; }
		}

		public override string name {
			get { return m_gameObject != null ? m_gameObject.name : base.name; }
			set {
				if (m_gameObject != null)
					m_gameObject.name = value;
				else
					base.name = value;
			}
		}

		public string tag {
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public bool CompareTag(string t) {
			return m_gameObject.tag == t;
		}

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { m_gameObject.BroadcastMessage(methodName, value); }
	}

	public class Behaviour : Component {
		[NonSerialized] internal bool enabledRaw = true;

		public bool enabled {
			get { return enabledRaw; }
			set {
				if (enabledRaw == value)
					return;
				enabledRaw = value;
				Lifecycle.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled {
			get { return enabledRaw && gameObject != null && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, started, startQueued;
		[NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		[NonSerialized] internal readonly List<Lifecycle.PendingInvoke> invokes = new List<Lifecycle.PendingInvoke>();

		public static void print(object message) {
			Debug.Log(message);
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine, null);
			coroutines.Add(co);
			Lifecycle.Step(co);
			return co;
		}

		public Coroutine StartCoroutine(string methodName) {
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value) {
			var routine = (IEnumerator)Lifecycle.Call(this, methodName, value);
			if (routine == null)
				return null;
			Coroutine co = StartCoroutine(routine);
			if (co != null)
				co.methodName = methodName;
			return co;
		}

		public void StopCoroutine(Coroutine routine) {
			if (routine != null)
				routine.Stop();
		}

		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine co in coroutines.ToArray())
				if (co.root == routine)
					co.Stop();
		}

		public void StopCoroutine(string methodName) {
			foreach (Coroutine co in coroutines.ToArray())
				if (co.methodName == methodName)
					co.Stop();
		}

		public void StopAllCoroutines() {
			foreach (Coroutine co in coroutines.ToArray())
				co.Stop();
		}

		// ---- invoke ----

		public void Invoke(string methodName, float time) {
			invokes.Add(new Lifecycle.PendingInvoke(methodName, Time.time + time, -1f));
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			invokes.Add(new Lifecycle.PendingInvoke(methodName, Time.time + time, repeatRate));
		}

		public void CancelInvoke() {
			invokes.Clear();
		}

		public void CancelInvoke(string methodName) {
			invokes.RemoveAll(i => i.method == methodName);
		}

		public bool IsInvoking() {
			return invokes.Count > 0;
		}

		public bool IsInvoking(string methodName) {
			return invokes.Exists(i => i.method == methodName);
		}
	}

	public class YieldInstruction {
	}

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal int waitFrame;
		internal string methodName;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			this.owner = owner;
			root = routine;
			stack.Push(routine);
		}

		internal void Stop() {
			done = true;
			owner.coroutines.Remove(this);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {
	}

	public sealed class WaitForFixedUpdate : YieldInstruction {
	}

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction {
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction {
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}
}
