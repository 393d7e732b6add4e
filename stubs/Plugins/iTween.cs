// Stands in for iTween (Pixelplacement): a tween component that runs on the engine's frames and calls back by SendMessage.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only some of iTween's ease types are here (easeInCubic, easeInSine, spring, punch and others
	/// are absent), so a string easetype naming one of those makes Enum.Parse throw in Launch,
	/// where iTween would accept it.
	/// </summary>
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInOutQuart, easeOutQuart, easeInQuint, easeOutQuint, easeInExpo, easeOutExpo, easeInOutExpo, easeOutCirc, easeInBack, easeOutBack, easeInOutBack, easeOutBounce, linear }
	public enum LoopType { none, loop, pingPong }

	public float delay;

	Hashtable args;
	string type, method;
	float time = 1f, waited, running;
	bool began, done, reverse, isLocal;
	EaseType ease = EaseType.easeOutExpo;
	LoopType loop = LoopType.none;
	Vector3 from, to, applied;
	Vector3[] path;
	object valueFrom, valueTo;
	float last;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(args.Length / 2);
		// iTween logs an error and returns null when it gets an odd number of arguments; here the
		// last unpaired argument is silently dropped.
		for (int k = 0; k + 1 < args.Length; k += 2) h[args[k]] = args[k + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, "move", "add"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, "rotate", "add"); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "color", "to"); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, "color", "fade"); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", "position"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }

	// Ends every tween on the target at once, without callbacks.
	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
	}

	// Brings every tween on the target to its end now: final values, then its oncomplete (loops stop without one).
	public static void Complete(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>())
		{
			if (t.done || t.args == null) continue;
			if (!t.began) t.Begin();
			if (t.done) continue;
			t.loop = LoopType.none;
			t.reverse = false;
			t.Finish();
		}
	}

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		Hashtable a = new Hashtable(args.Count);
		foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		iTween t = target.AddComponent<iTween>();
		t.args = a;
		t.type = type;
		t.method = method;
		// Only time sets the tween's length: iTween's speed argument and its ignoretimescale are
		// not read, so every tween advances by Time.deltaTime.
		if (a.Contains("time")) t.time = Convert.ToSingle(a["time"]);
		if (a.Contains("delay")) t.delay = Convert.ToSingle(a["delay"]);
		if (a.Contains("easetype")) t.ease = a["easetype"] is string es ? (EaseType)Enum.Parse(typeof(EaseType), es) : (EaseType)a["easetype"];
		if (a.Contains("looptype")) t.loop = a["looptype"] is string ls ? (LoopType)Enum.Parse(typeof(LoopType), ls) : (LoopType)a["looptype"];
		if (a.Contains("islocal")) t.isLocal = (bool)a["islocal"];
	}

	void Update()
	{
		if (done) return;
		if (args == null) { Dispose(); return; }
		if (!began)
		{
			waited += Time.deltaTime;
			if (waited < delay - 1e-4f) return;
			Begin();
			if (done) return;
		}
		running += Time.deltaTime;
		if (running < time - 1e-4f) { Apply(Ease(reverse ? 1f - running / time : running / time)); CallBack("onupdate"); return; }
		Finish();
	}

	// The end of a run: loops start over, a plain tween applies its end values and calls oncomplete once.
	void Finish()
	{
		Apply(Ease(reverse ? 0f : 1f));
		if (type == "value" || loop != LoopType.none) CallBack("onupdate");
		if (loop == LoopType.loop) { running = 0f; Restart(); return; }
		if (loop == LoopType.pingPong) { running = 0f; reverse = !reverse; return; }
		Dispose();
		CallBack("oncomplete");
	}

	void Restart()
	{
		if (method == "add" || method == "by") applied = Vector3.zero;
		else Apply(Ease(0f));
	}

	void Begin()
	{
		began = true;
		CallBack("onstart");
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other == this || other.done || !other.began || other.type != type || type == "value" || other.method != method) continue;
			if (Same(other.args, args)) { Dispose(); return; }
			other.Dispose();
		}
		Transform tr = transform;
		switch (type)
		{
			case "move":
				from = isLocal ? tr.localPosition : tr.position;
				if (method == "to")
				{
					// iTween's orienttopath, looktarget and lookahead arguments are not read, so
					// an object moved along a path never turns to face its direction.
					if (args["path"] is Vector3[] p) path = Spline(p);
					else if (args["path"] is Transform[] pt) path = Spline(Array.ConvertAll(pt, x => isLocal ? x.localPosition : x.position));
					else to = Target(from, "position", x => isLocal ? x.localPosition : x.position);
				}
				else to = Amount();
				break;
			case "scale":
				from = tr.localScale;
				to = Target(from, "scale", x => x.localScale);
				break;
			case "rotate":
				from = isLocal ? tr.localEulerAngles : tr.eulerAngles;
				if (method == "to")
				{
					Vector3 end = Target(from, "rotation", x => isLocal ? x.localEulerAngles : x.eulerAngles);
					to = new Vector3(from.x + DeltaAngle(from.x, end.x), from.y + DeltaAngle(from.y, end.y), from.z + DeltaAngle(from.z, end.z));
				}
				else to = Amount();
				break;
			case "shake":
				from = isLocal ? tr.localPosition : tr.position;
				to = Amount();
				break;
			case "value":
				valueFrom = args["from"];
				valueTo = args["to"];
				break;
		}
		applied = Vector3.zero;
	}

	// Renderer colours are not shown by the engine stand-in, so color tweens only take their time.
	void Apply(float p)
	{
		last = p;
		Transform tr = transform;
		switch (type)
		{
			case "move":
				// iTween's space argument is not read: MoveAdd and MoveBy always move along the
				// object's own axes and RotateAdd always rotates in Space.Self, which is iTween's
				// default but cannot be changed to world space here.
				if (method != "to") { Vector3 d = to * p - applied; applied = to * p; tr.position += tr.rotation * d; }
				else if (path != null) Set(tr, Interp(path, p));
				else Set(tr, from + (to - from) * p);
				break;
			case "scale": tr.localScale = from + (to - from) * p; break;
			case "rotate":
				if (method == "add") { Vector3 d = to * p - applied; applied = to * p; tr.Rotate(d); }
				else if (isLocal) tr.localEulerAngles = from + (to - from) * p;
				else tr.eulerAngles = from + (to - from) * p;
				break;
			case "shake":
				if (p >= 1f || reverse) { Set(tr, from); break; }
				float k = 1f - running / time;
				Set(tr, from + new Vector3(UnityEngine.Random.Range(-to.x, to.x) * k, UnityEngine.Random.Range(-to.y, to.y) * k, UnityEngine.Random.Range(-to.z, to.z) * k));
				break;
		}
	}

	void Set(Transform tr, Vector3 v)
	{
		if (isLocal) tr.localPosition = v;
		else tr.position = v;
	}

	// The current value of a ValueTo at eased fraction p (float, Vector2, Vector3 or Color as given).
	object Value(float p)
	{
		if (valueFrom is Vector3 v3) { Vector3 e = (Vector3)valueTo; return v3 + (e - v3) * p; }
		if (valueFrom is Vector2 v2) { Vector2 e = (Vector2)valueTo; return v2 + (e - v2) * p; }
		if (valueFrom is Color c) { Color e = (Color)valueTo; return new Color(c.r + (e.r - c.r) * p, c.g + (e.g - c.g) * p, c.b + (e.b - c.b) * p, c.a + (e.a - c.a) * p); }
		float f = Convert.ToSingle(valueFrom);
		return f + (Convert.ToSingle(valueTo) - f) * p;
	}

	Vector3 Target(Vector3 start, string key, Func<Transform, Vector3> of)
	{
		if (args[key] is Vector3 v) return v;
		if (args[key] is Transform t) return of(t);
		return new Vector3(Num("x", start.x), Num("y", start.y), Num("z", start.z));
	}

	Vector3 Amount() { return args["amount"] is Vector3 v ? v : new Vector3(Num("x", 0f), Num("y", 0f), Num("z", 0f)); }

	float Num(string key, float fallback) { return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback; }

	float Ease(float t)
	{
		const float s = 1.70158f;
		switch (ease)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * (float)Math.Pow(1f - t, 4);
			case EaseType.easeOutQuart: return 1f - (float)Math.Pow(1f - t, 4);
			case EaseType.easeInQuint: return (float)Math.Pow(t, 5);
			case EaseType.easeOutQuint: return 1f - (float)Math.Pow(1f - t, 5);
			case EaseType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f) return t;
				return t < 0.5f ? 0.5f * (float)Math.Pow(2, 10 * (2 * t - 1)) : 0.5f * (2f - (float)Math.Pow(2, -10 * (2 * t - 1)));
			case EaseType.easeOutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
			case EaseType.easeOutBack: { float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
			case EaseType.easeInOutBack:
			{
				float s2 = s * 1.525f, v = 2f * t;
				if (v < 1f) return 0.5f * v * v * ((s2 + 1f) * v - s2);
				v -= 2f;
				return 0.5f * (v * v * ((s2 + 1f) * v + s2) + 2f);
			}
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default: return t;
		}
	}

	// Catmull-Rom path through the current position (when it is not the path's start) and the given points.
	Vector3[] Spline(Vector3[] points)
	{
		bool plotStart = from != points[0];
		Vector3[] v = new Vector3[points.Length + (plotStart ? 3 : 2)];
		int o = plotStart ? 2 : 1;
		if (plotStart) v[1] = from;
		Array.Copy(points, 0, v, o, points.Length);
		v[0] = v[1] + (v[1] - v[2]);
		int end = v.Length - 1;
		v[end] = v[end - 1] + (v[end - 1] - v[end - 2]);
		return v;
	}

	static Vector3 Interp(Vector3[] pts, float t)
	{
		int sections = pts.Length - 3;
		int cur = Math.Max(0, Math.Min((int)Math.Floor(t * sections), sections - 1));
		float u = t * sections - cur;
		Vector3 a = pts[cur], b = pts[cur + 1], c = pts[cur + 2], d = pts[cur + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	static float DeltaAngle(float a, float b)
	{
		float d = (b - a) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}

	static bool Same(Hashtable a, Hashtable b)
	{
		if (a.Count != b.Count) return false;
		foreach (DictionaryEntry e in a)
			if (!b.Contains(e.Key) || !Equals(e.Value, b[e.Key])) return false;
		return true;
	}

	// Sends "name" to "nametarget" (default: the tweened object) with "nameparams"; ValueTo's onupdate sends the current value.
	void CallBack(string name)
	{
		object cb = args[name];
		if (cb == null) return;
		object param = type == "value" && name == "onupdate" ? Value(last) : args[name + "params"];
		if (cb is Action a) { a(); return; }
		if (cb is Action<object> ao) { ao(param); return; }
		string m = cb as string;
		if (string.IsNullOrEmpty(m)) return;
		GameObject target = args[name + "target"] as GameObject ?? gameObject;
		if (target == null) return;
		target.SendMessage(m, param, SendMessageOptions.DontRequireReceiver);
	}

	void Dispose()
	{
		done = true;
		Destroy(this);
	}
}
