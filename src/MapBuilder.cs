/*
 * Lays arrow icons along the map edges that face a neighbouring area, using the current area's
 * master record to find which neighbours exist. The constructor stores the area data and icon
 * factory that makeArrow relies on. MakeMoveAreaButton picks each edge's row and direction, and
 * makeArrow builds one icon, open or locked, and places it on the map.
 */
using System;
using UnityEngine;

[Serializable]
public partial class MapBuilder
{
	protected AreaDataModel areaData;
	
	public MapBuilder(AreaDataModel area_data, MapObjIconFactory factory)
	{
		areaData = area_data;
		this.factory = factory;
	}
	
	public virtual void MakeMoveAreaButton()
	{
		// These offsets put the north and west rows 6.5 cells outside the map and the east and
		// south rows at 30 + 5.5 = 35.5.
		float rightSide = 6.5f;
		float leftSide = 5.5f;
		int distance = 30;
		UserDataModel user = GameModels.user;
		int ari = AreaDataModel.GetAreaID();
		AreaModel.Area areaModel = GameModels.master.areas[ari];
		int[] openedAreas = user.OpenedAreas();
		bool isOpen = false;
		// A neighbour id of zero or less means no adjacent area, so that edge gets no arrows.
		if(areaModel.north_area_id > 0)
		{
			isOpen = areaData.open_north;
			// j takes 3, 7, 11 … 27, giving seven arrows per edge.
			for(int j = 3; j < distance; j += 4)
			{
				makeArrow( j, -rightSide, MapObjIconFactory.DirectionType.NORTH_EAST, isOpen );
			}
		}
		
		if(areaModel.west_area_id > 0)
		{
			isOpen = areaData.open_west;
			for(int j = 3; j < distance; j += 4)
			{
				makeArrow( -rightSide, j, MapObjIconFactory.DirectionType.NORTH_WEST, isOpen );
			}
		}
		
		if(areaModel.east_area_id > 0)
		{
			isOpen = areaData.open_east;
			for(int j = 3; j < distance; j += 4)
			{
				makeArrow( distance + leftSide, j, MapObjIconFactory.DirectionType.SOUTH_EAST, isOpen );
			}
		}
		
		if(areaModel.south_area_id > 0)
		{
			isOpen = areaData.open_south;
			for(int j = 3; j < distance; j += 4)
			{
				makeArrow( j, distance + leftSide, MapObjIconFactory.DirectionType.SOUTH_WEST, isOpen );
			}
		}
	}
	
	private void makeArrow(float x, float y, MapObjIconFactory.DirectionType direction, bool isOpen)
	{
		GameObject icon = null;
		// The open flag of that edge picks a move button or a lock button.
		if(isOpen) icon = factory.MakeMoveAreaButton(direction);
		else icon = factory.MakeLockAreaButton(direction);
		icon.transform.parent = areaData.map;
		icon.transform.localPosition = MapUtil.IndexToPosition3D(x, y);
	}
	
	public virtual void Main()	
	{
	}
}
