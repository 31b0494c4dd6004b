// Stand-in for Unity's UnityEngine (Component, Behaviour), written for this project.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic] internal static GameObject constructingFor;
		internal GameObject gameObject_;
		// lifecycle state (used for MonoBehaviours)
		internal bool awoken, enabledCalled, started;

		public Component() { gameObject_ = constructingFor; }

		internal virtual void ResetForClone(GameObject go)
		{
			gameObject_ = go;
			destroyed = false;
			awoken = enabledCalled = started = false;
		}
		// Stand-in components copy their own mutable state here after a clone.
		internal virtual void OnCloned() { }

		public GameObject gameObject { get { return gameObject_; } }
		public Transform transform { get { return gameObject_?.transform; } }
		public override string name
		{
			get { return gameObject_ != null ? gameObject_.name : base.name; }
			set { if (gameObject_ != null) gameObject_.name = value; else base.name = value; }
		}
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		public Component GetComponent(string type) { return gameObject_?.GetComponent(type); }
		public Component GetComponent(Type type) { return gameObject_?.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject_ == null ? null : gameObject_.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject_ == null ? null : gameObject_.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject_ == null ? new T[0] : gameObject_.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObject_ == null ? new T[0] : gameObject_.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { gameObject_?.SendMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { gameObject_?.SendMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject_?.SendMessage(methodName, value, options, true); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				Engine.EnabledChanged(this);
			}
		}
	}
}
