/*
 * Empty virtual hooks for Unity messages and draw stages, so map controllers override only the
 * ones they need.
 */
using System;
using System.Security;
using UnityEngine;

public abstract partial class MapBaseController:MonoBehaviour {
	public virtual void onSocketReady( object data ) { }
	// Use this for initialization
	public virtual void Start () { }
	public virtual void OnGUI () { }
	public virtual void drawSelectArea() { }
	public virtual void drawSelectLevel() { }
	public virtual void drawCheck() { }
	public virtual void Main () { }
}
