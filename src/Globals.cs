using UnityEngine;
using System;

[Serializable]
public class Globals : MonoBehaviour {

	/// <summary>
	/// This is a static field, so Unity does not serialize it and it never shows in the Inspector
	/// anyway.
	/// </summary>
	[HideInInspector]
	public static int MaxCheerEachDay = 30;

	// Update is called once per frame
	public virtual void Update () {
	}
}
