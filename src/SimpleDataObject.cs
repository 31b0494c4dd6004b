using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Beltelio/MVC/Simple Data Object")]
public class SimpleDataObject : MonoBehaviour {
	/// <summary>
	/// Holds an arbitrary object on a GameObject. Unity does not serialize an object-typed field.
	/// </summary>
	public object Data;
}
