/*
 * Registers this GameObject's camera with UiCameraManager under replaceIndex, which defaults to 2,
 * when it starts, and clears that slot again when it is destroyed.
 */
using UnityEngine;
using System;

[Serializable]
[RequireComponent (typeof(Camera))]
public class UICameraReplacer : MonoBehaviour
{
	public int replaceIndex;
	
	public UICameraReplacer()
	{
		replaceIndex = 2;
	}

	public virtual void Start()
	{
		Camera c = gameObject.GetComponent<Camera>();
		UiCameraManager.GetInstance().SetReplace(replaceIndex, c);
	}
	
	public virtual void OnDestroy()
	{
		UiCameraManager.GetInstance().FormatReplace(replaceIndex);
	}
	
	
	public virtual void Main() {}
}
