/*
 * Keeps the player's chosen route between a start spot and a goal spot, with an ordered list of
 * intermediate hubs between them, and draws the server's answer as a LineRenderer path. AddStart
 * and AddGoal must be called before UpdateHub, and AddRouteLine before any response arrives.
 * UpdateHub edits the hub list and sends a search request. OnRouteSearch receives the reply and
 * turns its segments into map positions, adding a curved arc for any segment without a path. It
 * then redraws the line and forwards the raw reply to the callback given to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class MapRouteSelecter
{
    /// <summary>
    /// Created by AddRouteLine; Clear, UpdateLine and RemoveRouteLine all dereference it.
    /// </summary>
    private LineRenderer line;
    private SpotModel.Spot _startSpot;
    private SpotModel.Spot _goalSpot;
    private List<SpotModel.Spot> _routeSpots = new List<SpotModel.Spot>();
    private List<Vector3> _debug_pos;
    private float ROUTE_LENDER_TILES = 0.4f;
		
    public Hashtable searchResult;
    public Boo.Lang.ICallable _onRouteSerchFunc;
    public VehicleModel.Vehicle _selectedVehicle;
    /// <summary>
    /// Grid offset subtracted from every spot and path index before it is converted to a position.
    /// </summary>
    private Vector2 _origin;
		
		
    public MapRouteSelecter(
			Boo.Lang.ICallable func,
			VehicleModel.Vehicle vehicle, 
			Vector2 origin){
			
			_onRouteSerchFunc = func;
			_selectedVehicle =vehicle;
			_origin = origin;
    }
		
    static int _HIGH_LIGHTED_Z = -200; 
    public virtual void AddRouteLine(LineRenderer lineRendererPrehab ,Transform container){
        line  = (GameObject.Instantiate (lineRendererPrehab, Vector3.zero, Quaternion.identity) as LineRenderer);
        line.transform.parent = container;
        line.transform.localPosition = new Vector3(0,0 , -2);
    }
		
    public virtual void RemoveRouteLine(){
        GameObject.Destroy(line.gameObject);
    }
		
    public virtual void AddStart(GameObject go){
        _startSpot= GetSpotModel(go);
    }	
		
    public virtual void AddGoal(GameObject go){
        _goalSpot = GetSpotModel(go);
    }
		
    /// <summary>
    /// Adds the spot as a new last hub, or trims the route at it. For hubs [A,B,C], passing B gives
    /// idx 1, which is bumped to 2, so only C is removed and [C.id] is returned. Passing C (the
    /// last hub) keeps idx at 2, so C itself is removed. A search is sent in both cases.
    /// </summary>
    public virtual List<int> UpdateHub(SpotModel.Spot spot){
        
        if(_startSpot == null || _goalSpot == null){
            Debug.LogError("set start and goal.");
            return null;
        }
        
        List<int> removedIds = new List<int>();
        
        int idx;
        if(_routeSpots.Count == 0){
            idx = -1;
        }else{
            idx = _routeSpots.LastIndexOf(spot);
        }
        
        if(idx == -1){
            _routeSpots.Add(spot);
        }else{
            if(idx != _routeSpots.Count-1) idx = idx+1;
            for(int i = idx;i < _routeSpots.Count;i++){
                removedIds.Add(_routeSpots[i].id);
            }
            
            _routeSpots.RemoveRange(idx ,_routeSpots.Count - idx);
        }
        
        SendRouteAPI();
        
        return removedIds;
        
    }
		
    public virtual List<SpotModel.Spot> GetRouteSpots(){
        return _routeSpots;
    }
		
		
    public virtual void Clear(){
        _routeSpots.Clear();
				line.SetVertexCount(0);
    }

		
    /// <summary>
    /// Every vertex is the map position of a grid index minus _origin, lowered by 15 on z. Each
    /// segment contributes its "from" spot, then its path cells, and the last segment's "to" spot
    /// closes the line. A null "segments" entry or an unknown spot id throws here.
    /// </summary>
    public virtual void OnRouteSearch (Hashtable data)
    {
			Debug.Log("got response: route/search "+JSON.JsonEncode(data));
			
			Dictionary<int,SpotModel.MasterSpot> spots = GameModels.master.spots;
			
			List<Vector3> vertexList = new List<Vector3>();
			
			searchResult = data;
			
			ArrayList segments = data["segments"] as ArrayList;
			
			Hashtable route = null;
			
			Vector3 p = new Vector3();
			
			for(int i = 0;i < segments.Count;i++){
				route = segments[i] as Hashtable;
				SpotModel.MasterSpot fromSpot = spots[JSonUtil.GetIntValue(route, "from")];
				
				p = MapUtil.IndexToPosition3D(fromSpot.x - _origin.x, fromSpot.y - _origin.y);
				p.z = p.z - 15;
				vertexList.Add(p);
				
				ArrayList path = route["path"] as ArrayList;
				
				for(int j = 0;j < path.Count;j++){
					int[] loc = JSonUtil.ArrayListToIntArr(path[j] as ArrayList);
					p = MapUtil.IndexToPosition3D(loc[0] - _origin.x, loc[1] - _origin.y);
					p.z = p.z - 15;
					vertexList.Add(p);
				}

				// A segment with no path cells gets curve points between its endpoints instead of
				// a straight jump.
				if(path.Count == 0){
					Debug.Log("route from:"+p);
					SpotModel.MasterSpot to = spots[JSonUtil.GetIntValue(route, "to")];
					makeAirRoute(vertexList, 
						new Vector2(fromSpot.x, fromSpot.y), 
						new Vector2(to.x, to.y), 
						_origin
					);
				}
			}

			if(segments.Count > 0){
				route = segments[segments.Count-1] as Hashtable;
				SpotModel.MasterSpot toSpot = spots[JSonUtil.GetIntValue(route, "to")];
				
				p = MapUtil.IndexToPosition3D(toSpot.x - _origin.x, toSpot.y - _origin.y);
				p.z = p.z - 15;
				vertexList.Add(p);
			}
			
			UpdateLine(line ,vertexList, JSonUtil.GetIntValue(data, "distance"));
			
			_onRouteSerchFunc.Call(new object[]{data});
    }
    
    /// <summary>
    /// Adds only interior curve points, because the caller adds the endpoints. If the grid distance
    /// is 3.7, it floors to 3, so samples fall at t = 1/3 and 2/3, giving two points. A distance
    /// under 1 adds none.
    /// </summary>
    void makeAirRoute(List<Vector3> pos , Vector2 from , Vector2 to,  Vector2 origin){
			from -= origin;
			to -= origin;
			
			Vector3 from3D = MapUtil.IndexToPosition3D(from);
			Vector3 to3D = MapUtil.IndexToPosition3D(to);
			
			// The control point is computed in position space and converted back to index space,
			// so the Bézier below runs on grid indices.
			Vector2 curveCenter = MapUtil.PositionToIndex(getCurvePos(from3D ,to3D));
			Debug.LogWarning("from:"+from +" curve:"+curveCenter+" to:"+to);
			float all_dist = Vector2.Distance(from ,to);
			
			all_dist = Mathf.Floor(all_dist);
			float d_rate = 1.0f / (all_dist) ;
			for(int i = 1;i < all_dist;i++){
				Vector2 curvePos = bSpline(from , curveCenter ,to , d_rate * i);
				Vector3 curve3DPos = MapUtil.IndexToPosition3D(curvePos);
				curve3DPos.z = curve3DPos.z - 15;
				pos.Add(curve3DPos);
			}
    }
      
		/// <summary>
		/// Offsets the midpoint sideways by 20% of the midpoint's length from the position-space
		/// origin. Swapping from and to flips both vec and the rotation sense, so the bulge stays
		/// on the same side whichever end is "from".
		/// </summary>
		Vector2 getCurvePos(Vector2 from , Vector2 to){
			Vector2 mid = (from + to) * 0.5f;
			Debug.LogWarning("from:"+from +" mid:"+mid+" to:"+to);
			Vector2 vec = to - from;
			vec.Normalize();
			Vector2 cross;
			if(from.x < to.x){
				cross = new Vector2(vec.y , -vec.x);
			} else {
				cross = new Vector2(-vec.y , vec.x);
			}
			
			cross = (mid.magnitude * 0.2f) * cross;
			
			Vector2 curve_pos = mid + cross;
			
			Debug.LogWarning("vec:"+vec +" cross:"+cross+" curve_pos:"+curve_pos);
			
			return curve_pos;
		}
		
		/// <summary>
		/// Quadratic Bézier: returns p1 at t=0 and p3 at t=1, and is pulled toward p2 in between.
		/// </summary>
		Vector2 bSpline(Vector2 p1, Vector2 p2 , Vector2 p3 , float t){
			float oneMinusT = 1-t;
			Vector2 retVec = (oneMinusT*oneMinusT)*p1
				+ 2*t*oneMinusT * p2
				+ t*t * p3;
				
			return retVec;
		}

    void SendRouteAPI(){
        // Sends start, hub and goal ids with the selected vehicle's master id; the reply comes
        // back through OnRouteSearch.
        GameModels.route.CallSearch(makeAPIParam() ,_selectedVehicle.master_id ,new RouteSearchCallback(this.OnRouteSearch));
    }

		
    void UpdateLine(LineRenderer line ,List<Vector3> vertexArr ,int distance){

        line.SetVertexCount(vertexArr.Count);
    	// One texture repeat per 0.4 vertices, rounded up: for example, 10 vertices give 25
    	// repeats.
    	line.renderer.material.mainTextureScale = new Vector2(Mathf.Ceil(vertexArr.Count / ROUTE_LENDER_TILES),1);
    	for(int i = 0;i < vertexArr.Count;i++){
			Vector3 p = vertexArr[i];
            // p is a copy, so the -200 shift reaches the line only, not the list kept in
            // _debug_pos.
            p.z = p.z + _HIGH_LIGHTED_Z;
            line.SetPosition(i, p);
			line.transform.localScale = new Vector3(1,1,1);
        }
        _debug_pos = vertexArr;
    }
    
    
    /// <summary>
    /// The order of ids is start, then hubs in selection order, then goal. A null start or goal
    /// throws here.
    /// </summary>
    public virtual ArrayList makeAPIParam(){
        ArrayList spotIds = new ArrayList();
        
        spotIds.Add(_startSpot.id);

        foreach(SpotModel.Spot spot in _routeSpots){
            spotIds.Add(spot.id);
        }
        
        spotIds.Add(_goalSpot.id);
        
        return spotIds;
    }
		
		/// <summary>
		/// Requires a completed OnRouteSearch, because new List over a null _debug_pos throws.
		/// Returns a copy lowered a further 15 on z.
		/// </summary>
		public virtual List<Vector3> makeDebugParam(){
			List<Vector3> debugPos = new List<Vector3>(_debug_pos);
			for(int i =0;i < debugPos.Count; i ++){
				Vector3 tmpPos = debugPos[i];
				tmpPos.z = tmpPos.z - 15;
				debugPos[i] = tmpPos;
			}
			return debugPos;
			
		}
    

    SpotModel.Spot GetSpotModel(GameObject city){
        SpotComponent comp = city.GetComponent<SpotComponent> ();
        return comp.spot;
    }
		
		public virtual List<SpotModel.Spot> GetRoutes(){
			return _routeSpots;
		}
		
		public virtual bool IsRoutedSpot(SpotModel.Spot spot){
			// Matching uses the list's equality comparison, which is reference equality unless
			// Spot overrides Equals.
			return (_routeSpots.IndexOf(spot) >= 0);
		}

    /// <summary>
    /// Adapts an Action&lt;Hashtable&gt; to the ICallable the route API expects. A first argument
    /// that is not a Hashtable reaches the handler as null.
    /// </summary>
    private class RouteSearchCallback : Boo.Lang.ICallable
    {
        private Action<Hashtable> _handler;

        public RouteSearchCallback(Action<Hashtable> handler){
            _handler = handler;
        }

        public object Call(object[] args){
            _handler(args[0] as Hashtable);
            return null;
        }
    }
}
