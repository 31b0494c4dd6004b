/*
 * Runs a Unity screen for checking map designs in three stages: pick an area, pick a level, then
 * view the result. Start registers for the socket-ready event, starts the server and spot factory,
 * and finds the MapMaker on the map transform; when the socket is ready, onSocketReady logs in and
 * then chains the spot-list and init requests. OnGUI draws the stage named by currentMode. An area
 * button builds the area with MapMaker, loads dummy area data into data and moves to level
 * selection. A level button moves to CHECK and places one map spot for each master spot, so
 * MakeSpots relies on data having been set by an earlier area click.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class DesignCheckController:MapBaseController {
	/// <summary>
	/// Must carry the MapMaker component; it is also passed to SpotFactory.Create for every spot
	/// made in MakeSpots.
	/// </summary>
	public Transform map;
	/// <summary>
	/// Looked up once in Start; the area buttons call MakeArea on it.
	/// </summary>
	private MapMaker mapMaker;
	
	
	/// <summary>
	/// NONE has no case in OnGUI, so in that mode this controller draws nothing.
	/// </summary>
	[System.Serializable]
	public enum DesignCheckControllerMode
	{
		NONE = 0,
		SELECT_AREA,
		SELECT_LEVEL,
		CHECK
	}
	/// <summary>
	/// Moves only forward, from SELECT_AREA to SELECT_LEVEL to CHECK; the way back is reloading the
	/// scene from the check screen.
	/// </summary>
	public DesignCheckControllerMode currentMode = DesignCheckControllerMode.SELECT_AREA;
	/// <summary>
	/// Set by an area button; MakeSpots reads "origin_loc" as a list of at least two numbers, and
	/// logs "spots".
	/// </summary>
	public Hashtable data;

	/// <summary>
	/// Logs in with a fixed test account once the socket is ready, then loads the spot list and the
	/// initial game data.
	/// </summary>
	public override void onSocketReady( object data ){
		var hash = new Hash();
		hash.Add("login","test_user");
		hash.Add("password","PASSWORD_PLACEHOLDER");
		
		// Each request starts only inside the previous one's callback: login, then the spot list,
		// then init, whose result is ignored.
		GameServer.Login(hash, delegate(Hashtable result){
			GameModels.spot.CallList(new HashtableCallable(delegate(Hashtable spots){
				GameModels.init.CallInit(new HashtableCallable(delegate(Hashtable a){}));
			}));
		} );
	}
	// Use this for initialization
	public override void Start () {
		// The listener is added before GameServer.init(), so the socketReady event finds
		// onSocketReady already registered.
		EventDispatcher.addEventListener ("socketReady", this,"onSocketReady");
		GameServer.init();
		SpotFactory.Init ();
		
		// GetComponent returns null when the map has no MapMaker; in that case only a warning is
		// logged.
		mapMaker = (MapMaker)map.gameObject.GetComponent( typeof(MapMaker));
		if(mapMaker != null)
		{
		}
		else
		{
			Debug.LogWarning("404 MapMaker not found.");
		}
	}
	
	public override void OnGUI () {
		switch(currentMode)
		{
			case DesignCheckControllerMode.SELECT_AREA:
				drawSelectArea();
				break;
			case DesignCheckControllerMode.SELECT_LEVEL:
				drawSelectLevel();
				break;
			case DesignCheckControllerMode.CHECK:
				drawCheck();
				break;
		}
	}

	/// <summary>
	/// Multiplied into each created spot's localScale; at 1 the size is unchanged.
	/// </summary>
	private float _scale = 1f;
	public override void drawSelectArea () {
		// The area starts 80 pixels down but keeps the full screen height, so it runs 80 pixels
		// past the bottom edge.
		GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
		// Each area button uses the same order: set MapUtil.ZERO_POSITION, build the area with
		// MakeArea(id, two sizes, parent), load dummy data into data, switch to level selection,
		// then request the continent with an empty callback.
		if( GUILayout.Button("BELTELIO MAP", GUILayout.MinHeight(80)) )
		{
			MapUtil.ZERO_POSITION = MapUtil.ZERO_POSITION_20x20;
			mapMaker.MakeArea(99, 6, 5, mapMaker.transform);
			data = (Hashtable)DummyAPI.GetDummyAPIJSonData("test/area/99");
			currentMode = DesignCheckControllerMode.SELECT_LEVEL;
			
			GameModels.continent.CallGet( 99,new HashtableCallable(delegate(Hashtable data2){
				
			}));
			
			
			
		}
		// The buttons below share the other zero position and the sizes 10 and 6, and differ in
		// the MakeArea id.
		if( GUILayout.Button("AMERICA 1", GUILayout.MinHeight(80)) )
		{
			MapUtil.ZERO_POSITION = MapUtil.ZERO_POSITION_30x30;
			mapMaker.MakeArea(1, 10, 6, mapMaker.transform);
			data = (Hashtable)DummyAPI.GetDummyAPIJSonData("test/area/1");
			currentMode = DesignCheckControllerMode.SELECT_LEVEL;
			
			GameModels.continent.CallGet( 1,new HashtableCallable(delegate(Hashtable data2){
				
			}));
			
		}
		if( GUILayout.Button("AMERICA 2", GUILayout.MinHeight(80)) )
		{
			MapUtil.ZERO_POSITION = MapUtil.ZERO_POSITION_30x30;
			mapMaker.MakeArea(2, 10, 6, mapMaker.transform);
			data = (Hashtable)DummyAPI.GetDummyAPIJSonData("test/area/1");
			currentMode = DesignCheckControllerMode.SELECT_LEVEL;
			
			GameModels.continent.CallGet( 1,new HashtableCallable(delegate(Hashtable data2){
				
			}));
			
		}
		if( GUILayout.Button("AMERICA 3", GUILayout.MinHeight(80)) )
		{
			MapUtil.ZERO_POSITION = MapUtil.ZERO_POSITION_30x30;
			mapMaker.MakeArea(3, 10, 6, mapMaker.transform);
			data = (Hashtable)DummyAPI.GetDummyAPIJSonData("test/area/1");
			currentMode = DesignCheckControllerMode.SELECT_LEVEL;
			
			GameModels.continent.CallGet( 1,new HashtableCallable(delegate(Hashtable data2){
				
			}));
			
		}
		if( GUILayout.Button("AMERICA 4", GUILayout.MinHeight(80)) )
		{
			MapUtil.ZERO_POSITION = MapUtil.ZERO_POSITION_30x30;
			mapMaker.MakeArea(4, 10, 6, mapMaker.transform);
			data = (Hashtable)DummyAPI.GetDummyAPIJSonData("test/area/1");
			currentMode = DesignCheckControllerMode.SELECT_LEVEL;
			
			GameModels.continent.CallGet( 1,new HashtableCallable(delegate(Hashtable data2){
				
			}));
			
		}
		if( GUILayout.Button("AMERICA 5", GUILayout.MinHeight(80)) )
		{
			MapUtil.ZERO_POSITION = MapUtil.ZERO_POSITION_30x30;
			mapMaker.MakeArea(5, 10, 6, mapMaker.transform);
			data = (Hashtable)DummyAPI.GetDummyAPIJSonData("test/area/1");
			currentMode = DesignCheckControllerMode.SELECT_LEVEL;
			
			GameModels.continent.CallGet( 1,new HashtableCallable(delegate(Hashtable data2){
				
			}));
			
		}
		if( GUILayout.Button("AMERICA 6", GUILayout.MinHeight(80)) )
		{
			MapUtil.ZERO_POSITION = MapUtil.ZERO_POSITION_30x30;
			mapMaker.MakeArea(6, 10, 6, mapMaker.transform);
			data = (Hashtable)DummyAPI.GetDummyAPIJSonData("test/area/1");
			currentMode = DesignCheckControllerMode.SELECT_LEVEL;
			
			GameModels.continent.CallGet( 1,new HashtableCallable(delegate(Hashtable data2){
				
			}));
			
		}
		GUILayout.EndArea();
		
		
	}
	public override void drawSelectLevel(){
		GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
		GUILayout.Label("--------------------------------------------------");
		// Draws levels 1 to 5 inclusive; the number clicked becomes the city level given to
		// MakeSpots.
		for( int i=1; i<=5; i++ )
		{
			if( GUILayout.Button("LEVEL "+i, GUILayout.MinHeight(50)) )
			{
				// The mode is switched before the spots are made; the next OnGUI call draws the
				// check screen.
				currentMode = DesignCheckControllerMode.CHECK;
				
				MakeSpots(i);
			}
		}
		GUILayout.EndArea();
	}
	
	public override void drawCheck ()
	{
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		
		// Reloading the scene creates a new controller, which starts again at SELECT_AREA.
		if( GUILayout.Button("BACK", GUILayout.MinHeight(80)) )
			Application.LoadLevel("MapDesignCheckScene");
		
		GUILayout.EndArea();
	}
	
	public virtual void OnDestroy ()
	{
	}
	
	
	/// <summary>
	/// For each master spot id, takes the user spot with the same id, overwrites its city_level,
	/// converts both into a SpotModel and creates a map spot. For example, level 3 with origin_loc
	/// [12, 7] gives every spot city_level 3 and the position vector (12, 7).
	/// </summary>
	void MakeSpots(int level)
	{
		var spots = GameModels.user.UserSpots();
		var masterSpots = GameModels.master.spots;
		
		
		// Writes the area's spots table to the log as JSON.
		Debug.Log("test/area/99::::::" + JSON.JsonEncode(data["spots"]));
		
		var templates = new Hash{
			{"is_opened", true},
			{"city_level", level}
		};
		
		// Convert.ToSingle accepts whatever numeric type the JSON decoder produced for each
		// coordinate.
		var loc = (ArrayList)data["origin_loc"];
		var spotTable = (Hashtable)data["spots"];
		
		foreach( var spotId in masterSpots.Keys )
		{
			var userSpot = spots[spotId];
			// Changes the user spot object in place, narrowing the level to short.
			userSpot.city_level = (short)level;
			
			var spot = SpotModel.Convert(spotId, masterSpots[spotId], userSpot, new Vector2(Convert.ToSingle(loc[0]), Convert.ToSingle(loc[1])));
			var mapSpot = SpotFactory.Create( spot, map );
			
			mapSpot.transform.localScale = mapSpot.transform.localScale * _scale;
		}
	}
	
	public override void Main (){}
}
