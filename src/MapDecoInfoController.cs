/*
 * Shows (On) or hides (Off) the decoration info panel; MapDecoController hides it while the list
 * is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MapDecoInfoController : MonoBehaviour
{
	public UIInteractivePanel panel;

	public virtual void On()
	{
		panel.BringIn();
	}

	public virtual void Off()
	{
		panel.Dismiss();
	}

	public virtual void Main()
	{
	}
}
