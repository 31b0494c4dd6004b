/*
 * Draws four 100-pixel buttons down the left edge on every GUI pass. The first two call Add and
 * the last two call Delete, on objectClone1 and objectClone2 in turn.
 */
using System;
using UnityEngine;

[Serializable]
public class AddPartnerHUD : MonoBehaviour
{
	
	public ObjectClone objectClone1;
	public ObjectClone objectClone2;
	
	public virtual void OnGUI()
	{
		if(GUI.Button(new Rect(0,0,100,100), "Add"))
		{
			objectClone1.Add();
		}
		if(GUI.Button(new Rect(0,100,100,100), "Add"))
		{
			objectClone2.Add();
		}
		if(GUI.Button(new Rect(0,200,100,100), "Delete"))
		{
			objectClone1.Delete();
		}
		if(GUI.Button(new Rect(0,300,100,100), "Delete"))
		{
			objectClone2.Delete();
		}
	}
	public virtual void Main()
	{
	}
}
