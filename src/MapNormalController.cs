/*
 * Handles clicks on the normal map, trying targets in a fixed priority and stopping at the first
 * that takes the click. The click is checked against user avatars, then vehicles, then the quest
 * select controller, then spots, and finally the map edges that lead to other areas. Partner maps
 * allow only cheering a vehicle. Cheers are throttled by lastCheerTime and sent to the server, and
 * the reply shows an alert or plays a sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hash = Boo.Lang.Hash;

[Serializable]
public class MapNormalController : MapBaseController
{
    public Transform map;

	private float lastCheerTime;
    public override void OnMapDown()
	{
	}
	
	public override void OnMapDrag()
	{
	}
	
	public override void OnMapUp()
	{
	}
	
	public override void OnMapClick()
	{
		Vector3 mousePos = ToughToMouseConverter.GetWorldMousePosition();
		// The map-local point is used for the user and vehicle hit tests, and the grid index is
		// used for spots and edges.
		Vector3 isoMousePos = map.InverseTransformPoint(mousePos);
		bool isPartner = GameModels.IsPartnerMap();

		Vector2 index = MapUtil.MousePointToIndex(map);
		//Do tutorial click check
		LogUtil.LogA("TutorialController.FinishCheck(TutorialShipping)", TutorialController.FinishCheck("TutorialShipping"));
		LogUtil.LogA("TutorialController.GetContinue()", TutorialController.GetContinue());
		// Once the shipping tutorial is finished and its continue flag is set, clicks are ignored
		// entirely.
		if( TutorialController.FinishCheck("TutorialShipping") && TutorialController.GetContinue() )
		{
			//Nothing to do.
		}
		else
		{
			//Check user icon
			if( TutorialController.FinishCheck("TutorialShipping") )
			{
				MapUserComponent user = areaData.GetHitUser(isoMousePos);
				if(user && user.gameObject.active)
				{
					// Handles two clicks on a user: the first pauses the avatar and sets status 1,
					// and the second opens that user's map as a partner map and resets status to
					// 0.
					if( user.status == 0 )
					{
						user.Pause();
						user.status++;
					}
					else if( user.status == 1 )
					{
						GameModels.teaser_user.MakeUserMap(user.user, new CallableAction(() => SceneController.MapToPartnerMap()));
						user.status = 0;			
					}
					
					// Resumes every other active avatar so only the clicked one stays paused. The
					// return keeps vehicles and spots from also handling this click.
					foreach( KeyValuePair<string, GameObject> kpair in areaData.users )
					{
						if( kpair.Value != user.gameObject && kpair.Value.active )
						{
							kpair.Value.SendMessage("Resume");
						}
					}
					return;
				}
				else
				{
					// A click away from any user resumes every active avatar, and handling goes on
					// to the vehicle test.
					foreach( KeyValuePair<string, GameObject> kpair in areaData.users )
					{
						if(kpair.Value.active)
						{
							kpair.Value.SendMessage("Resume");
						}
					}
				}
			}
			
			
			ShippingModel.Shipping hitVehicle = areaData.GetHitVehicle(isoMousePos);
			if (hitVehicle != null)
			{
				Debug.Log("hitVehicle : "+hitVehicle);
				ArrayList hitVehicles = new ArrayList();
				hitVehicles.Add(hitVehicle);
				// On a partner map a vehicle can only be cheered, and only when
				// partner_user.IsPartner() is true. On the player's own map a list holding just
				// this vehicle goes out with MapCarryingEvent.
				if( isPartner )
				{
					if( !GameModels.partner_user.IsPartner() )
					{
						LogUtil.LogA("NOT PARTNER");
						hitVehicle = null;
						return;
					}
					
					cheerPartner(hitVehicle);
				}
				else
					EventDispatcher.dispatchEvent<ArrayList>("MapCarryingEvent", hitVehicles);
					
				ShippingModel.SegmentType type = hitVehicle.GetCurrentSegment().type;
				ShippingModel.PlaySoundByVehicleType(type);
				hitVehicle = null;
				return;
			}
			else 
			{
				// Empty ground on a partner map does nothing.
				if(isPartner) return;
				
				//onMapClickCheck 
				MapQuestSelectController questSelect = GetComponent(typeof(MapQuestSelectController)) as MapQuestSelectController;
				// The quest select controller on the same GameObject gets first claim, and a true
				// result consumes the click.
				if( questSelect.OnMapClickChecking() ) return;
				
				//TutorialCheck
				if( !TutorialController.FinishCheck("TutorialShipping") ) return;
				
				//Hit spot
				SpotModel.Spot hitSpot = areaData.GetHitSpot(index);
				if (hitSpot != null)
				{
					// A locked spot only plays the cant_select sound.
					if( !hitSpot.is_opened )
					{
						SoundManager.SE( "cant_select" );
						return;
					}
					if (areaData.spotsVehicles.ContainsKey(hitSpot.id))
					{
						ArrayList spotVehicles = areaData.spotsVehicles[hitSpot.id];
						if (spotVehicles != null && spotVehicles.Count > 0)
						{
							// Sends a copy of the spot's vehicle list, so listeners don't hold the
							// shared spotsVehicles list.
							EventDispatcher.dispatchEvent("MapSpotClickEvent", new ArrayList(spotVehicles));
							SoundManager.SE( "select" );
							return;
						}
					}
					//Spot info
					EventDispatcher.dispatchEvent("MapSpotDetailEvent", hitSpot);
					hitSpot = null;
					SoundManager.SE( "select" );
					return;
				}
				else
				{
					if (isClickMoveArea(index))
					{
						//Move Area
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true only when the click lies more than 2 cells beyond an open edge, checking north,
	/// west, east and south in that order. Example: with width 30, index.x 33 is above 32, so the
	/// player goes east if open_east is set.
	/// </summary>
	private bool isClickMoveArea(Vector2 index)
	{
		int edgeOverSize = 2;
		
		int mapW = areaData.master_area.width;
		int mapH = areaData.master_area.height;
		
		AreaModel.Area areaModel = areaData.master_area;
		
		if(index.y < (-edgeOverSize) && areaData.open_north)
		{
			gotoArea(areaModel.north_area_id);
			return true;
		}
		if(index.x < (-edgeOverSize) && areaData.open_west)
		{
			gotoArea(areaModel.west_area_id);
			return true;
		}
		if(index.x > mapW + edgeOverSize && areaData.open_east)
		{
			gotoArea(areaModel.east_area_id);
			return true;
		}
		if(index.y > mapH + edgeOverSize && areaData.open_south)
		{
			gotoArea(areaModel.south_area_id);
			return true;
		}
		
		return false;
	}
	
	private void gotoArea(int area_id)
	{
		Debug.Log("gotoArea:" + area_id);
		AreaDataModel.SetAreaID(area_id);
		SceneController.MapToMap();
	}
	
	private void cheerPartner(ShippingModel.Shipping shipping)
	{
		Debug.LogWarning("CheerCount:" + GameModels.user.CheerCount());
		float now = Time.realtimeSinceStartup;
		// Limits cheers to one per 5 seconds of real time. lastCheerTime starts at 0, so a cheer
		// in the first 5 seconds after startup is also refused.
		if( (now - lastCheerTime) < 5 )
		{
			AlertController.GetInstance().OpenAlert("ServerError", this, new Hash(){{"message","You can't cheer same partner in less than 5 seconds"}});
			return;
		}
		// The time is stored before the server call, so a failed cheer still starts the 5-second
		// wait.
		lastCheerTime = now;
		GameModels.shipping.CallCheer(shipping.id, new HashtableCallable(delegate(System.Collections.Hashtable data)
		{
			// A reply with an error key shows its message in an alert, and otherwise a sound
			// plays.
			if( data.ContainsKey("error") )
			{
				AlertController.GetInstance().OpenAlert("ServerError", this, new Hash(){{"message",data["message"] as string}});
			}
			else
			{
				SoundManager.SE( "popup_get_skill" );
			}
		}));
	}
	
	/// <summary>
	/// Closes the alert that cheerPartner opened with this controller as its target.
	/// </summary>
	public virtual void AlertOk( System.Collections.Hashtable alert )
	{
		AlertController.GetInstance().CloseAlert();
	}	

	public override void Main()
	{
	}
}
