using System;
using System.Security;
using UnityEngine;

[System.Serializable]
public abstract class MapBaseController:MonoBehaviour {
	public abstract void onSocketReady( object data );
	// Use this for initialization
	public abstract void Start ();
	public abstract void OnGUI ();
	public abstract void drawSelectArea();
	public abstract void drawSelectLevel();
	public abstract void drawCheck();
	public abstract void Main ();
}
