/*
 * Drives the map side of choosing a delivery quest through a chain of state objects. A quest state
 * marks destination cities with balloons and fetches the chosen quest's details. A vehicle state
 * waits for the GUI, a route state lets the player add cargo and bonus stops within the vehicle's
 * capacity, and a loading state submits the shipment. The controller holds the shared selection
 * and the spot-to-panel table that every state reads and rewrites. Map clicks go to the current
 * state, and GUI events received in onQuestGUISelectEvent pick the next state.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Hash = Boo.Lang.Hash;

/// <summary>
/// Nested state classes read and write this controller's private fields through their c reference.
/// </summary>
[System.Serializable]
public class MapQuestSelectController
	: MapBaseController
{
	//----------
	// オブジェクト
	//----------
	public Transform map;
	public Transform selectMarkPrefab;
	/// <summary>
	/// Instantiated over the route's start spot by RouteSelectState.SetMode.
	/// </summary>
	public Transform startMarkPrefab;
	/// <summary>
	/// Handed to the route selecter to draw the chosen route under the map's Route child.
	/// </summary>
	public LineRenderer routeRendererPrefab;
	/// <summary>
	/// The map's Info child, found in Init; balloons and markers are parented here so
	/// RemoveInfoLayerChildren can wipe them in one pass.
	/// </summary>
	private Transform infoLayer;

	/// <summary>
	/// _selectedGoal is the quest destination, _selectedStart the nearest opened branch picked in
	/// RouteSelectState, and _selectedCity the last city that became current.
	/// </summary>
	private GameObject _selectedCity;
	private GameObject _selectedStart;
	private GameObject _selectedGoal;
	/// <summary>
	/// Maps a spot id to the one balloon or marker shown over that spot; states overwrite entries
	/// as they redraw, and a spot without an entry cannot be picked by either CheckNext.
	/// </summary>
	private Dictionary<int,GameObject> _spotPanel;

	//----------
	// クエストの状態
	//----------
	private QuestModel.Quest _selectedQuest;
	/// <summary>
	/// Set from the VehicleSelect GUI event; its capacity limits how many cargo and decoration
	/// stops a route can load.
	/// </summary>
	private VehicleModel.Vehicle _selectedVehicle;
	/// <summary>
	/// Created per route session in RouteSelectState.SetMode and dropped with Clear,
	/// RemoveRouteLine and null by LoadingState, VehicleSelectBackState, Uninit and Dispose.
	/// </summary>
	private MapRouteSelecter _routeSelecter;
	private Dictionary<int,CargoModel.Cargo> _available_cargos;
	/// <summary>
	/// Server detail of the chosen quest, written in OnQuestSelect; RouteSelectState reads its
	/// remaining cargoes and bonuses.
	/// </summary>
	private QuestModel.QuestDetail _questDetail;

	/// <summary>
	/// Every map click is forwarded to this state, so it must be set before the first click
	/// arrives.
	/// </summary>
	public IQuestSelectState state;
	//タッチステート
	private ZoomableCamera zoomableCamera;
	//タッチイベントをオブジェクト単位でチェックするため
	private bool _isInit = false;
	
	//----------
	// ステート変更
	//----------
	public virtual IQuestSelectState CreateState(IQuestSelectState s)
	{
		// The state is stored before Setup so code inside Setup already sees it as current; Setup
		// binds it to this controller, and the same object is returned so callers may also assign
		// it.
		state = null;
		state = s;
		state.Setup(this);
		
		return state;
	}
	
	//----------
	//タッチイベント
	//----------
	public override void OnMapClick() { state.OnClick(); }
	/// <summary>
	/// Unlike OnMapClick, passes back whether the current state accepted the tap.
	/// </summary>
	public virtual bool OnMapClickChecking() { return state.OnClick(); }
	//Mapイベントから参照する
	ZoomableCamera GetZoomableCamera()
	{
		// Unity's truth test also fails for a destroyed camera, so a fresh instance is fetched
		// then.
		if(zoomableCamera) return zoomableCamera;
		
		zoomableCamera = ZoomableCamera.GetInstance();
		return zoomableCamera;
	}

	private void RemoveInfoLayerChildren()
	{
		// With no children the table is left as it is; otherwise every child is destroyed (Unity
		// finishes Destroy at frame end) and all spot entries are dropped because they referenced
		// those children.
		if(infoLayer.childCount <= 0)return;
		foreach(Transform child in infoLayer)
		{
			if(child && child.gameObject)GameObject.Destroy(child.gameObject);
		}
		_spotPanel.Clear();
	}
	
	//都市のハイライトを設定する
	protected virtual void SetHighlight(bool b, SpotModel.Spot spot)
	{
		// Nothing happens when the spot id has no map object.
		GameObject city = areaData.GetSpotObj(spot.id);
		if(city)SetHighlight(b, spot, city.transform);		
	}	

	protected virtual void SetHighlight(bool b, SpotModel.Spot spot, Transform city, Transform panel)
	{
		// Highlighting moves the city 200 toward lower z from its grid position and places a panel
		// 30 further: for grid z 0 the city goes to -200 and the panel to -230. Clearing resets
		// the whole city position to the grid, and a panel still ends 30 below it.
		Vector3 pos = MapUtil.IndexToPosition3D(spot.local_loc);
		if(b)
		{
			float brinkZ = pos.z - 200;
			Vector3 cityPos = city.localPosition;
			cityPos.z = brinkZ;
			city.localPosition = cityPos;
		}
		else
		{
			city.localPosition = pos;
		}
		
		if(panel)
		{
			float brinkZ = city.localPosition.z - 30;
			panel.localPosition = new Vector3(panel.localPosition.x, panel.localPosition.y, brinkZ);
		}
	}

	protected virtual void SetHighlight(bool b, SpotModel.Spot spot, Transform city)
	{
		// Uses the spot's recorded panel so it moves with the city; without one only the city
		// shifts.
		if(_spotPanel != null && _spotPanel.ContainsKey(spot.id))
		{
			GameObject panel = _spotPanel[spot.id];
			this.SetHighlight(b, spot, city.transform, panel.transform);
		}else{
			this.SetHighlight(b, spot, city.transform, null);
		}
	}

	private void AllHighLightSet(bool b)
	{
		// Warns and changes nothing when area data, either list, or their lengths do not line up,
		// because spots[i] must describe cities[i].
		if(areaData == null)
		{
			Debug.LogWarning("areaData is null");
			return;
		}


		List<SpotModel.Spot> spots = areaData.spots;
		List<GameObject> cities = areaData.cities;

		if(spots == null || cities == null)
		{
			Debug.LogWarning("cities or spots are null");
			return;
		}

		
		
		
		if(spots.Count != cities.Count)
		{
			Debug.LogWarning("don't mach cities count.");
			return;
		}
		
		
		for(int i = 0; i < spots.Count; i++)	
		{
			if(cities[i] == null || spots[i] == null)continue;
			SetHighlight(b,spots[i], cities[i].transform);
		}
	}

	public virtual void Init()
	{
		// The guard keeps the listener from being added twice, since every QuestSelectState.Setup
		// calls Init; only Uninit clears it.
		if(!_isInit)
		{
			iconFactory = this.GetComponent<MapObjIconFactory>();
			infoLayer = map.Find("Info");
			EventDispatcher.addEventListener("QuestGUISelectEvent",this,"onQuestGUISelectEvent");
		}
		_isInit = true;
		
	}

	public virtual void Uninit()
	{
		// Undoes Init: unhooks the listener, drops the route, lowers every city and forgets
		// selections and the cached camera; _selectedQuest, _questDetail and the cargo table are
		// kept.
		if(!_isInit)return;

		EventDispatcher.removeEventListener("QuestGUISelectEvent",this,"onQuestGUISelectEvent");
		if(_routeSelecter != null)
		{
			_routeSelecter.Clear();
			_routeSelecter.RemoveRouteLine();
			_routeSelecter = null;
		}
		this.AllHighLightSet(false);
		
		_selectedCity = null;
		_selectedStart = null;
		_selectedGoal = null;
		if(_spotPanel != null)_spotPanel.Clear();
		
		//状態
		_selectedVehicle = null;
		_routeSelecter = null;
		
		//タッチ
		zoomableCamera = null;
		
		//終了チェックフラグ
		_isInit = false;
		
		
		GC.Collect();
	}
	
	public virtual void Dispose()
	{
		// Clears selections and the route only; listener, highlights and _isInit stay as they are.
		_selectedCity = null;
		_selectedStart = null;
		_selectedGoal = null;
		
		if(_routeSelecter != null)
		{
			_routeSelecter.Clear();
			_routeSelecter.RemoveRouteLine();
			_routeSelecter = null;
		}
		
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Uninit returns early when Init never ran, so an unused controller unhooks nothing.
		Uninit();
	}
	
	public virtual void onQuestGUISelectEvent(Hashtable data)
	{
		// A truthy VehicleSelect value is the chosen vehicle and leads to route selection, a falsy
		// one back to quest selection; a truthy RouteSelect value submits the shipment, a falsy
		// one returns to vehicle selection.
		string type = JSonUtil.GetValue<string>(data, "type");		
		object value = data["value"];

		switch(type)
		{
			case "VehicleSelect":
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(value))
			{
				// Stored before the state is built because RouteSelectState.Setup reads its
				// capacity immediately.
				_selectedVehicle = value as VehicleModel.Vehicle;
				state = CreateState(new RouteSelectState());
			}else{
				state = CreateState(new QuestSelectState());
				_selectedVehicle = null;
			}
			break;
			
			case "RouteSelect":
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(value))
			{
				//この先みんな待ちです
				state = CreateState(new LoadingState());
			}else
			{
				state = CreateState(new VehicleSelectBackState());
			}
			break;
		}

	}

	//クエスト用都市
	protected virtual SpotModel.Spot GetSpotModel(GameObject city)
	{
		// The object must carry a SpotComponent.
		SpotComponent com = city.GetComponent<SpotComponent>();
		return com.spot;
	}
	
	//----------
	// 現状維持
	//----------
	public override void Main(){}
	
	//コールバックをICallableとして渡す
	private class CallableAction<T> : Boo.Lang.ICallable
	{
		/// <summary>
		/// Lets the model calls, which take a Boo ICallable, hand back one typed result to a
		/// delegate.
		/// </summary>
		private Action<T> _action;
		
		public CallableAction(Action<T> action)
		{
			_action = action;
		}
		
		public object Call(object[] args)
		{
			// Only the first argument is passed on, cast to T; the return value is always null.
			_action((T)args[0]);
			return null;
		}
	}
	
	
	[System.Serializable]
	public class QeustSelectBaseState : IQuestSelectState
	{
		protected MapQuestSelectController c;
		protected AreaDataModel areaData;
		protected Transform map;
		/// <summary>
		/// Static, so all state instances share it: LoadingState raises it while the shipment
		/// request is open, and QuestDefaultState skips teardown while it is up.
		/// </summary>
		protected static bool isLoading = false;
		/// <summary>
		/// Clicks are ignored until this state's setup work, possibly an async reply, has finished.
		/// </summary>
		protected bool isSetupEnd = false;
		
		public virtual void Setup(MapQuestSelectController controller)
		{
			c = controller;
			map = c.map;
			areaData = c.areaData;
			map = c.map;
			Setup();
		}
		
		public virtual void Setup(){}
		
		public virtual bool OnClick()
		{
			if(!isSetupEnd)return false;
			// The mouse point becomes a map grid index and area data finds the spot object there;
			// taps on empty ground return false without reaching the subclass handler.
			Vector2 index = MapUtil.MousePointToIndex(map);
			GameObject hitObj = areaData.GetHitSpotObj(index);
			
			if(hitObj)
			{
				return this.OnClick(hitObj);
			}
			return false;
		}
		public virtual bool OnClick(GameObject hitObj){ return false; }
		
		
		protected virtual SpotModel.Spot GetSpotModel(GameObject city)
		{
			SpotComponent com = city.GetComponent<SpotComponent>();
			return com.spot;
		}
		

		protected virtual GameObject AddSelectQuestPanel(GameObject city, QuestModel.Quest quest)
		{
			// Placed 2 toward lower z from the city's world position, parented to the Info layer,
			// and any earlier panel for the same spot is destroyed and replaced.
			Vector3 pos = city.transform.position;
			pos.z -= 2;
			GameObject panel = c.iconFactory.MakeQuestSelectedBalloon(quest.reward_coin, pos);
			panel.transform.parent = c.infoLayer;
			
			SpotComponent com = city.GetComponent<SpotComponent>();
			SpotModel.Spot spot = com.spot;
			
			if(c._spotPanel.ContainsKey(spot.id))GameObject.Destroy(c._spotPanel[spot.id]);
			c._spotPanel[spot.id] = panel;
			return panel;
		}
		
	}
	
	[System.Serializable]
	public class QuestDefaultState : QeustSelectBaseState
	{
		public override void Setup()
		{
			// Tears the map down only if initialised and no shipment is loading; during a request
			// LoadingState's callback does the cleanup.
			if(!isLoading && c._isInit)
			{
				c.RemoveInfoLayerChildren();
				c.Uninit();
			}
		}
		public override bool OnClick(GameObject hitObj){return false;}
	}
	
	//非同期で動かすのでクリックイベント判定を変える必要がある
	[System.Serializable]
	public class QuestSelectState
		: QeustSelectBaseState
	{
		public Dictionary<int,QuestModel.ActiveQuest> active_quests;
		public List<QuestModel.Quest> quests;
		/// <summary>
		/// Maps a destination spot id to the quest shown there; CheckNext and AddRewards look
		/// quests up here.
		/// </summary>
		public Dictionary<int,QuestModel.Quest> cityQuests;
		protected QuestModel.Quest _selectedQuest;
		protected MapQuestSelectedPanel _selectedPanel;
		protected bool _isHighlighted;
		/// <summary>
		/// Set by EnterQuest so selectQuest sends no further request from this state.
		/// </summary>
		protected bool _isQuestDeside;
		protected bool _isAddedReward;
		
		public QuestSelectState()
		{
			this.quests = GameModels.user.AvailableQuests();
		}
		
		public override void Setup()
		{
			// Init runs first so infoLayer exists; clicks stay off until the active-quest call and
			// then the area's available-quest call have both answered, after which old balloons
			// are removed and SetMode redraws from the user model.
			c.Init();
			_isQuestDeside = false;
			_isHighlighted = false;
			c.AllHighLightSet(false);
			GameModels.quest.CallActive
			(
				new CallableAction<List<QuestModel.ActiveQuest>>(
				delegate(List<QuestModel.ActiveQuest> actives)
				{
					GameModels.quest.CallAvailable
					(
						AreaDataModel.GetAreaID(),
						new CallableAction<Hashtable>(
						delegate(Hashtable data2)
						{
							c.RemoveInfoLayerChildren();
							this.SetMode();
							isSetupEnd = true;
						})
					);	
				})
			);
		}
		
		public override bool OnClick(GameObject hitObj)
		{
			if(this.CheckNext(hitObj))
			{
				this.selectQuest();
				SoundManager.SE("select");
				return true;
			}else
			{
				SoundManager.SE("cant_select");
				return false;
			}
		}
		
		protected virtual void selectQuest()
		{
			// The shield raised here is dropped in OnQuestSelect. Tapping the already selected
			// goal makes CheckNext call EnterQuest first, so the selectQuest that follows in
			// OnClick sends nothing.
			if(_isQuestDeside == false)
			{
				EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", true);
				GameModels.quest.CallSelect(this._selectedQuest.id, new CallableAction<QuestModel.QuestDetail>(this.OnQuestSelect));
			}
		}

		protected virtual void OnQuestSelect(QuestModel.QuestDetail questDetail)
		{
			EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", false);
			// A null detail leaves this state in place so the player can pick again; otherwise the
			// detail is kept for route selection, the GUI is told, and the flow moves to vehicle
			// selection.
			if(questDetail == null)
			{
				Debug.LogWarning("Quest isn't abailable");
			}else
			{
				c._questDetail = questDetail;
				QuestModel.Quest param = this.MakeSelectEventParam(_selectedQuest);
				this.SendQuestSelectEvent(param);
				
				Debug.LogWarning("EnterQuest");
				this.EnterQuest();
			}
		}
		
		protected virtual QuestModel.Quest MakeSelectEventParam(QuestModel.Quest selected)
		{
			// An already started quest is sent as its active record so the GUI gets its progress.
			QuestModel.Quest selectedOrActive = null;
			if(this.active_quests.ContainsKey(selected.id))
			{
				selectedOrActive = this.active_quests[_selectedQuest.id];
			}else
			{
				selectedOrActive = _selectedQuest;
			}
			
			return selectedOrActive;
		}
		
		protected virtual void SendQuestSelectEvent(QuestModel.Quest selected)
		{
			string eventName = "QuestMapSelectEvent";
			Hash eventData = new Hash();
			eventData.Add("type", "QuestSelect");
			eventData.Add("value", selected);
			EventDispatcher.dispatchEvent<Hash>(eventName, eventData);
		}
		
		private Dictionary<int,QuestModel.ActiveQuest> ConvertListToDict(List<QuestModel.ActiveQuest> list)
		{
			// Dictionary.Add throws on a repeated quest id, so the list must hold each id once.
			Dictionary<int,QuestModel.ActiveQuest> dict = new Dictionary<int, QuestModel.ActiveQuest>();
			for(int i = 0; i < list.Count; i++)
			{
				QuestModel.ActiveQuest active = list[i];
				dict.Add(active.id, active);
			}
			return dict;
		}

		protected virtual void SetMode()
		{
			// Each quest gets a balloon over the first spot whose id equals its destination and
			// that has no parked vehicle. Example: quest 7 to spot 12 with two cargoes left shows
			// an active balloon at 12, and cityQuests[12] becomes quest 7.
			active_quests = this.ConvertListToDict(GameModels.user.ActiveQuests());
			quests = GameModels.user.AvailableQuests();
			cityQuests = new Dictionary<int, QuestModel.Quest>();
			List<GameObject> cities = areaData.cities;
			List<SpotModel.Spot> spots = areaData.spots;
			
			// Setup destroyed the old panels just before this call; here the table is emptied, or
			// created on first use.
			if(c._spotPanel != null)c._spotPanel.Clear();
			else c._spotPanel = new Dictionary<int, GameObject>();
			
			foreach(QuestModel.Quest quest in quests)
			{
				for(int j = 0; j < spots.Count; j++)
				{
					SpotModel.Spot spot = spots[j];
					int spotid = spot.id;
					if(spotid == quest.to && !areaData.spotsVehicles.ContainsKey(spotid))
					{
						QuestModel.ActiveQuest activeQuest = null;
						if(this.active_quests.ContainsKey(quest.id))
						{
							//アクティブクエストは残り荷物数が0じゃない場合はアクティブクエストとしてパネル表示する
							activeQuest = this.active_quests[quest.id];
							if(activeQuest.remaining_cargoes.Count == 0)
							{
								// Breaking here also ends the spot scan for this quest, so an
								// active quest with nothing left shows nowhere.
								break;
							}
						}
						GameObject panel = AddSummaryPanel(cities[j], quest, activeQuest);
						
						JSonUtil.AddDict<int, QuestModel.Quest>(this.cityQuests, spot.id, quest);
						break;
					}
				}
			}
			
			// A goal kept from an earlier pass, such as after backing out of vehicle selection, is
			// selected again.
			if(c._selectedGoal)CheckNext(c._selectedGoal);
		}

		protected virtual bool CheckNext(GameObject hitObj)
		{
			SpotModel.Spot spot = null;
			
			//パネルが表示中かつパネル都市をもう一度押された時 
			if(_selectedPanel && c._selectedGoal == hitObj)
			{
				this.EnterQuest();
				return true;
			}else
			{
				spot = this.GetSpotModel(hitObj);
			}

			//スポットにパネルがあるときは消す
			if(c._spotPanel.ContainsKey(spot.id))
			{
				GameObject.Destroy(c._spotPanel[spot.id]);
			}else
			{
				return false;
			}
			
			if(c._selectedCity)
			{
				// When another city is picked, the previous goal's selection balloon is swapped
				// back for a summary balloon with its reward label.
				if(c._selectedQuest != null && hitObj != c._selectedCity)
				{
					SpotModel.Spot s = c.GetSpotModel(c._selectedCity);
					
					if(c._spotPanel.ContainsKey(s.id))
					{
						GameObject.Destroy(c._spotPanel[s.id]);
						
						QuestModel.ActiveQuest activeQuest = null;
						if(this.active_quests.ContainsKey(c._selectedQuest.id))activeQuest = this.active_quests[c._selectedQuest.id];
						GameObject panel = this.AddSummaryPanel(c._selectedCity, c._selectedQuest, activeQuest);
						c.iconFactory.addRewardPanel(c._selectedQuest.reward_coin, panel);
					}
				}
			}
			
			c._selectedCity = hitObj;
			c._selectedGoal = hitObj;
			
			
			// Spots with a panel got it in SetMode together with a cityQuests entry, so this
			// lookup matches the check above.
			_selectedQuest = cityQuests[spot.id];
			c._selectedQuest = _selectedQuest;
			GameObject goalPanel = base.AddSelectQuestPanel(hitObj, _selectedQuest);
			
			c._spotPanel[spot.id] = goalPanel;
			_selectedPanel = goalPanel.GetComponent<MapQuestSelectedPanel>();
			_selectedPanel.AppealPleaseSelect();
			
			c.GetZoomableCamera().Move(hitObj.transform.position);
			
			// Highlighting and reward labels are added only on the first successful pick in this
			// state.
			if(!this._isHighlighted)
			{
				this.SetQuestCityHighLight();
				_isHighlighted = true;
			}
			
			
			//報酬を設定する
			if(!this._isAddedReward)
			{
				this.AddRewards();
				_isAddedReward = true;
			}
			
			return true;
		}
		
		protected virtual void AddRewards()
		{
			GameObject panel = null;
			QuestModel.Quest quest = null;
			foreach(int spot_id in c._spotPanel.Keys)
			{
				panel = c._spotPanel[spot_id];
				// The selection balloon shows its own reward, so it gets no extra label.
				if(panel == this._selectedPanel.gameObject)continue;
				//reward_coin
				quest = this.cityQuests[spot_id];
				float spot_reward_rate = this.getCityRewardRate(spot_id);
				// Coins times the city rate, truncated: 150 at rate 1.5 shows 225, 101 at 1.25
				// shows 126.
				c.iconFactory.addRewardPanel((int)(quest.reward_coin * spot_reward_rate), panel);
			}
		}

		// 都市レベルに応じた報酬量の倍率を取得
		protected virtual float getCityRewardRate(int spot_id)
		{
			// The rate is the master entry at city_level - 1, so a level-1 city uses the first
			// entry; spots the user has no record of use 1.0.
			var rewardBonuses = GameModels.master.city_level_bonuses;
			var userSpots     = GameModels.user.UserSpots();
			var rate          = 1.0f;

			// 報酬倍率を決定
			if (userSpots.ContainsKey(spot_id)) {
				var cityLevel = userSpots[spot_id].city_level;
				rate          = (float)rewardBonuses[cityLevel - 1] ;
			} else {
				return 1.0f;
			}

			return rate;
		}
		
		protected virtual void SetQuestCityHighLight()
		{
			// Expects every cityQuests key to have a _spotPanel entry; a panel Unity reports as
			// destroyed falls back to the overload that looks it up again.
			List<SpotModel.Spot> spots = areaData.spots;
			List<GameObject> cities = areaData.cities;
			
			for(int i = 0; i < spots.Count; i++)
			{
				SpotModel.Spot spot = spots[i];
				foreach(int spot_id in cityQuests.Keys)
				{
					if(spot.id == spot_id)
					{
						GameObject panel = c._spotPanel[spot_id];
						if(panel)
						{
							c.SetHighlight(true, spot, cities[i].transform,panel.transform);
						}else
						{
							c.SetHighlight(true, spot, cities[i].transform);
						}
						
						break;
					}
				}
			}
		}

		protected virtual GameObject AddSummaryPanel(GameObject city, QuestModel.Quest quest, QuestModel.ActiveQuest active_quest)
		{
			Vector3 pos = city.transform.position;
			// The balloon style follows quest type and whether the quest is active; an unknown
			// type logs an error and keeps the enum's default.
			bool isActive = active_quest == null ? false : true;
			
			MapObjIconFactory.QuestType questType = default(MapObjIconFactory.QuestType);
			
			//typesからtypesを選択する
			if(quest.type == QuestModel.QuestType.NORMAL)
			{
				questType = isActive ? MapObjIconFactory.QuestType.NORMAL_ACTIVE : MapObjIconFactory.QuestType.NORMAL;
			}
			else if(quest.type == QuestModel.QuestType.EXPANSION)
			{
				questType = isActive ? MapObjIconFactory.QuestType.EXPANSION_ACTIVE : MapObjIconFactory.QuestType.EXPANSION;
			}
			else if(quest.type == QuestModel.QuestType.PARTNER)
			{
				questType = isActive ? MapObjIconFactory.QuestType.PARTNER_ACTIVE : MapObjIconFactory.QuestType.PARTNER;
			}
			else
			{
				Debug.LogError("no muching type.");
			}
			
			// Same placement and replacement as AddSelectQuestPanel, but at the city's own z.
			GameObject panel = c.iconFactory.MakeQuestSummaryBalloon(questType, pos);
			panel.transform.parent = c.infoLayer;
			
			SpotComponent com = city.GetComponent<SpotComponent>();
			SpotModel.Spot spot = com.spot;
			
			if(c._spotPanel.ContainsKey(spot.id))GameObject.Destroy(c._spotPanel[spot.id]);
			c._spotPanel[spot.id] = panel;
			return panel;
		}		


		protected virtual void EnterQuest()
		{
			// The flag is set on this state after it has been replaced, stopping any late
			// selectQuest on it.
			_selectedPanel.Decide();
			c.state = c.CreateState(new VehicleSelectState()); 
			_isQuestDeside = true;
		}
		

	}
		
	
	//----------
	// クエスト選択状態/通常モード
	//----------
	[System.Serializable]
	public class QuestNormalModeState
		: QuestSelectState
	{
		/// <summary>
		/// The first confirmed quest in this state is announced through MapShippingEvent instead of
		/// QuestMapSelectEvent.
		/// </summary>
		protected bool _isFirstSelect;
		
		public QuestNormalModeState()
		{
			_isFirstSelect = true;
		}
		
		protected override void SetMode()
		{
			base.SetMode();
			
			//モードが変更されたらシャドウをしまう
			EventDispatcher.dispatchEvent<bool>("MapShadowActiveEvent", false);

			Debug.Log("[ALog] : Show all users");
			// Only user objects that are inactive get Show.
			foreach(KeyValuePair<string, GameObject> pair in areaData.users)
			{
				if(!pair.Value.active)
				{
					MapUserComponent userCom = pair.Value.GetComponent("MapUserComponent") as MapUserComponent;
					userCom.Show();
				}
			}
		}
		
		public override bool OnClick(GameObject hitObj)
		{
			// Also switches the MapController to quest-select mode, and a rejected tap plays no
			// sound.
			if(this.CheckNext(hitObj))
			{
				this.setMapControllerMode();
				this.selectQuest();
				
				SoundManager.SE("select");
				return true;
			}
			
			return false;
		}
		
		
		private void setMapControllerMode()
		{
			GameObject mapController = c.gameObject;
			MapController map_controller = mapController.GetComponent<MapController>();
			
			map_controller.SetMode(MapController.Mode.QUEST_SELECT);
		}
		
		protected override void OnQuestSelect(QuestModel.QuestDetail questDetail)
		{
			// Same flow as the base version, plus shadow handling and hiding every user on the
			// map.
			EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", false);
			if(questDetail == null)
			{
				Debug.LogWarning("Quest isn't abailable");
			}else
			{
				c._questDetail = questDetail;
				QuestModel.Quest param = this.MakeSelectEventParam(_selectedQuest);
				
				//初回シャドウを消す
				if(_isFirstSelect)
				{
					EventDispatcher.dispatchEvent<bool>("MapShadowActiveEvent", true);
					
					//初回はShippingEventで代用（早く呼ばれてしまうのを避けるためクエストの通信との兼ね合い）
					string eventName = "MapShippingEvent";
					Hash eventData = new Hash();
					eventData.Add("type", "QuestSelect");
					eventData.Add("value", param);
					EventDispatcher.dispatchEvent<Hash>(eventName, eventData);

					//タッチ系は早くよばれないようシールドを張る
					EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", true);
					_isFirstSelect = false;
				}else
				{
					//これでシャドウを表示したことに
					EventDispatcher.dispatchEvent<bool>("MapShadowActiveEvent", true);
					this.SendQuestSelectEvent(param);
				}
				
				
				Debug.Log("[ALog] : Hide all users");
				foreach(KeyValuePair<string, GameObject> pair in areaData.users)
				{
					MapUserComponent userCom = pair.Value.GetComponent("MapUserComponent") as MapUserComponent;
					userCom.Hide();
				}
				
				
				Debug.LogWarning("EnterQuest");
				this.EnterQuest();
			}
		}
		
	}
	
	
	//----------
	// 輸送手段選択状態
	//----------
	[System.Serializable]
	public class VehicleSelectState
		: QeustSelectBaseState
	{
		public override void Setup()
		{
			//シャドウをいれる
			EventDispatcher.dispatchEvent<bool>("MapShadowActiveEvent", true);
			// Taps are accepted but never handled; the state waits for the GUI's VehicleSelect
			// event.
			isSetupEnd = true;
		}
		public override bool OnClick(GameObject hitObj){ return false; }
	}
	
	
	//----------
	// 輸送手段選択状態へ戻る
	//----------
	[System.Serializable]
	public class VehicleSelectBackState
		: VehicleSelectState
	{
		public override void Setup()
		{
			//全てのハイライトを戻す
			c.RemoveInfoLayerChildren();
			c.AllHighLightSet(false);

			base.Setup();
			
			// The previous route is dropped so a new one is built when a vehicle is chosen again.
			if(c._routeSelecter != null)
			{
				c._routeSelecter.Clear();
				c._routeSelecter.RemoveRouteLine();
				c._routeSelecter = null;
			}
			
			isSetupEnd = true;
		}
	}
	
	
	//----------
	// ルート選択状態
	//----------
	[System.Serializable]
	public class RouteSelectState
		: QeustSelectBaseState
	{
		/// <summary>
		/// Number of spots on the route after the last pick; IsCapacityOver compares it with
		/// capacity and OnRouteSearch reports only when it is above zero.
		/// </summary>
		private int _selectedCityCount;
		private bool _isAddedBonuses;
		/// <summary>
		/// Maps a spot id to the cargo delivered there; the two bonus tables mark decoration and
		/// coin-tip spots, and all three are rebuilt in SetMode.
		/// </summary>
		private Dictionary<int,int> _spot_cargo;
		private Dictionary<int,bool> _spot_bonus_deco;
		private Dictionary<int,bool> _spot_bonus_tip;
		private int _vehilce_capacity;//選択されている輸送手段キャパシティ
		
		public override void Setup()
		{
			c.RemoveInfoLayerChildren();
			// The vehicle must already be set by the GUI event.
			_vehilce_capacity = c._selectedVehicle.capacity;

			//利用できる荷物の取得
			c._available_cargos = GameModels.user.AvailableCargoes();
			
			//近くの枝道を選ぶ
			this.SelectNeareastBranch();
			
			
			this.SetMode();
			
			isSetupEnd = true;
		}

		public override bool OnClick(GameObject hitObj)
		{
			if(this.CheckNext(hitObj))
			{
				SoundManager.SE("select");
				return true;
			}else
			{
				SoundManager.SE("cant_select");
				return false;
			}
		}
		
		private void SetMode()
		{
			_spot_cargo = new Dictionary<int, int>();
			_spot_bonus_deco = new Dictionary<int, bool>();
			_spot_bonus_tip = new Dictionary<int, bool>();
			_isAddedBonuses = false;

			
			//ルート選択機能を追加
			AreaModel.Area _master = c.areaData.master_area;
			// Built with OnRouteSearch as callback, the chosen vehicle and the area origin.
			c._routeSelecter
				= new MapRouteSelecter(new HashtableCallable(OnRouteSearch), c._selectedVehicle, new Vector2(_master.origin_x, _master.origin_y));
			
			Transform routeLayer = map.Find("Route");
			c._routeSelecter.AddRouteLine(c.routeRendererPrefab, routeLayer);
			
			List<GameObject> cities = areaData.cities;
			List<SpotModel.Spot> spots = areaData.spots;
			
			// Looked up again by id, so the quest must still be among the user's available quests.
			QuestModel.Quest quest = this.GetSelectedQuest(c._selectedQuest.id);
			
			//配送先種類別に才能を分ける
			Dictionary<SpotModel.CityType, List<CargoModel.Cargo>> quests_cargos = this.MakeQuestCargoDict(quest, c._available_cargos);
			
			// Each spot gets one role: goal balloon without labels, start marker, a cargo balloon
			// on an opened CITY spot matching a remaining cargo, or no highlight.
			for(int i = 0; i < spots.Count; i++)
			{
				GameObject city = cities[i];
				SpotModel.Spot spot = spots[i];
				
				//選択した都市
				if(city == c._selectedGoal)
				{
					GameObject panel = base.AddSelectQuestPanel(c._selectedGoal, c._selectedQuest);
					MapQuestSelectedPanel panelCom = panel.GetComponent<MapQuestSelectedPanel>();
					panelCom.ShowLabelContainer(false);
					c.SetHighlight(true, spot, city.transform,panel.transform);
				}
				else if(city == c._selectedStart)
				{
					Vector3 pos = c._selectedStart.transform.position;
					Transform marker = GameObject.Instantiate(c.startMarkPrefab, pos, Quaternion.identity) as Transform;
					marker.parent = c.infoLayer;
					
					c._spotPanel[spot.id] = marker.gameObject;
					c.SetHighlight(true, spot, city.transform, marker.transform);
				}else if(spot.is_opened && spot.type == SpotModel.Type.CITY)
				{
					GameObject panel = this.SetSpotCargo(spot, city, quests_cargos);
					if(panel)c.SetHighlight(true, spot, city.transform, panel.transform);
					else c.SetHighlight(false, spot, city.transform);
				}
				else
				{
					c.SetHighlight(false, spot, city.transform);
				}
			}
			
			//始点と終点を設定
			c._routeSelecter.AddStart(c._selectedStart);
			c._routeSelecter.AddGoal(c._selectedGoal);
		}

		//現在地から最寄の枝道を選択する
		public virtual void SelectNeareastBranch()
		{
			// The opened BRANCH spot closest in world space to the goal becomes both start and
			// current city; at least one such spot must exist.
			List<GameObject> cities = areaData.cities;
			List<SpotModel.Spot> spots = areaData.spots;
			List<Transform> positions = new List<Transform>();
			SpotModel.Spot spot = null;
			GameObject city = null;
			for(int i = 0; i < spots.Count; i++)
			{
				spot = spots[i];
				city = cities[i];
				if(spot.is_opened && spot.type == SpotModel.Type.BRANCH)
				{
					positions.Add(city.transform);
				}
			}
			
			Transform nearPos = GetNearestCityPosition(positions);
			c._selectedCity = nearPos.gameObject;
			c._selectedStart = nearPos.gameObject;
		}

		//最寄の都市を抽出
		private Transform GetNearestCityPosition(List<Transform> positions)
		{
			// A strictly smaller distance wins, so on ties the first listed branch stays; an empty
			// list yields null.
			float length = 999999;
			Transform nearPos = null;
			Transform goalTransform = c._selectedGoal.transform;
			
			foreach(Transform p in positions)
			{
				float distance = Vector3.Distance(p.position, goalTransform.position);
				if(distance < length)
				{
					length = distance;
					nearPos = p;
				}
			}
			
			return nearPos;
		}
		
		private GameObject SetSpotCargo(SpotModel.Spot spot, GameObject city, Dictionary<SpotModel.CityType, List<CargoModel.Cargo>> quests_cargos)
		{
			// Remaining cargo ids are checked in dictionary order and only the first whose type
			// equals the spot's city type is shown, so a spot carries at most one cargo; every id
			// must exist in _available_cargos.
			Dictionary<int,int> remaining = c._questDetail.remaining_cargoes;
			foreach(int cargo_id in remaining.Keys)
			
			{
				CargoModel.Cargo cargo = c._available_cargos[cargo_id];
				
				//スポットと荷物が合致したらに表示
				if(cargo.type == spot.cityType)
				{
					Vector3 pos = city.transform.position;
					// Cargo balloons are raised 15 and moved 500 toward lower z.
					pos.y += 15;
					pos.z -= 500;
					MapQuestHubBalloon icon = c.iconFactory.MakeCargoBalloon(cargo.id, pos);
					icon.transform.parent = c.infoLayer;
					icon.BallonAnimation(true);
					icon.ShowArrow(false);
					c._spotPanel[spot.id] = icon.gameObject;
					_spot_cargo.Add(spot.id,cargo_id);

					return icon.gameObject;
				}
			}
			return null;
		}
		
		private void SetBonuses()
		{
			// Each bonus gets a coin or decoration balloon that overwrites the spot's panel entry
			// and highlights the city; the flag is recorded even without a map object, and a
			// second bonus of one kind on a spot makes Add throw.
			var bonuses = c._questDetail.bonuses;
			MapQuestHubBalloon icon = null;
			foreach(QuestModel.Bonus bonus in bonuses)
			{
				GameObject city = c.areaData.GetSpotObj(bonus.spot_id);
				if(city)
				{
					Vector3 pos = city.transform.position;
					pos.y += 15;
					pos.z -= 2;
					
					if(bonus.type == QuestModel.BonusType.COIN)
					{
						icon = c.iconFactory.MakeBonusBalloon(bonus.amount, pos);
					}else
					{
						icon = c.iconFactory.MakeDocoBalloon(bonus.decoration_id, pos);
					}
					
					icon.transform.parent = c.infoLayer;
					icon.ShowArrow(false);
					c._spotPanel[bonus.spot_id] = icon.gameObject;
					
					//ハイライト
					
					SpotModel.Spot s = c.GetSpotModel(city);
					c.SetHighlight(true, s, city.transform, icon.transform);
				}
				
				if(bonus.type == QuestModel.BonusType.DECORATION)
				{
					_spot_bonus_deco.Add(bonus.spot_id, true);
				}else if(bonus.type == QuestModel.BonusType.COIN)
				{
					_spot_bonus_tip.Add(bonus.spot_id, true);
				}
			}
			
		}
		
		
		protected virtual bool CheckNext(GameObject hitObj)
		{
			//選択した都市
			if(hitObj == c._selectedStart || hitObj == c._selectedGoal)
			{
				// Start and goal are fixed ends of the route and cannot be toggled.
				return false;
			}else
			{
				SpotModel.Spot spot = c.GetSpotModel(hitObj);
				
				//パネルがないと反応しない
				if(!c._spotPanel.ContainsKey(spot.id))return false;
				
				//フラグを管理（制御）している理由はSetupでSetModeを呼ぶ限りこの変数も設定されてしまう事による
				if(!_isAddedBonuses)
				{
					this.SetBonuses();
					_isAddedBonuses = true;
				}
				
				//ルート選択状態に追加
				if(c._routeSelecter.IsRoutedSpot(spot) == false && IsCapacityOver(spot))
				{
					Debug.LogWarning("IsCapacityOver !!!");
					iPhoneUtils.Vibrate();
					return false;
				}
				
				//戻り値としてUnroutedを抜いたら、一番最後にselectしたやつ
				List<int> findUnrouted = c._routeSelecter.UpdateHub(spot);
				if(findUnrouted.Count == 0)
				{
					//ハイライト指定
					SwitchPanel(spot.id, true);
					_selectedCityCount = c._routeSelecter.GetRouteSpots().Count;
					SoundManager.SE("pick_luggage");
					return true;
				}else
				{
					//パネル削除からの通常色に戻す
					foreach(int spot_id in findUnrouted)
					{
						SwitchPanel(spot_id, false);
					}
				}
				
				List<SpotModel.Spot> route_spots = c._routeSelecter.GetRouteSpots();
				
				//荷物を選択していたらcount++
				if(route_spots.Count > 0)
				{
					// After removals the count is taken again from the remaining route.
					_selectedCityCount = route_spots.Count;
				}else
				{
					_selectedCityCount = 0;
				}
				
				return true;
			}
		}
		
		

		//ルートが確定されると内容をイベントでキャンバスに反映させる
		public virtual void OnRouteSearch(Hashtable data)
		{
			// count is the loaded weight, not the number of stops, so a coin-tip stop adds
			// nothing; gas falls back to 99 when the key is absent.
			if(_selectedCityCount > 0)
			{
				int distance = JSonUtil.GetIntValue(data, "distance");
				int time = JSonUtil.GetIntValue(data, "time");
				int gas = JSonUtil.GetIntValue(data, "gas", 99);
				
				Hashtable value = new Hash();
				value.Add("count", this.GetLoadedWeight());
				value.Add("distance", distance);
				
				//ガソリンはとりあえずmaxの値を入れておく
				value.Add("gas", gas);
				
				value.Add("time", time);
				value.Add("cargoes", this.GetRoutedCargoIDs());
				
				string eventName = "QuestMapSelectEvent";
				Hash eventData = new Hash();
				eventData.Add("type", "RouteSelect");
				eventData.Add("value", value);
				EventDispatcher.dispatchEvent<Hash>(eventName, eventData);
				
			Debug.Log("GetRoutedCargoIDs : " + this.GetRoutedCargoIDs());
			}else
			{
				string eventName = "QuestMapSelectEvent";
				Hash eventData = new Hash();
				eventData.Add("type", "RouteSelect");
				eventData.Add("value",false);
				
				EventDispatcher.dispatchEvent<Hash>(eventName, eventData);
			}
		}
		
		private int[] GetRoutedCargoIDs()
		{
			// Only cargo spots add an id, in the order GetRouteSpots returns them; bonus-only
			// stops are skipped.
			List<int> cargoIds = new List<int>();
			List<SpotModel.Spot> spots = c._routeSelecter.GetRouteSpots();
			foreach(SpotModel.Spot spot in spots)
			{
				if(_spot_cargo.ContainsKey(spot.id))
				{
					cargoIds.Add(_spot_cargo[spot.id]);
				}
			}
			int[] ids = cargoIds.ToArray();
			cargoIds = null;
			spots = null;
			return ids;
		}
		
		
		//上限に達していたら選択できない
		private bool IsCapacityOver(SpotModel.Spot spot)
		{
			//配送無しは上限でなくする
			if(_selectedCityCount < _vehilce_capacity)return false;
			//チップが受け取れる場合は上限でなくする
			if(_spot_bonus_tip.ContainsKey(spot.id))return false;
			// With capacity 3 and 2 spots picked the check ends before here; with 3 picked and a
			// route of two cargo spots and one decoration spot, the count reaches 3 and the tap is
			// refused unless the tapped spot pays a coin tip.
			int loaded_weight = 0;
			List<SpotModel.Spot> spots = c._routeSelecter.GetRoutes();
			foreach(SpotModel.Spot s in spots)
			{
				//配送先か装飾依頼先（重さとしてカウントする）
				if(_spot_cargo.ContainsKey(s.id) || _spot_bonus_deco.ContainsKey(s.id))
				{
					loaded_weight++;
					Debug.Log("loaded_weight:"+loaded_weight);
					
					if(loaded_weight >= _vehilce_capacity)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		//ロードした荷物の重さ
		private int GetLoadedWeight()
		{
			// Cargo and decoration spots weigh 1 each; coin-tip and plain stops weigh nothing.
			int loaded_weight = 0;
			List<SpotModel.Spot> spots = c._routeSelecter.GetRoutes();
			foreach(SpotModel.Spot s in spots)
			{
				if(_spot_cargo.ContainsKey(s.id) || _spot_bonus_deco.ContainsKey(s.id))
				loaded_weight++;
			}
			return loaded_weight;
		}
		
		
		
		protected virtual void SwitchPanel(int spot_id, bool selected)
		{
			// The spot must have a panel; only hub balloons can show the arrow, anything else logs
			// an error.
			GameObject panel = c._spotPanel[spot_id];
			MapQuestHubBalloon panelCom = panel.GetComponent<MapQuestHubBalloon>();
			if(panelCom)
			{
				if(selected)
				{
					panelCom.ShowArrow(true);
					panelCom.BallonAnimation(true);
				}
				else
				{
					panelCom.ShowArrow(false);
					panelCom.BallonAnimation(false);
				}
			}else
			{
				Debug.LogError("panel is : " + panel);
			}
		}
		
		
		//type(key)別の荷物の辞書を作る
		private Dictionary<SpotModel.CityType, List<CargoModel.Cargo>>
			MakeQuestCargoDict(QuestModel.Quest quest, Dictionary<int, CargoModel.Cargo> cargoes)
		{
			// Groups the quest's cargoes by type; every quest cargo id must exist in the given
			// table.
			Dictionary<int, int> questCargoIDs = quest.cargoes;
			Dictionary<SpotModel.CityType, List<CargoModel.Cargo>> quests_cargos = new Dictionary<SpotModel.CityType, List<CargoModel.Cargo>>();
			
			foreach(int id in questCargoIDs.Keys)
			{
				CargoModel.Cargo cargo = cargoes[id];
				if(!quests_cargos.ContainsKey(cargo.type))
				{
					quests_cargos.Add(cargo.type, new List<CargoModel.Cargo>());
				}
				quests_cargos[cargo.type].Add(cargo);
			}
			
			return quests_cargos;
		}
		
		private QuestModel.Quest GetSelectedQuest(int questID)
		{
			// Returns null when the quest is no longer available.
			List<QuestModel.Quest> available_quests = GameModels.user.AvailableQuests();
			foreach(QuestModel.Quest q in available_quests)
			{
				if(questID == q.id)return q;
			}
			
			return null;
		}
		
		
	}
	
	[System.Serializable]
	public class LoadingState
		: QeustSelectBaseState
	{
		public override void Setup()
		{
			isLoading = true;
			// makeAPIParam is evaluated when the request is sent, before the selecter is cleared
			// below, so the early clear does not touch the request.
			GameModels.shipping.CallCreate(c._selectedQuest, c._selectedVehicle, c._routeSelecter.makeAPIParam(),
				new CallableAction<Hashtable>(
				delegate(Hashtable data)
				{
					// On a good status the vehicle controller spawns the shipment's vehicle;
					// either way the map is torn down, loading ends and the raw reply reaches the
					// GUI as RequestGet.
					if(ServerModel.CheckStatus(data))
					{
						//常設のオブジェクトに任せる
						MapVehicleController vehicleController = c.GetComponent<MapVehicleController>();
						GameObject vehicleObj = vehicleController.MakeVehicle(JSonUtil.GetValue<ShippingModel.Shipping>(data, "shipping"));
					}
					
					c.RemoveInfoLayerChildren();
					c.Uninit();
					
					isLoading = false;
					
					 string eventName = "QuestMapSelectEvent";
                     Hash eventData = new Hash();
                     eventData.Add("type", "RequestGet");
                     eventData.Add("value",data);
                     EventDispatcher.dispatchEvent<Hash>(eventName, eventData);

					//同じクエストのをとるときのために終わらないと次へ進まないように
					isSetupEnd = true;
					
					
				})
			);
			
			if(c._routeSelecter != null)
			{
				c._routeSelecter.Clear();
				c._routeSelecter.RemoveRouteLine();
				c._routeSelecter = null;
			}
		}
		
		public override bool OnClick(GameObject hitObj){ return false; }

	}
	
	//全てのQuestのStateはこのインターフェースを実装します
	public interface IQuestSelectState
	{	
		void Setup();
		/// <summary>
		/// CreateState calls this overload; the base state binds the controller and then runs the
		/// parameterless hook.
		/// </summary>
		void Setup(MapQuestSelectController controller);
		bool OnClick();
	}
	
	
}
