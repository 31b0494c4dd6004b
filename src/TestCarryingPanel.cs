/*
 * Shows a test panel for shipments in transit, driven by the "MapCarryingEvent" event. The event's
 * list of shipments picks a drawing state: the list state shows only a back button, and the
 * carrying state shows actions for the selected shipment. OnGUI hands drawing to the current state
 * object, which reaches back into the panel for its data and delegates. Some actions go to the
 * shipping model and return through BackSceneDelegate after the reply. The test buttons call the
 * MapVehicleController that OnEnable finds next to this panel.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class TestCarryingPanel:TestGUIDrawer {
	
	public interface IState
	{
		void Draw();
	}
	
	/// <summary>
	/// Awake sets this to a BaseState, which draws nothing until an event chooses a real state.
	/// </summary>
	protected IState state;
	
	public ArrayList shippings;
	/// <summary>
	/// Index into shippings read by CarryingState; the event handler sets it to 0.
	/// </summary>
	public int selectShippingIndex;
	
	private MapVehicleController _mapVehicleController;
	
	[System.Serializable]
	public class BaseState:IState
	{
		/// <summary>
		/// Lets the state read the panel's shipment data and call its delegates.
		/// </summary>
		protected TestCarryingPanel c;
		
		protected Rect backButtonRect;
		// Use this for initialization
		public BaseState (TestCarryingPanel controller)
		{
			backButtonRect = new Rect(0, 0, 100, 80);
			c = controller;
		}
		
		public virtual void Draw ()
		{
		}
		
		// impl
		protected virtual void DrawBackButton()
		{
			if( GUI.Button(backButtonRect, "back") )
			{
				SoundManager.SE("select");
				c.BackSceneDelegate();
				
			}	
		}
	}
	
	[System.Serializable]
	public class ListState:BaseState
	{
		// Use this for initialization
		public ListState (TestCarryingPanel controller) : base (controller) {
		}
		
		public override void Draw ()
		{
			DrawBackButton();
		}
	}
	
	[System.Serializable]
	public class CarryingState:BaseState
	{
		// Use this for initialization
		public CarryingState (TestCarryingPanel controller) : base (controller) {
		}
		
		public override void Draw () {
			DrawBackButton();
			// Entries must be ShippingModel.Shipping; the cast throws InvalidCastException
			// otherwise.
			ShippingModel.Shipping shipping = (ShippingModel.Shipping)c.shippings[c.selectShippingIndex];
			
			GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
			GUILayout.Box("MACHINE DATA");
			GUILayout.Box("vehicle name : " + "track1");
			GUILayout.Box("CITY");
			GUILayout.Label("--------------------------------------------------");
			GUILayout.Box("CARGOES");
			GUILayout.Label("--------------------------------------------------");
			
			if( GUILayout.Button("RETIRE", GUILayout.MinHeight(80)) )
			{
				SoundManager.SE("voice_down");
				// The panel returns home only after the server answers the abort.
				GameModels.shipping.CallAbort(shipping.id,new HashtableCallable(delegate(Hashtable data){ c.BackSceneDelegate(); }));
				
			}
			if( GUILayout.Button("SPEED UP", GUILayout.MinHeight(80)) )
			{
				SoundManager.SE("popup_get_skill");
				GameModels.shipping.CallBoost(shipping.id,new HashtableCallable(delegate(Hashtable data){ c.BackSceneDelegate(); }));
			}
			
			
			if( GUILayout.Button("test CHEER", GUILayout.MinHeight(80)) )
			{
				SoundManager.SE("popup_get_skill");
				// Example: an elapsed value of 250 gives 350, which is truncated to int and passed
				// on locally without a server call.
				double newElt = shipping.GetElapsed() + 100;
				
				c._mapVehicleController.CheerVehicle(shipping.id ,(int)newElt);
			}
			if( GUILayout.Button("test BOOST", GUILayout.MinHeight(80)) )
			{
				SoundManager.SE("popup_get_skill");
				c._mapVehicleController.BoostVehicle(shipping.id);
			}
			
			if( GUILayout.Button("CHEER", GUILayout.MinHeight(80)) )
			{
				SoundManager.SE("popup_get_skill");
				double newElt = shipping.GetElapsed() + 300;
				
				// Unlike the test button, this asks the server and goes back home only after the
				// reply arrives.
				GameModels.shipping.CallCheer(shipping.id,new HashtableCallable(delegate(Hashtable data){ c.BackSceneDelegate(); }));
			}
			
			GUILayout.EndArea();
		}
		
	}
	
	// Use this for initialization
	public virtual void Awake () {
		// Registered in Awake and removed in OnDestroy, so the listener lasts as long as the
		// component, not just while it is enabled.
		EventDispatcher.addEventListener( "MapCarryingEvent", this, "onMapCarryingEvent");
		state = new BaseState(this);
		
	}
	
	public virtual void OnDestroy ()
	{
		EventDispatcher.removeEventListener( "MapCarryingEvent", this, "onMapCarryingEvent");
	}
	
	public virtual void OnEnable()
	{
		// Needs a parent with a child named "MapController"; Transform.Find returns null otherwise
		// and the next call throws.
		Transform controllerT = transform.parent.Find("MapController");
		_mapVehicleController = controllerT.GetComponent<MapVehicleController>();
	}
	
	public virtual void OnDisable()
	{
	}
	
	public virtual void onMapCarryingEvent( System.Object @params)
	{
		// The payload must be an ArrayList.
		shippings = (ArrayList)@params;
		
		// One shipment goes to the carrying view at index 0; none, or more than one, shows the list.
		if( shippings.Count != 1 )
		{
			state = new ListState(this);
		}
		else
		{
			selectShippingIndex = 0;
			state = new CarryingState(this);
		}
		// NONE makes MapSceneTest's OnGUI draw nothing, leaving the screen to this panel.
		ChangeSceneDelegate( MapSceneTest.TestGUISceneMode.NONE );
	}
	
	public virtual void OnGUI () {
		state.Draw();
	}
	public override void Main (){}
}
