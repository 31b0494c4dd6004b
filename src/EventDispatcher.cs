using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Listeners are (event, target, method name) triples. dispatchEvent calls each listening target's
/// method by name with the first argument, synchronously, SendMessage-style: the method may be
/// non-public, an IEnumerator result is started as a coroutine on the target, and an exception is
/// logged without stopping the other listeners.
/// </summary>
public static class EventDispatcher
{
	private class Listener
	{
		public string eventName;
		public object target;
		public string methodName;

		public bool Is(string eventName, object target, string methodName)
		{
			return this.eventName == eventName && ReferenceEquals(this.target, target) && this.methodName == methodName;
		}
	}

	private static List<Listener> listeners = new List<Listener>();

	/// <summary>A pair already registered is not added twice.</summary>
	public static void addEventListener(string eventName, object target, string methodName)
	{
		if (listeners.Exists(l => l.Is(eventName, target, methodName))) return;
		listeners.Add(new Listener { eventName = eventName, target = target, methodName = methodName });
	}

	/// <summary>Removing a pair that is not registered does nothing.</summary>
	public static void removeEventListener(string eventName, object target, string methodName)
	{
		listeners.RemoveAll(l => l.Is(eventName, target, methodName));
	}

	/// <summary>
	/// Listeners may add or remove listeners while handling, so the listeners of the event are
	/// taken first and all of them are called. Nobody listening is not an error.
	/// </summary>
	public static void dispatchEvent<T>(string eventName, params T[] args)
	{
		object arg = (args != null && args.Length > 0) ? (object)args[0] : null;
		foreach (Listener l in listeners.FindAll(x => x.eventName == eventName)) Call(l.target, l.methodName, arg);
	}

	private static void Call(object target, string methodName, object arg)
	{
		MethodInfo method = FindMethod(target.GetType(), methodName, arg);
		if (method == null) {
			Debug.LogError("EventDispatcher: " + target.GetType().Name + " has no method " + methodName + " for this event");
			return;
		}
		object result;
		try {
			result = method.Invoke(target, method.GetParameters().Length == 1 ? new object[] { arg } : new object[0]);
		} catch (TargetInvocationException e) {
			Debug.LogError(e.InnerException ?? e);
			return;
		}
		MonoBehaviour behaviour = target as MonoBehaviour;
		if (result is IEnumerator && !ReferenceEquals(behaviour, null)) behaviour.StartCoroutine((IEnumerator)result);
	}

	/// <summary>The most-derived one-parameter method accepting the argument, else a parameterless one.</summary>
	private static MethodInfo FindMethod(Type type, string methodName, object arg)
	{
		MethodInfo noParam = null;
		for (Type t = type; t != null; t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (m.Name != methodName) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
				if (ps.Length == 0 && noParam == null) noParam = m;
			}
		}
		return noParam;
	}
}
