/*
 * Runs the ruined-company sequence on the map. Start puts a ruin overlay in front of the camera
 * and locks input. A map click unlocks input and shows an alert. Its OK button asks the server to
 * recover, which clears the ruined flag, updates gas and plays a recovery animation. When the
 * animation ends, EndRuin sets the map to normal mode, fires MapReadyEvent and removes this
 * component.
 */
using System;
using System.Collections;
using UnityEngine;
using Hash = Boo.Lang.Hash;

[Serializable]
public class MapRuinController : MapBaseController
{
	protected MapController mapController;
	protected GameObject ruinObj;
	protected GameObject ruinAnim;
	
	public override void Start()
	{
		mapController = GetComponent(typeof(MapController)) as MapController;
		// Parenting to the main camera at z 5 keeps the overlay in view however the map is
		// scrolled.
		ruinObj = UnityEngine.Object.Instantiate( Resources.Load("Map/Ruin"), Vector3.zero, Quaternion.identity ) as GameObject;
		ruinObj.transform.parent = Camera.main.transform;
		ruinObj.transform.localPosition = new Vector3(0,0,5);
		ruinObj.transform.localScale = new Vector3(2, 2, 2);
		
		UIManager.instance.LockInput();
	}
	
	public override void OnDestroy()
	{
		mapController = null;
		if(ruinObj) Destroy(ruinObj);
		ruinObj = null;
		ruinAnim = null;
	}
	
	public override void OnMapClick()
	{
		Debug.Log("OnMapClick");
		UIManager.instance.UnlockInput();
		Hash alert = new Hash(){{"message", WordManager.W96[GameModels.user.Language()]}};
		AlertController.GetInstance().OpenAlert("ServerError", this, alert);
	}
	
	public virtual void AlertNo( Hashtable alert )
	{
	}
	
	public virtual void AlertYes( Hashtable alert )
	{
	}
	
	public virtual void AlertOk( Hashtable alert )
	{
		AlertController.GetInstance().CloseAlert();
		Debug.Log("Closed all aleat");
		GameModels.company.CallRecover( new HashtableCallable(delegate( Hashtable data )
		{
			Debug.Log("Ruin fixed");
			GameModels.user.IsRuined(false);
			// gas falls back to -1 when it is missing, so only a positive value updates the user.
			int gas = JSonUtil.GetIntValue(data, "gas", -1);
			if(gas > 0 ) GameModels.user.Gas(gas);
			
			startRuinAnimation();
		} ));
	}
	
	private void startRuinAnimation()
	{
		Destroy(ruinObj);
		
		ruinAnim = UnityEngine.Object.Instantiate( Resources.Load("Map/RuinAnimation"), Vector3.zero, Quaternion.identity ) as GameObject;
		OpeningController controller = ruinAnim.GetComponent("OpeningController") as OpeningController;
		// The animation's controller calls EndRuin through this delegate when it finishes.
		controller.SetDelegate(this, new CallableAction(()=>{EndRuin();}));
	}
	
	public virtual void EndRuin()
	{
		Destroy(ruinObj);
		ruinObj = null;
		mapController.SetMode(MapController.Mode.NORMAL);
		// The dummy listener exists only for this one dispatch and is removed right after it.
		EventDispatcher.addEventListener("MapReadyEvent", this, "OnDummyEvent");
		EventDispatcher.dispatchEvent("MapReadyEvent", true);
		EventDispatcher.removeEventListener("MapReadyEvent", this, "OnDummyEvent");
		// Destroys only this component; the GameObject and the MapController stay.
		Destroy(this);
	}
	public virtual void OnDummyEvent(System.Object val)
	{
		Debug.Log("OnDummyEvent:" + val);
	}
	
	public override void Main()
	{
	}
}
