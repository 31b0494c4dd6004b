/*
 * Debug buttons that call WipeController.On and Off; both calls do nothing when no controller
 * exists.
 */
using UnityEngine;
using System;

[Serializable]
public class WipeHUD : MonoBehaviour
{
	WipeController	wipeController = null;
	
	public virtual void OnGUI()
	{
		wipeController = WipeController.GetInstance();

		if( GUI.Button(new Rect(10,0,150,50),"Wipe On") )
		{
			WipeController.On();
		}
		
		if( GUI.Button(new Rect(10,50,150,50),"Wipe Off") )
		{
			WipeController.Off();
		}
	}
}
