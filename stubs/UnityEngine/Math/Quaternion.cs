// Stand-in for UnityEngine's Quaternion (the Unity engine is not available here): our own code, written from the game's calls.
using System;
using System.Globalization;

namespace UnityEngine {
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion> {
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			Vector3 n = axis.normalized;
			double h = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(h);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
		}

		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

		public Vector3 eulerAngles {
			get {
				float m12 = 2f * (y * z - w * x);
				float ax, ay, az;
				if (Math.Abs(m12) < 0.999999f) {
					ax = (float)Math.Asin(-m12);
					ay = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					az = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				} else {
					ax = m12 < 0f ? Mathf.PI / 2f : -Mathf.PI / 2f;
					ay = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					az = 0f;
				}
				return new Vector3(Wrap(ax * Mathf.Rad2Deg), Wrap(ay * Mathf.Rad2Deg), Wrap(az * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		static float Wrap(float a) {
			a %= 360f;
			if (a <= 0f) a += 360f;
			return a >= 360f ? 0f : a;
		}

		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude < 1e-10f) return identity;
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1e-10f) {
				Vector3 axis = Vector3.Cross(Vector3.forward, f);
				if (axis.sqrMagnitude < 1e-10f) return f.z > 0f ? identity : AngleAxis(180f, Vector3.up);
				return AngleAxis(Vector3.Angle(Vector3.forward, f), axis);
			}
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			float trace = r.x + u.y + f.z;
			Quaternion q;
			if (trace > 0f) {
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4f);
			} else if (r.x > u.y && r.x > f.z) {
				float s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
				q = new Quaternion(s / 4f, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			} else if (u.y > f.z) {
				float s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
				q = new Quaternion((u.x + r.y) / s, s / 4f, (f.y + u.z) / s, (f.x - r.z) / s);
			} else {
				float s = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
				q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, s / 4f, (r.y - u.x) / s);
			}
			return Normalize(q);
		}

		public static Quaternion Inverse(Quaternion q) {
			float n = Dot(q, q);
			return n > 0f ? new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n) : identity;
		}

		public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

		public static float Angle(Quaternion a, Quaternion b) {
			float d = Math.Min(Math.Abs(Dot(a, b)), 1f);
			return d > 0.999999f ? 0f : (float)Math.Acos(d) * 2f * Mathf.Rad2Deg;
		}

		/// <summary>
		/// Private in this stub, unlike Unity, where Quaternion.Normalize is public; calling it
		/// from game code would not compile here.
		/// </summary>
		static Quaternion Normalize(Quaternion q) {
			float n = (float)Math.Sqrt(Dot(q, q));
			return n < 1e-8f ? identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));

		/// <summary>
		/// Private in this stub, unlike Unity, where Quaternion.SlerpUnclamped is public; only
		/// Slerp and RotateTowards can reach it here.
		/// </summary>
		static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t) {
			float d = Dot(a, b);
			if (d < 0f) {
				d = -d;
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			float wa, wb;
			if (d > 0.9995f) {
				wa = 1f - t;
				wb = t;
			} else {
				double th = Math.Acos(d), s = Math.Sin(th);
				wa = (float)(Math.Sin((1 - t) * th) / s);
				wb = (float)(Math.Sin(t * th) / s);
			}
			return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) {
			float angle = Angle(from, to);
			if (angle == 0f) return to;
			return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
		public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

		public bool Equals(Quaternion o) => x == o.x && y == o.y && z == o.z && w == o.w;
		public override bool Equals(object o) => o is Quaternion q && Equals(q);
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
	}
}
