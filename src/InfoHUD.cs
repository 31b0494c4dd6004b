/*
 * An empty behaviour with no fields and no work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class InfoHUD : MonoBehaviour
{
	public virtual void Main()
	{
	}
}
