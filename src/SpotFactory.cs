/*
 * Builds the scene object for a map spot. It creates an empty parent named "id_name" at the spot's
 * grid position, places the type-specific prefab under it, and attaches a SpotComponent that links
 * the spot data with the prefab. Unopened spots also get a lock overlay. Init must run first,
 * because Create uses the statically loaded lock prefab and open clip.
 */
using System;
using UnityEngine;

[Serializable]
public class SpotFactory : ScriptableObject
{
    static GameObject lockPrefab;
    static AnimationClip openAnimClip;

    public SpotFactory()
    {
    }

    public static void Init()
    {
        lockPrefab = Resources.Load("Map/Spots/lock") as GameObject;
        openAnimClip = Resources.Load("Map/Spots/spot_open") as AnimationClip;
    }

    /// <summary>
    /// Special cities, or the SPECIAL type, load a per-id prefab, and unknown types fall back to
    /// the branch prefab. For example, a CITY of FARMING type at level 2 resolves to
    /// "Map/Spots/Cities/Farming/farming_lv2".
    /// </summary>
    public static GameObject Create(SpotModel.Spot spot, Transform parent)
    {
        string prefabName = "Map/Spots/";
        if (spot.is_special_city)
        {
            prefabName = prefabName + "Cities/Special/special" + spot.id;
        }
        else
        {
            SpotModel.Type spotType = spot.type;
            if (SpotModel.Type.SPECIAL == spotType)
            {
                Debug.LogWarning("SPECIAL CITY:" + spot);
                prefabName = prefabName + "Cities/Special/special" + spot.id;
            }
            else if (SpotModel.Type.BRANCH == spotType)
            {
                prefabName = prefabName + "branch";
            }
            else if (SpotModel.Type.CITY == spotType)
            {
                prefabName = prefabName + GetCity(spot.cityType, spot.city_level);
            }
            else if (SpotModel.Type.PORT == spotType)
            {
                prefabName = prefabName + "harbor";
            }
            else if (SpotModel.Type.AIRPORT == spotType)
            {
                prefabName = prefabName + "airport";
            }
            else if (SpotModel.Type.STATION == spotType)
            {
                prefabName = prefabName + "station";
            }
            else
            {
                prefabName = "Map/Spots/branch";
            }
        }
        GameObject body = new GameObject();
        body.name = spot.id + "_" + spot.name;

            body.transform.parent = parent;
            // The parent is placed first, so the prefab can be instantiated at its world position
            // and then parented.
            body.transform.localPosition = MapUtil.IndexToPosition3D(spot.local_loc);
            var city = GameObject.Instantiate(Resources.Load(prefabName),body.transform.position,Quaternion.identity) as GameObject;
            city.transform.parent = body.transform;
        var spotComp = body.AddComponent<SpotComponent> ();
            spotComp.spot = spot;
            spotComp.city = city;
            if(! spot.is_opened)
			{
            Vector3 lockPos = body.transform.position;
            // The lock is drawn 15 lower on z than the spot itself.
            lockPos.z = lockPos.z - 15;
            var lockPrefabClone = GameObject.Instantiate(lockPrefab,lockPos,Quaternion.identity) as GameObject;
            lockPrefabClone.transform.parent = body.transform;
            spotComp.@lock = lockPrefabClone;
            Animation[] animArr = body.GetComponentsInChildren<Animation>();
            // Stops only animations already in the prefab and lock; the open animation is added
            // afterwards.
            for (int i = 0; i < animArr.Length; i++) animArr[i].Stop();
            }
        var spotAnim = city.AddComponent<Animation>();
        spotAnim.AddClip(openAnimClip,"spot_open");
        return body;
    }

    static string GetCity(SpotModel.CityType cityType, int level)
    {
        string cityPath = "Cities/";
        if (cityType == SpotModel.CityType.FARMING)
        {
            cityPath = cityPath + "Farming/farming_lv" + level;
        }
        else if (cityType == SpotModel.CityType.EDUCATIONAL)
        {
            cityPath = cityPath + "Educational/educational_lv" + level;
        }
        else if (cityType == SpotModel.CityType.BUSINESS)
        {
            cityPath = cityPath + "Business/business_lv" + level;
        }
        else if (cityType == SpotModel.CityType.FISH)
        {
            cityPath = cityPath + "Fish/fish_lv" + level;
        }
        else if (cityType == SpotModel.CityType.WOOD)
        {
            cityPath = cityPath + "Wood/wood_lv" + level;
        }
        else if (cityType == SpotModel.CityType.HOUSING)
        {
            cityPath = cityPath + "Housing/housing_lv" + level;
        }
        else if (cityType == SpotModel.CityType.PLANT)
        {
            cityPath = cityPath + "Plant/plant_lv" + level;
        }
        else if (cityType == SpotModel.CityType.SUPPLIES)
        {
            cityPath = cityPath + "Supplies/supplies_lv" + level;
        }
        else if (cityType == SpotModel.CityType.LEISURE)
        {
            cityPath = cityPath + "Leisure/leisure_lv" + level;
        }
        else
        {
            Debug.LogError("no city.");
            // An unknown city type logs an error and picks City1 to City9 at random, because the
            // int Range excludes 10.
            cityPath = cityPath + "City" + UnityEngine.Random.Range(1, 10);
        }
        return cityPath;
    }
}
