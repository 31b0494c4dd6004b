/*
 * Builds and tracks the map object for each shipping in the current area. MakeVehicle creates a
 * vehicle, puts it under the map's "Vehicles" child at the start cell of its current segment,
 * gives it a balloon where allowed, starts its movement and records it in areaData.vehicles by
 * shipping id. RemoveVehicle, CheerVehicle and BoostVehicle find vehicles by that id, so they act
 * only on vehicles made earlier. Start must run before MakeVehicle or BoostVehicle, since both use
 * the icon factory it sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class MapVehicleController : MapBaseController
{
    public Transform map;

	private float BOOST_TIME;
	
	public MapVehicleController()
	{
		BOOST_TIME = 5.0f;
	}
	
	public override void Start()
	{
		// The icon factory must be a component on this same GameObject.
		iconFactory = (MapObjIconFactory) gameObject.GetComponent(typeof(MapObjIconFactory));
		GameModels.user.mapVehicleController = this;
		
	}
	
	public virtual GameObject MakeVehicle( ShippingModel.Shipping shipping )
	{
		GameObject vehicle = MapVehicleComponent.InstantiateFromShipping(shipping);
		
		ShippingModel.Segment firstSegment = shipping.GetCurrentSegment();
		// The current segment's grid cell becomes a map-local 3D point, used as localPosition
		// after parenting.
		Vector3 pos = MapUtil.IndexToPosition3D( firstSegment.from.x, firstSegment.from.y );
		
		vehicle.transform.parent = map.Find("Vehicles");
		vehicle.transform.localPosition = pos;
		
		//balloon setting
		MapVehicleComponent vehicleComponent = vehicle.GetComponent<MapVehicleComponent>();
		GameObject balloon = null;
		// Reads as (confirmed partner) || (own shipping). A partner shipping seen by a non-partner
		// gets no balloon.
		if( GameModels.partner_user != null && GameModels.partner_user.IsPartner() || !shipping.IsPartnerShipping() )
		{
			Vector3 icon_pos;
			{
				// A partner shipping gets the cheer icon 20 units up; an own shipping gets its
				// arrival-time balloon 10 units up.
				if( shipping.IsPartnerShipping() )
				{
					balloon = iconFactory.getIcon(MapObjIconFactory.IconType.CHEER);
					icon_pos = new Vector3(0, 20, -1);
				}
				else
				{
					balloon = iconFactory.MakeArriveTimeBalloon(shipping, Vector3.zero);
					icon_pos = new Vector3(0, 10, -1);
				}
			}
			
			// Any earlier icon is cleared first, so the vehicle carries one balloon.
			vehicleComponent.RemoveIcon();
			vehicleComponent.SetIcon(balloon, vehicle.transform, icon_pos );
			
			ShippingModel.Segment segment = shipping.GetCurrentSegment();
			// Air segments have their icon raised above the vehicle.
			if( segment.type == ShippingModel.SegmentType.AIR )
				vehicleComponent.UpIcon();
		}

		vehicleComponent.Move(shipping);
		vehicleComponent.areaData = areaData;
		// Add throws on a duplicate shipping id, so a vehicle must be removed before it is made
		// again.
		areaData.vehicles.Add(shipping.id, vehicle);
		return vehicle;
	}
	
	public virtual bool RemoveVehicle(string shipping_id)
	{
		// An unknown id changes nothing and returns false.
		if(areaData.vehicles.ContainsKey(shipping_id))
		{
			GameObject vehicle = areaData.vehicles[shipping_id] as GameObject;
			areaData.vehicles.Remove(shipping_id);
			Destroy(vehicle);
			return true;
		}
		return false;
	}
	
	public virtual void CheerVehicle(string shipping_id, int elapsed)
	{
		// An unknown id is only logged; elapsed is passed to the component as is.
		if(!areaData.vehicles.ContainsKey(shipping_id))
		{
			Debug.LogError("Not enable maped shipping cheer.");
			return;
		}
		GameObject vehicle = areaData.vehicles[shipping_id] as GameObject;
		MapVehicleComponent vehicleComponent = vehicle.GetComponent<MapVehicleComponent>();
		vehicleComponent.Cheer(elapsed);
	}
	
	public virtual void BoostVehicle(string shipping_id)
	{
		if(!areaData.vehicles.ContainsKey(shipping_id))
		{
			Debug.LogError("Not enable shipping.");
			return;
		}
		GameObject vehicle = areaData.vehicles[shipping_id] as GameObject;
		MapVehicleComponent vehicleComponent = vehicle.GetComponent(typeof(MapVehicleComponent)) as MapVehicleComponent;
		vehicleComponent.Boost();
		
		// A boost replaces the vehicle's balloon with the shortcut icon, 20 units above the
		// vehicle.
		GameObject shortcut = iconFactory.getIcon(MapObjIconFactory.IconType.SHORTCUT);
		vehicleComponent.RemoveIcon();
		vehicleComponent.SetIcon(shortcut, vehicle.transform, new Vector3(0, 20, -1));
	}
	
	public override void Main()
	{
	}
}
