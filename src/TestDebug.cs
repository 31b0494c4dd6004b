/*
 * Shows a debug menu whose buttons each call a GameModels debug method with an empty callback,
 * plus a BACK button. Start creates a MenuState and links it to this panel through Setup. OnGUI
 * then forwards every frame to that state's Draw.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TestDebug:TestGUIDrawer {
	
	[System.Serializable]
	public class MenuState:IState
	{
		protected Rect backButtonRect;
		protected Rect okButtonRect;
		protected TestDebug c;
		// Use this for initialization
		public MenuState()
		{
			backButtonRect = new Rect(0, 0, 100, 80);
			okButtonRect   = new Rect(Screen.width - 100, 0, 100, 80);
		}
		
		// Use this for initialization
		public virtual void Setup (TestDebug controller) {
			c = controller;
		}
		
		public virtual void Draw () {
			
			// c is set only by Setup, so Draw relies on Setup having run first.
			if( GUI.Button(backButtonRect, "BACK") )
				c.BackSceneDelegate();
			
			GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
			
			// The callbacks are empty, so the menu stays open and nothing here reacts to the
			// reply.
			if( GUILayout.Button("fund_coin", GUILayout.MinHeight(80)) )
				GameModels.company.Debug_CallFundCoin(100, new CallableAction(delegate(){}));
			if( GUILayout.Button("fund_cash", GUILayout.MinHeight(80)) )
				GameModels.company.Debug_CallFundCash(100, new CallableAction(delegate(){}));
			if( GUILayout.Button("gas_replenish", GUILayout.MinHeight(80)) )
				GameModels.company.Debug_CallGasReplenish(new CallableAction(delegate (){}));
			if( GUILayout.Button("vehicle/release", GUILayout.MinHeight(80)) )
				GameModels.vehicle.Debug_CallRelease(new CallableAction(delegate (){}));
			if( GUILayout.Button("add_help_tickets", GUILayout.MinHeight(80)) )
				GameModels.company.Debug_CallAddHelpTickets(new CallableAction(delegate (){}));

			GUILayout.EndArea();
		}
	}
	
	/// <summary>
	/// Unlike TestCarryingPanel.IState, this interface adds Setup, so a state is built without
	/// arguments and given its controller afterwards.
	/// </summary>
	public interface IState
	{
		void Draw();
		void Setup (TestDebug controller);
	}
	
	public IState state;
	// Use this for initialization
	public virtual void Start () {
		// State is made in Start, so an OnGUI call before Start would hit a null state.
		state = new MenuState();
		state.Setup( this );
	}
	
	public virtual void OnGUI () {
		state.Draw();
	}
	
	public override void Main (){}
}
