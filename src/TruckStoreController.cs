/*
 * Owns the truck store screen: it listens for item selection, unlock, close and list-reset events,
 * slides the panel in or out, and destroys the store object on close. Selecting an item sends it
 * to the alert controller for a coin, cash or unlock confirmation. A successful unlock reloads the
 * vehicle list. A successful purchase sets garageUpdateFlag, so the delayed RefreshGarage sends
 * GarageUpdate before destroying the store.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class TruckStoreController: MonoBehaviour
{
	public GameObject truckStore;
	public UIPanelManager truckStorePanels;
	public TruckStoreListController truckStoreListController;
	public TruckStoreAlertController truckStoreAlertController;
	public PackedSprite chara;
	[HideInInspector]
	public Dictionary<int, VehicleModel.MasterVehicle> masterVehicleDict;
	
	private bool openFlag;
	private bool garageUpdateFlag;
	private VehicleModel.MasterVehicle masterVehicle;
	
	/*
	ボタンイベント全て親コントローラーへ
	*/
  public void Start () {
    // Handlers are named by string, so renaming a method breaks its event; OnDestroy removes the
    // same four.
    EventDispatcher.addEventListener("TruckStoreItemSelectedEvent", this, "TruckStoreItemSelectedEvent");
    EventDispatcher.addEventListener("TruckStoreUpdate", this, "TruckStoreUpdate");
    EventDispatcher.addEventListener("TruckStoreCloseUpdate", this, "TruckStoreCloseUpdate");
    EventDispatcher.addEventListener("TruckStoreFormatEvent", this, "TruckStoreFormatEvent");
    chara.PlayAnim("TruckStore");
  }
    
	public void OnDestroy () {
		EventDispatcher.removeEventListener("TruckStoreItemSelectedEvent", this, "TruckStoreItemSelectedEvent");
		EventDispatcher.removeEventListener("TruckStoreUpdate", this, "TruckStoreUpdate");
		EventDispatcher.removeEventListener("TruckStoreCloseUpdate", this, "TruckStoreCloseUpdate");
		EventDispatcher.removeEventListener("TruckStoreFormatEvent", this, "TruckStoreFormatEvent");
	}
  
  public void TruckStoreFormatEvent(bool flag){
    truckStoreListController.ListFormat();
  }
  
  public void TruckStoreItemSelectedEvent(VehicleModel.MasterVehicle vehicle){
    masterVehicle = vehicle;
    if(vehicle.is_opened){
      // -1 marks a missing price and coin wins over cash; an opened vehicle with both at -1 opens
      // no dialog.
      if(vehicle.coin!=-1) truckStoreAlertController.UseCoin(vehicle);
      else if(vehicle.cash!=-1) truckStoreAlertController.UseCash(vehicle);
    }else{
      truckStoreAlertController.UnlockCash(vehicle);
    }
  }
  
  //ユーザーのトラック保持情報を更新
	public void TruckStoreUpdate (VehicleModel.MasterVehicle vehicle){
		Action<Dictionary<int, VehicleModel.MasterVehicle>> successCallback = delegate(Dictionary<int, VehicleModel.MasterVehicle> data) {
			masterVehicleDict = data;
			truckStoreListController.ListSet(masterVehicleDict, vehicle);
		};
		GameModels.vehicle.CallList(new CallableAction<Dictionary<int, VehicleModel.MasterVehicle>>(successCallback));
	}
  
	public void TruckStoreCloseUpdate (bool flag){
    CloseUpdate();
  }
  
  public void CloseUpdate(){
  	// Set before closing, so RefreshGarage sends GarageUpdate with the last selected vehicle.
  	garageUpdateFlag = true;
  	CloseButtonTap();
  }
  
  /// <summary>
  /// Toggles the panel: a call while closed brings it in and fills the list after 0.3 s, and the
  /// next call dismisses it.
  /// </summary>
  public IEnumerator Slide () {
    if(openFlag)
    {
      truckStorePanels.Dismiss();
      openFlag = false;
    }else{
      truckStorePanels.BringIn("TruckStorePanel");
      openFlag = true;
      yield return new WaitForSeconds(0.3f);
      truckStoreListController.ListSet(masterVehicleDict,null);
    }
  }
  
  public void CloseButtonTap(){
    SoundManager.SE("popup_list");
    // This controller's own listener clears the list through ListFormat before the panel slides.
    EventDispatcher.dispatchEvent<bool>("TruckStoreFormatEvent", true);
    StartCoroutine(Slide());
    // RefreshGarage destroys truckStore, so the store is gone 0.5 s after the close tap.
    Invoke("RefreshGarage",0.5f);
  }
  
  public void RefreshGarage () {
		if(garageUpdateFlag) {
			EventDispatcher.dispatchEvent<VehicleModel.MasterVehicle>("GarageUpdate", masterVehicle);
			garageUpdateFlag = false;
		}
		Destroy(truckStore);
	}
  
	public void Main(){}
}
