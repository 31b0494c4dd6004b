/*
 * Gives model classes a list of MonoBehaviour observers and broadcasts Unity SendMessage calls to
 * each of them in registration order. The list is created on the first AddObserver or
 * RemoveObserver call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class ModelBase {

	private List<MonoBehaviour> observers = null;

	public ModelBase() {
	}
	
	virtual public void AddObserver(MonoBehaviour observer) {
		if (observers == null) observers = new List<MonoBehaviour>();
		for (int i = 0; i < observers.Count; i++) {
			MonoBehaviour o = observers[i] ;
			// Adding an observer that is already present only reassigns its slot, so each observer
			// appears once and is messaged once.
			if (o == observer) {
				observers[i] = observer;
				return;
			}
		}
		observers.Add(observer);	
	}
	
	virtual public void RemoveObserver(MonoBehaviour observer) {
		if (observers == null) observers = new List<MonoBehaviour>();
		for (int i = 0; i < observers.Count; i++) {
			if (observers[i] == observer) {
				observers.RemoveAt(i);
				return;
			}
		}
		// Reached only when the observer was not registered; nothing is removed.
		Debug.LogWarning("No observers list:" + observer);
	}

	virtual protected void SendMessageObserver(string methodName, object value, SendMessageOptions options) {
		for (int i = 0; i < observers.Count; i++) {
			MonoBehaviour behaviour = observers[i];
			behaviour.SendMessage(methodName, value, options);
		}
	}
	
	/// <summary>
	/// The one- and two-argument overloads use SendMessage's default options, which require a
	/// receiver on each observer.
	/// </summary>
	virtual protected void SendMessageObserver(string methodName, object value) {
		for (int i = 0; i < observers.Count; i++) {
			MonoBehaviour behaviour = observers[i];
			behaviour.SendMessage(methodName, value);
		}
	}
	
	virtual protected void SendMessageObserver(string methodName) {
		for (int i = 0; i < observers.Count; i++) {
			MonoBehaviour behaviour = observers[i];
			behaviour.SendMessage(methodName);
		}
	}
}
