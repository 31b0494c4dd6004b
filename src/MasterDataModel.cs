/*
 * Holds the game's fixed master tables keyed by id (spots, spots grouped by area, continents,
 * areas, decorations and titles), plus a bouquet price and per-level city bonuses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class MasterDataModel : ModelBase {
	/// <summary>
	/// Master spots keyed by spot id; area_spots groups them by area id.
	/// </summary>
	public Dictionary<int, SpotModel.MasterSpot> spots;
	
	public Dictionary<Int16, Dictionary<int, SpotModel.MasterSpot>> area_spots;
	
	public Dictionary<int, ContinentModel.Continent> continents;

	public Dictionary<int, AreaModel.Area> areas;

	public Dictionary<int, DecorationModel.Decoration> normal_decos;

	public Dictionary<int, DecorationModel.SpecialDecoration> special_decos;

	public Dictionary<int, TitleModel.Title> titles;

	public int bouquet_price;

	/// <summary>
	/// Indexed by city level.
	/// </summary>
	public double[] city_level_bonuses;
	
	/// <summary>
	/// Only the spot, area-spot, continent and area dictionaries are created here; the decoration,
	/// title and bonus fields start null until assigned.
	/// </summary>
	public MasterDataModel() {
		spots = new Dictionary<int, SpotModel.MasterSpot>();
		area_spots = new Dictionary<Int16, Dictionary<int, SpotModel.MasterSpot>>();
		
		continents = new Dictionary<int, ContinentModel.Continent>();
		areas = new Dictionary<int, AreaModel.Area>();
	}
	
	public virtual void Main() { }
}
