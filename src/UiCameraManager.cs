using UnityEngine; 
 
/// <summary>
/// Singleton that forwards camera swaps to the UIManager on the same object.
/// </summary>
public class UiCameraManager : MonoBehaviour { 
	 
	static UiCameraManager instance; 
	 
	public Camera formatUiCamera; 
	 
	UIManager uiManager; 
 
	public void Awake() { 
	 
		// A second instance only logs an error and keeps no UIManager, so its SetReplace and
		// FormatReplace calls would fail.
		if( instance ) { 
			Debug.LogError( instance + " is Singleton. use GetInstance" );           
		} else { 
			instance = this; 
			 
			// The UIManager is fetched only by the first instance, in Awake, so GetInstance
			// callers must run after this Awake.
			uiManager = GetComponent< UIManager >(); 
		} 
	} 
	 
	public static UiCameraManager GetInstance() { 
		return instance; 
	} 
	 
	public void SetReplace( int index, Camera uiCamera ) { 
		uiManager.ReplaceCamera( index, uiCamera ); 
	} 
	 
	/// <summary>
	/// Puts formatUiCamera back into the slot; the index must match one passed to SetReplace
	/// earlier.
	/// </summary>
	public void FormatReplace( int index ) {  
		uiManager.ReplaceCamera( index, formatUiCamera ); 
	} 
	 
	public void Main() {} 
} 
