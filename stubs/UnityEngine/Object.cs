// Stand-in for Unity's UnityEngine (Object, ScriptableObject), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public Object() { }

		public virtual string name { get { return _name; } set { _name = value ?? ""; } }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other == null) return destroyed;
			if (other is Object o) return this == o;
			return false;
		}
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal Object CloneRaw() { return (Object)MemberwiseClone(); }

		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			Engine.QueueDestroy(obj);
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = (original as GameObject) ?? (original as Component)?.gameObject;
			// A non-GameObject object is copied with MemberwiseClone, so its arrays and lists stay
			// shared with the original and its name gets no "(Clone)" suffix, unlike Unity, which
			// copies serialized data and renames the copy.
			if (go == null) { var c = original.CloneRaw(); c.destroyed = false; return c; }
			Transform t = go.transform;
			return Cloner.Clone(original, t.position, t.rotation, t.localScale);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = (original as GameObject) ?? (original as Component)?.gameObject;
			if (go == null) { var c = original.CloneRaw(); c.destroyed = false; return c; }
			return Cloner.Clone(original, position, rotation, go.transform.localScale);
		}
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject() { }
	}

	// Deep clone of a GameObject hierarchy for Instantiate.
	static class Cloner
	{
		public static Object Clone(Object original, Vector3 pos, Quaternion rot, Vector3 scale)
		{
			GameObject srcRoot = (original as GameObject) ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<GameObject, GameObject>>();
			GameObject root = CloneGo(srcRoot, null, map, pairs);
			root.name = srcRoot.name + "(Clone)";
			foreach (var kv in map)
				if (kv.Value is Component c && !(c is Transform)) Remap(c, map);
			Engine.AddRoot(root);
			root.transform.position = pos;
			root.transform.rotation = rot;
			root.transform.localScale = scale;
			foreach (var p in pairs)
				if (p.Value.IsLive)
					foreach (var c in p.Value.components.ToArray())
						Engine.AwakeAndEnable(c);
			return map[original];
		}

		static GameObject CloneGo(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<GameObject, GameObject>> pairs)
		{
			var go = new GameObject(src.name, false);
			go.activeSelf_ = src.activeSelf_;
			map[src] = go;
			pairs.Add(new KeyValuePair<GameObject, GameObject>(src, go));
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t.localPositionRaw = st.localPositionRaw; t.localRotationRaw = st.localRotationRaw; t.localScaleRaw = st.localScaleRaw;
			if (parent != null) { t.parentRaw = parent; parent.children.Add(t); }
			foreach (var sc in src.components)
			{
				if (sc is Transform || sc.destroyed) continue;
				var c = (Component)sc.CloneRaw();
				c.ResetForClone(go);
				c.OnCloned();
				go.components.Add(c);
				map[sc] = c;
			}
			foreach (var ch in st.children.ToArray()) if (!ch.destroyed) CloneGo(ch.gameObject, t, map, pairs);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] Fields(Type type)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue(type, out var fs)) return fs;
				var list = new List<FieldInfo>();
				for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
				{
					if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						list.Add(f);
				}
				fs = list.ToArray();
				fieldCache[type] = fs;
				return fs;
			}
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			// Only fields that directly hold an Object, a one-dimensional array or a List<> are
			// remapped, so references inside nested serializable classes still point at the source
			// hierarchy, unlike Unity's Instantiate, which remaps those too.
			foreach (var f in Fields(c.GetType()))
			{
				object v = f.GetValue(c);
				if (v == null) continue;
				object nv = v;
				if (v is Object o) { if (map.TryGetValue(o, out var m)) nv = m; }
				else if (v is Array arr && arr.Rank == 1)
				{
					var copy = (Array)arr.Clone();
					for (int i = 0; i < copy.Length; i++)
						if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var m)) copy.SetValue(m, i);
					nv = copy;
				}
				else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
				{
					var copy = (IList)Activator.CreateInstance(v.GetType(), list);
					for (int i = 0; i < copy.Count; i++)
						if (copy[i] is Object e && map.TryGetValue(e, out var m)) copy[i] = m;
					nv = copy;
				}
				if (!ReferenceEquals(nv, v))
					try { f.SetValue(c, nv); } catch (FieldAccessException) { }
			}
		}
	}
}
