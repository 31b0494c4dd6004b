/*
 * Animates a map spot for its SpotModel.Spot. UnLockSpot opens the spot and drops the lock object.
 * LevelUpSpot replays the rise animation and spawns an effect; once the clip reaches its drop
 * point, lateLevelUpSpot swaps in a new city model from InstantiateCity, which picks a Resources
 * path by spot type and city level.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SpotComponent : MonoBehaviour
{
	public SpotModel.Spot spot;
	public GameObject city;
	public GameObject @lock;
	
	public static float DOWN_ANIM_TIME = 1.1f;
	public static float LVUP_ANIM_TIME = 0.4f;
	
	public virtual void Start()
	{
	}
	
	
	/**
	 * spot開放/ロック解除
	 */
	public virtual void UnLockSpot()
	{
		if ( @lock )
		{
			spot.is_opened = true;

			city.animation.Play( "spot_open" );
			@lock.animation.Play();
			// Clearing @lock after starting its animation sends any second call into the warning
			// branch.
			@lock = null;
			Animation[] anims = city.GetComponentsInChildren<Animation>();
			for(var i = 0; i < anims.Length; ++i)
			{
				anims[i].Play();
			}
		}
		else {
			Debug.LogWarning("[error] UnLockSpot");
		}
	}
	
	/**
	 * spotレベルアップ
	 */
	public virtual void LevelUpSpot()
	{
		Debug.Log("LevelUpSpot satart");
		
		// Level-up runs only for an opened CITY spot whose city_level is at most 5; any other case
		// just logs a warning.
		if(!spot.is_opened){
			Debug.LogWarning("[error] LevelUpSpot");
		}
		else if(spot.city_level > 5)
		{
			Debug.LogWarning("[error] LevelUpSpot");
		}
		else if(spot.type != SpotModel.Type.CITY)
		{
			Debug.LogWarning("[error] LevelUpSpot");			
		}
		else
		{
			Debug.Log("LevelUpSpot a\t");
			
			// 上空に移動
			city.animation["spot_open"].time = LVUP_ANIM_TIME;
			city.animation.Play( "spot_open" );
			
			// With the defaults this fires 0.7 s later, when the clip started at 0.4 s reaches 1.1
			// s. Invoke finds the method by its name string, so renaming lateLevelUpSpot breaks
			// the call.
			Invoke("lateLevelUpSpot", DOWN_ANIM_TIME - LVUP_ANIM_TIME);
			
			// エフェクト
			var loc = transform.position;
			// The effect is placed 10 units lower in z than the spot and is parented to it.
			loc.z -= 10;
			var effectPrefab = Resources.Load("Map/Spots/levelup") as GameObject;
			GameObject effect = Instantiate(effectPrefab, loc, Quaternion.identity) as GameObject;
			effect.transform.parent = transform;
		}		
	}
	
	// 上空から拡大（ダウン）完了時に都市を入れ替える
	protected virtual void lateLevelUpSpot()
	{
		Destroy( city );
		// The new model is built from the spot's type and city_level as they stand at this moment.
		city = InstantiateCity();
		
		// 上空に移動
		city.animation["spot_open"].time = DOWN_ANIM_TIME;
		city.animation.Play( "spot_open" );
	}
	
		
	
	private GameObject InstantiateCity()
	{
		var path = "Map/Spots/";
		switch(spot.type)
		{
			case SpotModel.Type.SPECIAL: //不思議系のスポットは分岐の画像に
			case SpotModel.Type.BRANCH:
				path += "branch";
				break;
			case SpotModel.Type.CITY:
				path += GetCity(spot.cityType, spot.city_level);
				break;
			case SpotModel.Type.PORT:
				path += "harbor";
				break;
			case SpotModel.Type.AIRPORT:
				path += "airport";
				break;
			case SpotModel.Type.STATION:
				path += "station";
				break;
			default:
				path += "branch";
				break;
		}
		GameObject cityObject = Instantiate(Resources.Load(path), transform.position, Quaternion.identity) as GameObject;
		cityObject.transform.parent = transform;
		
		
		// Every new model gets the spot_open clip because both level-up steps index city.animation
		// by that name.
		var anim = cityObject.AddComponent<Animation>();
		var clip = Resources.Load("Map/Spots/spot_open") as AnimationClip;
		anim.AddClip(clip, "spot_open");
		
		return cityObject;
	}
	
	
	

	private static string GetCity(SpotModel.CityType cityType, int level)
	{
		var path = "Cities/";

		// CityTypeごとに追加してみる
		switch(cityType)
		{
		case SpotModel.CityType.FARMING:
			path += "Farming/farming_lv" + level;
			break;
		case SpotModel.CityType.EDUCATIONAL:
			path += "Educational/educational_lv" + level;
			break;
		case SpotModel.CityType.BUSINESS:
			path += "Business/business_lv" + level;
			break;
		case SpotModel.CityType.FISH:
			path += "Fish/fish_lv" + level;
			break;
		case SpotModel.CityType.WOOD:
			path += "Wood/wood_lv" + level;
			break;
		case SpotModel.CityType.HOUSING:
			path += "Housing/housing_lv" + level;
			break;
		case SpotModel.CityType.PLANT:
			path += "Plant/plant_lv" + level;
			break;
		case SpotModel.CityType.SUPPLIES:
			path += "Supplies/supplies_lv" + level;
			break;
		case SpotModel.CityType.LEISURE:
			path += "Leisure/leisure_lv" + level;
			break;
		default:
			Debug.LogError("no city.");
			// Random.Range with ints excludes the upper bound, so this picks City1 through City9.
			path += "City" + UnityEngine.Random.Range(1, 10);
			break;
		}
		
		return path;
	}	
	
			
			
	public virtual void Main()
	{	
	}		
}
