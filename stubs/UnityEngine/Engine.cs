// Stand-in for Unity's UnityEngine (the player loop), written for this project.
// Engine is the host-facing part: the host or a test runs frames with it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		public static List<string> LogLines = new List<string>();
		public static List<string> LoadedScenes = new List<string>();
		public static Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
		public static List<string> OpenedUrls = new List<string>();

		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly HashSet<Object> pendingSet = new HashSet<Object>(ReferenceEqualityComparer.Instance);
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly List<string> clicks = new List<string>();
		static readonly List<string> texts = new List<string>();
		static readonly List<KeyValuePair<string, AsyncOperation>> loads = new List<KeyValuePair<string, AsyncOperation>>();
		static bool inFrame, inEndOfFrame;

		sealed class InvokeEntry { public MonoBehaviour owner; public string name; public double due; public float rate; public bool dead; }

		// ---- host API ----

		public static void Frame()
		{
			if (inFrame) { Debug.LogError("Engine.Frame called from inside a frame"); return; }
			inFrame = true;
			int postedNow = posted.Count;
			Time.frameCount++;
			Time.simTime += Time.deltaTime;
			try
			{
				RunLoads();
				RunStarts();
				foreach (var mb in LiveBehaviours())
					if (mb.started && Runnable(mb)) CallByName(mb, "Update");
				RunCoroutines(false);
				RunInvokes();
				ProcessDestroys();
				foreach (var mb in LiveBehaviours())
					if (mb.started && Runnable(mb)) CallByName(mb, "OnGUI");
				inEndOfFrame = true;
				RunCoroutines(true);
				for (int i = 0; i < postedNow && posted.TryDequeue(out var a); i++)
				{
					try { a(); } catch (Exception e) { LogException(e); }
				}
				ProcessDestroys();
			}
			finally { inFrame = false; inEndOfFrame = false; }
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static bool RunUntil(Func<bool> condition, float realSeconds = 15f)
		{
			var sw = Stopwatch.StartNew();
			while (true)
			{
				if (condition()) return true;
				if (sw.Elapsed.TotalSeconds > realSeconds) return false;
				Frame();
				Thread.Sleep(2);
			}
		}

		public static void QueueClick(string label) { lock (clicks) clicks.Add(label); }
		public static void QueueText(string text) { lock (texts) texts.Add(text); }
		public static void Post(Action action) { if (action != null) posted.Enqueue(action); }

		internal static bool TakeClick(string label)
		{
			lock (clicks) { int i = clicks.IndexOf(label); if (i < 0) return false; clicks.RemoveAt(i); return true; }
		}
		internal static string TakeText(string current)
		{
			lock (texts) { if (texts.Count == 0) return current; var t = texts[0]; texts.RemoveAt(0); return t; }
		}

		// ---- scenes loaded on a later frame ----

		internal static AsyncOperation QueueLoad(string name)
		{
			var op = new AsyncOperation { isDone = false };
			lock (loads) loads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		// As Unity: what was destroyed before is gone, the scenes load (their objects wake) in the order asked,
		// then the coroutines waiting on them resume, all before the new objects' Start.
		static void RunLoads()
		{
			KeyValuePair<string, AsyncOperation>[] batch;
			lock (loads) { if (loads.Count == 0) return; batch = loads.ToArray(); loads.Clear(); }
			ProcessDestroys();
			foreach (var l in batch) { Application.Load(l.Key); l.Value.isDone = true; }
			foreach (var co in routines.ToArray())
				if (!co.done && co.op != null && co.op.isDone && co.owner.gameObject_ != null && co.owner.gameObject_.IsLive) Step(co);
		}

		// ---- world ----

		internal static void AddRoot(GameObject go)
		{
			if (go.asset || go.destroyed) return;
			lock (roots) if (!roots.Contains(go)) roots.Add(go);
		}
		internal static void RemoveRoot(GameObject go) { lock (roots) roots.Remove(go); }
		internal static GameObject[] Roots()
		{
			lock (roots) return roots.Where(r => !r.destroyed && !r.asset && r.transform.parentRaw == null).ToArray();
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var r in Roots()) CollectBehaviours(r.transform, list);
			return list;
		}
		static void CollectBehaviours(Transform t, List<MonoBehaviour> list)
		{
			var go = t.gameObject_;
			if (!go.activeSelf_ || go.destroyed) return;
			foreach (var c in go.components) if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
			foreach (var ch in t.children.ToArray()) CollectBehaviours(ch, list);
		}

		static bool Runnable(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject_ != null && mb.gameObject_.IsLive; }

		static void RunStarts()
		{
			for (int pass = 0; pass < 20; pass++)
			{
				var todo = LiveBehaviours().Where(mb => !mb.started && mb.enabled).ToList();
				if (todo.Count == 0) return;
				foreach (var mb in todo)
				{
					if (mb.started || !Runnable(mb)) continue;
					if (!mb.awoken) AwakeAndEnable(mb);
					if (mb.started || !Runnable(mb)) continue;
					mb.started = true;
					if (CallByName(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
				}
			}
		}

		internal static void AwakeAndEnable(Component c)
		{
			if (c.destroyed) return;
			if (!(c is MonoBehaviour mb)) { c.awoken = true; return; }
			if (!mb.awoken)
			{
				mb.awoken = true;
				CallByName(mb, "Awake");
			}
			if (mb.enabled && !mb.enabledCalled && !mb.destroyed && mb.gameObject_.IsLive)
			{
				mb.enabledCalled = true;
				CallByName(mb, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.enabledCalled) return;
			mb.enabledCalled = false;
			CallByName(mb, "OnDisable");
		}

		internal static void ChangeActivation(GameObject go, Action mutate)
		{
			var sub = go.Subtree();
			var before = sub.Select(g => g.IsLive).ToArray();
			mutate();
			for (int i = 0; i < sub.Count; i++)
			{
				var g = sub[i];
				bool after = g.IsLive;
				if (before[i] && !after)
				{
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed) { Disable(mb); StopCoroutines(mb); }
				}
				else if (!before[i] && after)
				{
					foreach (var c in g.components.ToArray())
						if (g.IsLive) AwakeAndEnable(c);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || mb.destroyed || mb.gameObject_ == null || !mb.gameObject_.IsLive) return;
			if (mb.enabled) AwakeAndEnable(mb);
			else Disable(mb);
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj)
		{
			lock (pendingDestroy) if (pendingSet.Add(obj)) pendingDestroy.Add(obj);
		}

		static void ProcessDestroys()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				Object[] batch;
				lock (pendingDestroy)
				{
					if (pendingDestroy.Count == 0) return;
					batch = pendingDestroy.ToArray();
					pendingDestroy.Clear();
					pendingSet.Clear();
				}
				foreach (var o in batch) DestroyNow(o);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				var sub = go.Subtree();
				foreach (var g in sub)
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed) Disable(mb);
				foreach (var g in sub)
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) CallByName(mb, "OnDestroy");
				var t = go.transform;
				if (t.parentRaw != null) { t.parentRaw.children.Remove(t); t.parentRaw = null; }
				RemoveRoot(go);
				foreach (var g in sub)
				{
					foreach (var c in g.components)
					{
						c.destroyed = true;
						if (c is MonoBehaviour mb) { StopCoroutines(mb); CancelInvoke(mb, null); }
					}
					g.destroyed = true;
				}
			}
			else if (obj is Component comp)
			{
				if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
				if (comp is MonoBehaviour mb)
				{
					Disable(mb);
					if (mb.awoken) CallByName(mb, "OnDestroy");
					StopCoroutines(mb);
					CancelInvoke(mb, null);
				}
				comp.gameObject_?.components.Remove(comp);
				comp.destroyed = true;
			}
			else obj.destroyed = true;
		}

		// ---- calls by name ----

		static readonly Dictionary<(Type, string), MethodInfo> method0 = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<(Type, string), MethodInfo[]> method1 = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static IEnumerable<Type> ScriptTypes(Type type)
		{
			for (var t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType) yield return t;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			lock (method0)
			{
				if (method0.TryGetValue((type, name), out var m)) return m;
				foreach (var t in ScriptTypes(type))
				{
					m = t.GetMethods(Declared).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0 && !x.IsGenericMethodDefinition);
					if (m != null) break;
				}
				method0[(type, name)] = m;
				return m;
			}
		}

		static MethodInfo FindMethod1(Type type, string name, object value)
		{
			MethodInfo[] all;
			lock (method1)
			{
				if (!method1.TryGetValue((type, name), out all))
				{
					all = ScriptTypes(type).SelectMany(t => t.GetMethods(Declared)
						.Where(x => x.Name == name && x.GetParameters().Length == 1 && !x.IsGenericMethodDefinition)).ToArray();
					method1[(type, name)] = all;
				}
			}
			MethodInfo loose = null;
			foreach (var m in all)
			{
				var p = m.GetParameters()[0].ParameterType;
				if (value == null) { if (!p.IsValueType || Nullable.GetUnderlyingType(p) != null) return m; continue; }
				if (p == value.GetType()) return m;
				if (loose == null && p.IsInstanceOfType(value)) loose = m;
			}
			return loose;
		}

		internal static object Call(Component target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			catch (Exception e) { LogException(e); }
			return null;
		}

		static object CallByName(MonoBehaviour mb, string name)
		{
			var m = FindMethod(mb.GetType(), name);
			return m == null ? null : Call(mb, m, null);
		}

		internal static bool Deliver(MonoBehaviour mb, string name, object value, bool hasArg)
		{
			MethodInfo m = hasArg ? FindMethod1(mb.GetType(), name, value) : null;
			object r;
			if (m != null) r = Call(mb, m, new[] { value });
			else
			{
				m = FindMethod(mb.GetType(), name);
				if (m == null) return false;
				r = Call(mb, m, null);
			}
			if (r is IEnumerator e && !mb.destroyed) StartCoroutine(mb, e);
			return true;
		}

		internal static void LogException(Exception e)
		{
			Debug.Write(LogType.Error, e.GetType().FullName + ": " + e.Message, e.StackTrace ?? "", true);
		}

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		internal static Type ResolveType(string name)
		{
			lock (typeCache)
			{
				if (typeCache.TryGetValue(name, out var t)) return t;
				Type found = null;
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = asm.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
					foreach (var x in types)
						if (x.Name == name && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition)
							if (found == null || (found.Namespace != null && x.Namespace == null)) found = x;
				}
				if (found != null) typeCache[name] = found;
				return found;
			}
		}

		internal static bool TypeHasName(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType) if (t.Name == name) return true;
			return false;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner == null || owner.gameObject_ == null || !owner.gameObject_.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + (owner?.gameObject_ == null ? "?" : owner.name) + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine };
			routines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { LogException(e); co.done = true; return; }
			if (!more) { co.done = true; return; }
			object y = co.routine.Current;
			co.readyFrame = Time.frameCount + 1;
			co.readyTime = 0;
			co.until = null;
			co.op = null;
			co.eof = false;
			switch (y)
			{
				case WaitForSeconds ws: co.readyTime = Time.simTime + ws.seconds; break;
				case WaitForEndOfFrame _: co.eof = true; co.readyFrame = inFrame && !inEndOfFrame ? Time.frameCount : Time.frameCount + 1; break;
				case AsyncOperation op: co.op = op; co.until = () => op.isDone; break;
				case WWW w: co.until = () => w.isDone; break;
				case Coroutine c: co.until = () => c.done; break;
				case IEnumerator nested:
					var n = StartCoroutine(co.owner, nested);
					co.until = () => n == null || n.done;
					break;
			}
		}

		static void RunCoroutines(bool eofPhase)
		{
			foreach (var co in routines.ToArray())
			{
				if (co.done || co.eof != eofPhase) continue;
				var o = co.owner;
				if (o.destroyed || o.gameObject_ == null || !o.gameObject_.IsLive) { co.done = true; continue; }
				if (Time.frameCount < co.readyFrame || Time.simTime + 1e-6 < co.readyTime) continue;
				if (co.until != null && !co.until()) continue;
				Step(co);
			}
			routines.RemoveAll(c => c.done);
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (var co in routines) if (ReferenceEquals(co.owner, mb)) co.done = true;
		}

		// ---- invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
		{
			invokes.Add(new InvokeEntry { owner = mb, name = name, due = Time.simTime + Math.Max(0f, time), rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string name)
		{
			foreach (var e in invokes) if (ReferenceEquals(e.owner, mb) && (name == null || e.name == name)) e.dead = true;
		}

		internal static bool IsInvoking(MonoBehaviour mb) { return invokes.Any(e => !e.dead && ReferenceEquals(e.owner, mb)); }

		static void RunInvokes()
		{
			foreach (var e in invokes.ToArray())
			{
				if (e.dead) continue;
				if (e.owner.destroyed) { e.dead = true; continue; }
				if (Time.simTime + 1e-6 < e.due) continue;
				if (e.rate > 0) { e.due += e.rate; if (e.due <= Time.simTime) e.due = Time.simTime + e.rate; }
				else e.dead = true;
				var m = FindMethod(e.owner.GetType(), e.name);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called."); e.dead = true; continue; }
				var r = Call(e.owner, m, null);
				if (r is IEnumerator en && !e.owner.destroyed) StartCoroutine(e.owner, en);
			}
			invokes.RemoveAll(x => x.dead);
		}
	}
}
