/*
 * An in-game debug panel that exists only when connected to one development host; on any other
 * host Start destroys it. OnGUI hands drawing to the current IState. Each state's buttons replace
 * c.state with another state, moving between a closed button, a menu of server cheat calls, a
 * partner-add form and a view of the last logged error. While enabled, the component registers
 * HandleLog as Unity's log callback.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang;

[Serializable]
public class DebugCheatUI : MonoBehaviour {

	public string logStr = string.Empty;
	public string stackStr = string.Empty;
	public IState state;

	private static string DEV_HOST = "203.0.113.10";
	
	public virtual void Awake() {
	}
	
	// Use this for initialization
	public virtual void Start() {
		if(GameServer.host!=DEV_HOST)
		{
			Destroy(gameObject);
			return;
		}
	
		// OnGUI calls state.Draw without a null check, so state must be set here before the first
		// GUI pass.
		this.state = new NormalState(this);
	}
	
	public virtual void OnGUI() {
		this.state.Draw();
	}
	
	public virtual void OnEnable()
	{
		// The old Unity log callback holds one handler at a time, so registering null in OnDisable
		// also removes any other handler.
		Application.RegisterLogCallback( HandleLog );
	}
	
	public virtual void OnDisable()
	{
		Application.RegisterLogCallback( null );
	}
	
	public virtual void HandleLog(string logString, string stackTrace, LogType type)
    {
    	// Only errors and exceptions are kept, and each new one overwrites the previous message and stack.
    	if( type == LogType.Error || type == LogType.Exception )
    	{
    		this.logStr = logString;
    		this.stackStr = stackTrace;
    	}
    }

	/// <summary>
	/// Each state draws one screen and changes screens by assigning a new state to its controller's
	/// state field.
	/// </summary>
	public interface IState
	{
		void Draw();
	}

	[Serializable]
	public class BaseState : IState
	{
		// Variables
		protected DebugCheatUI c;
		/// <summary>
		/// A 50 by 50 button at the right screen edge, 300 px down, shared by all states as their
		/// open, close or back toggle. Screen.width is read when the state is constructed.
		/// </summary>
		protected Rect openButton = new Rect( Screen.width - 50, 300, 50, 50 );
		
		/**
		* @ Constructor
		*/
		public BaseState( DebugCheatUI controller )
		{
			this.c = controller;
		}
		
		public virtual void Draw() {}
	}

	[Serializable]
	public class NormalState : BaseState
	{
		/**
		* @ Constructor
		*/
		public NormalState( DebugCheatUI controller) : base(controller) {}
		
		public override void Draw()
		{
			if( GUI.Button( openButton, "cheat" ) )
			{
				// The swap takes effect on the next GUI pass; this Draw finishes with the old
				// state.
				this.c.state = new MenuState( c );
			}
		}
	}
	
	[Serializable]
	public class MenuState : BaseState
	{
		// Variables
		protected Vector2 scrollPosition;
		protected int seconds_since_registration;
		protected int state_init_time;
		
		/**
		* @ Constructor
		*/
		public MenuState(DebugCheatUI controller) : base(controller)
		{
			// Each time the menu opens, it asks the server for the account age; both fields stay
			// zero until the reply arrives.
			this.CallStat();
		}
		
		private void CallStat()
		{
			GameServer.CallApi( "user/stat", null , delegate(Hashtable data) {
				this.seconds_since_registration = 
					JSonUtil.GetIntValue(data,"seconds_since_registration");
				// Time.time at reply is stored so Draw can add the seconds elapsed since then:
				// 3600 received at Time.time 10 shows 3605 at Time.time 15.
				this.state_init_time = (int)Time.time;
			});
		}
		
		public override void Draw()
		{
			if( GUI.Button( openButton, "close" ) )
			{
				this.c.state = new NormalState( c );
			}
			
			//===================
			//gui
			GUILayout.BeginArea( new Rect( 50, 80, Screen.width-100, Screen.height ) );
	    	scrollPosition = GUILayout.BeginScrollView(scrollPosition);
	    	GUILayout.Box( "MENU" );
	    	
			GUILayout.Box( "PlayTime : " + TimeUtil.SecondsToString( 
				(long)(this.seconds_since_registration + Time.time - this.state_init_time) ) );
			
	    	//--------------------
			if( GUILayout.Button( "logout" , GUILayout.MinHeight( 80 ) ) )
			{
				// Logs out in the model first, then returns to the login scene.
				GameModels.auth.Logout();
				SceneController.BackToLogin();
			}
			
			//--------------------
			if( GUILayout.Button( "Add 100 Coin : now " + GameModels.user.Coin() , GUILayout.MinHeight( 80) ) )
			{
				// The callbacks are empty; the button labels re-read the user's totals on every
				// GUI pass, so they show any change.
				GameModels.company.Debug_CallFundCoin( 100, new HashtableCallable(delegate(Hashtable data) {
					
				}));
			}
			
			//--------------------
			if( GUILayout.Button( "Add 100 Cash : now " + GameModels.user.Cash() , GUILayout.MinHeight( 80) ) )
			{
				GameModels.company.Debug_CallFundCash( 100, new HashtableCallable(delegate(Hashtable data) {
					
				}));
			}
			//--------------------
			if( GUILayout.Button( "Fill Gas : now " + GameModels.user.Gas() , GUILayout.MinHeight( 80) ) )
			{
				GameModels.company.Debug_CallGasReplenish( new HashtableCallable(delegate(Hashtable data) {
				}));
			}
			//--------------------
			if( GUILayout.Button( "Add HelpTicket : now " + GameModels.user.HelpTickets() , GUILayout.MinHeight( 80) ) )
			{
				GameModels.company.Debug_CallAddHelpTickets( new HashtableCallable(delegate(Hashtable data) {
				}));
			}
			//--------------------
			if( GUILayout.Button( "Add Partner" , GUILayout.MinHeight( 80) ) )
			{
				this.c.state = new AddPartnerState( c);
			}
			//--------------------
			if( GUILayout.Button( "Show Log" , GUILayout.MinHeight( 80) ) )
			{
				this.c.state = new LogState( c);
			}

			//--------------------
			if( GUILayout.Button( "master_update" , GUILayout.MinHeight( 80) ) )
			{
				string apiName = "notify/master_update";
				// Asks the server to send a master_update notification for these five data
				// categories; the reply is ignored.
				Hashtable args = new Hash() {
					{"data", new string[] { "decoration", 
											"cargo",
											"vehicle", 
											"gift", 
											"spots" } }
				};
				GameServer.CallApi( apiName, args , delegate(Hashtable val) {
					
				});
			}
			
			//End gui
			//--------------------
			GUILayout.EndScrollView( );
			// EndScrollView must come before EndArea to close the Begin calls in reverse order.
			GUILayout.EndArea();
		}
	}
	
	[Serializable]
	public class AddPartnerState : BaseState
	{
		private string username;
		
		/**
		* @ Constructor
		*/
		public AddPartnerState( DebugCheatUI controller ) : base(controller)
		{
			this.username = "username";
		}
		
		public override void Draw()
		{
			if( GUI.Button( openButton, "back" ) )
			{
				this.c.state = new MenuState( c );
			}
			
			//===================
			//gui
			GUILayout.BeginArea( new Rect( 50, 80, Screen.width-100, Screen.height ) );
	    	GUILayout.Box( "MENU" );
	    	// TextField returns the edited text each pass, so assigning it back keeps typed input;
	    	// status messages are written into the same field.
	    	this.username = GUILayout.TextField( this.username, GUILayout.MinHeight( 80 ));
	    	
			if( GUILayout.Button( "Add Partner : " + this.username , GUILayout.MinHeight( 80) ) )
			{
				// Looks the name up first; OnPartnerFind then adds the partner using the id from
				// the reply's user table.
				GameModels.partner.CallFind( this.username, new HashtableCallable(OnPartnerFind) );
			}
			
			//End gui
			//--------------------
			GUILayout.EndArea();
		}
		
		private void OnPartnerFind( Hashtable data )
		{
			if( ServerModel.CheckStatus( data ) )
			{
				Hashtable user = data["user"] as Hashtable;
				
				string apiName = "partner/add";

				Hashtable parameters = new Hash() {
					{"partner", user["id"] }
				};
				
				GameServer.CallApi( apiName, parameters , OnPartnerAdded );
			}
			else
			{
				// The failure text replaces the typed name, so the button label shows it as well.
				this.username = "[error] no such user .... ";
			}
		}
		
		private void OnPartnerAdded( Hashtable data )
		{
			if( ServerModel.CheckStatus( data ) )
			{
				// A failed add leaves the field as it was.
				this.username = "add success";
			}
		}
	}

	[Serializable]
	public class LogState : BaseState
	{
		/**
		* @ Constructor
		*/
		public LogState( DebugCheatUI controller ) : base(controller)
		{
		}
		
		public override void Draw()
		{
			if( GUI.Button( openButton, "back" ) )
			{
				this.c.state = new MenuState( c );
			}
			
			//===================
			//gui
			GUILayout.BeginArea( new Rect( 50, 80, Screen.width-100, Screen.height ) );
	    	GUILayout.Box( "log" );
	    	// Values are written back to the controller each pass, so edits remain until HandleLog
	    	// stores the next error.
	    	c.logStr = GUILayout.TextField( this.c.logStr, GUILayout.MinHeight( 160 ));
	    	c.stackStr = GUILayout.TextField( this.c.stackStr, GUILayout.MinHeight( 160 ));
	    	
			//End gui
			//--------------------
			GUILayout.EndArea();
		}
	}
}
