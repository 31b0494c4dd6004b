/*
 * Provides the same observer list and broadcast as the model base, but as a component. The list is
 * created in Awake, so observers can be added, removed or messaged only after Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class MonoObserver : MonoBehaviour {

	private List<MonoBehaviour> observers = null;
	public MonoObserver() {}

	public virtual void Awake () {
		this.observers = new List<MonoBehaviour>();
	}

	/// <summary>
	/// A repeated add leaves a single entry.
	/// </summary>
	public virtual void AddObserver(MonoBehaviour observer) {
		for (int i = 0; i < observers.Count; i++) {
			MonoBehaviour o = observers[i] ;
			if (o == observer) {
				observers[i] = observer;
				return;
			}
		}
		observers.Add(observer);	
	}
	
	public virtual void RemoveObserver(MonoBehaviour observer) {
		for (int i = 0; i < observers.Count; i++) {
			if (observers[i] == observer) {
				observers.RemoveAt(i);
				return;
			}
		}
		Debug.LogWarning("No observers list:" + observer);
	}

	protected virtual void SendMessageObserver(string methodName, object value, SendMessageOptions options) {
		for (int i = 0; i < observers.Count; i++) {
			MonoBehaviour behaviour = observers[i];
			behaviour.SendMessage(methodName, value, options);
		}
	}
	
	protected virtual void SendMessageObserver(string methodName, object value) {
		for (int i = 0; i < observers.Count; i++) {
			MonoBehaviour behaviour = observers[i];
			// Unlike the model base, the shorter overloads pass DontRequireReceiver, so observers
			// without the named method are skipped silently; the no-argument form sends a null
			// value.
			behaviour.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	protected virtual void SendMessageObserver(string methodName) {
		for (int i = 0; i < observers.Count; i++) {
			MonoBehaviour behaviour = observers[i];
			behaviour.SendMessage(methodName,  null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
