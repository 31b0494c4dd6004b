/*
 * Draws one vehicle row for the shipping vehicle list and reports taps on it; OnEnable draws again
 * any vehicle already stored.
 */
using System;

using UnityRuntimeServices = UnityScript.Lang.UnityRuntimeServices;

using static VehicleModel;
using Boo.Lang;

[Serializable]
public class MapMachineListShippingItemController : UnityEngine.MonoBehaviour
{
	public UnityEngine.Transform itemBox;
	public PackedSprite banner;
	
	private UIListItemContainer item;
	private Vehicle itemData;
	private bool useingFlag;	

	public virtual void OnEnable()
	{
		UnityEngine.GameObject parent = transform.parent.gameObject;
		item = parent.GetComponent("UIListItemContainer") as UIListItemContainer;
		//
		if(itemData == null) return;
		ItemSet(itemData, useingFlag);
	}
	
	public virtual void ItemSet(Vehicle vehicle, bool useingFlag)
	{
	    itemData = vehicle;
        this.useingFlag = useingFlag;
		//
		var id = vehicle.id;
    	var master_id = vehicle.master_id;
		var name = vehicle.name;
    	var capacity = vehicle.capacity;
    	var speed = vehicle.speed;
    	var mileage = vehicle.mileage;
    	var remaining = vehicle.remaining;
    	
        // In-use rows show banner frame 1 when nothing remains and frame 0 otherwise; free rows
        // hide the banner.
        if(useingFlag) {
            if(remaining <= 0) {
                banner.PlayAnim("State", 1);
            }
            else {
                banner.PlayAnim("State", 0);
		    }
        }
        else {
            banner.gameObject.active = false;
        }
    	
    	// Old sprites are destroyed before a new one is added, so repeated calls leave a single
    	// sprite.
    	foreach(UnityEngine.Transform tran in itemBox.transform) {
            UnityEngine.Object.Destroy(tran.gameObject);
        }
        GameObjectUtil.InstantiateSpriteFromPath("Images/Vehicles/Track/" + master_id.ToString(), new UnityEngine.Vector3(0,0,0), itemBox, "GUI");
	}

	public virtual void SelectButtonTap() 
	{
	    // Only free vehicles can be picked; taps on in-use rows do nothing.
	    if(!this.useingFlag) {
	        SoundManager.SE("select");
		    EventDispatcher.dispatchEvent<Vehicle>("MapMachineListSelectedEvent", this.itemData);
		}
	}
	
	public virtual void Main () {
	}
}
