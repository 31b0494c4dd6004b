/*
 * Turns server update messages, given as Hashtables, into typed update objects, and keeps a
 * per-user list of notifications in PlayerPrefs. Create switches on the message's "type" string,
 * builds the matching BaseUpdate subclass and stamps its Type value. Each subclass constructor
 * reads its fields and sets showMode and msgFunction. A few constructors also act at once,
 * confirming a purchase or marking a map user as partner. ModelUpdate, when a caller runs it,
 * applies the change to GameModels state. Each update keeps its source hashtable so a list of
 * updates can be saved, and AddNotifications and RemoveNotifications each load the stored list,
 * change it and save it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class UpdateModel
{
	/// <summary>
	/// The current user's id is appended to this prefix, so each user's notifications live under
	/// their own PlayerPrefs key; for example, user id "42" gives "notifications_42".
	/// </summary>
	private static string _NOTIFICATIONS_KEY = "notifications_";//通知バーのキーを保存
	/// <summary>
	/// Holds the JSON text of the most recent load or save; here it is only written and logged.
	/// </summary>
	private static string _notificationsStr = string.Empty;

	/// <summary>
	/// BaseUpdate defaults to NEWS, and every subclass constructor that Create calls overwrites it.
	/// </summary>
	[Serializable]
	public enum ShowMode{ NONE, NEWS, INFO}
	
	/// <summary>
	/// One value for each "type" string that Create recognises; NONE marks a message Create did not
	/// recognise.
	/// </summary>
	[Serializable]
	public enum Type
	{
		NONE,
		CASH_ADDED,
		GAS_ADDED,
		ARRIVE,
		CHEER,
		OWN_CHEER,
		RELAY_OFFER,
		RELAY_ACCEPTED,
		CASH_ABOUT_TO_EXPIRE,
		GIFT_OFFER,
		GIFT_REFUNDED,
		PARTNER_OFFER,
		PARTNER_ACCEPTED,
		TITLE,
		MASTER_UPDATE,
		LOGOUT,
		NATIVE_PURCHASE_COMPLETED,
		NATIVE_CASH_ADDED
	}

	[Serializable]
	public class BaseUpdate
	{
		/// <summary>
		/// Set by each subclass to "On" followed by its class name; it stays null on a plain
		/// BaseUpdate.
		/// </summary>
		public string msgFunction;
		public Type type;
		public ShowMode showMode;
		public double time;
		/// <summary>
		/// The unmodified source hashtable, kept so SaveNotifications can store the update exactly
		/// as it was received.
		/// </summary>
		public Hashtable raw;
		
		public BaseUpdate(Hashtable data)
		{
			showMode = ShowMode.NEWS;
			// Missing "time" leaves 0.
			time = JSonUtil.GetValue<double>(data, "time", 0f);
			raw = data;
		}
		
		/// <summary>
		/// Subclasses that change game state override this; the others keep this logging no-op.
		/// </summary>
		public virtual void ModelUpdate()
		{
			Debug.Log("modelUpdate nothing to do");
		}
	}

	[Serializable]
	public class BaseOfferId : BaseUpdate
	{
		public string offer_id;
		public BaseOfferId(Hashtable data) : base(data)
		{
			offer_id = JSonUtil.GetValue<string>(data, "offer_id");
		}
	}
	
	[Serializable]
	public class CashAdded : BaseUpdate
	{
		public int added_cash;
		public int cash;

		public CashAdded(Hashtable data) : base(data)
		{
			showMode = ShowMode.NONE;
			msgFunction = "On" + "CashAdded";
			added_cash = JSonUtil.GetIntValue(data, "added_cash", -1);
			cash = JSonUtil.GetIntValue(data, "cash", -1);

			// Building the object confirms the purchase as a side effect; when both ids are
			// present, notification_id wins over transaction_id.
			if (data.ContainsKey("notification_id")) {
				String id = data["notification_id"] as string;
				PurchaseManager.confirmPurchase(id);
			} else if (data.ContainsKey("transaction_id")) {
				String id = data["transaction_id"] as string;
				PurchaseManager.confirmPurchase(id);
			}
		}
		
		public override void ModelUpdate()
		{
			// A missing value reads as -1, so a missing or zero amount is skipped; for example,
			// added_cash 100 and cash 1500 dispatch "cashAdded" with 100, then pass the total 1500
			// to user.Cash.
			if (added_cash > 0) {
				EventDispatcher.dispatchEvent("cashAdded",added_cash);
			}
			
			if (cash > 0) GameModels.user.Cash(cash);
		}
	}
	
	[Serializable]
	public class GasAdded : BaseUpdate
	{
		public int added_gas;
		public int gas;

		public GasAdded(Hashtable data) : base(data)
		{
			showMode = ShowMode.NONE;
			msgFunction = "On" + "GasAdded";
			added_gas = JSonUtil.GetIntValue(data, "added_gas");
			gas = JSonUtil.GetIntValue(data, "gas");
		}

		public override void ModelUpdate()
		{
			// Unlike CashAdded, this adds the delta to the current gas rather than taking the sent
			// total; for example, current 30 plus added_gas 5 gives 35.
			GameModels.user.Gas(GameModels.user.Gas() + added_gas);
		}
	}
	
	[Serializable]
	public class Arrive : BaseUpdate
	{
		public string shipping_id;
		public Arrive(Hashtable data) : base(data)
		{
			showMode = ShowMode.INFO;
			msgFunction = "On" + "Arrive";
			shipping_id = JSonUtil.GetValue<string>(data, "shipping_id");
		}
	}

	[Serializable]
	public class Cheer : BaseUpdate
	{
		public string shipping_id;
		public int forwarded_distance;
		public int forwarded_time;
		public int elapsed;
		public UserSettingModel.User user;
		
		public Cheer(Hashtable data) : base(data)
		{
			showMode = ShowMode.INFO;
			msgFunction = "On" + "Cheer";
			shipping_id = JSonUtil.GetValue<string>(data, "shipping_id");
			forwarded_distance = JSonUtil.GetIntValue(data, "forwarded_distance");
			forwarded_time = JSonUtil.GetIntValue(data, "forwarded_time");
			elapsed = JSonUtil.GetIntValue(data, "elapsed");
			user = new UserSettingModel.User(JSonUtil.GetValue<Hashtable>(data, "user"));
		}

		public override void ModelUpdate()
		{
			// Looks up the cheered shipping by id among the user's shippings, then appends a cheer
			// carrying the sender and this update's time.
			ShippingModel.Shipping shipping = GameModels.user.Shippings()[shipping_id];
			ShippingModel.ShippingCheer cheer = new ShippingModel.ShippingCheer();
			cheer.user = user;
			cheer.time = time;
			
			shipping.cheers.Add(cheer);
		}
	}
	
	[Serializable]
	public class OwnCheer : BaseUpdate
	{
		public string shipping_id;
		public int elapsed;
		
		public OwnCheer(Hashtable data) : base(data)
		{
			showMode = ShowMode.NONE;
			msgFunction = "OnOwnCheer";
			shipping_id = JSonUtil.GetValue<string>(data, "shipping_id");
			elapsed = JSonUtil.GetIntValue(data, "elapsed");
		}
	}

	[Serializable]
	public class RelayOffer : BaseOfferId
	{
		public RelayOffer(Hashtable data) : base(data)
		{
			showMode = ShowMode.NEWS;
			msgFunction = "On" + "RelayOffer";
		}
	}
	
	[Serializable]
	public class RelayAccepted : RelayOffer
	{
		public int quest_id;
		public Dictionary<int, int> cargoes;  // cargo_type -> count
		public UserSettingModel.User user;
		
		public RelayAccepted(Hashtable data) : base(data)
		{
			showMode = ShowMode.NEWS;
			msgFunction = "On" + "RelayAccepted";
			quest_id = JSonUtil.GetIntValue(data, "quest_id");
			user = new UserSettingModel.User(JSonUtil.GetValue<Hashtable>(data, "user"));
			cargoes = new Dictionary<int, int>();
			var cargoesHash = JSonUtil.GetValue<Hashtable>(data, "cargoes");
			// Cargo keys arrive as numeric strings and are parsed into ints; for example, {"3": 2}
			// becomes cargoes[3] = 2.
			foreach (string cargoType in cargoesHash.Keys) {
				cargoes.Add(int.Parse(cargoType), JSonUtil.GetIntValue(cargoesHash, cargoType));
			}
		}
	}
	
	[Serializable]
	public class CashAboutToExpire : BaseUpdate
	{
		public string message;
		
		public CashAboutToExpire(Hashtable data) : base(data)
		{
			showMode = ShowMode.INFO;
			msgFunction = "On" + "CashAboutToExpire";
			message = JSonUtil.GetValue<string>(data, "message");
		}
	}

	[Serializable]
	public class GiftOffer : BaseOfferId
	{
		public GiftOffer(Hashtable data) : base(data)
		{
			showMode = ShowMode.NEWS;
			msgFunction = "On" + "GiftOffer";
		}
	}
	
	[Serializable]
	public class GiftRefunded : BaseUpdate
	{
		public int refunded_coin;
		public int coin;

		public GiftRefunded (Hashtable data) : base(data)
		{
			showMode = ShowMode.NEWS;
			msgFunction = "On" + "GiftRefunded";
			coin = JSonUtil.GetIntValue(data, "coin");
			refunded_coin = JSonUtil.GetIntValue(data, "refunded_coin");
		}
	}
	
	[Serializable]
	public class PartnerOffer : BaseOfferId
	{
		public PartnerOffer(Hashtable data) : base(data)
		{
			showMode = ShowMode.NEWS;
			msgFunction = "On" + "PartnerOffer";
		}
	}
	
	[Serializable]
	public class PartnerAccepted : BaseOfferId
	{
		public UserSettingModel.User user;
		public PartnerAccepted(Hashtable data) : base(data)
		{
			showMode = ShowMode.NEWS;
			msgFunction = "On" + "PartnerAccepted";
			// Acts at construction time, before any ModelUpdate: if the partner is shown on the
			// current map, its component is switched to partner state right away.
			this.user = new UserSettingModel.User (JSonUtil.GetValue<Hashtable> (data, "user"));
			
			if (GameModels.area_data != null && GameModels.area_data.users != null && GameModels.area_data.users.ContainsKey(user.id)) {
				LogUtil.LogA("Change User To Partner, id", user.id);
				GameObject partnerObject = GameModels.area_data.users[user.id];
				// Unity's bool test on a GameObject is false for a destroyed object, so an entry
				// whose object is gone is skipped.
				if (partnerObject) {
					MapUserComponent mapUserComponent = partnerObject.GetComponent<MapUserComponent>();
					mapUserComponent.user.is_partner = true;
					mapUserComponent.is_partner = true;
					mapUserComponent.SetPartner();
					LogUtil.LogA("Change User To Partner, name", user.name);
				}
			}
			
			LogUtil.LogA("Partner accepted event", user);
		}

		public override void ModelUpdate()
		{
			// Increments the stored partner count by one.
			int partner_num = GameModels.user.Partners();
			partner_num++;
			GameModels.user.Partners(partner_num);
		}
	}

	[Serializable]
	public class Title : BaseUpdate
	{
		public int title;
		
		/// <summary>
		/// Read at index title - 1, so title 1 picks the first entry.
		/// </summary>
		public int[] gameCenterIdToOpenFeintId = {
			1232552,
			1232562,
			1232572,
			1266322,
			1266332,
			1266342,
			1266352,
			1266362,
			1266372,
			1266382,
			1266392,
			1266412,
			1266422,
			1269362,
			1269372,
			1269382,
			1269392,
			1269402,
			1269412,
			1269422,
			1269432,
			1269442,
			1269452,
			1272062,
			1272072,
			1272082,
			1272092,
			1272102,
			1272112,
			1272122,
			1272142,
			1272152,
			1272162,
			1275132,
			1275142,
			1275152,
			1275162,
			1275172,
			1275182,
			1275192,
			1275202,
			1275212,
			1275222,
			1276102,
			1276112,
			1276122,
			1276132,
			1276142,
			1276152,
			1276162,
			1276172,
			1276182,
			1276192,
			1276272,
			1276282,
			1276292,
			1276302,
			1276312,
			1276322,
			1276342,
			1276352,
			1276362,
			1276372,
			1276382,
			1276392,
			1276402,
			1276412,
			1276432,
			1276442,
			1276452,
			1276462,
			1276472,
			1276482,
			1276492,
			1276502,
			1276512,
			1276532,
			1276542,
			1276552,
			1276562,
			1276572,
			1276582,
			1276592,
			1276602,
			1276612,
			1276622,
			1276632,
			1276642,
			1276652,
			1276662,
			1276672,
			1276682,
			1276692,
			1276702,
			1276712,
			1276722,
			1276732,
			1276742,
			1276752,
			1276762,
			1276772,
			1276782
		};

		public Title(Hashtable data) : base(data)
		{
			showMode = ShowMode.INFO;
			msgFunction = "On" + "Title";
			this.title = JSonUtil.GetIntValue (data, "title");
		}
		
		/// <summary>
		/// The GameCenter report runs only when GameCenter is available, and only after its login
		/// completes; the OpenFeint report below runs in every case.
		/// </summary>
		public override void ModelUpdate()
		{
			// GameCenter
			if(GameCenter.isAvailable()){
				GameCenter.login(delegate {
					GameCenter.reportAchievement("ac" + this.title, 100);
				});
			}

			// OpenFeint
			int openFeintId = gameCenterIdToOpenFeintId[title - 1];
			OpenFeint.reportAchievement(openFeintId.ToString(), 100);
		}
	}

	[Serializable]
	public class MasterUpdate : BaseUpdate
	{
		public string[] data;
		public MasterUpdate(Hashtable data) : base(data)
		{
			this.showMode = ShowMode.NONE;
			msgFunction = "On" + "MasterUpdate";
			// The "data" entry must be a list of strings; ToArray(typeof(string)) throws
			// InvalidCastException if any element is not a string.
			ArrayList arr = data["data"] as ArrayList;
			this.data = (string[])arr.ToArray(typeof(string));
		}
		
		public override void ModelUpdate()
		{
			foreach(string d in data){
				setMasterUrl(d);
			}
			return;
		}
		
		/// <summary>
		/// For each known master, clears that endpoint's local cache entry before asking for the
		/// list again, and the empty callbacks ignore the result; "vehicle" is accepted but does
		/// nothing, and an unknown name only logs a warning.
		/// </summary>
		public virtual void setMasterUrl(string type)
		{
			switch (type)
			{
			case "decoration":
				ServerModel.ClearLocalCache("decoration/list");
				GameModels.decoration.CallList(new CallableAction<object>((val) => {
				}));
				return;
			case "cargo":
				ServerModel.ClearLocalCache("cargo/available");
				GameModels.cargo.CallAvailable(new CallableAction<object>((val) => {
				}));
				return;
			case "vehicle":
				return;
			case "gift":
				ServerModel.ClearLocalCache("gift/list");
				GameModels.gift.CallList(new CallableAction<object>((val) => {
				}));
				return;
			case "spots":
				ServerModel.ClearLocalCache("spot/list");
				GameModels.spot.CallList(new CallableAction<object>((val) => {
				}));
				return;
			default:
				Debug.LogWarning("No such master.");
				return;
			}
		}
	}
	
	[Serializable]
	public class Logout : BaseUpdate
	{
		public string reason;
		
		public Logout(Hashtable data) : base(data)
		{
			showMode = ShowMode.NONE;
			msgFunction = "On" + "Logout";
			// The reason text is read from the "logout" key.
			reason = JSonUtil.GetValue<string>(data, "logout");
		}
	}

	[Serializable]
	public class NativePurchaseCompleted : BaseUpdate
	{
		public int cash;

		public NativePurchaseCompleted(Hashtable data) : base(data)
		{
			showMode = ShowMode.NEWS;
			msgFunction = "On" + "NativePurchaseCompleted";
			cash = JSonUtil.GetIntValue(data, "cash");
		}

		/// <summary>
		/// Builds an update locally instead of from a server message, so no "time" key is set and
		/// time stays 0. Make bypasses Create, which leaves the type field at its default NONE; the
		/// "type" entry kept in raw lets a saved copy match native_purchase_completed if it is
		/// later passed to Create.
		/// </summary>
		public static NativePurchaseCompleted Make(double cash)
		{
			var hash = new Hashtable {
				{"cash", cash},
				{"type", "native_purchase_completed"}
			};
			return new NativePurchaseCompleted(hash);
		}
	}

	[Serializable]
	public class NativeCashAdded : BaseUpdate
	{
		public int cash;

		public NativeCashAdded(Hashtable data) : base(data)
		{
			showMode = ShowMode.NEWS;
			msgFunction = "On" + "NativeCashAdded";
			cash = JSonUtil.GetIntValue(data, "cash");
		}

		/// <summary>
		/// Same as NativePurchaseCompleted.Make: time stays 0 and the type field stays NONE, while
		/// raw carries "native_cash_added".
		/// </summary>
		public static NativeCashAdded Make(double cash)
		{
			var hash = new Hashtable {
				{"cash", cash},
				{"type", "native_cash_added"}
			};
			return new NativeCashAdded(hash);
		}
	}

	/// <summary>
	/// Never returns null: an unknown or missing "type" logs a warning and yields a plain
	/// BaseUpdate with Type.NONE.
	/// </summary>
	public static BaseUpdate Create(Hashtable data)
	{
		string type = JSonUtil.GetValue<string>(data, "type");
		BaseUpdate ret = null;

		// new Type() is NONE; every branch below overwrites it.
		Type resultType = new Type();

		switch (type)
		{
		case "cash_added":
			ret = new CashAdded (data);
			resultType = Type.CASH_ADDED;
			break;

		case "gas_added":
			ret = new GasAdded(data);
			resultType = Type.GAS_ADDED;
			break;

		case "arrive":
			ret = new Arrive(data);
			resultType = Type.ARRIVE;
			break;
			
		case "cheer":
			ret = new Cheer(data);
			resultType = Type.CHEER;
			break;

		case "own_cheer":
			ret = new OwnCheer(data);
			resultType = Type.OWN_CHEER;
			break;

		case "relay_offer":
			ret = new RelayOffer(data);
			resultType = Type.RELAY_OFFER;
			break;
			
		case "relay_accepted":
			ret = new RelayAccepted(data);
			resultType = Type.RELAY_ACCEPTED;
			break;
			
		case "cash_about_to_expire":
			ret = new CashAboutToExpire(data);
			resultType = Type.CASH_ABOUT_TO_EXPIRE;
			break;
			
		case "gift_offer":
			ret = new GiftOffer(data);
			resultType = Type.GIFT_OFFER;
			break;

		case "gift_refunded":
			ret = new GiftRefunded(data);
			resultType = Type.GIFT_REFUNDED;
			break;

		case "partner_offer":
			ret = new PartnerOffer(data);
			resultType = Type.PARTNER_OFFER;
			break;

		case "partner_accepted":
			ret = new PartnerAccepted(data);
			resultType = Type.PARTNER_ACCEPTED;
			break;
			
		case "title":
			ret = new Title(data);
			resultType = Type.TITLE;
			break;
			
		case "master_update":
			ret = new MasterUpdate(data);
			resultType = Type.MASTER_UPDATE;
			break;
			
		case "logout":
			ret = new Logout(data);
			resultType = Type.LOGOUT;
			break;

		case "native_purchase_completed":
			ret = new NativePurchaseCompleted(data);
			resultType = Type.NATIVE_PURCHASE_COMPLETED;
			break;

		case "native_cash_added":
			ret = new NativeCashAdded(data);
			resultType = Type.NATIVE_CASH_ADDED;
			break;

		default:
			Debug.LogWarning("UpdateModel.Create has no type of : " + type);
			ret = new BaseUpdate(data);
			resultType = Type.NONE;
			break;
		}

		// The type is set only after construction, so no constructor can read its own type field.
		ret.type = resultType;
		return ret;
	}


	//通知バーの情報をセーブ
	public static void SaveNotifications (List<UpdateModel.BaseUpdate> list)
	{
		// Collects the raw hashtables in list order, so the stored order matches the list.
		ArrayList arr = new ArrayList ();
		for (int i = 0; i < list.Count; i++) {
			arr.Add (list [i].raw);
		}

		SaveNotifications (arr);
	}
	public static void SaveNotifications (ArrayList arr)
	{
		string str = JSON.JsonEncode (arr);
		// The key depends on the current user's id, so a save made as one user is not seen by
		// another.
		PlayerPrefs.SetString (_NOTIFICATIONS_KEY +GameModels.user.UserId(), str);//ユーザーID入れる
		Debug.Log ("[NOTIFICATIONS]: " + _notificationsStr);
		_notificationsStr = str;
	}
	//通知バーの情報をロード	
	public static ArrayList LoadNotifications ()
	{
		// Falls back to the JSON text "[]" when this user has nothing stored.
		string str = PlayerPrefs.GetString (_NOTIFICATIONS_KEY + GameModels.user.UserId(), "[]");//ユーザーID入れる
		_notificationsStr = str;
		Debug.Log ("[NOTIFICATIONS]: " + _notificationsStr);
		return JSON.JsonDecode (str) as ArrayList;
	}
	//通知バーの情報を追加
	public static void AddNotifications(Hashtable hash)
	{		
		ArrayList arr = LoadNotifications ();
		
		// Inserting at 0 keeps the newest notification first.
		arr.Insert (0,hash);
		SaveNotifications (arr);
	}
	//通知バーの情報を消去
	public static void RemoveNotifications(int index)
	{
		
		ArrayList arr = LoadNotifications ();
		// An index past the end only logs an error and leaves storage unchanged.
		if (index >= arr.Count) {
			Debug.LogError ("out of index:" + index);
		} else {
			arr.RemoveAt (index);
			SaveNotifications (arr);
		}
		
	}

	public virtual void Main ()
	{
	}
}
