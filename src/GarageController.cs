/*
 * Runs the garage screen: it fills the truck list on Start, refreshes it after a sell or buy, and
 * opens the truck store. It listens for GarageFormatEvent and GarageUpdate from Start until
 * OnDestroy, registering them by method name, so those strings must match the handler methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static VehicleModel;

[System.Serializable]
public class GarageController : MonoBehaviour {
	public ObjectClone truckStoreClone;
	public GarageListController garageListController;
	public GarageWindowController garageWindowController;
	private Dictionary<int, MasterVehicle> masterVehicleDict;
	
	public GarageController () {}
	
	public virtual void Start () {
		EventDispatcher.addEventListener( "GarageFormatEvent", this, "GarageFormatEvent" );
		EventDispatcher.addEventListener( "GarageUpdate", this, "GarageUpdate" );
		this.garageListController.ListSet();
		CommonGUIController.GasCashSwitch(true);
	}
	
	public virtual void OnDestroy () {
		EventDispatcher.removeEventListener( "GarageFormatEvent", this, "GarageFormatEvent" );
		EventDispatcher.removeEventListener( "GarageUpdate", this, "GarageUpdate" );
	}
	
	public virtual void GarageFormatEvent ( bool flag ) {
		this.garageListController.ListFormat();
	}
	
	public virtual void GarageUpdate ( object vehicle ) {
		// The exact runtime type picks the refresh: a Vehicle comes from a sale, a MasterVehicle
		// from a purchase. Any other type, subclasses included, refreshes nothing but still closes
		// the window, and a null argument throws here.
		Type rType = vehicle.GetType();
		if ( rType == typeof( Vehicle ) ) {
			this.garageListController.ListSetFromSell( vehicle as Vehicle );
		} else if ( rType == typeof( MasterVehicle ) ) {
			this.garageListController.ListSetFromBuy( vehicle as MasterVehicle );
		}
		this.garageWindowController.CloseButtonTap();
	}
	
	public virtual void BackToOfficeButtonTap () {
		SoundManager.SE("cancel_back");
		EventDispatcher.dispatchEvent("GarageFormatEvent", true);
		SceneController.GarageToOffice();
	}
	
	public virtual void BuyTruckButtonTap () {
		SoundManager.SE("popup_list");
		// The clone is added before TruckStore looks up the object named TruckStoreController,
		// which must exist by then or GetComponent fails.
		this.truckStoreClone.Add();
		this.TruckStore();
	}
	
	public virtual void TruckStore () {
		TruckStoreController truckStoreController = GameObject.Find("TruckStoreController").GetComponent<TruckStoreController>();
		GameModels.vehicle.CallList( new CallableAction<Dictionary<int, MasterVehicle>>(delegate ( Dictionary<int, MasterVehicle> data ) {
			this.masterVehicleDict = data;
			truckStoreController.masterVehicleDict = this.masterVehicleDict;
			truckStoreController.StartCoroutine( truckStoreController.Slide() );
		}));
	}
	
	public virtual void Main () {}
}
