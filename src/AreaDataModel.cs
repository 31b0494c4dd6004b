/*
 * Holds the runtime state of one map area: the master area record, spots with their city objects
 * in parallel lists, decorations with a per-cell occupancy grid, vehicle and user objects keyed by
 * string, and which neighbouring areas are open. Initialize must run before any lookup, because it
 * builds every collection, and it calls Dispose first so a reused instance starts empty. The hit
 * tests compare a position with spots, vehicles, decorations or users by distance and return the
 * first match in iteration order. Static members track the current area id and save it per user in
 * PlayerPrefs unless a partner map is shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class AreaDataModel : ModelBase {
	/// <summary>
	/// Radius for spot hit tests, compared with strict less-than against the distance from the
	/// adjusted spot centre.
	/// </summary>
	private const float _SPOT_HIT_WIDTH = 1.4f;
	
	public AreaModel.Area master_area;
	public Transform map;
	
	//Building
	public List<SpotModel.Spot> spots;
	/// <summary>
	/// Parallel to spots: cities[i] is the object for spots[i], so the two lists must be changed
	/// together, as AddSpot does.
	/// </summary>
	public List<GameObject> cities;
	
	//Decoration
	public List<MapDecorationComponent> decorations;
	public bool[,] decoMatrix;
	
	//Vehicle
	public Dictionary<string, GameObject> vehicles;
	
	//user
	public Dictionary<string, GameObject> users;
	
	public Dictionary<int, ArrayList> spotsVehicles;
	
	public bool open_north;
	public bool open_west;
	public bool open_east;
	public bool open_south;
	
	/// <summary>
	/// Current area id shared by all instances; GetContinentID reads it, so it reflects the last
	/// SetAreaID or GetAreaID call rather than this instance's master_area.
	/// </summary>
	private static int AREA_ID = 99;
	
	public static readonly Vector2 TUTORIAL_CAMERA_POSITION = new Vector2(228.5f, 52.75f);
	
	/// <summary>
	/// Added to each spot's local_loc before hit testing, so a spot at (5,5) is tested around
	/// (4.3,4.3).
	/// </summary>
	public static readonly Vector2 _SPOT_CENTER_AJUST = new Vector2(-0.7f, -0.7f);
	
	public virtual void Initialize(int area_id, Transform map_pos) {
		Dispose();
		map = map_pos;
		master_area = GameModels.master.areas[area_id];
		spots = new List<SpotModel.Spot>();
		cities = new List<GameObject>();
		decorations = new List<MapDecorationComponent>();
		// The matrix is indexed [x, y], matching the SetValue(occupied, j, i) call in setDecoMatrix,
		// where j walks x and i walks y.
		decoMatrix = (bool[,])Array.CreateInstance(typeof(bool), new int[] { master_area.width, master_area.height });
		vehicles = new Dictionary<string, GameObject>();
		users = new Dictionary<string, GameObject> ();
		spotsVehicles = new Dictionary<int, ArrayList>();
		var userModel = GameModels.user;
		// A side counts as open only when its neighbour id is positive and the user has opened
		// that area; a zero or negative id short-circuits before IsOpenedArea is called.
		open_north = ((master_area.north_area_id > 0) && userModel.IsOpenedArea(master_area.north_area_id));
		open_west = ((master_area.west_area_id > 0) && userModel.IsOpenedArea(master_area.west_area_id));
		open_east = ((master_area.east_area_id > 0) && userModel.IsOpenedArea(master_area.east_area_id));
		open_south = ((master_area.south_area_id > 0) && userModel.IsOpenedArea(master_area.south_area_id));
	}

	/// <summary>
	/// Clears and nulls each list, so any lookup made before the next Initialize dereferences a
	/// null collection.
	/// </summary>
	public virtual void Dispose() {
		map = null;
		master_area = null;
		if (null != spots) {
			spots.Clear();
			spots = null;
		}

		if (null != cities) {
			cities.Clear();
			cities = null;
		}

		if (null != decorations) {
			decorations.Clear();
			decorations = null;
		}

		decoMatrix = null;

		if (null != vehicles) {
			vehicles.Clear();
			vehicles = null;
		}
		
		if (null != spotsVehicles) {
			spotsVehicles.Clear();
			spotsVehicles = null;
		}
	}
	
	public virtual void AddSpot(SpotModel.Spot spot, GameObject go) {
		spots.Add(spot);
		cities.Add(go);
	}
	
	/// <summary>
	/// Linear search by id; the index found in spots selects the matching entry in cities, and a
	/// missing id logs a warning and yields null.
	/// </summary>
	public virtual GameObject GetSpotObj(int spot_id) {
		for (int i = 0; i < spots.Count; ++i) {
			if (spots[i].id == spot_id) { 
				return cities[i];
			}
		}
	
		Debug.LogWarning("un found spotobj : id:" + spot_id);
		return null;
	}
		
	/// <summary>
	/// Returns the city of the first spot within _SPOT_HIT_WIDTH: for index (4,4) and a spot at
	/// (5,5), the adjusted centre (4.3,4.3) is about 0.42 away, so it hits.
	/// </summary>
	public virtual GameObject GetHitSpotObj(Vector2 index_pos) {	
		for(var i = 0 ; i < spots.Count; ++i) {
			var spot_index =  (spots[i].local_loc + _SPOT_CENTER_AJUST);
			if((index_pos - spot_index).magnitude < _SPOT_HIT_WIDTH){
				return cities[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Same distance test as GetHitSpotObj, but returns the spot record instead of its object.
	/// </summary>
	public virtual SpotModel.Spot GetHitSpot(Vector2 index_pos) {
		for (int i = 0; i < spots.Count; ++i) {
			Vector2 spot_index = (spots [i].local_loc + _SPOT_CENTER_AJUST);
			if ((index_pos - spot_index).magnitude < _SPOT_HIT_WIDTH) {
				return spots[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Matches only vehicles within 20 units of their local position that are in MOVE mode; a near
	/// vehicle in another mode is passed over and the search goes on.
	/// </summary>
	public virtual ShippingModel.Shipping GetHitVehicle(Vector2 pos) {
		foreach (GameObject vehicle_obj in vehicles.Values) {
			var vector = pos - (Vector2)vehicle_obj.transform.localPosition;
			if (vector.magnitude < 20) {
				var comp = vehicle_obj.GetComponent<MapVehicleComponent>();
				if (comp.mode == MapVehicleComponent.Mode.MOVE) {
					return comp.shipping;
				}
			}
		}
		return null;
	}
	
	public virtual Dictionary<Vector3, GameObject[]> GetVehicleCollisions() {
		var collisions = new Dictionary<Vector3, GameObject[]>();
		float MAPVEHICLE_WIDTH = 4;	
		foreach (GameObject vehicle in vehicles.Values) {
			foreach (GameObject element in vehicles.Values) {
				if (vehicle == element) {
					continue;
				}

				var position = vehicle.transform.position;
				foreach (Vector3 key in collisions.Keys) {
					if(Vector3.Distance(position,key) < MAPVEHICLE_WIDTH) break;
				}
			}
		}
		return collisions;
	}
	
	/// <summary>
	/// Converts the pointer to a grid index and compares it with each child of the map's
	/// "Decorations" transform, returning the first one closer than one cell.
	/// </summary>
	public virtual Transform GetHitDecoration(Vector2 pos) {
		var decorations_tran = map.Find("Decorations");
		Vector2 deco_position = MapUtil.MousePointToIndex(map, pos);
		foreach (object deco_object in decorations_tran) {
			var deco = deco_object as Transform;
			var deco_local_position = MapUtil.PositionToIndex(deco.localPosition);
			var vector = deco_position - deco_local_position;
			if (vector.magnitude < 1) {
				return deco;
			}
		}
		return null;
	}

	/// <summary>
	/// Marks the footprint, with its origin from deco.decoration and its size from mapSize, as
	/// occupied in decoMatrix.
	/// </summary>
	public virtual void AddDecoration(MapDecorationComponent deco) {
		decorations.Add(deco);
		var r = deco.decoration;
		setDecoMatrix(new Rect(r.x, r.y, deco.mapSize.x, deco.mapSize.y), true);
	}
	
	/// <summary>
	/// Clears the footprint before removing from the list, so the cells are cleared even when the
	/// decoration was not in the list.
	/// </summary>
	public virtual bool RemoveDecoration(MapDecorationComponent deco) {
		var r = deco.decoration;
		setDecoMatrix(new Rect(r.x, r.y, deco.mapSize.x, deco.mapSize.y), false);
		return decorations.Remove(deco);
	}
	
	/// <summary>
	/// Skips the whole rect when xMax or yMax reaches the area size, otherwise fills x in [x, xMax)
	/// and y in [y, yMax). In a 30-wide area, a rect at x=27 with width 3 has xMax 30 and changes
	/// nothing, while width 2 marks columns 27 and 28.
	/// </summary>
	private void setDecoMatrix(Rect r, bool occupied) {
		if (r.xMax >= master_area.width || r.yMax >= master_area.height) return;
		for (var i = (int)r.y; i < r.yMax; ++i) {
			for (var j = (int)r.x; j < r.xMax; ++j) decoMatrix.SetValue(occupied, j, i);
		}
	}
	
	/// <summary>
	/// Id 99 selects the 20x20 zero position and any other id the 30x30 one; the saved key includes
	/// the user id, so each user keeps a separate last area.
	/// </summary>
	public static void SetAreaID(int id) {
		AREA_ID = id;
		if (id == 99)
			MapUtil.SetZeroPosition(MapUtil.MapSize.SIZE_20x20);
		else
			MapUtil.SetZeroPosition(MapUtil.MapSize.SIZE_30x30);
			
		if (GameModels.IsPartnerMap() == false) {
			PlayerPrefs.SetInt("LAST_AREA_ID" + GameModels.user.UserId(), AREA_ID);
		}
	}
	
	/// <summary>
	/// Recomputes AREA_ID on every call: from the partner's shippings on a partner map, otherwise
	/// from the saved per-user value, with 99 as fallback.
	/// </summary>
	public static int GetAreaID() {
		if (GameModels.IsPartnerMap()) {
			AREA_ID = GameModels.partner.GetShippingAreaID(GameModels.partner_user.Shippings());
		} else if (GameModels.user.OpenedAreas().Length <= 1) {
			// 二箇所以上ない場合は初期値
			AREA_ID = 99;
		} else {
			AREA_ID = PlayerPrefs.GetInt("LAST_AREA_ID" + GameModels.user.UserId(), 99);
		}
		return AREA_ID;
	}
	
	/// <summary>
	/// Returns the first continent whose HasArea accepts the static AREA_ID, or -1 with an error
	/// log.
	/// </summary>
	public virtual int GetContinentID() {
		var continents = GameModels.master.continents;
		foreach (ContinentModel.Continent continent in continents.Values) {
			if (continent.HasArea(AREA_ID)) {
				Debug.LogWarning("GetContinentID id:" + continent.id);
				return continent.id;
			}
		}
		Debug.LogError("no continent");
		return -1;
   	}
    	
    public virtual Vector2 AreaPos2ContinentPos(Vector2 pos)    
    {
    	Debug.Log ("area:" + pos);
		
		// Adds the area origin to turn area coordinates into continent coordinates;
		// ContinentPos2AreaPos subtracts the same origin, so the two undo each other.
		pos.x = pos.x + master_area.origin_x;
		pos.y = pos.y + master_area.origin_y;
		
		Debug.Log ("contient:" + pos);
		return pos;
    }
    
    public virtual Vector2 ContinentPos2AreaPos(Vector2 pos)
    {
    	pos.x = pos.x - master_area.origin_x;
		pos.y = pos.y - master_area.origin_y;
		return pos;
    }
    
    /// <summary>
    /// Skips inactive users. Each user has hit circles of radius 12 at the head (y+4) and centre
    /// (y+24); status 0 matches only those two, status 1 also matches circles 12 units left and
    /// right of the centre, and other statuses never match.
    /// </summary>
    public virtual MapUserComponent GetHitUser(Vector2 pos) {
		foreach (GameObject user_obj in users.Values) {
			if(false == user_obj.active) continue;
			
			Vector3 head = new Vector3 (user_obj.transform.localPosition.x,user_obj.transform.localPosition.y+ 4.0f,user_obj.transform.localPosition.z);
			Vector3 center = new Vector3 (user_obj.transform.localPosition.x,user_obj.transform.localPosition.y + 24.0f,user_obj.transform.localPosition.z);
			Vector3 right = new Vector3 (user_obj.transform.localPosition.x + 12,user_obj.transform.localPosition.y + 24.0f,user_obj.transform.localPosition.z);
			Vector3 left = new Vector3 (user_obj.transform.localPosition.x - 12,user_obj.transform.localPosition.y + 24.0f,user_obj.transform.localPosition.z);

			Vector2 h = pos - (Vector2)head;
			Vector2 c = pos - (Vector2)center;
			Vector2 r = pos - (Vector2)right;
			Vector2 l = pos - (Vector2)left;
			
			if ( (h.magnitude < 12.0f || c.magnitude < 12.0f)	){
				var comp = user_obj.GetComponent<MapUserComponent>();
				if (comp.status == 0) {
					return comp;
				}
			}
			if( h.magnitude < 12.0f || c.magnitude < 12.0f || r.magnitude < 12.0f || l.magnitude < 12.0f ) {
				var comp = user_obj.GetComponent<MapUserComponent>();
				if (comp.status == 1) {
					return comp;
				}
			} 
		}
		return null;
	}
    
	public virtual void Main() { }
	
}
