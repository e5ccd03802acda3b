// Stand-in for UnityEngine.Input (there is no device here): the host sets keys, mouse buttons, axes and touches.
using System.Collections.Generic;

namespace UnityEngine {

	public enum KeyCode {
		None, Backspace, Tab, Return, Escape, Space,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Mouse0, Mouse1, Mouse2
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public static class Input {
		static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touchList = new Touch[0];
		public static Vector3 mousePosition;

		// Host side: the key (or KeyCode.Mouse0..2) goes down in the next frame and is released after it.
		public static void Press(KeyCode key) {
			queued.Add(key);
		}

		public static void SetAxis(string axis, float value) {
			axes[axis] = value;
		}

		public static void SetTouches(params Touch[] touches) {
			touchList = touches;
		}

		internal static void BeginFrame() {
			down.Clear();
			foreach (KeyCode k in queued) {
				down.Add(k);
				held.Add(k);
			}
			queued.Clear();
		}

		internal static void EndFrame() {
			held.ExceptWith(down);
			down.Clear();
		}

		internal static void ResetState() {
			queued.Clear();
			down.Clear();
			held.Clear();
			axes.Clear();
			touchList = new Touch[0];
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }

		public static float GetAxis(string axisName) {
			// An axis that was never set reads 0 here; Unity throws an ArgumentException for an
			// axis that is not set up in the Input Manager.
			return axes.TryGetValue(axisName, out float v) ? v : 0f;
		}

		public static int touchCount {
			get { return touchList.Length; }
		}

		public static Touch GetTouch(int index) {
			return touchList[index];
		}
	}
}
