/*
 * Singleton that forwards static calls to the first instance's gas/cash button and partner dialog
 * controllers; a static call made before any Start sets instance finds it null.
 */
using UnityEngine; 
 
public class CommonGUIController : MonoBehaviour { 
 
	public GasCashController gasCashController; 
	public AddPartnerController addPartnerController; 
	 
	bool onFlag; 
	 
	static CommonGUIController instance; 
	 
	// Use this for initialization 
	public void Start () { 
		if( instance ) { 
			Debug.LogError( instance + " is Singleton. use GetInstance" ); 
		} else { 
			instance = this; 
		}		 
	} 
	 
	public void OnDestroy() { 
	} 
	 
	public static void GasCashSwitch( bool flag ) { 
		instance.GasCashSwitchStart( flag ); 
	} 
	 
	public void GasCashSwitchStart( bool flag ) {		 
		// Only a change of state reaches the controller, but onFlag still records each request,
		// even when the controller is unassigned.
		if( gasCashController != null && flag != onFlag ) { 
			if( flag == true ) { 
				gasCashController.ButtonOn(); 
			} else { 
				gasCashController.ButtonOff(); 
			} 
		} 
		 
		onFlag = flag; 
	} 
 
	public static void  AddPartner( bool flag ) { 
		if( flag == true ) { 
			instance.addPartnerController.Open(); 
		} 
	} 
	 
	public void Main() {} 
} 
