/*
 * Wraps vehicle server calls and turns their replies into Vehicle and MasterVehicle objects. Each
 * Call method sends an endpoint path and optional parameters through the inherited CallApi, turns
 * LoadingShield off in the reply delegate, and passes a one-element array to the Boo callback.
 * CallList caches master vehicles by id in GameModels.user, and CallOpen reads that cache, so the
 * list must be loaded before a vehicle is opened. CallBuy, CallOpen and CallSell write returned
 * coin or cash totals into the user model.
 */
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class VehicleModel : ServerModel {
	public virtual void CallAvailable(Boo.Lang.ICallable callback){
		CallApi("vehicle/available", null, delegate(Hashtable data){
			LoadingShield.Off();
			if(CheckStatus(data)){
				// The dictionary holds only those route keys (road, train, ship, air) whose arrays
				// appear in the reply, so consumers must check that a key exists. CallInuse
				// repeats this parsing for its own endpoint. On failure the raw reply is passed
				// instead.
				Dictionary<string, List<Vehicle>> dict = new Dictionary<string, List<Vehicle>>();
				ArrayList arr;
				arr = JSonUtil.GetValue<ArrayList>(data, "road", null);
				if(arr != null) 
					JSonUtil.AddDict<string, List<Vehicle>>(dict, "road", this.ConvertVehicles(arr));
				arr = JSonUtil.GetValue<ArrayList>(data, "train", null);
				if(arr != null) 
					JSonUtil.AddDict<string, List<Vehicle>>(dict, "train", this.ConvertVehicles(arr));
				arr = JSonUtil.GetValue<ArrayList>(data, "ship", null);
				if(arr != null) 
					JSonUtil.AddDict<string, List<Vehicle>>(dict, "ship", this.ConvertVehicles(arr));
				arr = JSonUtil.GetValue<ArrayList>(data, "air", null);
				if(arr != null) 
					JSonUtil.AddDict<string, List<Vehicle>>(dict, "air", this.ConvertVehicles(arr));
				callback.Call(new object[]{dict});
			} else {
				callback.Call(new object[]{data});
			}
		});
	}
	/// <summary>
	/// Returns the index of the first threshold the speed is below, or the threshold count if there
	/// is none. Speed 700 is not below 600 but is below 800, giving 1. Speed 1200 is below none,
	/// giving 4, so ranks run from 0 to 4.
	/// </summary>
	public static int GetSpeedRank(int speed){
		for(int i = 0; i < VehicleModel.SPEED_RANKS.Length; i++){
            if(speed < VehicleModel.SPEED_RANKS[i]) return i;
        }
		return VehicleModel.SPEED_RANKS.Length;
	}
	/// <summary>
	/// These thresholds must stay in ascending order for GetSpeedRank's first-match scan to give
	/// ordered ranks.
	/// </summary>
	private static int[] SPEED_RANKS = new int[]{600, 800, 1000, 1200};
	
	[System.Serializable]public class Vehicle{
		public string id;//string, index_id
		public int master_id;
		public string name;
		public int capacity;
		public int speed;
		public int mileage;
		public int remaining;
		public Vehicle(Hashtable data){
			this.id = JSonUtil.GetValue<string>(data, "id");
			this.master_id = JSonUtil.GetIntValue(data, "master_id");
			this.name = JSonUtil.GetValue<string>(data, "name");
			// capacity and remaining get explicit fallbacks of 0 and 1. The other integer fields
			// use the two-argument overload.
			this.capacity = JSonUtil.GetIntValue(data, "capacity", 0);
			this.speed = JSonUtil.GetIntValue(data, "speed");
			this.mileage = JSonUtil.GetIntValue(data, "mileage");
			this.remaining = JSonUtil.GetIntValue(data, "remaining", 1);
		}
		virtual public float GetOneMileage(){
			// Dividing by 50f keeps the fraction: mileage 75 gives 1.5, where integer division
			// would give 1.
			return this.mileage / 50f;
		}

		virtual public int SpeedRank(){
			return VehicleModel.GetSpeedRank(this.speed);
		}
	}
	[System.Serializable]public class MasterVehicle{
		public int id;
		public string name;
		public int coin;
		public int cash;
		public int capacity;
		public int speed;
		public int mileage;
		public int durability;
		public bool is_opened;
		public int cash_to_open;
		public int level_to_open;
		public MasterVehicle(Hashtable data){
			this.id = JSonUtil.GetIntValue(data, "id");
			this.name = JSonUtil.GetValue<string>(data, "name");
			// -1 is passed as the fallback for coin, cash, cash_to_open and level_to_open, so a
			// negative value stands for a field the reply left out.
			this.coin = JSonUtil.GetIntValue(data, "coin", -1);
			this.cash = JSonUtil.GetIntValue(data, "cash", -1);
			this.capacity = JSonUtil.GetIntValue(data, "capacity");
			this.speed = JSonUtil.GetIntValue(data, "speed");
			this.mileage = JSonUtil.GetIntValue(data, "mileage");
			this.durability = JSonUtil.GetIntValue(data, "durability");
			this.is_opened = JSonUtil.GetValue<bool>(data, "is_opened");
			this.cash_to_open = JSonUtil.GetIntValue(data, "cash_to_open", -1);
			this.level_to_open = JSonUtil.GetIntValue(data, "level_to_open", -1);
		}
		virtual public int SpeedRank(){
			return VehicleModel.GetSpeedRank(this.speed);
		}
	}
	private List<Vehicle> ConvertVehicles(ArrayList arr){
		List<Vehicle> ret = new List<Vehicle>();
		for(int i = 0; i < arr.Count; i++)
			ret.Add(new Vehicle(arr[i] as Hashtable));
		return ret;
	}
	
	
	public virtual void CallBuy(int master_id, Boo.Lang.ICallable callback){
		Hashtable param = new Boo.Lang.Hash();
		param.Add("vehicle", master_id);
		CallApi("vehicle/buy", param, delegate(Hashtable data){
			LoadingShield.Off();
			if(CheckStatus(data)){
				UserDataModel user = GameModels.user;
				// Both totals fall back to -1, and only non-negative values overwrite the user's
				// coin or cash. A reply carrying just one currency therefore leaves the other
				// untouched. Both branches pass the raw reply to the callback.
				int coin = JSonUtil.GetIntValue(data, "coin", -1);
				int cash = JSonUtil.GetIntValue(data, "cash", -1);
				if(coin >= 0) user.Coin(coin);
				if(cash >= 0) user.Cash(cash);
				callback.Call(new object[]{data});
			} else {
				callback.Call(new object[]{data});
			}
		});
	}
	public virtual void CallInuse(Boo.Lang.ICallable callback){
		CallApi("vehicle/inuse", null, delegate(Hashtable data){
			LoadingShield.Off();
			if(CheckStatus(data)){
				Dictionary<string, List<Vehicle>> dict = new Dictionary<string, List<Vehicle>>();
				ArrayList arr;
				arr = JSonUtil.GetValue<ArrayList>(data, "road", null);
				if(arr != null) 
					JSonUtil.AddDict<string, List<Vehicle>>(dict, "road", this.ConvertVehicles(arr));
				arr = JSonUtil.GetValue<ArrayList>(data, "train", null);
				if(arr != null) 
					JSonUtil.AddDict<string, List<Vehicle>>(dict, "train", this.ConvertVehicles(arr));
				arr = JSonUtil.GetValue<ArrayList>(data, "ship", null);
				if(arr != null) 
					JSonUtil.AddDict<string, List<Vehicle>>(dict, "ship", this.ConvertVehicles(arr));
				arr = JSonUtil.GetValue<ArrayList>(data, "air", null);
				if(arr != null) 
					JSonUtil.AddDict<string, List<Vehicle>>(dict, "air", this.ConvertVehicles(arr));
				callback.Call(new object[]{dict});
			} else {
				callback.Call(new object[]{data});
			}
		});
	}
	public virtual void CallList(Boo.Lang.ICallable callback){
		CallApi("vehicle/list", null, delegate(Hashtable data){
			LoadingShield.Off();
			if(CheckStatus(data)){
				ArrayList arr = data["vehicles"] as ArrayList;
				// The dictionary is stored on GameModels.user before the callback runs, and
				// CallOpen later indexes into it.
				Dictionary<int, MasterVehicle> dict = this.convertMasterList2Dict(arr);
				GameModels.user.MasterVehicles(dict);
				callback.Call(new object[]{dict});
			} else {
				callback.Call(new object[]{data});
			}
		});
	}

	/// <summary>
	/// Calls the same endpoint as CallList but keeps reply order in a list and does not touch the
	/// cached dictionary.
	/// </summary>
	public virtual void CallListInArray(Boo.Lang.ICallable callback){
		CallApi("vehicle/list", null, delegate(Hashtable data){
			LoadingShield.Off();
			if(CheckStatus(data)){
				ArrayList vehicles = data["vehicles"] as ArrayList;
				List<MasterVehicle> list = new List<MasterVehicle>();
				for(int i = 0; i < vehicles.Count; i++)
					list.Add(new MasterVehicle(vehicles[i] as Hashtable));
				callback.Call(new object[]{list});
			} else {
				callback.Call(new object[]{data});
			}
		});
	}
	private Dictionary<int, MasterVehicle> convertMasterList2Dict(ArrayList arr){
		Dictionary<int, MasterVehicle> vehicles = new Dictionary<int, MasterVehicle>();
		for(int i = 0; i < arr.Count; i++){
			MasterVehicle v = new MasterVehicle(arr[i] as Hashtable);
			// Dictionary.Add throws ArgumentException when two entries share an id, so master ids
			// in the reply must be unique.
			vehicles.Add(v.id, v);
		}
		return vehicles;
	}
	
	public virtual void CallOpen(int vehicle_id, Boo.Lang.ICallable callback){
		Hashtable param = new Boo.Lang.Hash();
		param.Add("vehicle", vehicle_id);
		CallApi("vehicle/open", param, delegate(Hashtable data){
			LoadingShield.Off();
			if(CheckStatus(data)){
				// vehicle_id must be a key in the dictionary cached by CallList, or the indexer
				// throws KeyNotFoundException. The cached entry is flagged open in place, and the
				// returned cash total replaces the user's.
				var vehicles = GameModels.user.MasterVehicles();
				vehicles[vehicle_id].is_opened = true;
				int cash = JSonUtil.GetIntValue(data, "cash");
				GameModels.user.Cash(cash);
			}
			callback.Call(new object[]{data});
		});
	}
	public virtual void CallPurchasable(Boo.Lang.ICallable callback){
		
		CallApi("vehicle/purchasable", null, delegate(Hashtable data){
			LoadingShield.Off();
			callback.Call(new object[]{data});
		});
	}
	public virtual void CallSell(string vehicle_id, Boo.Lang.ICallable callback){
		Hashtable param = new Boo.Lang.Hash();
		param.Add("user_vehicle", vehicle_id);
		CallApi("vehicle/sell", param, delegate(Hashtable data){
			LoadingShield.Off();
			if(CheckStatus(data)){
				UserDataModel user = GameModels.user;
				// The coin total is applied only when present and non-negative.
				int coin = JSonUtil.GetIntValue(data, "coin", -1);
				if(coin >= 0) user.Coin(coin);
				callback.Call(new object[]{data});
			}
		});
	}
	public virtual void Debug_CallAdd(Boo.Lang.ICallable callback){
		CallApi("vehicle/add", null, delegate(Hashtable data){
			LoadingShield.Off();
			callback.Call(new object[]{data});
		});
	}  
	public virtual void Debug_CallRelease(Boo.Lang.ICallable callback){
		CallApi("vehicle/release", null, delegate(Hashtable data){
			LoadingShield.Off();
			callback.Call(new object[]{data});
		});
	}
	public static string GetResourcePath(ShippingModel.SegmentType routeType, int master_id){
		string attachPath = null;
		// Only ROAD builds its path from master_id, so master_id 3 gives the Track3 asset. Every
		// other listed route type maps to one fixed asset, and any unlisted value falls back to
		// the default airplane path.
		switch (routeType){
			case ShippingModel.SegmentType.ROAD:
				attachPath = "Map/Vehicles/Track/Track" + master_id; break;
			case ShippingModel.SegmentType.TRAIN:
				attachPath = "Map/Vehicles/Train/Train1"; break;
			case ShippingModel.SegmentType.SHIP:
				attachPath = "Map/Vehicles/Ship/Ship1"; break;
			case ShippingModel.SegmentType.AIR:
				attachPath = "Map/Vehicles/Airplane/Airplane1"; break;
			default:
				attachPath = "Map/Vehicles/Airplane/Airplane";
				break;
		}
		return attachPath;
	}
	
	public virtual void Main () {
		
	}
}
