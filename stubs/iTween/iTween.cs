// Stand-in for the iTween plug-in (not available here): our own code, written from the game's calls; tweens run in frames.
// Each tween is an iTween component on its target: after "delay" it runs over "time" (or at "speed") in Update with
// Time.deltaTime, eased by "easetype" (easeOutExpo if none; keys are case-insensitive), and calls onstart/onupdate/
// oncomplete by name with SendMessage on the target or on "onstarttarget"/"onupdatetarget"/"oncompletetarget", with the
// "...params" value. ValueTo sends numbers as the receiver's parameter type (int rounded, or float), Vector2/3 and Color as they are.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeOutQuad, easeInOutQuad, easeInCubic, easeOutSine, easeOutExpo, easeOutBounce }

	enum Kind { Value, MoveTo, MoveBy, RotateTo, LookTo, Shake, PunchPosition, PunchScale }

	Kind kind;
	Hashtable args;
	EaseType ease;
	bool begun, stopped;
	float delay, duration, waited, elapsed;
	Vector3 from, to, offset;
	Quaternion fromRotation, toRotation;
	Type receiver;

	public static Hashtable Hash(params object[] args) {
		var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		if (args.Length % 2 != 0)
			Debug.LogError("iTween.Hash takes pairs of key and value");
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateTo); }
	public static void LookTo(GameObject target, Hashtable args) { Launch(target, args, Kind.LookTo); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake); }
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchPosition); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale); }

	static void Launch(GameObject target, Hashtable args, Kind kind) {
		if (target == null)
			return;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		t.delay = t.Number("delay", 0f);
		// An easetype given as a string is not read here and falls back to easeOutExpo, whereas
		// iTween also accepts the ease's name as a string.
		t.ease = t.args["easetype"] is EaseType e ? e : EaseType.easeOutExpo;
	}

	public static void Stop(GameObject target) {
		if (target == null)
			return;
		foreach (iTween t in target.GetComponents<iTween>())
			t.Kill();
	}

	void Kill() {
		stopped = true;
		Destroy(this);
	}

	// Turns the object a step towards the point; called every frame, it turns it there in about `time` seconds.
	public static void LookUpdate(GameObject target, Vector3 looktarget, float time) {
		if (target == null)
			return;
		Transform tr = target.transform;
		Vector3 dir = looktarget - tr.position;
		if (dir.sqrMagnitude < 1e-10f)
			return;
		float step = time > 0f ? Mathf.Clamp01(Time.deltaTime / time) : 1f;
		tr.rotation = Quaternion.Slerp(tr.rotation, Quaternion.LookRotation(dir), step);
	}

	// ---- paths: a smooth curve through the points, 0 at the first and 1 at the last ----

	public static Vector3 PointOnPath(Transform[] path, float percent) {
		if (path == null || path.Length == 0)
			return Vector3.zero;
		int n = path.Length;
		if (n == 1)
			return path[0].position;
		var p = new Vector3[n + 2];
		for (int i = 0; i < n; i++)
			p[i + 1] = path[i].position;
		p[0] = 2f * p[1] - p[2];
		p[n + 1] = 2f * p[n] - p[n - 1];
		float u = Mathf.Clamp01(percent) * (n - 1);
		int s = Math.Min((int)u, n - 2);
		float t = u - s;
		Vector3 a = p[s], b = p[s + 1], c = p[s + 2], d = p[s + 3];
		return 0.5f * (2f * b + (c - a) * t + (2f * a - 5f * b + 4f * c - d) * (t * t) + (3f * b - a - 3f * c + d) * (t * t * t));
	}

	public static void PutOnPath(GameObject target, Transform[] path, float percent) {
		if (target != null)
			PutOnPath(target.transform, path, percent);
	}

	public static void PutOnPath(Transform target, Transform[] path, float percent) {
		if (target != null && path != null && path.Length > 0)
			target.position = PointOnPath(path, percent);
	}

	public static void DrawPath(Transform[] path, Color color) {
		if (path == null || path.Length < 2)
			return;
		Gizmos.color = color;
		int steps = path.Length * 16;
		Vector3 last = PointOnPath(path, 0f);
		for (int i = 1; i <= steps; i++) {
			Vector3 next = PointOnPath(path, (float)i / steps);
			Gizmos.DrawLine(last, next);
			last = next;
		}
	}

	// ---- the running tween ----

	void Update() {
		if (args == null) {
			Destroy(this);
			return;
		}
		if (stopped)
			return;
		if (!begun) {
			// An "ignoretimescale" argument is ignored here, so both the delay and the run follow
			// the scaled Time.deltaTime, whereas iTween can run on unscaled time when asked.
			waited += Time.deltaTime;
			if (waited < delay)
				return;
			elapsed = waited - delay;
			Begin();
			if (stopped)
				return;
		} else {
			elapsed += Time.deltaTime;
		}
		float p = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		object value = Apply(p);
		Send("onupdate", kind == Kind.Value ? value : args["onupdateparams"]);
		// A "looptype" argument is ignored here, so every tween finishes and removes itself after
		// one run, whereas iTween can loop or ping-pong.
		if (p >= 1f && !stopped) {
			Kill();
			Send("oncomplete", args["oncompleteparams"]);
		}
	}

	void Begin() {
		begun = true;
		Transform tr = transform;
		duration = Number("time", 1f);
		switch (kind) {
		case Kind.Value:
			receiver = ParameterType(Target("onupdate"), args["onupdate"] as string);
			break;
		case Kind.MoveTo:
			from = tr.position;
			// The "path" and "islocal" arguments are ignored here, so the object always moves in a
			// straight line in world space, whereas iTween can follow a path or move the local
			// position.
			to = args["position"] is Transform goal ? goal.position : args["position"] is Vector3 v ? v : from;
			to = Components(to);
			break;
		case Kind.MoveBy:
			to = Components(Vector3.zero);
			break;
		case Kind.RotateTo:
			from = tr.eulerAngles;
			Vector3 r = Components(args["rotation"] is Transform turn ? turn.eulerAngles : args["rotation"] is Vector3 rv ? rv : from);
			to = new Vector3(from.x + Turn(from.x, r.x), from.y + Turn(from.y, r.y), from.z + Turn(from.z, r.z));
			break;
		case Kind.LookTo:
			fromRotation = toRotation = tr.rotation;
			object look = args["looktarget"];
			Vector3 dir = (look is Transform lt && lt != null ? lt.position : look is Vector3 lv ? lv : tr.position + tr.forward) - tr.position;
			if (dir.sqrMagnitude > 1e-10f)
				toRotation = Quaternion.LookRotation(dir);
			if (args["axis"] is string axis) {
				Vector3 e0 = fromRotation.eulerAngles, e1 = toRotation.eulerAngles;
				toRotation = Quaternion.Euler(axis == "x" ? e1.x : e0.x, axis == "y" ? e1.y : e0.y, axis == "z" ? e1.z : e0.z);
			}
			break;
		default:
			to = args["amount"] is Vector3 amount ? amount : Components(Vector3.zero);
			break;
		}
		if ((kind == Kind.MoveTo || kind == Kind.MoveBy) && args.ContainsKey("speed")) {
			float speed = Number("speed", 0f);
			duration = speed > 0f ? (to - from).magnitude / speed : 0f;
		}
		if (kind == Kind.MoveTo || kind == Kind.RotateTo || kind == Kind.LookTo)
			foreach (iTween other in GetComponents<iTween>())
				if (other != this && other.begun && !other.stopped && Group(other.kind) == Group(kind))
					other.Kill();
		Send("onstart", args["onstartparams"]);
	}

	// A new move or turn takes over from the one already running on the object.
	static int Group(Kind k) {
		return k == Kind.MoveTo ? 1 : k == Kind.RotateTo || k == Kind.LookTo ? 2 : 0;
	}

	object Apply(float p) {
		float e = Ease(ease, p);
		Transform tr = transform;
		switch (kind) {
		case Kind.Value:
			return Between(args["from"], args["to"], p >= 1f ? 1f : e, receiver);
		case Kind.MoveTo:
			tr.position = p >= 1f ? to : from + (to - from) * e;
			break;
		case Kind.MoveBy:
			// A "space" argument is ignored here and the move is always in Self space, whereas
			// iTween honours it and uses Self only by default.
			Offset(to * (p >= 1f ? 1f : e), Space.Self);
			break;
		case Kind.RotateTo:
			tr.eulerAngles = p >= 1f ? to : from + (to - from) * e;
			break;
		case Kind.LookTo:
			tr.rotation = Quaternion.Slerp(fromRotation, toRotation, e);
			break;
		case Kind.Shake:
			Vector3 jolt = new Vector3(UnityEngine.Random.Range(-1f, 1f) * to.x, UnityEngine.Random.Range(-1f, 1f) * to.y, UnityEngine.Random.Range(-1f, 1f) * to.z);
			Offset(p >= 1f ? Vector3.zero : jolt * (1f - p), Space.World);
			break;
		case Kind.PunchPosition:
			Offset(to * Punch(p), Space.Self);
			break;
		case Kind.PunchScale:
			Vector3 swell = to * Punch(p);
			tr.localScale += swell - offset;
			offset = swell;
			break;
		}
		return null;
	}

	// Moves by the change of the tween's own offset, so it adds to whatever else moves the object.
	void Offset(Vector3 next, Space space) {
		transform.Translate(next - offset, space);
		offset = next;
	}

	// A swing out along the amount and back, dying down to rest at 0.
	static float Punch(float p) {
		return p >= 1f ? 0f : Mathf.Sin(p * Mathf.PI * 6f) * (1f - p) * (1f - p);
	}

	static float Turn(float a, float b) {
		float d = (b - a) % 360f;
		return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
	}

	static object Between(object a, object b, float e, Type want) {
		if (a is Vector3 va && b is Vector3 vb)
			return va + (vb - va) * e;
		if (a is Vector2 wa && b is Vector2 wb)
			return wa + (wb - wa) * e;
		if (a is Color ca && b is Color cb)
			return new Color(ca.r + (cb.r - ca.r) * e, ca.g + (cb.g - ca.g) * e, ca.b + (cb.b - ca.b) * e, ca.a + (cb.a - ca.a) * e);
		double x = Convert.ToDouble(a), y = Convert.ToDouble(b);
		double v = e >= 1f ? y : x + (y - x) * e;
		if (want == typeof(int) || want == null && a is int && b is int)
			return (int)Math.Round(v);
		if (want == typeof(double))
			return v;
		return (float)v;
	}

	static float Ease(EaseType type, float t) {
		switch (type) {
		case EaseType.linear:
			return t;
		case EaseType.easeOutQuad:
			return 1f - (1f - t) * (1f - t);
		case EaseType.easeInOutQuad:
			return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		case EaseType.easeInCubic:
			return t * t * t;
		case EaseType.easeOutSine:
			return Mathf.Sin(t * Mathf.PI * 0.5f);
		case EaseType.easeOutBounce:
			return Bounce(t);
		default:
			return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
		}
	}

	// A ball dropped at 0 that lands on 1 and bounces three times, each bounce lower than the last.
	static float Bounce(float t) {
		const float k = 7.5625f, w = 2.75f;
		if (t < 1f / w)
			return k * t * t;
		float c, h;
		if (t < 2f / w) {
			c = 1.5f / w;
			h = 0.75f;
		} else if (t < 2.5f / w) {
			c = 2.25f / w;
			h = 0.9375f;
		} else {
			c = 2.625f / w;
			h = 0.984375f;
		}
		return k * (t - c) * (t - c) + h;
	}

	// ---- arguments and callbacks ----

	float Number(string key, float fallback) {
		object v = args[key];
		return v == null ? fallback : Convert.ToSingle(v);
	}

	Vector3 Components(Vector3 v) {
		return new Vector3(Number("x", v.x), Number("y", v.y), Number("z", v.z));
	}

	GameObject Target(string callback) {
		return args[callback + "target"] as GameObject ?? gameObject;
	}

	void Send(string callback, object arg) {
		string method = args[callback] as string;
		GameObject target = Target(callback);
		if (!string.IsNullOrEmpty(method) && target != null)
			target.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
	}

	static Type ParameterType(GameObject go, string method) {
		if (go == null || method == null)
			return null;
		foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>())
			for (Type t = m.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == method && mi.GetParameters().Length == 1)
						return mi.GetParameters()[0].ParameterType;
		return null;
	}
}
