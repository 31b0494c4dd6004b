/*
 * Shows one square map area that is either opened or locked. Opening creates a child button whose
 * click calls OnButtonClick, which sends areaID to MapContinentController.GotoMap. Locking creates
 * a child lock mark. SetAnimatedOpend opens the area right away, then after lateOpenTime seconds
 * adds a lock mark and plays its animation.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AreaButton : MonoBehaviour
{
	public int areaID;
	public bool isOpened;
	
	readonly float areaSize = 18;
	readonly float lateOpenTime = 1;
	

	public GameObject lockMarkPrefab;
	public UIButton buttonPrefab;
	protected UIButton button;
	protected GameObject lock_;
	
	// Use this for initialization
	public virtual void Start ()
	{
	
	}
	
	/// <summary>
	/// Draws an editor-only outline of the area: a square with half-width areaSize (18) around the
	/// position. For example, the corner p1 is center + (18, 18). The Vector2 casts drop z, so the
	/// square is drawn at z = 0.
	/// </summary>
	public virtual void OnDrawGizmos() {
	    Gizmos.color = Color.magenta;
		Vector3 center = transform.position;
		
		Vector3 p1 = new Vector2(areaSize,  areaSize) + (Vector2)center;
		Vector3 p2 = new Vector2(-areaSize,  areaSize) + (Vector2)center;
		Vector3 p3 = new Vector2(-areaSize, -areaSize) + (Vector2)center;
		Vector3 p4 = new Vector2(areaSize, -areaSize) + (Vector2)center;

	    Gizmos.DrawLine(p1, p2);
	    Gizmos.DrawLine(p2, p3);
	    Gizmos.DrawLine(p3, p4);
	    Gizmos.DrawLine(p4, p1);
	}
	
	public virtual void SetOpened(bool opened)
	{
		if(opened) SetOpened();
		else SetLocked();
	}
	
	public virtual void SetOpened()
	{
		isOpened = true;
		
		// The UnityEngine.Object qualifier is needed because `using System` would otherwise make
		// Object ambiguous with System.Object.
		button = (UIButton)UnityEngine.Object.Instantiate(buttonPrefab, transform.position, Quaternion.identity);
		button.transform.parent = transform;
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "OnButtonClick";
		
		button.animation.Play();
	}
	
	public virtual void SetAnimatedOpend()
	{
		SetOpened();
		Invoke("_SetAnimatedOpend", lateOpenTime);
	}
	
	protected virtual void _SetAnimatedOpend()
	{
		Debug.Log("SetAnimatedOpend");
	
		// SetLocked clears isOpened and stores the new lock mark in the lock_ field as well as
		// returning it.
		GameObject lock_ = SetLocked();
		lock_.animation.Play();		
		
		// SetLocked has just cleared the flag, so it is set again here to keep Update refreshing
		// the button.
		isOpened = true;
	}
	
	public virtual GameObject SetLocked()
	{
		isOpened = false;	
		
		lock_ = (GameObject)GameObject.Instantiate(lockMarkPrefab, transform.position, Quaternion.identity);
		lock_.transform.parent = transform;
		
		return lock_;
	}	
	
	public virtual void Update()
	{
		// An area that has only been locked has no button instance, so this guard keeps the next
		// line from reaching a null button.
		if (!isOpened) return;
		button.SetColor(button.Color);
	}
	
	public virtual void OnButtonClick()
	{
		Debug.Log("OnButtonClick goto area:" +areaID);
		MapContinentController.GotoMap(areaID);
	}
}
