/*
 * Controls the help screen. Start registers the HelpFormatEvent listener, asks the list controller
 * to build its rows and hides the gas/cash display; OnDestroy undoes both. Leaving for the office
 * dispatches HelpFormatEvent, which calls ListFormat on the list before the scene changes.
 */
using UnityEngine;

[System.Serializable]
public class HelpController : MonoBehaviour
{
	public UIPanelManager panels;
    public UIPanelManager naviPanels;

	public HelpListController helpListController;
	public HelpAlertController helpAlertController;

	// Use this for initialization
	public virtual void Start()
	{ 
		EventDispatcher.addEventListener( "HelpFormatEvent", this, "HelpFormatEvent" );

		// SendMessage calls ListSet by name on every component of the list controller's
		// GameObject.
		helpListController.SendMessage("ListSet");
		CommonGUIController.GasCashSwitch(false);
	}

	public virtual void OnDestroy()
	{
		// Removing the listener here keeps a destroyed controller from receiving later events.
		EventDispatcher.removeEventListener( "HelpFormatEvent", this, "HelpFormatEvent" );

		CommonGUIController.GasCashSwitch(true);
	}


	public virtual void HelpFormatEvent( bool flag )
	{
		helpListController.ListFormat();
	}
	
	public virtual void GoToHelp()
	{
	}
	
	
	public virtual void BackButtonTap()
	{
	}
	
	
	public virtual void BackToOfficeButtonTap()
	{
		SoundManager.SE("cancel_back");
		
		EventDispatcher.dispatchEvent( "HelpFormatEvent", true );
		
		SceneController.HelpToOffice();
	}
	
	public virtual void MoreDetailsButtonTap()
	{
		SoundManager.SE("select");

		// Opens the help URL in a web view; the callback only logs the message when the view
		// closes.
		WebView.get (OpenURLManager.HELP, "Help", delegate( string error, string message ) {
			Debug.Log("WebView closed with message: " + message );
		});
	}
}
