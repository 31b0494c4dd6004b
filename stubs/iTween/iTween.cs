// Stand-in for the iTween tweening library, written for this project: MoveTo, ScaleTo, RotateTo and ValueTo over scaled simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class iTween
{
	enum Kind { Move, Scale, Rotate, Value }

	const float DefaultTime = 1f;
	static readonly HashSet<string> unknownEases = new HashSet<string>();

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		if (args.Length % 2 != 0) Debug.LogError("iTween.Hash: odd number of arguments; the last is dropped");
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }

	// Tweens on target from their call until their end, those still waiting out their delay included.
	public static int Count(GameObject target)
	{
		if (target == null) return 0;
		iTweenRunner r = target.GetComponent<iTweenRunner>();
		return r != null ? r.tweens.Count : 0;
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (target == null)
		{
			Debug.LogError("iTween: " + kind + "To on no object");
			return;
		}
		// Only time, delay, easetype, islocal, the target keys, from/to and
		// onupdate/onupdatetarget are ever read. Keys that real iTween also honours, such as
		// speed, looptype, onstart and oncomplete, are ignored here.
		Dictionary<string, object> a = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		if (args != null)
			foreach (DictionaryEntry e in args) a[Convert.ToString(e.Key, System.Globalization.CultureInfo.InvariantCulture)] = e.Value;
		iTweenRunner r = target.GetComponent<iTweenRunner>();
		if (r == null) r = target.AddComponent<iTweenRunner>();
		r.tweens.Add(new Tween(kind, a) { owner = r });
	}

	static float F(object v) { return v is float f ? f : Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture); }

	static float Ease(string type, float t)
	{
		switch ((type ?? "").ToLowerInvariant())
		{
			case "linear": return t;
			case "easeinoutquad":
				return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case "easeinoutcubic":
				return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
			case "easeoutexpo":
			case "":
				return 1f - (float)Math.Pow(2, -10 * t);
			default:
				// Real iTween has many more ease curves, such as sine, bounce and spring. Here any
				// of them falls back to easeOutExpo, with one warning per name for the whole run.
				if (unknownEases.Add(type)) Debug.LogWarning("iTween: easetype " + type + " not in this stand-in; easeOutExpo used");
				return 1f - (float)Math.Pow(2, -10 * t);
		}
	}

	static float Lerp(float a, float b, float e) { return a + (b - a) * e; }
	static Vector3 Lerp(Vector3 a, Vector3 b, float e) { return new Vector3(Lerp(a.x, b.x, e), Lerp(a.y, b.y, e), Lerp(a.z, b.z, e)); }
	// Euler angles go the short way round, as iTween's rotations do.
	static float LerpAngle(float a, float b, float e)
	{
		float d = ((b - a) % 360f + 540f) % 360f - 180f;
		return a + d * e;
	}

	sealed class Tween
	{
		public readonly Kind kind;
		public readonly Dictionary<string, object> args;
		public readonly float time, delay;
		public readonly string ease;
		public readonly bool local;
		public readonly int bornFrame = Time.frameCount;
		public iTweenRunner owner;
		public float elapsed;
		public bool started;
		public Vector3 from, to;
		public bool scalar;

		public Tween(Kind kind, Dictionary<string, object> args)
		{
			this.kind = kind;
			this.args = args;
			time = args.ContainsKey("time") ? Math.Max(0f, F(args["time"])) : DefaultTime;
			delay = args.ContainsKey("delay") ? Math.Max(0f, F(args["delay"])) : 0f;
			ease = args.ContainsKey("easetype") ? Convert.ToString(args["easetype"]) : null;
			local = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
		}

		public Tween CopyFor(iTweenRunner r) { Tween t = (Tween)MemberwiseClone(); t.owner = r; return t; }

		public bool SameAs(Tween o)
		{
			if (o.kind != kind || o.args.Count != args.Count) return false;
			foreach (KeyValuePair<string, object> e in args)
			{
				object v;
				if (!o.args.TryGetValue(e.Key, out v) || !Equals(e.Value, v)) return false;
			}
			return true;
		}

		object Arg(string key) { object v; return args.TryGetValue(key, out v) ? v : null; }

		Vector3 Vec(object v, Vector3 fallback)
		{
			if (v is Vector3 v3) return v3;
			if (v is Vector2 v2) return new Vector3(v2.x, v2.y, fallback.z);
			return fallback;
		}

		// Target from a whole vector key, then any single axis keys; other axes keep their start values.
		Vector3 Target(Vector3 start, string whole)
		{
			Vector3 t = Vec(Arg(whole), start);
			if (args.ContainsKey("x")) t.x = F(args["x"]);
			if (args.ContainsKey("y")) t.y = F(args["y"]);
			if (args.ContainsKey("z")) t.z = F(args["z"]);
			return t;
		}

		public void Begin(Transform tr)
		{
			switch (kind)
			{
				case Kind.Move:
					from = local ? tr.localPosition : tr.position;
					to = Target(from, "position");
					break;
				case Kind.Scale:
					from = tr.localScale;
					to = Target(from, "scale");
					break;
				case Kind.Rotate:
					from = local ? tr.localEulerAngles : tr.eulerAngles;
					to = Target(from, "rotation");
					break;
				case Kind.Value:
					object f = Arg("from"), t = Arg("to");
					// Real iTween's ValueTo also animates Color and Rect, and sends a Vector2 for
					// Vector2 ends. Here a non-vector end goes through a number conversion, and
					// Vector2 ends arrive as a Vector3 with z 0.
					scalar = !(f is Vector3 || f is Vector2) && f != null;
					from = scalar ? new Vector3(F(f), 0f, 0f) : Vec(f, Vector3.zero);
					to = scalar ? new Vector3(F(t), 0f, 0f) : Vec(t, Vector3.zero);
					break;
			}
		}

		public void Apply(GameObject go, float p, bool done)
		{
			float e = done ? 1f : Ease(ease, p);
			Transform tr = go.transform;
			switch (kind)
			{
				case Kind.Move:
					Vector3 pos = done ? to : Lerp(from, to, e);
					if (local) tr.localPosition = pos; else tr.position = pos;
					break;
				case Kind.Scale:
					tr.localScale = done ? to : Lerp(from, to, e);
					break;
				case Kind.Rotate:
					Vector3 r = done ? to : new Vector3(LerpAngle(from.x, to.x, e), LerpAngle(from.y, to.y, e), LerpAngle(from.z, to.z, e));
					if (local) tr.localEulerAngles = r; else tr.eulerAngles = r;
					break;
				case Kind.Value:
					string method = Arg("onupdate") as string;
					if (string.IsNullOrEmpty(method)) break;
					GameObject receiver = Arg("onupdatetarget") as GameObject;
					if (receiver == null) receiver = go;
					Vector3 v = done ? to : Lerp(from, to, e);
					if (scalar) receiver.transform.SendMessage(method, v.x, SendMessageOptions.DontRequireReceiver);
					else receiver.transform.SendMessage(method, v, SendMessageOptions.DontRequireReceiver);
					break;
			}
		}
	}

	// Hidden driver added to a tween's target: it advances the target's tweens each frame and dies with it.
	sealed class iTweenRunner : MonoBehaviour
	{
		[NonSerialized] internal List<Tween> tweens = new List<Tween>();

		// A clone (Instantiate of a tweening object) gets its own copies of the original's tweens.
		void Awake()
		{
			for (int i = 0; i < tweens.Count; i++)
				if (!ReferenceEquals(tweens[i].owner, this)) tweens[i] = tweens[i].CopyFor(this);
		}

		void Update()
		{
			float dt = Time.deltaTime;
			foreach (Tween tw in tweens.ToArray())
			{
				// A tween starts counting on the frame after its call.
				if (!tweens.Contains(tw) || tw.bornFrame == Time.frameCount) continue;
				tw.elapsed += dt;
				if (tw.elapsed < tw.delay) continue;
				if (!tw.started)
				{
					// Starting, a tween replaces the running one of its kind, unless that one is identical: then it is dropped.
					Tween running = tweens.Find(o => o != tw && o.started && o.kind == tw.kind);
					if (running != null && running.SameAs(tw)) { tweens.Remove(tw); continue; }
					tweens.RemoveAll(o => o != tw && o.started && o.kind == tw.kind);
					tw.started = true;
					tw.Begin(transform);
				}
				float run = tw.elapsed - tw.delay;
				bool done = run >= tw.time;
				tw.Apply(gameObject, done ? 1f : run / tw.time, done);
				if (done) tweens.Remove(tw);
				if (this == null) return;
			}
		}
	}
}
