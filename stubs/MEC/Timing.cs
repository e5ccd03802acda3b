// Stand-in for the More Effective Coroutines plug-in (not available here): our own code, written from the game's calls.
// A coroutine yields the Time.time at which it goes on (WaitForSeconds(t) is Time.time + t; an earlier time means the next
// frame). It runs at once up to its first yield, then in the Update of one Timing kept on a hidden DontDestroyOnLoad object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects {

	public sealed class CoroutineHandle {
		internal readonly IEnumerator<float> routine;
		internal float resumeAt;
		internal int frame = -1;

		internal CoroutineHandle(IEnumerator<float> routine) {
			this.routine = routine;
		}
	}

	public class Timing : MonoBehaviour {
		static Timing instance;
		readonly List<CoroutineHandle> running = new List<CoroutineHandle>();

		static Timing Instance {
			get {
				if (instance == null) {
					var go = new GameObject("[MEC Timing]");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<Timing>();
				}
				return instance;
			}
		}

		public static CoroutineHandle RunCoroutine(IEnumerator<float> routine) {
			var handle = new CoroutineHandle(routine);
			if (routine != null) {
				Instance.running.Add(handle);
				instance.Step(handle);
			}
			return handle;
		}

		public static float WaitForSeconds(float waitTime) {
			return Time.time + waitTime;
		}

		void Update() {
			foreach (CoroutineHandle h in running.ToArray())
				if (h.frame != Time.frameCount && Time.time >= h.resumeAt)
					Step(h);
		}

		void Step(CoroutineHandle h) {
			h.frame = Time.frameCount;
			bool more;
			try {
				more = h.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (more)
				h.resumeAt = h.routine.Current;
			else
				running.Remove(h);
		}
	}
}
