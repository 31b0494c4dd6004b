/*
 * Draws five immediate-mode GUI buttons, each 100 by 50 pixels at x 0, stacked 50 pixels apart
 * from y 500 to y 700, rebuilt on every OnGUI call.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;

[Serializable]
public class MapResultsHUD : MonoBehaviour
{
	public MapResultsController mapResultsController;

	public virtual void OnGUI()
	{
		if (GUI.Button(new Rect(0f, 500f, 100f, 50f), "Title"))
		{
		}
		if (GUI.Button(new Rect(0f, 550f, 100f, 50f), string.Empty))
		{
		}
		if (GUI.Button(new Rect(0f, 600f, 100f, 50f), string.Empty))
		{
		}
		if (GUI.Button(new Rect(0f, 650f, 100f, 50f), string.Empty))
		{
		}
		if (GUI.Button(new Rect(0f, 700f, 100f, 50f), string.Empty))
		{
		}
	}

	public virtual void Main()
	{
	}
}
