/*
 * Draws three stacked debug buttons in the top-left corner, each loading a different scene by name
 * when pressed.
 */
using System;
using UnityEngine;

[Serializable]
public class MoveCheckScenes : MonoBehaviour {

	public MoveCheckScenes () {}
	
	public virtual void OnGUI () {
        if(GUI.Button(new Rect(0,0,40,30),"deco"))Application.LoadLevel("DecorationMakeScene");
        if(GUI.Button(new Rect(0,30,40,30),"vehicle"))Application.LoadLevel("VehicleMakeScene");
        if(GUI.Button(new Rect(0,60,40,30),"spot"))Application.LoadLevel("SpotMakeScene");
	}
}
