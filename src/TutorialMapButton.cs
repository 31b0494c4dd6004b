/*
 * Sets the UIButton on the same object to call OnButtonClick, which goes to the map for areaID
 * through MapContinentController.GotoMap. RequireComponent makes sure the UIButton exists.
 */
using UnityEngine;
using System;

[System.Serializable]
[RequireComponent (typeof(UIButton))]
public class TutorialMapButton : MonoBehaviour
{
	public int areaID;
	
	protected UIButton button;
	
	
	// Use this for initialization
	public virtual void Start ()
	{
		button = GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "OnButtonClick";
	}
	
	public virtual void OnDestroy()
	{
	}	
	
	public virtual void OnButtonClick()
	{
		Debug.Log("OnButtonClick goto area:" +areaID);
		MapContinentController.GotoMap(areaID);
	}
}
