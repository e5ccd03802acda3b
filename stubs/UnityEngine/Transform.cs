// Stand-in for UnityEngine.Transform (the Unity engine is not available here): our own code, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable {
		[NonSerialized] Transform m_parent;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root {
			get { return m_parent == null ? this : m_parent.root; }
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public IEnumerator GetEnumerator() {
			return new List<Transform>(children).GetEnumerator();
		}

		/// <summary>
		/// Here a root always gives 0, and SetSiblingIndex leaves it in place. In Unity, root
		/// objects have their own order among the scene's roots, and these calls read and change
		/// that order.
		/// </summary>
		public int GetSiblingIndex() {
			return m_parent == null ? 0 : m_parent.children.IndexOf(this);
		}

		public void SetSiblingIndex(int index) {
			if (m_parent == null)
				return;
			m_parent.children.Remove(this);
			m_parent.children.Insert(Mathf.Clamp(index, 0, m_parent.children.Count), this);
		}

		public void SetAsLastSibling() {
			SetSiblingIndex(int.MaxValue);
		}

		public void SetAsFirstSibling() {
			SetSiblingIndex(0);
		}

		public bool IsChildOf(Transform p) {
			for (Transform t = this; t != null; t = t.m_parent)
				if (t == p)
					return true;
			return false;
		}

		public void SetParent(Transform p) {
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays) {
			var before = Lifecycle.ActiveStates(gameObject);
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			SetParentSilently(p);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Lifecycle.ApplyActiveChanges(before);
		}

		static float Div(float a, float b) {
			return b == 0f ? a : a / b;
		}

		internal void SetParentSilently(Transform p) {
			if (m_parent != null)
				m_parent.children.Remove(this);
			m_parent = p;
			if (p != null)
				p.children.Add(this);
		}

		public void DetachChildren() {
			foreach (Transform c in children.ToArray())
				c.SetParent(null, true);
		}

		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part) {
						next = c;
						break;
					}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string path) {
			return Find(path);
		}

		// ---- world space ----

		public Vector3 position {
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale {
			get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
		}

		public Vector3 TransformPoint(Vector3 p) {
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}

		public Vector3 TransformDirection(Vector3 d) {
			return rotation * d;
		}

		public Vector3 InverseTransformDirection(Vector3 d) {
			return Quaternion.Inverse(rotation) * d;
		}

		public void Translate(Vector3 translation) {
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo) {
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}

		public void Translate(float x, float y, float z) {
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Rotate(Vector3 eulers) {
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo) {
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
				localRotation = localRotation * q;
			else
				rotation = q * rotation;
		}

		public void Rotate(float x, float y, float z) {
			Rotate(new Vector3(x, y, z), Space.Self);
		}

		public void LookAt(Transform target) {
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp) {
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition) {
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-10f)
				rotation = Quaternion.LookRotation(dir, worldUp);
		}
	}
}
