/*
 * Loads the player's trucks from the vehicle model and builds one list row per truck, free trucks
 * first and in-use trucks after. Each load chains a CallAvailable then a CallInuse callback and
 * unlocks input only in the innermost one, so the screen stays locked until both lists are drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using static VehicleModel;

[System.Serializable]
public class GarageListController : BaseList {
	private UIListItemContainer item;
	private GarageItemController garageItemController;
	
	public GarageListController () {}
	
	/// <summary>
	/// The master vehicles come first, because the window looks up durability in them; then
	/// available trucks are listed first and in-use trucks after them. Input stays locked until
	/// all three calls have returned.
	/// </summary>
	public override void ListSet () {
		base.ListSet();
		UIManager.instance.LockInput();
		GameModels.vehicle.CallList( new CallableAction<Dictionary<int, MasterVehicle>>(delegate ( Dictionary<int, MasterVehicle> master ) {
			GameModels.vehicle.CallAvailable( new CallableAction<Dictionary<string, List<Vehicle>>>(delegate ( Dictionary<string, List<Vehicle>> data ) {
				this.ItemSet( data, false );
				GameModels.vehicle.CallInuse( new CallableAction<Dictionary<string, List<Vehicle>>>(delegate ( Dictionary<string, List<Vehicle>> dataUsing ) {
					this.ItemSet( dataUsing, true );
					UIManager.instance.UnlockInput();
				}));
			}));
		}));
	}
	
	/// <summary>
	/// Refresh after a sale; the vehicle argument is not read, and unlike ListSet the master
	/// vehicles are not requested again, only the two truck lists.
	/// </summary>
	public virtual void ListSetFromSell ( Vehicle vehicle ) {
		base.ListSet();
		UIManager.instance.LockInput();
		GameModels.vehicle.CallAvailable( new CallableAction<Dictionary<string, List<Vehicle>>>(delegate ( Dictionary<string, List<Vehicle>> data ) {
			this.ItemSet( data, false );
			GameModels.vehicle.CallInuse( new CallableAction<Dictionary<string, List<Vehicle>>>(delegate ( Dictionary<string, List<Vehicle>> dataUsing ) {
				this.ItemSet( dataUsing, true );
				UIManager.instance.UnlockInput();
			}));
		}));
	}
	
	/// <summary>
	/// Same refresh after a purchase; the master vehicle argument is not read either.
	/// </summary>
	public virtual void ListSetFromBuy ( MasterVehicle masterVehicle ) {
		base.ListSet();
		UIManager.instance.LockInput();
		GameModels.vehicle.CallAvailable( new CallableAction<Dictionary<string, List<Vehicle>>>(delegate ( Dictionary<string, List<Vehicle>> data ) {
			this.ItemSet( data, false );
			GameModels.vehicle.CallInuse( new CallableAction<Dictionary<string, List<Vehicle>>>(delegate ( Dictionary<string, List<Vehicle>> dataUsing ) {
				this.ItemSet( dataUsing, true );
				UIManager.instance.UnlockInput();
			}));
		}));
	}
	
	/// <summary>
	/// Only the road entry of a result is listed, and a result without it throws
	/// KeyNotFoundException. Each row comes from listItem, and its child named GarageItemController
	/// gets the truck and the in-use flag, which decides whether the row can be selected.
	/// </summary>
	public virtual void ItemSet ( Dictionary<string, List<Vehicle>> data, bool useingFlag ) {
		List<Vehicle> vehicleList = data["road"];
		for ( int i = 0 ; i < vehicleList.Count ; i ++ ) {
			item = list.CreateItem( this.listItem ) as UIListItemContainer;
			garageItemController = item.transform.Find("GarageItemController").GetComponent("GarageItemController") as GarageItemController;
			garageItemController.ItemSet( vehicleList[i], useingFlag );
		}
	}
	
	public virtual void Main () {}
}
