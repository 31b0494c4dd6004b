/*
 * Holds one player's state: currencies, level progress, opened areas, shipments, offers,
 * notifications and quests, read and written through getter and setter methods that share a name.
 * Some setters also refresh the UI: exp, cheer count and claimable offers call
 * UIUpdateManager.Common, coin and cash call GasCashController.CashUpdate, and gas calls
 * GasUpdate. Shipment changes are mirrored to map vehicles by SendMessage on mapVehicleController,
 * and added users go to mapUserController, each only while that controller is set. Notifications
 * are kept in step with UpdateModel's store by index, so both lists must share one order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class UserDataModel : ModelBase {
	protected string user_id;
	protected int exp;
	protected int coin;
	protected int cash;
	protected int level;
	/// <summary>
	/// next_level_exp and curr_level_exp bound the exp range of the current level; GetExpRate
	/// measures exp between them and LevelUp moves them.
	/// </summary>
	protected int next_level_exp;
	protected int curr_level_exp;
	protected int credit;
	protected int partners;
	protected int gas;
	protected int max_gas;
	protected int tutorial;
	protected string name;
	protected int help_tickets;
	protected bool is_ruined;
	protected string image;
	/// <summary>
	/// Stays null until OpenedAreas(int[]) sets it, and IsOpenedArea and AddOpendAreas read it
	/// without a null check.
	/// </summary>
	protected int[] opened_areas;

	protected int cheer_count;

	protected Dictionary<string, ShippingModel.Shipping> shippings;
	protected Dictionary<string, RelayModel.Claimable> claimableOffers;
	
	/// <summary>
	/// Not created in the constructor, so it is null until Notifications(value) sets it;
	/// AddNotification and both RemoveNotification overloads need it set.
	/// </summary>
	protected List<UpdateModel.BaseUpdate> notifications;

	protected Dictionary<int, List<DecorationModel.UserDecoration>> user_decorations;
	
	protected Dictionary<int, SpotModel.UserSpot> user_spots;
	
	/// <summary>
	/// Like notifications, the vehicle, cargo and quest collections below start null and are only
	/// filled by their setters.
	/// </summary>
	protected Dictionary<int, VehicleModel.MasterVehicle> master_vehicles;
	
	protected Dictionary<int, CargoModel.Cargo> available_cargoes;
	
	protected List<QuestModel.ActiveQuest> active_quests;
	
	protected List<QuestModel.Quest> available_quests;

	protected string language = "en";
	
	protected int purchaseManagerStatus;
	
	protected bool is_partner;
	
	/// <summary>
	/// Only shippings, claimableOffers, user_decorations and user_spots start as empty collections.
	/// A new model counts as a partner until SetPartner(false) is called.
	/// </summary>
	public UserDataModel() {
		shippings = new Dictionary<string, ShippingModel.Shipping>();
		claimableOffers = new Dictionary<string, RelayModel.Claimable>();
		user_decorations = new Dictionary<int, List<DecorationModel.UserDecoration>>();
		user_spots = new Dictionary<int, SpotModel.UserSpot>();
		is_partner = true;
	}
	
	public virtual void SetPartner(bool b) { is_partner = b; }
	public virtual bool IsPartner() { return is_partner; }

	public virtual string UserId() { return user_id; }
	public virtual void UserId(string value) { user_id = value; }
	
	public virtual int Exp() { return exp; }
	/// <summary>
	/// Only exp is stored; level and thresholds are not recomputed here, which is left to LevelUp.
	/// </summary>
	public virtual void Exp(int value) {
		exp = value;
		UIUpdateManager.Common();
	}
	
	public virtual int Coin() { return coin; }
	/// <summary>
	/// Coin and cash both trigger the same CashUpdate refresh.
	/// </summary>
	public virtual void Coin(int value) {
		coin = value;
		GasCashController.CashUpdate();
	}
	
	public virtual int Cash() { return cash; }
	public virtual void Cash(int value) {
		cash = value;
		GasCashController.CashUpdate();
	}
	
	public virtual int Level() { return level; }
	public virtual void Level(int value) { level = value; }
	
	public virtual int NextLevelExp() { return next_level_exp; }
	public virtual void NextLevelExp(int value) { next_level_exp = value; }
	
	public virtual int CurrLevelExp() { return curr_level_exp; }
	public virtual void CurrLevelExp(int value) { curr_level_exp = value; }
	
	public virtual int Credit() { return credit; }
	public virtual void Credit(int value) { credit = value; }
	
	public virtual int Partners() { return partners; }
	public virtual void Partners(int value) { partners = value; }
	
	public virtual int Gas() { return gas; }
	/// <summary>
	/// Stores the given value and refreshes the gas display; OnGasAdded and LevelUp write the field
	/// directly and call GasUpdate themselves.
	/// </summary>
	public virtual void Gas(int value) {
		gas = value;
		GasCashController.GasUpdate();
	}
	
	public virtual int MaxGas() { return max_gas; }
	public virtual void MaxGas(int value) { max_gas = value; }
	
	public virtual int Tutorial() { return tutorial;}
	public virtual void Tutorial(int value) { tutorial = value; }
	
	public virtual string Name() { return name; }
	public virtual void Name(string value) { name = value; }
	
	
	
	public virtual int HelpTickets() { return help_tickets; }
	public virtual void HelpTickets(int value) { help_tickets = value; }

	public virtual bool IsRuined() { return is_ruined; }
	public virtual void IsRuined(bool value) { is_ruined = value; }
	
	public virtual string Image() { return image; }
	public virtual void Image(string value) { image = value; }
	/// <summary>
	/// The image string is parsed on every call; nothing is cached.
	/// </summary>
	public virtual int ImageAsInt() { return UnityBuiltins.parseInt(image); }
	
	public virtual int[] OpenedAreas() { return opened_areas; }
	public virtual void OpenedAreas(int[] value) { opened_areas = value; }

	public virtual int CheerCount() { return cheer_count; }
	public virtual void CheerCount(int value) {
		cheer_count = value;
		UIUpdateManager.Common ();
	}
	
	public virtual Dictionary<string, ShippingModel.Shipping> Shippings() { return shippings; }
	/// <summary>
	/// Replaces the whole dictionary without any vehicle messages, unlike AddShipping and
	/// RemoveShipping, so map vehicles are not rebuilt here.
	/// </summary>
	public virtual void Shippings(Dictionary<string, ShippingModel.Shipping> value) {
		shippings = value;
		SendUpdateShippingEvent();
	}
	
	public virtual Dictionary<string, RelayModel.Claimable> ClaimableOffers() { return claimableOffers; }
	/// <summary>
	/// The setter refreshes the UI, while RemoveClaimableOffer does not.
	/// </summary>
	public virtual void ClaimableOffers(Dictionary<string, RelayModel.Claimable> value) {
		claimableOffers = value;
		UIUpdateManager.Common();
	}
	
	public virtual List<UpdateModel.BaseUpdate> Notifications() { return notifications; }
	public virtual void Notifications(List<UpdateModel.BaseUpdate> value) { notifications = value; }

	public virtual Dictionary<int, List<DecorationModel.UserDecoration>> UserDecorations() { return user_decorations; }
	public virtual void UserDecorations(Dictionary<int, List<DecorationModel.UserDecoration>> value) { user_decorations = value; }

	public virtual Dictionary<int, SpotModel.UserSpot> UserSpots() { return user_spots; }
	public virtual void UserSpots(Dictionary<int, SpotModel.UserSpot> value) { user_spots = value; }

	public virtual Dictionary<int, VehicleModel.MasterVehicle> MasterVehicles() { return master_vehicles; }
	public virtual void MasterVehicles(Dictionary<int, VehicleModel.MasterVehicle> value) { master_vehicles = value; }

	public virtual Dictionary<int, CargoModel.Cargo> AvailableCargoes() { return available_cargoes; }
	public virtual void AvailableCargoes(Dictionary<int, CargoModel.Cargo> value) { available_cargoes = value; }

	public virtual List<QuestModel.ActiveQuest> ActiveQuests () { return active_quests; }
	public virtual void ActiveQuests (List<QuestModel.ActiveQuest> value) { active_quests = value; }
	
	public virtual List<QuestModel.Quest> AvailableQuests() { return available_quests; }
	public virtual void AvailableQuests(List<QuestModel.Quest> value) { available_quests = value; }

	public virtual void Language(string value) { language = value; }
	public virtual string Language() { return language; }
	
	public virtual void PurchaseManagerStatus(int value) { purchaseManagerStatus = value; }
	public virtual int PurchaseManagerStatus() { return purchaseManagerStatus; }
	
	/// <summary>
	/// The new next-level threshold becomes the current-level base before next_level_exp is
	/// overwritten, so this ordering matters.
	/// </summary>
	public virtual void LevelUp(int new_level, int next_exp, int max_gas, int gas) {
		this.level = new_level;

		// For example, with curr 100 and next 200, a call with next_exp 350 moves the base to 200
		// and next to 350; if next_exp is not above the current base, the base stays as it is.
		if (next_exp > curr_level_exp) {
			curr_level_exp = next_level_exp;
		}
		next_level_exp = next_exp;
		// Fields are assigned directly rather than through the Gas setter, so only the single
		// GasUpdate below fires.
		this.max_gas = max_gas;
		this.gas = gas;
		GasCashController.GasUpdate();
	}
	
	/// <summary>
	/// New notifications go to the front, so index 0 is the newest. The list must be set before the
	/// first add.
	/// </summary>
	public virtual void AddNotification(UpdateModel.BaseUpdate update) {
		notifications.Insert(0, update);
		// The raw update is also stored in UpdateModel, keeping both lists newest-first.
		UpdateModel.AddNotifications(update.raw);
	}
	
	public virtual bool RemoveNotification(UpdateModel.BaseUpdate update) {
		// IndexOf finds the first equal entry; going through the index overload keeps
		// UpdateModel's store in step.
		int index = notifications.IndexOf(update);
		if (index >= 0) {
			return RemoveNotification(index);
		}  else {
			Debug.LogWarning("can't find " + update + " in list");
			return false;
		}	
	}
	
	/// <summary>
	/// Removes at the same index from UpdateModel's store, so both lists have to stay in the same
	/// order.
	/// </summary>
	public virtual bool RemoveNotification(int index) {
		if (index >= 0 && index < notifications.Count) {
			notifications.RemoveAt(index);
			UpdateModel.RemoveNotifications(index);
			return true;
		} else {
			return false;
		}	
	}

	/// <summary>
	/// Appends without removing duplicates; opened_areas must not be null when this is called.
	/// </summary>
	public virtual void AddOpendAreas(int[] new_opened) {
		var opend = new List<int>();
		// For example, [99] plus [3, 99] gives [99, 3, 99].
		for (int i = 0; i < opened_areas.Length; ++i) opend.Add(opened_areas[i]);
		for (int i = 0; i < new_opened.Length; ++i) opend.Add(new_opened[i]);
		opened_areas = opend.ToArray();
	}

	public virtual bool IsOpenedArea(int area_id) {
		// A linear scan; a null opened_areas throws here.
		foreach (int i in opened_areas) {
			if (area_id == i) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// These checks pass when the balance equals the amount, so each asks whether the balance
	/// covers n.
	/// </summary>
	public virtual bool CheckCoin(int n) { return coin >= n; }
	public virtual bool CheckCash(int n) { return cash >= n; }
	
	public virtual bool CheckGas(int n) { return gas >= n; }
	
	/// <summary>
	/// Progress through the current level as a fraction. For example, exp 150 with a base of 100
	/// and a next level at 200 gives 0.5. When next and current are equal, the result is infinity
	/// or NaN.
	/// </summary>
	public virtual double GetExpRate() {
		var n = (double)(this.exp - this.curr_level_exp);
		var d = (double)(this.next_level_exp - this.curr_level_exp);
		return n / d;
	}
	
	/// <summary>
	/// An existing id is replaced and its vehicle rebuilt (removed, then made again); a new id just
	/// gets a vehicle. Vehicles are touched only when the controller is set.
	/// </summary>
	public virtual void AddShipping(ShippingModel.Shipping shipping) {
		SendUpdateShippingEvent();
		
		if (shippings.ContainsKey(shipping.id)) {
			shippings[shipping.id] = shipping;
			// Unity's bool conversion of a MonoBehaviour is false both for null and for a
			// destroyed controller.
			if (mapVehicleController) {
				// The vehicle is removed before being made again so the map shows the replacement
				// shipping; with the default SendMessage options, a controller with no such method
				// logs an error.
				mapVehicleController.SendMessage("RemoveVehicle", shipping.id);
				mapVehicleController.SendMessage("MakeVehicle", shipping);
			}
		} else {
			shippings.Add(shipping.id, shipping);
			if (mapVehicleController) mapVehicleController.SendMessage("MakeVehicle", shipping);
		}
    }

	/// <summary>
	/// Assigned from outside this model; while unset or destroyed, shipment changes update only the
	/// dictionary.
	/// </summary>
	public MonoBehaviour mapVehicleController;

	/// <summary>
	/// The vehicle message is sent even when the id is not among the shipments.
	/// </summary>
	public virtual void BoostShipping(string id) {
		if (shippings.ContainsKey(id)) {
			// Changes the stored shipping object in place, so anyone holding the same reference
			// sees the flag.
			shippings[id].is_boosting = true;
			Debug.Log ("set is_boosting on");
		}
		if (mapVehicleController) mapVehicleController.SendMessage ("BoostVehicle", id);
	}

	public virtual void CheerShipping(string id) {
		if (mapVehicleController) mapVehicleController.SendMessage ("CheerVehicle", id);
	}

	/// <summary>
	/// Returns null for an unknown id, and no vehicle message is sent in that case.
	/// </summary>
	public virtual ShippingModel.Shipping RemoveShipping(string id) {
		SendUpdateShippingEvent();

		if (shippings.ContainsKey(id)) {
			if (mapVehicleController) mapVehicleController.SendMessage ("RemoveVehicle", id);
			// The entry is read before removal so the caller gets the removed shipping back.
			var shipping = shippings[id];
			shippings.Remove(id);
			return shipping;
		}  else {
			return null;
		}
	}
	
	public virtual RelayModel.Claimable RemoveClaimableOffer(string id) {
		// Returns null for an unknown id and sends no UI refresh in either case.
		if (claimableOffers.ContainsKey(id)) {
			var offer = claimableOffers[id];
			claimableOffers.Remove(id);
			return offer;
		}
		return null;
	}
	
	private void SendUpdateShippingEvent() {
	}
	
	/// <summary>
	/// The argument is the new total and is assigned, not added; for example, gas 10 and
	/// OnGasAdded(15) leave 15.
	/// </summary>
	public virtual void OnGasAdded(int gas) {
		this.gas = gas;
		GasCashController.GasUpdate();
	}

	public MapUserController mapUserController;
	public virtual void AddUser (UserModel.User user){
		SendUpdateUserEvent();
		// Nothing is stored in this model; the user is only handed to mapUserController, and only
		// when it is set.
		if(mapUserController) mapUserController.MakeUser (user);
	}
	
	private void SendUpdateUserEvent() {}

	public virtual void Main() { }
}
