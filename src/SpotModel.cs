/*
 * Parses server master data for map spots into lookup tables, holds the per-user state of each
 * spot, and wraps the spot API calls. CallList fetches the master list, and initSpot rebuilds the
 * continent, spot and per-area dictionaries on GameModels.master. CallOpen and the two upgrade
 * calls post to the server and, when the status check passes, update the matching UserSpot held by
 * GameModels.user. Convert joins a MasterSpot and a UserSpot into one Spot, with its location made
 * relative to a given origin. Every API callback turns off LoadingShield and then calls the given
 * callback with the raw response, whether or not the status check passed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class SpotModel : ServerModel
{
    public enum CityType
    {
        NONE,
        FARMING,
        EDUCATIONAL,
        BUSINESS,
        FISH,
        WOOD,
        HOUSING,
        PLANT,
        SUPPLIES,
        LEISURE
    }
    public enum Type
    {
        BRANCH,
        CITY,
        PORT,
        AIRPORT,
        STATION,
        SPECIAL
    }

    [Serializable]
    public class Spot
    {
        public int id;
        public Type type;
        public string name;
        /** aka reason for travelling here. */
        public CityType cityType;
        /** world location - world origin */
        public Vector2 loc;
        /** local location - block root location */
        public Vector2 local_loc;

        public bool is_special_city;
        public bool is_opened;
        public short city_level;

        /// <summary>
        /// Builds a one-line debug string that leaves out name and local_loc; the " &amp; special
        /// city." suffix is added only when is_special_city is set.
        /// </summary>
        public override string ToString ()
        {
            string s = string.Empty;
            s = "id:" + id + " loc:" + loc + " type:" + type + " cityType:" +
                    cityType + " is open:" + is_opened + " level:" + city_level;
            if (is_special_city)
                s += " & special city.";
            return s;
        }
    }

    [Serializable]
    public class UpgradeCost
    {
        public int credit;
        public int cash;

        /// <summary>
        /// Reads both amounts from one element of a city's "upgrade_costs" list.
        /// </summary>
        public UpgradeCost (Hashtable data) {
            credit = JSonUtil.GetIntValue(data, "credit");
            cash   = JSonUtil.GetIntValue(data, "cash");
        }
    }

    [Serializable]
    public class MasterSpot
    {
        /*
            "type"          => {"branch", "city", "port", "airport", "station", "special"}
            "city_type"     => {"farming", "educational", "business", "fish", "wood", "housing", "plant", "supplies", "leisure"}
            "upgrade_costs" => list of {credit, cash}
            "x"             => world_x
            "y"             => world_y
            only city has ["city_type", "is_special_city", "upgrade_costs"]
        */
        public int id;
        public Type type;
        /** aka reason for travelling here. */
        public CityType cityType;

        public string name;
        public short area;
        public int x;
        public int y;

        public bool is_special_city;
        public System.Collections.Generic.List<UpgradeCost> upgradeCosts;

        /// <summary>
        /// For non-city spots the constructor returns after reading x and y, so is_special_city
        /// stays false and upgradeCosts stays null. A city whose payload has no "upgrade_costs"
        /// list also keeps upgradeCosts null, so readers of that list must check for null.
        /// </summary>
        public MasterSpot (int id, Hashtable data) {
            this.id = id;
            type     = GetType(JSonUtil.GetValue<string>(data, "type"));
            // city_type is read with an empty-string default, which GetCityType maps to NONE, as
            // it does any unknown value.
            if (type == Type.CITY)
                cityType = GetCityType(JSonUtil.GetValue<string>(data, "city_type", string.Empty));
            else
                cityType = CityType.NONE;

            name     = JSonUtil.GetValue<string>(data, "name");
            // area is narrowed to short because it is the key of the per-area spot dictionaries
            // that initSpot fills.
            area     = (short)JSonUtil.GetIntValue(data, "area");
            x        = JSonUtil.GetIntValue(data, "x");
            y        = JSonUtil.GetIntValue(data, "y");
            if (type != Type.CITY)
                return;
            is_special_city = JSonUtil.GetValue<bool>(data, "is_special_city");
            ArrayList upgradeCosts = JSonUtil.GetValue<ArrayList>(data, "upgrade_costs");
            if (upgradeCosts != null) {
                this.upgradeCosts = new System.Collections.Generic.List<UpgradeCost>();
                for (int i = 0; i < upgradeCosts.Count; i++) {
                    // Each element is cast with as, so an element that is not a Hashtable reaches
                    // UpgradeCost as null.
                    this.upgradeCosts.Add(new UpgradeCost(upgradeCosts[i] as Hashtable));
                }
            }
        }

        /// <summary>
        /// Any string other than the five listed names, including "special" and null, falls to the
        /// default case and maps to SPECIAL.
        /// </summary>
        public virtual Type GetType(string type) {
            Type _type = default(Type);
            switch (type) {
            case "branch"   : _type = Type.BRANCH; break;
            case "city"     : _type = Type.CITY; break;
            case "port"     : _type = Type.PORT; break;
            case "airport"  : _type = Type.AIRPORT; break;
            case "station"  : _type = Type.STATION; break;
            default         : _type = Type.SPECIAL; break;
            }
            return _type;
        }
    }

    [Serializable]
    public class UserSpot
    {
        public bool is_opened;
        public short city_level;

        public UserSpot (Hashtable data) {
            is_opened   = JSonUtil.GetValue<bool>(data, "is_opened");
            // city_level falls back to 1 when the key is missing, while is_opened is read with no
            // explicit default.
            city_level  = (short)JSonUtil.GetIntValue(data, "city_level", 1);
        }
    }

    #region Master Data
    static Spot[] spots;
    #endregion

    public SpotModel () : base ()
    {
    }

    /// <summary>
    /// Rebuilds the spot tables only when CheckStatus passes; the callback receives the response
    /// either way.
    /// </summary>
    public virtual void CallList (ICallable callback) {
        // download MasterData
        CallLocalOrApi("spot/list", null, delegate(Hashtable data){
            LoadingShield.Off();
            if (CheckStatus(data)) {
                initSpot(data);
            }
            callback.Call(new object[]{ data });
        }, false);
    }

    /// <summary>
    /// The continent dictionary is not cleared before new entries go in through JSonUtil.AddDict,
    /// unlike the spot and area tables, which are cleared and rebuilt on every call.
    /// </summary>
    private void initSpot (Hashtable data) {
        MasterDataModel masterData = GameModels.master;

        Hashtable continents = JSonUtil.GetValue<Hashtable>(data, "continents");
        Dictionary<int, ContinentModel.Continent> dictContinent = masterData.continents;
        foreach (var _id in continents.Keys) {
            string idStr = _id as string;
            // JSON object keys arrive as strings, so each id is parsed; int.Parse throws on a key
            // that is not a number.
            int id = int.Parse(idStr);
            Hashtable _continent = JSonUtil.GetValue<Hashtable>(continents, idStr);
            ContinentModel.Continent area = new ContinentModel.Continent(id, _continent);
            JSonUtil.AddDict(dictContinent, id, area);
        }

        Hashtable spots = JSonUtil.GetValue<Hashtable>(data, "spots");
        Dictionary<int, MasterSpot> dictSpot = masterData.spots;
        Dictionary<short, Dictionary<int, MasterSpot>> dictAreaSpot = masterData.area_spots;
        dictSpot.Clear();
        dictAreaSpot.Clear();
        // Area buckets exist only for key 99 and keys 1 through 6; a spot whose area is anything
        // else, for example 7, makes the bucket lookup below throw KeyNotFoundException.
        dictAreaSpot.Add(99, new Dictionary<int, MasterSpot>()); // area of special spot
        for (int i = 1; i <= 6; i++) {
            dictAreaSpot.Add((short)i, new Dictionary<int, MasterSpot>());
        }
        foreach (var _spid in spots.Keys) {
            string idStr = _spid as string;
            int id = int.Parse(idStr);
            Hashtable _spot = JSonUtil.GetValue<Hashtable>(spots, idStr);
            MasterSpot masterSpot = new MasterSpot(id, _spot);
            dictSpot.Add(id, masterSpot);
            // Each spot goes into both the flat table by id and its area bucket, so both views
            // share the same MasterSpot instance.
            dictAreaSpot[masterSpot.area].Add(id, masterSpot);
        }
    }

    #region spot/open
    /// <summary>
    /// ITEM sends "item" and any other value sends "cash". On success the spot is marked opened
    /// only if the user already has an entry for it; no entry is added otherwise.
    /// </summary>
    public virtual void CallOpen (int spot_id, CallOpenType by, ICallable callback) {
        string byStr = null;
        if (by == CallOpenType.ITEM)
            byStr = "item";
        else
            byStr = "cash";
        CallApi("spot/open", new Hash {
            { "spot", spot_id },
            { "by"  , byStr }
        }, delegate(Hashtable data) {
            LoadingShield.Off();
            if (CheckStatus(data)) {
                Dictionary<int, UserSpot> user_spots = GameModels.user.UserSpots();
                if (user_spots.ContainsKey(spot_id))
                    user_spots[spot_id].is_opened = true;
            }
            callback.Call(new object[]{ data });
        });
    }

    public enum CallOpenType {
        ITEM, // 0
        CASH // 1
    }
    #endregion

    #region upgrade both of credit and cash
    /// <summary>
    /// The two upgrade calls differ only in their endpoint; both hand a successful response to
    /// upgradeCallback.
    /// </summary>
    public virtual void CallUpgradeByCash (int spot_id, ICallable callback) {
        CallApi("spot/upgrade_by_cash", new Hash {
            { "spot", spot_id },
        }, delegate(Hashtable data){
            LoadingShield.Off();
            if (CheckStatus(data)) {
                upgradeCallback(spot_id, data);
            }
            callback.Call(new object[]{ data });
        });
    }

    public virtual void CallUpgradeByCredit (int spot_id, ICallable callback) {
        CallApi("spot/upgrade_by_credit", new Hash {
            { "spot", spot_id },
        }, delegate(Hashtable data){
            LoadingShield.Off();
            if (CheckStatus(data)) {
                upgradeCallback(spot_id, data);
            }
            callback.Call(new object[]{ data });
        });
    }

    /// <summary>
    /// UserSpots is indexed directly, so a spot_id with no user entry throws KeyNotFoundException.
    /// Cash and credit default to -1 when absent, and a balance is updated only when the response
    /// carries it: a response with cash 500 and no credit calls Cash(500) and leaves credit
    /// untouched.
    /// </summary>
    private void upgradeCallback (int spot_id, Hashtable data) {
        UserSpot sp = GameModels.user.UserSpots()[spot_id];
        sp.city_level = (short)JSonUtil.GetIntValue(data, "level");
        int cash = JSonUtil.GetIntValue(data, "cash", -1);
        int credit = JSonUtil.GetIntValue(data, "credit", -1);
        if (cash >= 0) GameModels.user.Cash(cash);
        if (credit >= 0) GameModels.user.Credit(credit);
    }
    #endregion

    #region Utils
    public static Spot GetSpot (int id) {
        return spots[id];
    }

    /// <summary>
    /// An unmatched string, including empty or null, leaves the result at NONE.
    /// </summary>
    public static CityType GetCityType (string city_type) {
        CityType type = CityType.NONE;
        switch (city_type) {
            case "farming"      : type = CityType.FARMING; break;
            case "educational"  : type = CityType.EDUCATIONAL; break;
            case "business"     : type = CityType.BUSINESS; break;
            case "fish"         : type = CityType.FISH; break;
            case "wood"         : type = CityType.WOOD; break;
            case "housing"      : type = CityType.HOUSING; break;
            case "plant"        : type = CityType.PLANT; break;
            case "supplies"     : type = CityType.SUPPLIES; break;
            case "leisure"      : type = CityType.LEISURE; break;
        }
        return type;
    }

    /// <summary>
    /// local_loc is loc minus world_loc: a master spot at x=120, y=40 with world_loc (100, 0) gives
    /// local_loc (20, 40). cityType and city_level are copied only for cities, so other spots keep
    /// NONE and 0. user_spot must be non-null, because is_opened is read from it for every type.
    /// </summary>
    public static Spot Convert (int _id, MasterSpot master_spot, UserSpot user_spot, Vector2 world_loc) {
        Spot _spot = new Spot();
        _spot.id = _id;
        _spot.name = master_spot.name;
        _spot.loc.x = master_spot.x;
        _spot.loc.y = master_spot.y;
        _spot.local_loc = _spot.loc - world_loc;
        _spot.type = master_spot.type;
        if (_spot.type == Type.CITY) {
            _spot.cityType = master_spot.cityType;
            _spot.city_level = user_spot.city_level;
        }
        _spot.is_special_city = master_spot.is_special_city;
        _spot.is_opened = user_spot.is_opened;

        return _spot;
    }
    #endregion

    public virtual void Main () {
    }
}
