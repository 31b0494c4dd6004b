// Stand-in for Unity's UnityEngine (GameObject), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true;
		internal bool asset;
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool live)
		{
			this.name = name;
			_transform = new Transform();
			_transform.gameObject_ = this;
			components.Add(_transform);
			if (live) Engine.AddRoot(this);
		}

		public string tag { get; set; } = "Untagged";
		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public bool activeSelf { get { return activeSelf_; } }
		public bool activeInHierarchy
		{
			get
			{
				for (var t = _transform; t != null; t = t.parentRaw)
					if (!t.gameObject_.activeSelf_) return false;
				return true;
			}
		}
		// Active in the running world (not part of a prefab asset).
		internal bool IsLive
		{
			get
			{
				if (destroyed) return false;
				var t = _transform;
				while (t.parentRaw != null) { if (!t.gameObject_.activeSelf_) return false; t = t.parentRaw; }
				return t.gameObject_.activeSelf_ && !t.gameObject_.asset;
			}
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeSelf_ == value) return;
			Engine.ChangeActivation(this, () => activeSelf_ = value);
		}

		public void SetActiveRecursively(bool state)
		{
			Engine.ChangeActivation(this, () =>
			{
				foreach (var g in Subtree()) g.activeSelf_ = state;
			});
		}

		internal List<GameObject> Subtree()
		{
			var list = new List<GameObject>();
			Collect(_transform, list, false);
			return list;
		}
		static void Collect(Transform t, List<GameObject> list, bool activeOnly)
		{
			if (activeOnly && !t.gameObject_.activeSelf_) return;
			list.Add(t.gameObject_);
			foreach (var c in t.children) Collect(c, list, activeOnly);
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			var roots = Engine.Roots();
			if (name.StartsWith("/"))
			{
				var parts = name.Substring(1).Split(new[] { '/' }, 2);
				foreach (var r in roots)
				{
					if (r.name != parts[0]) continue;
					var t = parts.Length > 1 ? r.transform.Find(parts[1]) : r.transform;
					if (t != null && t.gameObject_.activeInHierarchy) return t.gameObject_;
				}
				return null;
			}
			int slash = name.IndexOf('/');
			string first = slash < 0 ? name : name.Substring(0, slash);
			foreach (var r in roots)
			{
				var list = new List<GameObject>();
				Collect(r.transform, list, true);
				foreach (var g in list)
				{
					if (g.name != first) continue;
					if (slash < 0) return g;
					var t = g.transform.Find(name.Substring(slash + 1));
					if (t != null && t.gameObject_.activeInHierarchy) return t.gameObject_;
				}
			}
			return null;
		}

		public Component AddComponent(string className)
		{
			var type = Engine.ResolveType(className);
			if (type == null)
			{
				Debug.LogError("AddComponent: script '" + className + "' not found");
				return null;
			}
			return AddComponent(type);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: cannot add " + componentType);
				return null;
			}
			if (componentType == typeof(Transform)) return _transform;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && req != componentType && GetComponent(req) == null && !req.IsAbstract)
						AddComponent(req);
			Component c;
			Component.constructingFor = this;
			try { c = (Component)Activator.CreateInstance(componentType, true); }
			catch (TargetInvocationException e) { Component.constructingFor = null; Engine.LogException(e.InnerException ?? e); return null; }
			finally { Component.constructingFor = null; }
			c.gameObject_ = this;
			if (c is MonoBehaviour) SerializedDefaults(c, 0);
			components.Add(c);
			if (IsLive) Engine.AwakeAndEnable(c);
			return c;
		}

		// As Unity's serializer does for a new script: null serialized strings, arrays, lists and
		// [Serializable] classes become empty values.
		static void SerializedDefaults(object target, int depth)
		{
			if (depth > 3) return;
			foreach (var f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				// Only public fields get defaults here, whereas Unity's serializer also fills
				// private fields marked with SerializeField.
				if (f.IsInitOnly || f.IsNotSerialized || !f.IsPublic || f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				object v = null;
				if (t == typeof(string)) v = "";
				else if (t.IsArray && t.GetArrayRank() == 1) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
				else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null && !typeof(System.Collections.IEnumerable).IsAssignableFrom(t))
				{
					v = Activator.CreateInstance(t);
					SerializedDefaults(v, depth + 1);
				}
				if (v != null) f.SetValue(target, v);
			}
		}

		public Component GetComponent(string type)
		{
			foreach (var c in components) if (!c.destroyed && Engine.TypeHasName(c.GetType(), type)) return c;
			return null;
		}
		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T GetComponentInChildren<T>() where T : Component
		{
			foreach (var g in ActiveSubtree())
			{
				var c = g.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			var list = new List<T>();
			foreach (var g in includeInactive ? Subtree() : ActiveSubtree())
				foreach (var c in g.components)
					if (!c.destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}
		List<GameObject> ActiveSubtree()
		{
			var list = new List<GameObject>();
			if (activeInHierarchy) Collect(_transform, list, true);
			return list;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, options, true); }
		internal void SendMessage(string methodName, object value, SendMessageOptions options, bool hasArg)
		{
			bool received = false;
			if (!destroyed && activeInHierarchy)
				foreach (var c in components.ToArray())
					if (c is MonoBehaviour mb && !c.destroyed)
						received |= Engine.Deliver(mb, methodName, value, hasArg);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (GameObject '" + name + "')");
		}
	}
}
