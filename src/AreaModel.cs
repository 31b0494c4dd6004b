/*
 * Turns one area's server data into plain serializable objects. The Area constructor copies
 * neighbour ids, size and origin out of a hashtable, converts the matrix array into a byte grid
 * and builds one DecorationLoc per entry of the decoration_loc array.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[Serializable]
public class AreaModel : ServerModel {

	public AreaModel()
	{
	}
		
	[Serializable]
	public enum MatrixType
	{
		NONE = 0,
		LAND_DECOREATABLE = 1,
		LAND_UNDECOREATABLE = 2,
		WATER_DECOREATABL = 3,
		WATER_UNDECOREATABL = 4,
		SEA_LANE = 5,
		ROAD = 6,
		CITY = 7,
		BRANCH = 8,
		STATION = 9,
		PORT = 10,
		AIRPORT = 11,
	}
	
			
    [Serializable]
    public class Area
    {
        public int id;

        public int north_area_id;
        public int west_area_id;
        public int east_area_id;
        public int south_area_id;
        
        public int width;
        public int height;
        public int origin_x;
        public int origin_y;
        public byte[,] matrix;
		
		// 装飾品置き場
		public List<DecorationLoc> decoration_loc; 
			
        public Area(int id, Hashtable data)
        {
            this.id = id;

			// Neighbour ids pass an explicit fallback of 0, unlike the size and origin reads
			// below.
			north_area_id = JSonUtil.GetIntValue(data, "north_area_id", 0);
			west_area_id = JSonUtil.GetIntValue(data, "west_area_id", 0);
			
			east_area_id  = JSonUtil.GetIntValue(data, "east_area_id", 0);
			south_area_id = JSonUtil.GetIntValue(data, "south_area_id", 0);

            width = JSonUtil.GetIntValue(data, "width");
            height = JSonUtil.GetIntValue(data, "height");

            origin_x = JSonUtil.GetIntValue(data, "origin_x");
            origin_y = JSonUtil.GetIntValue(data, "origin_y");

			// The matrix is built from the nested matrix array using the width and height read
			// just above, so those two must be assigned first.
			matrix = JSonUtil.ArrayListToByte2DArr(JSonUtil.GetValue<ArrayList>(data, "matrix"), width, height);

			decoration_loc = new List<DecorationLoc>();
			ArrayList dl = JSonUtil.GetValue<ArrayList>(data, "decoration_loc");
			for (int i = 0; i < dl.Count; ++i)
			{
				// Each decoration_loc entry is cast with as, so an entry that is not a Hashtable
				// reaches DecorationLoc as null.
				var d = dl[i] as Hashtable;
				decoration_loc.Add(new DecorationLoc(d));
			}
        }
        
    }

	[Serializable]
	public class DecorationLoc
	{
		public int id;
		public int x;
		public int y;
		public int width;
		public int height;
		
		public DecorationLoc(Hashtable data)
		{
            // The id comes from the decoration_id key, not from an id key.
            id = JSonUtil.GetIntValue(data, "decoration_id");
            x = JSonUtil.GetIntValue(data, "x");
            y = JSonUtil.GetIntValue(data, "y");
            width = JSonUtil.GetIntValue(data, "width");
            height = JSonUtil.GetIntValue(data, "height");
		}
	}



	public virtual void Main(){}
}
