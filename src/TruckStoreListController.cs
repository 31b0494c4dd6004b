/*
 * Rebuilds the store list from a vehicle dictionary. Each opened vehicle gets an owned-truck row
 * and every other vehicle gets a locked row, with input locked while the rows are built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TruckStoreListController : BaseList
{
	public GameObject listLockItem;
  private UIListItemContainer item;
  private TruckStoreItemController truckStoreItemController;
  private TruckStoreLockItemController truckStoreLockItemController;
  
  /*
  ユーザーデータ取得しリスト表示 
  */
  public void ListSet (Dictionary<int, VehicleModel.MasterVehicle> data, VehicleModel.MasterVehicle unlockVehicle) {
    // Read before base.ListSet runs and restored only when unlockVehicle is given, so the list
    // stays in place after an unlock.
    float scrollPosition = list.ScrollPosition;
    base.ListSet();
    UIManager.instance.LockInput(); 
    // Rows follow the dictionary's key enumeration order.
    foreach(int key in data.Keys){
      VehicleModel.MasterVehicle vehicle = data[key];
      if(vehicle.is_opened ){
        item = (UIListItemContainer)list.CreateItem(listItem);
        //持ってるトラック
        truckStoreItemController = (TruckStoreItemController)item.transform.Find("TruckStoreItemController").GetComponent("TruckStoreItemController");
        truckStoreItemController.ItemSet(vehicle);
      }else{
        //持ってないトラック
        item = (UIListItemContainer)list.CreateItem(listLockItem);
        truckStoreLockItemController = (TruckStoreLockItemController)item.transform.Find("TruckStoreLockItemController").GetComponent("TruckStoreLockItemController");
        truckStoreLockItemController.ItemSet(vehicle);
      }
    }
    if(unlockVehicle!=null) list.ScrollPosition = scrollPosition;
    UIManager.instance.UnlockInput();
  }
	public void Main(){}
}
