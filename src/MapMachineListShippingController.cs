/*
 * Fills a scrolling list with road vehicles and shows details of the one at the scroll position in
 * a separate window. ListSet resets state, locks input and chains three GameModels.vehicle calls:
 * master data first, then available vehicles, then vehicles in use. Each of the last two adds rows
 * through ItemSet, and input is unlocked at the end of the last callback. vehicleArr, itemArr and
 * useingFlagArr are filled together, so one index names the same vehicle, row and in-use flag in
 * each. Update turns the scroll position into such an index with Tick and refreshes the window
 * text when the index changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using static VehicleModel;

[Serializable]
public class MapMachineListShippingController : BaseList
{
	public Transform machineWindow = null;
	public SpriteText nameText;
	public PackedSprite speedLevel;
	public SpriteText maxLoadText;
    public SpriteText lifeText;

	private UIListItemContainer item;
	private MapMachineListShippingItemController mapMachineListShippingItemController;
	private UIInteractivePanel machinePanel;
	
	private bool windowFlag = false;
	/// <summary>
	/// -1 matches no real index, so the first Update after a refill always draws the window.
	/// </summary>
	private int beforeIndex = -1;
	
	private List<Vehicle> vehicles;
	private ArrayList vehicleArr = new ArrayList();
	private ArrayList itemArr = new ArrayList();
	private ArrayList useingFlagArr = new ArrayList();
	
	/// <summary>
	/// This is filled by the first callback in ListSet; SetWindow reads durability from it by
	/// master_id.
	/// </summary>
	private Dictionary<int, MasterVehicle> masterVehicleDict;
	private MasterVehicle masterVehicle = null;
	
	//
	virtual public void Awake()
	{
		machinePanel = machineWindow.GetComponent("UIInteractivePanel") as UIInteractivePanel;
		// A zero scale keeps the window hidden until BringWindow opens the panel.
		machineWindow.transform.localScale = new Vector3(0, 0, 0);
	}
	
	// データの入れ直しをする前に確実にいれる処理
	virtual public void Format()
	{
    	// Fresh arrays drop the entries of a previous fill, so indexes start again at 0.
    	vehicleArr = new ArrayList();
    	itemArr = new ArrayList();
    	useingFlagArr = new ArrayList();
		beforeIndex = -1;
		// テキスト初期化
		nameText.Text = string.Empty;
		maxLoadText.Text = string.Empty;
		lifeText.Text = string.Empty;
		speedLevel.PlayAnim ("Normal", 0);
	}
	
	// リストの作成前に呼び出される処理.
	override public void ListSet()
	{
	    base.ListSet();
	    Format();
        UIManager.instance.LockInput();
        
        // The calls are nested so master data exists before any row is shown, and available rows
        // are added before in-use rows.
        GameModels.vehicle.CallList(new VehicleCallback<Dictionary<int, MasterVehicle>>(delegate(Dictionary<int, MasterVehicle> data) 
        {
            masterVehicleDict = data;
            GameModels.vehicle.CallAvailable(new VehicleCallback<Dictionary<string, List<Vehicle>>>(delegate(Dictionary<string, List<Vehicle>> available) {
                ItemSet(available, false);
                GameModels.vehicle.CallInuse(new VehicleCallback<Dictionary<string, List<Vehicle>>>(delegate(Dictionary<string, List<Vehicle>> inUse) {
                    ItemSet(inUse, true);
                    
                    // With no vehicles, both events are sent and Update stays idle. Otherwise the
                    // window opens after 0.3 s and the all-in-use check runs after 0.5 s.
                    if(vehicleArr.Count<=0) {
                        EventDispatcher.dispatchEvent<bool>("VehicleNothingEvent", true);
                        EventDispatcher.dispatchEvent<bool>("VehicleAllUseingEvent", true);
                        windowFlag = false;
                    }
                    else {
                        Invoke("BringWindow", 0.3f);
                        Invoke("VehicleAlluseingCheck", 0.5f);
                        windowFlag = true;
                    }
                    
                    UIManager.instance.UnlockInput();
                }));
            }));
        }));
	}
	
	virtual public void ItemSet(Dictionary<string, List<Vehicle>> data, bool useingFlag) 
	{
	    if(data == null) return;
		// Only the "road" list is used; the Dictionary indexer throws KeyNotFoundException when
		// that key is missing.
		vehicles = data["road"];
		if(vehicles == null) return;
		
		foreach(Vehicle vehicle in vehicles) {
		    if(list == null) return;
    		item = list.CreateItem(listItem) as UIListItemContainer;
    		mapMachineListShippingItemController = item.transform.Find("MapMachineListShippingItemController").GetComponent("MapMachineListShippingItemController") as MapMachineListShippingItemController;
    		mapMachineListShippingItemController.ItemSet(vehicle, useingFlag);
    		
    		// The three Adds keep the parallel arrays in step, and a row is added only after its
    		// controller has been set.
    		vehicleArr.Add(vehicle);
    		itemArr.Add(item);
    		useingFlagArr.Add(useingFlag);
		}
	}
	
	virtual public void VehicleAlluseingCheck() 
	{
	    // VehicleAllUseingEvent is sent only when no entry holds a false flag.
	    bool allUseing = true;
	    for(int i=0; i<useingFlagArr.Count; i++) {
	        bool inUse = Convert.ToBoolean(useingFlagArr[i]);
	        if(!inUse) {
	            allUseing = false;
	            break;
	        }
	    }
	    if(allUseing) {
	        EventDispatcher.dispatchEvent<bool>("VehicleAllUseingEvent", true);
	    }
	}

	virtual public void Update()
	{
		if(windowFlag) {
			float currentScrollPosition = list.ScrollPosition;
			int numberOfElements = vehicleArr.Count;
			int index = Convert.ToInt32(Tick(numberOfElements, currentScrollPosition));
			
			// This guard keeps the empty arrays from being indexed, although Tick has already run.
			if(numberOfElements <= 0) {
				return;
			}
			
			// 同じインデックスじゃない
			if(beforeIndex != index) {
			    Vehicle curSelectdata = vehicleArr[index] as Vehicle;
				SetWindow(curSelectdata);

                item = itemArr[index] as UIListItemContainer;
				Transform itemBox = item.transform.Find("ItemBox");
				Transform selectButton = item.transform.Find("SelectButton");
				//
				if(Convert.ToBoolean(useingFlagArr[index])) {
                    // An in-use row has its select button hidden when it becomes the current
                    // index.
                    selectButton.gameObject.active = false;
                }
				// 今回で選択されたインデックスを記憶する
				beforeIndex = index;
			}
		}
	}
	
	/// <summary>
	/// Clamps x to 0..1 and scales it to an index from 0 to number-1. For example, 5 rows and
	/// scroll 0.6 give round(2.4) = 2, and a single row gives 0.
	/// </summary>
	virtual public float Tick(int number, float x) { 
	    if(x > 1) x = 1;
		else if(x < 0) x = 0;
		return Mathf.Round(x * (number - 1));
	}

    virtual public void SetWindow(Vehicle data)
    {
        int master_id = data.master_id;
        // 車両
        masterVehicle = masterVehicleDict[master_id];
		nameText.Text = data.name;
		maxLoadText.Text = FormatterUtil.comma(data.capacity);
		lifeText.Text = FormatterUtil.comma(data.remaining) + " / " + FormatterUtil.comma(masterVehicle.durability); 
		speedLevel.PlayAnim ("Normal", data.SpeedRank());
    }
    
    virtual public void BringWindow() 
    {
        machinePanel.BringIn();
    }
    
    virtual public void DismissWindow() {
        machinePanel.Dismiss();
    }
	
	virtual public void Main () { }

	/// <summary>
	/// Wraps an Action&lt;T&gt; as a Boo ICallable: Call passes the first argument, cast to T, to
	/// the action and returns null.
	/// </summary>
	private class VehicleCallback<T> : Boo.Lang.ICallable
	{
		private Action<T> action;

		public VehicleCallback(Action<T> action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action((T)args[0]);
			return null;
		}
	}
}
