/*
 * On Start, registers each listed camera at its index with the UiCameraManager singleton, and on
 * destroy restores that manager's default camera at the same indices; the manager's Awake must run
 * before this Start.
 */
using UnityEngine; 
 
public class UiCameraController : MonoBehaviour { 
	 
	public UiCameras[] uiCameras; 
 
	UiCameraManager uiCameraManager; 
 
	// Use this for initialization 
	public void Start() { 
		uiCameraManager = UiCameraManager.GetInstance(); 
	     
		for( var i = 0; i < uiCameras.Length; i++ ) { 
			uiCameraManager.SetReplace( uiCameras[i].index, uiCameras[i].camera ); 
		} 
	} 
	 
	public void OnDestroy() { 
		for( var i = 0; i < uiCameras.Length; i++ ) { 
			uiCameraManager.FormatReplace( uiCameras[i].index ); 
		}          
	} 
	 
	public void Main() {} 
} 
 
[System.Serializable] 
public class UiCameras {         
	public int index; 
	public Camera camera; 
}
