/*
 * Adds and removes user avatars on the map, keyed by user id in areaData.users. Start finds the
 * icon factory and registers this controller on GameModels.user. Each new avatar gets a balloon
 * icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MapUserController : MapBaseController
{
    public Transform map;

	private float BOOST_TIME;
	
	public MapUserController()
	{
		BOOST_TIME = 5.0f;
	}
	
	public override void Start()
	{
		iconFactory = (MapObjIconFactory) gameObject.GetComponent(typeof(MapObjIconFactory));
		GameModels.user.mapUserController = this;
	}
	
	public virtual void MakeUser(UserModel.User _user)
	{
		// A user id already present is logged and skipped, so Add below doesn't throw.
		if( areaData.users.ContainsKey(_user.id) )
		{
			LogUtil.LogA("User is exist", _user.id);
			return;
		}
		// The avatar goes under the map's Users child, and any old icon is replaced by a balloon
		// at (0, 12.3, -1).
		GameObject user_obj = MapUserComponent.InstantiateFromUser(_user, map.Find("Users"), areaData, 1);
		MapUserComponent userComponent = user_obj.GetComponent<MapUserComponent>();
		
		GameObject cheer_balloon = null;
		Vector3 icon_pos = new Vector3();
		{
			cheer_balloon = iconFactory.MakeBalloon(Vector3.zero);
			icon_pos = new Vector3( 0, 12.3f, -1 );
		}
		
		userComponent.RemoveIcon();
		userComponent.SetIcon(cheer_balloon, user_obj.transform, icon_pos );
			
		areaData.users.Add(_user.id, user_obj);
	}
	
	public virtual bool RemoveUser(string index)
	{
		// Removes the entry before destroying the avatar, and always returns true.
		GameObject user_obj = areaData.users[index] as GameObject;
		areaData.users.Remove(index);
		Destroy(user_obj);
		
		return true;
	}
	
	public override void Main()
	{
	}
}
