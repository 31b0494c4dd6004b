/*
 * Keeps a per-spot list of finished shipments and claimable offers in areaData.spotsVehicles, and
 * shows one icon above each spot that has any. One item gets a summary balloon, and several get a
 * numbered icon. _spot_icons holds at most one icon per spot, so adding or removing an item first
 * destroys that spot's icon and then builds a new one for the new count. UpgradeSpot is a
 * coroutine that copies the user's level onto a spot and either unlocks it with a camera move or
 * plays a level-up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class MapSpotController : MapBaseController
{
	/// <summary>
	/// Maps a spot id to the icon currently shown above that spot.
	/// </summary>
	private Dictionary<int, GameObject> _spot_icons;
	
	public override void Start()
	{
		iconFactory = (MapObjIconFactory) gameObject.GetComponent(typeof(MapObjIconFactory));
		_spot_icons = new Dictionary<int, GameObject>();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		iconFactory = null;
		_spot_icons.Clear();
		_spot_icons = null;
	}
	
	public virtual void SetClaimableOffer(RelayModel.Claimable claimable)
	{
		int spot_id = claimable.to;
		AddIcon(spot_id, claimable);
	}
	
	public virtual void SetShippings(ShippingModel.Shipping shipping)
	{
		int spot_id = 0;
		// Only transferred or completed shipments are shown; others are ignored.
		if( shipping.is_transferred == true || shipping.is_completed == true ){
			spot_id = shipping.to.id;
			AddIcon(spot_id, shipping);
		}
	}
	
	public virtual void AddIcon(int spot_id, System.Object shipping)
	{
		GameObject spot = areaData.GetSpotObj(spot_id);
		
		GameObject icon = null;
		
		// A spot outside the current area only logs a warning, and the item is not recorded.
		if( spot == null )
			Debug.LogWarning("spot_id isn't this area:"+AreaDataModel.GetAreaID());
		else
		{
			// Destroys and drops the old icon first, so the Add at the end doesn't throw on a
			// duplicate key.
			if(_spot_icons.ContainsKey(spot_id))
			{
				GameObject.Destroy(_spot_icons[spot_id]);
				_spot_icons.Remove(spot_id);
			}
			if(areaData.spotsVehicles.ContainsKey(spot_id))
			{
				ArrayList vehicles = areaData.spotsVehicles[spot_id] as ArrayList;
				if(vehicles.Count > 0)
				{
					//Obsolete old ball
					Transform old_ball = spot.transform.Find(MapObjIconFactory.ICON_NAME);
					if( old_ball )
					{
						Destroy(old_ball.gameObject);
					}
				}
				
				vehicles.Add(shipping);
				// The count is taken after adding: one stored item plus the new one shows 2.
				icon = iconFactory.MakeQuestIconWithNum(MapObjIconFactory.QuestType.FINISHED, Vector3.zero, vehicles.Count);
			}
			else
			{
				// The first item for a spot creates its list and a single summary balloon.
				ArrayList vehicles = new ArrayList();
				vehicles.Add(shipping);
				areaData.spotsVehicles.Add(spot_id, vehicles);
				icon = iconFactory.MakeQuestSummaryBalloon(MapObjIconFactory.QuestType.FINISHED, Vector3.zero);
			}
			
			icon.name = MapObjIconFactory.ICON_NAME;
			icon.transform.parent = spot.transform;
			icon.transform.localPosition = new Vector3(0, 0, -30);
			_spot_icons.Add(spot_id, icon);
		}
		
	}
	
	public virtual void RemoveIcon(RelayModel.Claimable claimable)
	{
		int to_id = claimable.to;
		removeIcon(to_id, claimable);
	}
	
	public virtual void RemoveIcon(ShippingModel.Shipping shipping)
	{
		int to_id = shipping.to.id;
		removeIcon(to_id, shipping);
	}
	
	private void removeIcon(int to_id, System.Object model)
	{
		if(areaData.spotsVehicles.ContainsKey(to_id))
		{
			GameObject spotObj = areaData.GetSpotObj(to_id);
			if(_spot_icons.ContainsKey(to_id))
			{
				GameObject.Destroy(_spot_icons[to_id]);
				_spot_icons.Remove(to_id);
			}
			ArrayList arr = areaData.spotsVehicles[to_id];
			// If the model is not found nothing is removed, and the icon is rebuilt with the
			// unchanged count.
			int index = getSpotsVehiclesIndex(arr, model);
			if(index >= 0) arr.RemoveAt(index);
			// An emptied list drops the spot's key, and no new icon is made.
			if(arr.Count == 0)
			{
				areaData.spotsVehicles.Remove(to_id);
				_spot_icons.Remove(to_id);
			}
			else if(arr.Count > 0)
			{
				updateIcon(to_id);
				
			}
		}
	}
	
	public virtual int getSpotsVehiclesIndex(ArrayList arr, System.Object model)
	{
		// Matches by id within the same type only: shippings are compared with shippings, and any
		// other element is treated as a Claimable.
		for(int i = 0 ; i < arr.Count ; i++)
		{
			if( arr[i].GetType() == typeof(ShippingModel.Shipping) )
			{
				if( model.GetType() != typeof(ShippingModel.Shipping) ) continue;
				ShippingModel.Shipping arrA = arr[i] as ShippingModel.Shipping;
				ShippingModel.Shipping modelA = model as ShippingModel.Shipping;
				if( arrA.id == modelA.id ) return i;
			}
			else
			{
				if( model.GetType() != typeof(RelayModel.Claimable) ) continue;
				RelayModel.Claimable arrA = arr[i] as RelayModel.Claimable;
				RelayModel.Claimable modelA = model as RelayModel.Claimable;
				if( arrA.id == modelA.id ) return i;
			}
		}
		Debug.LogWarning("no hit model:"+model+" in array.");
		return -1;
	}
	
	private void updateIcon(int to_id)
	{
		if(!areaData.spotsVehicles.ContainsKey(to_id)) 
		{
			Debug.Log("spotsVehicles don't have key");
			return;
		}
		
		ArrayList arr = areaData.spotsVehicles[to_id];
		
		GameObject icon = null;
		if(arr.Count > 1)
		{
			icon = iconFactory.MakeQuestIconWithNum(MapObjIconFactory.QuestType.FINISHED, Vector3.zero, arr.Count);
		}
		else if( arr.Count == 1 )
			icon = iconFactory.MakeQuestSummaryBalloon(MapObjIconFactory.QuestType.FINISHED, Vector3.zero);
		
		GameObject spot = areaData.GetSpotObj(to_id);
		icon.transform.parent = spot.transform;
		
		icon.transform.localPosition = new Vector3(0, 0, -30);
		_spot_icons.Add(to_id, icon);
	}
	
	public virtual IEnumerator UpgradeSpot(int spot_id)
	{
		GameObject spotObj = areaData.GetSpotObj(spot_id);
		if( spotObj == null ) yield break;
		
		// Copies the user's city level onto the spot model shown on the map.
		SpotModel.UserSpot userSpots = GameModels.user.UserSpots()[spot_id];
		SpotComponent spotComponent = spotObj.GetComponent<SpotComponent>();
		SpotModel.Spot spot = spotComponent.spot;
		spot.city_level = userSpots.city_level;
		// A newly opened spot gets a 0.6 s camera move and a matching wait before it unlocks. Any
		// other change plays the level-up.
		if(!spot.is_opened && userSpots.is_opened)
		{
			ZoomableCamera.GetInstance().Move(spotObj.transform.position, 0.6f);
			yield return new WaitForSeconds(0.6f);
			spotComponent.UnLockSpot();
			spot.is_opened = true;
		}
		else spotComponent.LevelUpSpot();
	}
	
	protected virtual void _lateUnlock()
	{
		
	}
	
	public override void Main()
	{
	}
}
