// Stand-in for UnityEngine's Bounds (the Unity engine is not available here): our own code, written for the physics stand-in.
using System;

namespace UnityEngine {
	[Serializable]
	public struct Bounds {
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 size {
			get => extents * 2f;
			set => extents = value * 0.5f;
		}
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;

		public bool Contains(Vector3 p) {
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}

		public bool Intersects(Bounds o) {
			Vector3 lo = min, hi = max, olo = o.min, ohi = o.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}

		public void Encapsulate(Vector3 p) {
			Vector3 lo = min, hi = max;
			SetMinMax(new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z)), new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z)));
		}

		public void Encapsulate(Bounds b) {
			Encapsulate(b.min);
			Encapsulate(b.max);
		}

		public void SetMinMax(Vector3 lo, Vector3 hi) {
			extents = (hi - lo) * 0.5f;
			center = lo + extents;
		}

		public Vector3 ClosestPoint(Vector3 p) {
			Vector3 lo = min, hi = max;
			return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
		}

		public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;
	}
}
