/*
 * Models deliveries between master spots and wraps the shipping server API. A Shipping is parsed
 * from a server Hashtable into ordered Segments, and each segment is stamped with the cumulative
 * time at which it ends. Progress is tracked locally: each GetElapsed call adds the
 * realtimeSinceStartup delta since the previous call, capped at the shipping's total time, and the
 * current segment is found from that elapsed value. The Call* methods send a request through
 * CallApi and turn off the loading shield in the response handler. On success they update
 * GameModels.user (or partner_user for partner lists) before invoking the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ShippingModel : ServerModel
{
	[System.Serializable]
	public enum SegmentType
	{
		ROAD,
		TRAIN,
		SHIP,
		AIR,
	};
	
	[System.Serializable]
	public class Segment
	{
		public SpotModel.MasterSpot from;
		public SpotModel.MasterSpot to;
		public SegmentType type;
		public int distance;
		public int time;
		internal int total_time;
		public List<Vector2> path;
	
		/// <summary>
		/// Looks up both endpoints by id in the master spot table, so an unknown id throws
		/// KeyNotFoundException. total_time is left at 0 here; the Shipping constructor fills it
		/// in.
		/// </summary>
		public Segment(Hashtable data)
		{
			Dictionary<int, SpotModel.MasterSpot> spots = GameModels.master.spots;
			from = spots[JSonUtil.GetIntValue(data,"from")];
			to   = spots[JSonUtil.GetIntValue(data,"to")];
			type = getSegmentType(JSonUtil.GetValue<string>(data, "type"));
			distance= JSonUtil.GetIntValue(data,"distance");
			time    = JSonUtil.GetIntValue(data,"time");
			ArrayList pathArr = JSonUtil.GetValue<ArrayList>(data, "path");
			initPath(pathArr);
		}
	
		/// <summary>
		/// The path always starts at from's coordinates and ends at to's, with the server waypoints
		/// in between, so two waypoints give four points.
		/// </summary>
		void initPath(ArrayList pathArr)
		{
			path = new List<Vector2>();
			path.Add(new Vector2(from.x, from.y));
			for (int i = 0 ; i < pathArr.Count ; i ++) {
				ArrayList ot = pathArr[i] as ArrayList;
				path.Add(JSonUtil.ArrayListToVector2(ot));
			}
			path.Add(new Vector2(to.x, to.y));
		}
	
		/// <summary>
		/// An unknown string is logged, and the default enum value, ROAD (0), is returned.
		/// </summary>
		SegmentType getSegmentType(string str)
		{
			SegmentType r = new SegmentType();
			switch (str) {
			case "road" : r = SegmentType.ROAD;  break;
			case "train": r = SegmentType.TRAIN; break;
			case "ship" : r = SegmentType.SHIP;  break;
			case "air"  : r = SegmentType.AIR;   break;
			default: Debug.LogError("no such type:" + str); break;
			}
			return r;
		}
		
		/// <summary>
		/// total_time is this segment's cumulative end, so the segment covers total_time - time to
		/// total_time. With segment times 10 and 20, the second has total_time 30: shipping elapsed
		/// 5 gives 0, 15 gives 15+20-30=5, and 35 gives 20.
		/// </summary>
		public virtual int GetSegmentElapsed(int shipping_elapsed)
		{
			if (shipping_elapsed > total_time) return time;
			if (shipping_elapsed < total_time - time) return 0;
			return shipping_elapsed + time - total_time;
		}

		/// <summary>
		/// Same clamping as the int overload, keeping fractional elapsed values.
		/// </summary>
		public virtual double GetSegmentElapsed(double shipping_elapsed)
		{
			if (shipping_elapsed > total_time) return time;
			if (shipping_elapsed < total_time - time) return 0;
			return shipping_elapsed + time - total_time;
		}
	}
	
	/// <summary>
	/// Maps a segment type to a sound-effect key; there is no default case, so any other value
	/// plays nothing.
	/// </summary>
	public static void PlaySoundByVehicleType(ShippingModel.SegmentType seg_type)
	{
		switch (seg_type) {
		case ShippingModel.SegmentType.ROAD:
			SoundManager.SE("track");
			break;
		case ShippingModel.SegmentType.TRAIN:
			SoundManager.SE("train");
			break;
		case ShippingModel.SegmentType.SHIP:
			SoundManager.SE("ship");
			break;
		case ShippingModel.SegmentType.AIR:
			SoundManager.SE("airplane");
			break;
		}
	}
	
	[System.Serializable]
	public class UserVehicle
	{
		public string id;
		public int remaining;
		public int vehicle_id;

		/// <summary>
		/// remaining becomes -1 when the key is absent.
		/// </summary>
		public UserVehicle(Hashtable data)
		{
			id         = JSonUtil.GetValue<string>(data,"id");
			remaining  = JSonUtil.GetIntValue(data,"remaining", -1);
			vehicle_id = JSonUtil.GetIntValue(data,"vehicle_id");
		}
	}
	
	[System.Serializable]
	public class ShippingCargo
	{
		public int spot;
		public int id;
		public int num;
		public int weight;

		public ShippingCargo(Hashtable data)
		{
			spot = JSonUtil.GetIntValue(data,"spot");
			id   = JSonUtil.GetIntValue(data,"id");
			num  = JSonUtil.GetIntValue(data,"num");
			weight=JSonUtil.GetIntValue(data,"weight");
		}
	}
	
	[System.Serializable]
	public class ShippingCheer
	{
		public UserSettingModel.User user;
		public double time;
		
		/// <summary>
		/// Leaves user null and time 0.
		/// </summary>
		public ShippingCheer()
		{
		}
		
		public ShippingCheer(Hashtable data)
		{
			user= new UserSettingModel.User(JSonUtil.GetValue<Hashtable>(data, "user"));
			time= JSonUtil.GetValue<double>(data, "time");
		}
	}

	[System.Serializable]
	public class Shipping
	{
		public string id;
		public int used_gas;
		public int gas;
		public int distance;
		public double started_at;
		public int time;
		public SpotModel.MasterSpot from, to;
		public List<Segment> segments;
		public UserVehicle user_vehicle;
		public bool is_transferred;
		public bool is_completed;
		public bool is_boosting;
		public List<ShippingCheer> cheers;
		public int quest_id = -1;
		protected QuestModel.QuestType quest_type;
		public List<ShippingCargo> cargoes;
		public List<QuestModel.Bonus> bonuses;
		private double elapsed;
		private double elapsed_time;
		private float _started_time;

		/// <summary>
		/// A missing or non-positive started_at is replaced with the current Unix time.
		/// </summary>
		public Shipping(Hashtable data)
		{
			id          = JSonUtil.GetValue<string>(data,"id");
			used_gas    = JSonUtil.GetIntValue(data, "used_gas", 0);
			gas         = JSonUtil.GetIntValue(data, "gas", 0);
			distance    = JSonUtil.GetIntValue(data,"distance");
			started_at  = JSonUtil.GetValue<double>(data,"started_at", -1);
			if (started_at <= 0) started_at = TimeUtil.GetUnixTime();
			time        = JSonUtil.GetIntValue(data,"time", 0);
			Dictionary<int, SpotModel.MasterSpot> spots = GameModels.master.spots;
			from = spots[JSonUtil.GetIntValue(data,"from")];
			to   = spots[JSonUtil.GetIntValue(data,"to")];
			segments = new List<Segment>();
			ArrayList arr = JSonUtil.GetValue<ArrayList>(data, "segments");
			// tt accumulates segment times in order, so times 10, 20 and 5 give total_time values
			// 10, 30 and 35; GetCurrentSegmentIndex relies on this ascending order.
			int tt = 0;
			for(int i = 0 ; i < arr.Count ; i ++){
				Segment seg = new Segment(arr[i] as Hashtable);
				tt += seg.time;
				seg.total_time = tt;
				segments.Add(seg);
			}
			user_vehicle = new UserVehicle(JSonUtil.GetValue<Hashtable>(data, "user_vehicle"));
			is_transferred = JSonUtil.GetValue<bool>(data,"is_transferred", false);
			is_completed    = JSonUtil.GetValue<bool>(data,"is_completed", false);
			// Server elapsed is read as an int, and realtimeSinceStartup is recorded as the anchor
			// that GetElapsed measures local progress from.
			elapsed     = JSonUtil.GetIntValue(data,"elapsed", 0);
			elapsed_time= Time.realtimeSinceStartup;
			cheers      = new List<ShippingCheer>();
			ArrayList ca = JSonUtil.GetValue<ArrayList>(data, "cheers", null);//multi cheer
			if (ca != null) {
				for (int i = 0; i < ca.Count; i ++) {
					Hashtable item = ca[i] as Hashtable;
					cheers.Add(new ShippingCheer(item));
				}
			}
			// Without a quest entry, quest_id stays -1, which IsPartnerShipping treats as a
			// partner shipping.
			Hashtable quest = JSonUtil.GetValue<Hashtable>(data, "quest", null);
			if (quest != null) {
				quest_id = JSonUtil.GetIntValue(quest, "id");
				SetQuestType(JSonUtil.GetValue<string>(quest, "type"));
			}
			quest = null;
			cargoes = new List<ShippingCargo>();
			ArrayList cargo = JSonUtil.GetValue<ArrayList>(data, "cargoes", null);
			if (cargo != null) {
				for (int i = 0; i < cargo.Count; i ++) cargoes.Add(new ShippingCargo(cargo[i] as Hashtable));
			}
			cargo = null;
			bonuses = new List<QuestModel.Bonus>();
			ArrayList bonus = JSonUtil.GetValue<ArrayList>(data, "bonuses", null);
			if (bonus != null) {
				for (int i = 0; i < bonus.Count; i ++) bonuses.Add(new QuestModel.Bonus(bonus[i] as Hashtable));
			}
			bonus = null;
			data = null;
		}

		/// <summary>
		/// Clamps to time, so with time 100, t 130 stores 100. Re-anchoring the clock means later
		/// GetElapsed calls add only time passed after this call.
		/// </summary>
		public virtual void SetElapsed(double t)
		{
			this.elapsed = time <= t ? time : t;
			this.elapsed_time = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Each call mutates state by advancing elapsed by the real time since the previous call.
		/// Once elapsed exceeds time, the returned value is capped at time, but the stored field
		/// keeps growing.
		/// </summary>
		public virtual double GetElapsed()
		{
			double now = Time.realtimeSinceStartup;
			this.elapsed += now - this.elapsed_time;
			this.elapsed_time = now;
			if (time < this.elapsed) {
				this.is_transferred = true;//MAXに到着したら、自動的に転送する
				return this.time;
			}
			return this.elapsed;
		}

		/// <summary>
		/// Never negative, because GetElapsed never returns more than time.
		/// </summary>
		public virtual double GetLastTime()
		{
			return this.time - this.GetElapsed();
		}

		/// <summary>
		/// Returns the first segment whose cumulative end is still ahead. With totals 10, 30, 35:
		/// elapsed 12 gives 1, and elapsed 30 gives 2, since a boundary belongs to the next
		/// segment. Elapsed 35 or more gives -1.
		/// </summary>
		public virtual int GetCurrentSegmentIndex()
		{
			double elapsed = this.GetElapsed();
			for (int i = 0; i < this.segments.Count; i ++) {
				if (elapsed >= this.segments[i].total_time) continue;
				return i;
			}
			return -1;//end
		}

		/// <summary>
		/// Requires at least one segment; an empty list makes the fallback index -1 and throws.
		/// </summary>
		public virtual Segment GetCurrentSegment()
		{
			int i = this.GetCurrentSegmentIndex();
			return 0 <= i ? this.segments[i] : this.segments[this.segments.Count - 1];//if i==-1(end), this.segments[this.segments.Count - 1]
		}
		
		/// <summary>
		/// Calls GetElapsed, so building this string advances the local clock; the parameterless
		/// ToString reads the field without advancing it.
		/// </summary>
		public virtual string ToString(string str)
		{
			str = "started:" + this.started_at + " elapsed:" + this.GetElapsed() + " time:" + this.time;
			return str;
		}
		
		public override string ToString()
		{
			return "shipping started:" + started_at + " elapsed:" + elapsed + " time:" + time + " quest type:" + quest_type + " cargoes:" + cargoes.Count + " bonuses:" + this.bonuses.Count;
		}

		public virtual void SetQuestType(QuestModel.QuestType type)
		{
			quest_type = type;
		}
		
		/// <summary>
		/// An unrecognized string is logged and quest_type is left unchanged.
		/// </summary>
		void SetQuestType(string type_str)
		{
			if (type_str == "normal") quest_type = QuestModel.QuestType.NORMAL;
			else if (type_str == "expansion") quest_type = QuestModel.QuestType.EXPANSION;
			else if (type_str == "partner") quest_type = QuestModel.QuestType.PARTNER;
			else Debug.LogError("no such type:" + type_str);
		}
		
		/// <summary>
		/// EXPANSION and PARTNER are returned from the stored value. Any other type is resolved by
		/// matching quest_id against the user's active quests, falling back to the stored type with
		/// a warning when none match.
		/// </summary>
		public virtual QuestModel.QuestType GetQuestType()
		{
			if (this.quest_type == QuestModel.QuestType.EXPANSION) return this.quest_type;
			if (this.quest_type == QuestModel.QuestType.PARTNER) return this.quest_type;
			List<QuestModel.ActiveQuest> quests = GameModels.user.ActiveQuests();
			QuestModel.ActiveQuest quest = null;
			for(int i = 0; i < quests.Count; i++)
			{
				QuestModel.ActiveQuest q = quests[i];
				if (q.id != this.quest_id) continue;
				quest = q;
				break;
			}
			if (quest == null) {
				Debug.LogWarning("no quest type");
				return this.quest_type;
			}
			return quest.type;
		}

		public virtual bool IsPartnerShipping()
		{
			return this.quest_id < 0;
		}

		/// <summary>
		/// Sums num per cargo id across all entries, so id 5 with num 3 and id 5 with num 2 give
		/// {5: 5}.
		/// </summary>
		public virtual Dictionary<int, int> GetCargoesDict()
		{
			Dictionary<int, int> ht = new Dictionary<int, int>();
			foreach (ShippingCargo element in this.cargoes)
			{
				if (ht.ContainsKey(element.id)) {
					ht[element.id] += element.num;
				} else {
					ht.Add(element.id, element.num);
				}
			}
			return ht;
		}
	}

	[System.Serializable]
	public class ShippingFinishResponse : FinishResponse
	{
		public ShippingFinishResponse(Hashtable data) : base(data)
		{
		}
	}

	[System.Serializable]
	public class ShippingCheerResponse: LevelUpResponse
	{
		public int elapsed;
		public int cheer_count;
		public int remaining_cheer_count;
		/// <summary>
		/// The response must contain elapsed, cheer_count and remaining_cheer_count.
		/// </summary>
		public ShippingCheerResponse(Hashtable data) : base(data)
		{
			elapsed = JSonUtil.GetIntValue(data,"elapsed");
			cheer_count = JSonUtil.GetIntValue(data,"cheer_count");//応援できる回数
			remaining_cheer_count = JSonUtil.GetIntValue(data,"remaining_cheer_count");//応援できる残り回数
		}
		
		//UserDataModelを更新する
		public override void AcceptUserModel()
		{
			// Base acceptance runs first so that level is applied before the level-up check below;
			// CheerLevelupEvent is dispatched only when level is positive.
			base.AcceptUserModel();
			GameModels.user.CheerCount(cheer_count);
			Debug.LogWarning("cheer_count:" + cheer_count);
			if (level > 0) EventDispatcher.dispatchEvent("CheerLevelupEvent", this);
		}
	}

	/// <summary>
	/// On success the shipping is removed from the user model first; the callback receives the raw
	/// response in both branches.
	/// </summary>
	public virtual void CallAbort(string shipping_id, Boo.Lang.ICallable callback )
	{
		CallApi("shipping/abort", new Hashtable{{"shipping",shipping_id}}, delegate( Hashtable data ) {
			LoadingShield.Off();
			if ( CheckStatus( data ) == true	){
				GameModels.user.RemoveShipping(shipping_id);
				callback.Call(new object[]{ data });
			}else {
				callback.Call(new object[]{ data });
			}
		} );
	}

	/// <summary>
	/// On success the shipping is marked as boosting and cash is set to the server's new total;
	/// used_cash is only logged.
	/// </summary>
	public virtual void CallBoost(string shipping_id, Boo.Lang.ICallable callback )
	{
		CallApi("shipping/boost", new Hashtable{{"shipping",shipping_id}}, delegate( Hashtable data ) {
			LoadingShield.Off();
			if (CheckStatus( data )) {
				GameModels.user.BoostShipping(shipping_id);
				int used_cash = JSonUtil.GetIntValue(data, "used_cash");
				int cash      = JSonUtil.GetIntValue(data, "cash");
				GameModels.user.Cash(cash);
				Debug.Log("used_cash:" + used_cash + " cash:" + cash);
			}
			callback.Call(new object[]{ data });
		} );
	}

	/// <summary>
	/// The response Hashtable is extended and dispatched as an "update" event, and the same object
	/// then goes to the callback, so the callback sees the added keys. Hashtable.Add throws if the
	/// response already holds type, shipping_id or time.
	/// </summary>
	public virtual void CallCheer(string shipping_id, Boo.Lang.ICallable callback )
	{
		CallApi("shipping/cheer", new Hashtable{{"shipping",shipping_id}}, delegate( Hashtable data ) {
			LoadingShield.Off();
			if (CheckStatus( data )) {
				ShippingCheerResponse res = new ShippingCheerResponse(data);//UserDataModelを更新するため
				res.AcceptUserModel();

				data.Add("type", "own_cheer");
				data.Add("shipping_id", shipping_id);
				data.Add("time", 1d);
				EventDispatcher.dispatchEvent("update", data);
			}
			callback.Call(new object[]{ data });
		} );
	}

	/// <summary>
	/// On success the callback gets a new table with status "ok" and the built Shipping object, not
	/// the raw response; on failure it gets the raw data.
	/// </summary>
	public virtual void CallCreate( QuestModel.Quest quest, VehicleModel.Vehicle user_vehicle, ArrayList spots, Boo.Lang.ICallable callback )
	{
		int quest_id = quest.id;
		CallApi("shipping/create", new Hashtable{
			{"quest"				, quest_id},
			{"user_vehicle"	, user_vehicle.id},
			{"spots"				, spots}
		}, delegate( Hashtable data ) {
			LoadingShield.Off();
			if (CheckStatus( data )) {
				UserDataModel u = GameModels.user;
				int gas = JSonUtil.GetIntValue(data, "gas");
				// Gas is applied to the user before the Shipping is built from the same response.
				u.Gas(gas);
				Shipping shipping = new Shipping(data);//gas受け入れ後に処理する
				// Quest type and id are taken from the passed quest, overriding whatever the
				// response carried.
				shipping.SetQuestType(quest.type);
				shipping.quest_id = quest.id;
				// Dictionary.Add throws if a shipping with this id is already stored.
				u.Shippings().Add(shipping.id, shipping);
				data = new Hashtable
				{
					{ "status"		, "ok" },
					{ "shipping"	, shipping },
				};
				callback.Call(new object[]{ data });
			}else {
				callback.Call(new object[]{ data });
			}
		} );
	}

	/// <summary>
	/// The shipping must already be in the user's dictionary, or the lookup throws
	/// KeyNotFoundException.
	/// </summary>
	public virtual void CallFinish(string shipping_id, Boo.Lang.ICallable callback )
	{
		Dictionary<string, Shipping> shippings = GameModels.user.Shippings();
		Shipping shipping = shippings[shipping_id];
		this.CallFinish(shipping, callback);
	}
	
	/// <summary>
	/// The callback receives (response, null) on success and (null, raw data) on failure.
	/// </summary>
	public virtual void CallFinish(Shipping shipping, Boo.Lang.ICallable callback )
	{
		CallApi("shipping/finish", new Hashtable{{"shipping",shipping.id}}, delegate( Hashtable data ) {
			LoadingShield.Off();
			if (CheckStatus( data )) {
				shipping.is_completed = true;
				ShippingFinishResponse res = new ShippingFinishResponse(data);
				this.OnFinish(res, shipping);
				callback.Call(new object[]{ res, null });
				// Removal happens after the callback, so the callback can still find the shipping
				// in the user's dictionary.
				GameModels.user.RemoveShipping(shipping.id);
			}else {
				callback.Call(new object[]{ null, data });
			}
		} );
	}
	
	/// <summary>
	/// User model changes are accepted before observers get OnFinish with the shipping.
	/// </summary>
	void OnFinish(FinishResponse response, Shipping shipping )
	{
		response.AcceptUserModel();
		SendMessageObserver("OnFinish", shipping);
	}

	/// <summary>
	/// Server shippings are merged into the user's dictionary; the callback then receives the raw
	/// response.
	/// </summary>
	public virtual void CallList(Boo.Lang.ICallable callback )
	{
		Debug.LogWarning("call my shipping list.");
		CallApi("shipping/list", null, delegate( Hashtable data ) {
			LoadingShield.Off();
			if (CheckStatus(data)) {
				Hashtable shippingsHash = JSonUtil.GetValue<Hashtable>(data, "shippings");
				Dictionary<string, Shipping> shippings = GameModels.user.Shippings();
				updateShippings(shippingsHash, shippings);
				callback.Call(new object[]{ data });
			} else callback.Call(new object[]{ data });
		} );
	}

	/// <summary>
	/// Each key of the server map is a shipping id, and it is injected as "id" before parsing
	/// because the entries themselves are keyed by it. Local shippings missing from the response
	/// are not removed.
	/// </summary>
	void updateShippings(Hashtable shippingsHash, Dictionary<string, Shipping> shippings)
	{
		foreach (string key in shippingsHash.Keys) {
			Hashtable ht = JSonUtil.GetValue<Hashtable>(shippingsHash, key);
			JSonUtil.AddHash(ht, "id", key);
			Shipping s = new Shipping(ht);
			JSonUtil.AddDict(shippings, s.id, s);
		}
	}
	
	/// <summary>
	/// A null or empty partner id falls back to the player's own list; otherwise the result is
	/// merged into partner_user's shippings.
	/// </summary>
	public virtual void CallPartnerList(string partner_id, Boo.Lang.ICallable callback )
	{
		Debug.LogWarning("call " + partner_id + "'s shipping list");
		if (partner_id == null || partner_id == "") CallList(callback);
		else
		CallApi("shipping/list", new Hashtable{{"partner",partner_id}}, delegate( Hashtable data ) {
			LoadingShield.Off();
			if (ServerModel.CheckStatus(data)) {
				Hashtable shippingsHash = JSonUtil.GetValue<Hashtable>(data, "shippings");
				Dictionary<string, Shipping> shippings = GameModels.partner_user.Shippings();
				updateShippings(shippingsHash, shippings);
				callback.Call(new object[]{ data });
			} else callback.Call(new object[]{ data });
		} );
	}
	
	/// <summary>
	/// Makes no local model change; the callback receives the raw response whatever the status.
	/// </summary>
	public virtual void Debug_CallResetCheer(Shipping shipping, Boo.Lang.ICallable callback)
	{
		CallApi("shipping/reset_cheer", new Hashtable{{"shipping",shipping.id}}, delegate( Hashtable data ) {
			LoadingShield.Off();
			if ( CheckStatus( data ) == true	){
				callback.Call(new object[]{ data });
			}else {
				callback.Call(new object[]{ data });
			}
		} );
	}
	
	public virtual void Main(){}
}
