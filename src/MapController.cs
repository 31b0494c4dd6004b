/*
 * Runs the map scene as a single shared controller. Start builds the area tiles and finds the
 * sub-controllers on the same GameObject. OnEnable registers event listeners and model observers,
 * then asks for continent data for the viewed user, own or partner; the reply runs OnContinentGet,
 * which places spots, decorations, offers and vehicles. Pointer input goes to the sub-controller
 * picked by the current Mode, and the shipping, decoration and quest events change that mode.
 * Server update callbacks change the shipping models and update the vehicles and spot icons, and
 * Dispose, called from OnDestroy, removes what OnEnable registered.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class MapController : MapBaseController
{
	public Transform map;
	/// <summary>
	/// The current mode decides which sub-controller GetController returns for the four pointer
	/// handlers.
	/// </summary>
	public enum Mode { NORMAL, QUEST_SELECT, DECORATION, PARTNER, RUIN };
	Mode mode = Mode.NORMAL;

	/// <summary>
	/// Start fills these by GetComponent, so each one is null if its component is missing from this
	/// GameObject.
	/// </summary>
	MapQuestSelectController mapQuestSelectController;
	MapVehicleController mapVehicleController;
	MapNormalController mapNormalController;
	MapDecorationController mapDecorationController;
	MapSpotController mapSpotController;
	MapRuinController mapRuinController;

	/// <summary>
	/// Last value given to OnQuestShowEvent; OnArrive and OnRelayAccepted pass it back in to
	/// restore the quest display after spot icons change.
	/// </summary>
	bool _isShowQuest;

	// Singleton
	static MapController instance;
	/// <summary>
	/// The first instance becomes the singleton; any later instance only logs and stays alive, but
	/// Instance() keeps returning the first one.
	/// </summary>
	public override void Awake()
	{		
	    base.Awake();
		if (instance) LogUtil.LogA("Map Controller is singlton class", "");
		else 			instance = this;
	}
	public static MapController Instance()
	{
		return instance;
	}

	public virtual IEnumerator Start()
	{
		Resources.UnloadUnusedAssets();
		SpotFactory.Init ();

		mapQuestSelectController = gameObject.GetComponent<MapQuestSelectController>();
		mapVehicleController = gameObject.GetComponent<MapVehicleController>();
		mapNormalController = gameObject.GetComponent<MapNormalController>();
		mapDecorationController = gameObject.GetComponent<MapDecorationController>();
		mapSpotController = gameObject.GetComponent<MapSpotController>();
		// A ruined user who has finished the shipping tutorial gets a ruin controller added at
		// runtime and starts in RUIN mode instead of NORMAL.
		if (GameModels.user.IsRuined() && TutorialController.FinishCheck("TutorialShipping")){
			mapRuinController = gameObject.AddComponent<MapRuinController>();
			mode = Mode.RUIN;
		}

		var maker = map.gameObject.GetComponent<MapMaker>();
		if (maker) {
			var mapsTransform = maker.transform.Find("Maps");
			// These defaults apply to area 99 only; every other area uses 10x6 tiles and the 30x30
			// zero position, which is set before MakeArea runs.
			var tileWidth = 6;
			var tileHeight = 5;

			var areaId = AreaDataModel.GetAreaID();
			if(areaId != 99){
				tileWidth = 10;
				tileHeight = 6;
				MapUtil.SetZeroPosition(MapUtil.MapSize.SIZE_30x30);
			}
			else {
				tileWidth = 6;
				tileHeight = 5;
				MapUtil.SetZeroPosition(MapUtil.MapSize.SIZE_20x20);
			}
			maker.MakeArea(areaId, tileWidth, tileHeight, mapsTransform);
		}
		else Debug.LogWarning("404 MapMaker not found.");

		var size = 200;
		ZoomableCamera.GetInstance().SetZoom(size);

		yield break;
	}

	/// <summary>
	/// partner_id stays null when no partner user is set, which asks for the player's own
	/// continent.
	/// </summary>
	public virtual void OnEnable(){

		string partner_id = null;
		if (GameModels.partner_user != null) 
		{
			partner_id = GameModels.partner_user.UserId();
			Debug.LogWarning("partner_id:"+partner_id);
		}
		else Debug.LogWarning("partner_id?:"+partner_id);

		EventDispatcher.addEventListener("MapShippingEvent", this, "OnMapShippingEvent");
		EventDispatcher.addEventListener("MapDecoEvent", this, "OnMapDecoEvent");
		EventDispatcher.addEventListener("DecorationGUIEvent", this, "OnDecorationGUIEvent");
		EventDispatcher.addEventListener("QuestShowEvent", this, "OnQuestShowEvent");

		EventDispatcher.addEventListener("MapSpotUpgradeEvent", this, "OnMapSpotUpgradeEvent");

		EventDispatcher.addEventListener("MapDecorationGet", this, "OnMapDecoGetEvent");

		ServerUpdateListener.getInstance().AddObserver(this);
		GameModels.shipping.AddObserver(this);
		GameModels.relay.AddObserver(this);
		
		var areaId = AreaDataModel.GetAreaID();
		// Every area except 99 is requested as area 1, while OnContinentGet still gets the real
		// id; for example, areaId 3 requests area 1 and then builds area 3.
		var area = (areaId != 99) ? 1 : 99;
		var sw = TimeUtil.CreateStopWatch();
		GameModels.continent.CallPertnerGet(area, partner_id, new CallableAction<object>((data)=>{
			TimeUtil.LogStopWatch(sw, "api & model set continent/get");
			var sw2 = TimeUtil.CreateStopWatch();
			// OnContinentGet has no yield before its end, so StartCoroutine_Auto runs its whole
			// body at once and sw2 times the full build.
			StartCoroutine_Auto(OnContinentGet(areaId));
			TimeUtil.LogStopWatch(sw2, "total OnContinentGet");
		}));
	}
	
	/// <summary>
	/// The PlayerPrefs keys carry the user id, so each account keeps its own quest flag and on/off
	/// state.
	/// </summary>
	public virtual void QuestShow()
	{
		var quest_flag = PlayerPrefs.GetString("QuestFirstStarted" + GameModels.user.UserId());//クエスト操作済みかのFlag
		var state = 0;
		// Clearing the flag here makes every call before the tutorial is finished take the
		// first-open path, which resets QuestPlaying to 0.
		if(!TutorialController.FinishCheck("TutorialShipping")) quest_flag = "";//チュートリアル未完了時は初期化する（初回は飛ばす）
		var str = "";
		
		
		if(quest_flag==""){//初めてクエストを開くとOFF状態で表示される
			PlayerPrefs.SetString("QuestFirstStarted" + GameModels.user.UserId(), "Started");
			PlayerPrefs.SetInt("QuestPlaying" + GameModels.user.UserId(), 0);
			str = "Off";
		}else{
			// GetInt returns 0 for a missing key, so a missing key shows Off, and any value other
			// than 0 and -1 shows On.
			state = PlayerPrefs.GetInt("QuestPlaying" + GameModels.user.UserId());
			// The reset to 0 is local only; the stored -1 stays in PlayerPrefs.
			if(state ==  -1){//未定義の場合は最初からやる
				state = 0;
			}
			if(state == 0) str = "Off";
			else str = "On";
		}
		if(str == "On") OnQuestShowEvent(true);
		else OnQuestShowEvent(false);
	}

	public override void OnDestroy()
	{
		Resources.UnloadUnusedAssets();
		Dispose ();

		// The partner map data is dropped when the scene has changed or when the change is partner
		// map to own map.
		if (SceneController.currentScene != SceneController.beforeScene || 
		    SceneController.typeChange == SceneController.TypeChange.PARTNERMAP_TO_MAP)
		 //if so, destroy partner map data at field.
			GameModels.partner.DestroyPartnerMap();
	}

	public virtual void Dispose(){
		EventDispatcher.removeEventListener("MapShippingEvent", this, "OnMapShippingEvent");
		EventDispatcher.removeEventListener("MapDecoEvent", this, "OnMapDecoEvent");
		EventDispatcher.removeEventListener("DecorationGUIEvent", this, "OnDecorationGUIEvent");
		EventDispatcher.removeEventListener("QuestShowEvent", this, "OnQuestShowEvent");
		EventDispatcher.removeEventListener("MapSpotUpgradeEvent", this, "OnMapSpotUpgradeEvent");
		EventDispatcher.removeEventListener("MapDecorationGet", this, "OnMapDecoGetEvent");
		
		ServerUpdateListener.getInstance().RemoveObserver(this);
		GameModels.shipping.RemoveObserver(this);
		GameModels.relay.RemoveObserver(this);
	}
	
	public virtual void OnDisable()
	{
	}
	
	public override void OnMapDown()
	{
		// The forwarding depends on GetController returning a component for the current mode; if
		// it returns null, these calls throw.
		GetController(mode).OnMapDown();
	}
	public override void OnMapDrag()
	{
		GetController(mode).OnMapDrag();
	}
	public override void OnMapUp()
	{
		GetController(mode).OnMapUp();
	}
	public override void OnMapClick()
	{
		GetController(mode).OnMapClick();
	}
	
	MapBaseController GetController(Mode mode)
	{
		MapBaseController ret = null;

		switch (mode)
		{
		case Mode.NORMAL: 			ret = mapNormalController; 			break;
		case Mode.QUEST_SELECT: 	ret = mapQuestSelectController; 	break;
		case Mode.DECORATION: 		ret = mapDecorationController; 		break;
		// mapRuinController is only non-null when Start added it.
		case Mode.RUIN:				ret = mapRuinController;			break;
		}
		
		return ret;
	}

	UserDataModel GetUserModel()
	{
		// A non-null partner_user means the partner's map is shown, so all loading reads that
		// user's data.
		return GameModels.partner_user == null ? GameModels.user : GameModels.partner_user;
	}
	
	#region override event handler
	public virtual void SetMode(MapController.Mode m){
		mode = m;
	}
	public virtual void OnMapShippingEvent(object b)
	{
		// The payload arrives as object and goes through Boo's ToBool; true enters quest select,
		// false returns to normal and resets the quest controller to its normal-mode state.
		if(Boo.Lang.Runtime.RuntimeServices.ToBool(b)) mode = Mode.QUEST_SELECT;
		else {
			mode = Mode.NORMAL;

			mapQuestSelectController.Dispose();
			mapQuestSelectController.CreateState (new MapQuestSelectController.QuestNormalModeState());
			Resources.UnloadUnusedAssets();
		}
	}
	public virtual void OnMapDecoEvent(bool b)
	{
		if(b) {
			mode = Mode.DECORATION;
			// Entering and leaving decoration mode are sent to the decoration controller as
			// "Start" and "Save".
			mapDecorationController.SetMode ("Start", 0);
		} else {
			mode = Mode.NORMAL;
			mapDecorationController.SetMode ("Save", 0);
		}
	}
	public virtual void OnDecorationGUIEvent(Hashtable data){
		// "Start" enters decoration mode, "Exit", "Save" and "Cancel" leave it, and any other
		// type, null included, stays in decoration mode; the raw "value" entry is passed on
		// unchanged.
		var type = JSonUtil.GetValue<string>(data, "type");
		// exitは作ったらいらない。save, cancel, start
		if(type == "Start") mode = Mode.DECORATION;
		else if(type ==  "Exit" || type == "Save" || type == "Cancel") mode = Mode.NORMAL;
		else mode = Mode.DECORATION;
		
		mapDecorationController.SetMode (type, data["value"]);
	}
	public virtual void OnQuestShowEvent(bool b){
		if(b) mapQuestSelectController.CreateState (new MapQuestSelectController.QuestNormalModeState());
		else mapQuestSelectController.CreateState (new MapQuestSelectController.QuestDefaultState());
		_isShowQuest = b;
	}
	public virtual void OnMapSpotUpgradeEvent(int spot_id){
		// The coroutine runs on the spot controller, so it belongs to that component and not to
		// this one.
		mapSpotController.StartCoroutine (mapSpotController.UpgradeSpot (spot_id));
	}

	public virtual void OnMapDecoGetEvent(int deco_id){
		mapDecorationController.AddDecoration(deco_id);
	}
	#endregion
	
	/// <summary>
	/// Creates 30x30 empty markers under the area map, named by index; for example, i=2, j=5 gives
	/// "x2_y5" at IndexToPosition3D(2, 5).
	/// </summary>
	protected virtual void TestTileLocate()
	{
		var size = 30;
		for (var j = 0; j < size; ++j)
		{
			for (var i = 0; i < size; ++i)
			{
				var g = new GameObject();
				g.name = "x" + i + "_y" + j;
				g.transform.parent = areaData.map;
				g.transform.localPosition = MapUtil.IndexToPosition3D(i, j);
			}
		}
	}

	public virtual void OnDummyEvent(object val)
	{
		Debug.Log("OnDummyEvent:" + val);
	}

	/// <summary>
	/// areaData must be initialised first, because spots, decorations and the move-area button all
	/// attach to it.
	/// </summary>
	public virtual IEnumerator OnContinentGet(int area_id)
	{
		var user = GetUserModel();
		
		areaData.Initialize(area_id, map);
		
		var area = GameModels.master.areas[area_id];
		var spotsLlocal = user.UserSpots();
		List<DecorationModel.UserDecoration> userDecorations = null;
		// userDecorations stays null when the user has nothing stored for this area, which the
		// decoration loop checks.
		if (user.UserDecorations().ContainsKey(area_id) )
			userDecorations = user.UserDecorations()[area_id];
		
		// Spot: create, from Usermodel & Mastermodel
		var spots = GameModels.master.area_spots[System.Convert.ToInt16(area_id)];
		var spotsObj	= map.Find("Spots");
		var sw = TimeUtil.CreateStopWatch();
		foreach (int id in spots.Keys) 
		{
			var spot = SpotModel.Convert(id, spots[id], spotsLlocal[id], new Vector2(area.origin_x, area.origin_y));
			var obj = SpotFactory.Create(spot, spotsObj);
			areaData.AddSpot(spot, obj);
		}
		TimeUtil.LogStopWatch(sw, "spots, make");

		// Decoration: create, from UserModel & Mastermodel
		sw = TimeUtil.CreateStopWatch();
		if (userDecorations != null)
		{
			for(var i = 0; i < userDecorations.Count; ++i){
				mapDecorationController.AddDecoration(userDecorations[i]);
			}
		}
		else  Debug.Log("Don't have any decoration in area:" + area_id);

		var baseLocations = area.decoration_loc;
		for (var i = 0; i < baseLocations.Count; ++i) {
			mapDecorationController.AddSpecialDecoBase(baseLocations[i]);
		}
		TimeUtil.LogStopWatch(sw, "deco, make");

		// Offer
		sw = TimeUtil.CreateStopWatch();
		var claimables = user.ClaimableOffers();
		foreach (string id in claimables.Keys) {
			var claimable = claimables[id];
			mapSpotController.SetClaimableOffer(claimable);
		}

		// Vehicle
		var shippings = user.Shippings();
		LogUtil.LogA("count shipping", shippings.Count);
		foreach (string id in shippings.Keys) {
			var shipping = shippings[id];
			
			// Shippings bound for other areas are skipped; finished ones show nothing; arrived
			// ones get a spot icon on the player's own map only; shippings still on the way get a
			// vehicle.
			if (shipping.to.area != AreaDataModel.GetAreaID()) continue;
			else if (shipping.is_completed)	{ Debug.Log("shipping is_completed");	}
			else if (shipping.is_transferred && !GameModels.IsPartnerMap()) 
			{
				Debug.Log("shipping is_transferred");
				mapSpotController.SetShippings(shipping);
			}
			else if(!shipping.is_transferred)
				mapVehicleController.MakeVehicle(shipping);
		}
		TimeUtil.LogStopWatch(sw, "vehicle make");

		// The quest controller starts in its default state after every load, whatever the stored
		// quest preference is.
		mapQuestSelectController.CreateState (new MapQuestSelectController.QuestDefaultState());

		if (!GameModels.IsPartnerMap())
		{
			var b = new MapBuilder(areaData, GetComponent<MapObjIconFactory>());
			b.MakeMoveAreaButton();
		}
		
		if (GameModels.user.IsRuined()){
			// No need to progress Tutorial.
		}else{
			// The dummy listener exists only during this one dispatch; ruined users never receive
			// MapReadyEvent.
			EventDispatcher.addEventListener("MapReadyEvent", this, "OnDummyEvent");
			EventDispatcher.dispatchEvent<bool>("MapReadyEvent", true);
			EventDispatcher.removeEventListener("MapReadyEvent", this, "OnDummyEvent");
		}
		
		EventDispatcher.dispatchEvent<bool>("MapWipeReadyEvent", true);
		EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", false);
		// Centres the camera on the middle index of the area; for example, a 30x30 area targets
		// index (15, 15).
		ZoomableCamera.GetInstance().Move(areaData.map.TransformPoint(MapUtil.IndexToPosition(area.width * 0.5f, area.height * 0.5f)));
		
		// Partner maps stop here, so teaser users are only added on the player's own map after the
		// shipping tutorial.
		if (GameModels.IsPartnerMap()) yield break;
		
		if(TutorialController.FinishCheck("TutorialShipping")) MakeUserMoving();
		
		yield break;
	}

	/// <summary>
	/// Adds at most half the area width in teaser users; for example, width 30 gives 15. Teasers
	/// from within UPDATE_TEASER_TIME seconds are reused from the cache, and otherwise 100 are
	/// requested.
	/// </summary>
	public virtual void MakeUserMoving()
	{
		MapUserComponent.initedCities = false;

		var USER_DISPLAY_NUM = areaData.master_area.width / 2;
		if (Time.time - MapGlobalController.CurrentTime < MapGlobalController.UPDATE_TEASER_TIME){
			LogUtil.LogA("Get from cache", "");
			var size = MapGlobalController.Teasers.Count;
			if (USER_DISPLAY_NUM < size) size = USER_DISPLAY_NUM;
			for(var i = 0; i < size; ++i){
				var user = MapGlobalController.Teasers[i];
				GameModels.user.AddUser (user);
			}
			return;
		}

		// The timestamp is set before the request, so another call inside the window reads the
		// cached list even while this request is still pending.
		MapGlobalController.CurrentTime = Time.time;
		LogUtil.LogA("Get from server", "");
		GameModels.teaser_user.CallList(100, new CallableAction<int, List<UserModel.User>>((count, users)=>{
			if(count > 0)
			{
				var size = users.Count;
				if (USER_DISPLAY_NUM < size) size = USER_DISPLAY_NUM;
				LogUtil.LogA("count teaser user", size);
				for(var i = 0; i <size; ++i){
					var user = users[i];
					GameModels.user.AddUser (user);

				}
				MapGlobalController.Teasers = users;
			}
		}));

	}

	/// <summary>
	/// Marks the shipping as arrived and stops its boost; the spot icon and quest refresh only
	/// happen if a vehicle for it was actually removed.
	/// </summary>
	public virtual void OnArrive(UpdateModel.BaseUpdate update){
		var arriv = update as UpdateModel.Arrive;
		var dic = GameModels.user.Shippings();
		if (!dic.ContainsKey(arriv.shipping_id) ) Debug.LogWarning("dont contains shipping:" + arriv.shipping_id);
		else{
			var shipping = dic[arriv.shipping_id];
			shipping.is_transferred = true;
			shipping.is_boosting = false;
			Debug.LogWarning ("ONARRIVE");
			if(mapVehicleController.RemoveVehicle(arriv.shipping_id))
			{
				mapSpotController.SetShippings(shipping);
				if(mode != MapController.Mode.QUEST_SELECT) OnQuestShowEvent (_isShowQuest);
			}
		}
	}

	public virtual void OnGiftRefunded(UpdateModel.BaseUpdate update){

	}

	public virtual void OnRelayAccepted(UpdateModel.BaseUpdate update){
		var accept = update as UpdateModel.RelayAccepted;
		var offer_id = accept.offer_id;
		Debug.LogWarning ("ON_RELAY_ACCEPTED");
        // The claimable offers are refreshed from the server before offer_id is read from the
        // user's dictionary.
        GameModels.relay.CallClaimable(new HashtableCallable((data)=>{
			var dic = GameModels.user.ClaimableOffers();
			GameModels.user.ClaimableOffers(dic);
			mapSpotController.SetClaimableOffer(dic[offer_id]);
			if(mode != MapController.Mode.QUEST_SELECT) OnQuestShowEvent (_isShowQuest);
		}));
	}

	public virtual void OnCheer(UpdateModel.BaseUpdate update){
		var cheer = update as UpdateModel.Cheer;
		// Cheers from others and the player's own cheers both go to the vehicle with the elapsed
		// time from the update.
		mapVehicleController.CheerVehicle(cheer.shipping_id, cheer.elapsed);
		Debug.LogWarning ("ONARRIVE");
	}
	public virtual void OnOwnCheer(UpdateModel.BaseUpdate update){
		var cheer = update as UpdateModel.OwnCheer;
		mapVehicleController.CheerVehicle(cheer.shipping_id, cheer.elapsed);
	}
	public virtual void OnFinish (ShippingModel.Shipping shipping)
	{
		// The Unity object check skips the icon removal once the spot controller is gone or was
		// never found.
		if (mapSpotController) mapSpotController.RemoveIcon(shipping);
	}
	public virtual void OnFinish (RelayModel.Claimable claimable)
	{
		if (mapSpotController) mapSpotController.RemoveIcon(claimable);
	}
	//マップ
	public override void Main()
	{
		
	}
}
