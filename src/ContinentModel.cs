/// <summary>
/// Loads continent maps from the server and merges their areas, decorations and spots into shared
/// game models. CallGet fills the current user's model. CallPertnerGet fills the partner's model,
/// or falls back to CallGet when no partner id is given. Both put areas into the shared master area
/// dictionary through the private set helpers. CallPartnerGet and CallList only forward replies.
/// Every handler here calls back even when the status check fails, so callers receive error replies
/// too.
/// </summary>
[System.Serializable]
public class ContinentModel : ServerModel
{
    public ContinentModel()
    {
    }

    /// <summary>
    /// Requests one continent; the handler merges the reply into GameModels.master and
    /// GameModels.user.
    /// </summary>
    public virtual void CallGet (int continent_id, Boo.Lang.ICallable callback)
    {
        UnityEngine.Debug.LogWarning("ContinentModel.CallGet mymap");
        Boo.Lang.Hash t_params = new Boo.Lang.Hash();
        t_params.Add("continent", continent_id);
        base.CallApi("continent/get", t_params, new GameServer.MyDelegateMethod(new ContinentModel.GetHandler(new ContinentModel.GetState(callback), this).Invoke));
        return;
    }

    public virtual void CallPertnerGet (int continent_id, string partner_id, Boo.Lang.ICallable callback)
    {
        // A null or empty partner id is routed through CallGet, so the reply goes into the current
        // user's model.
        if (partner_id == null || object.Equals(partner_id, string.Empty))
        {
            this.CallGet(continent_id, callback);
        }
        else
        {
            UnityEngine.Debug.LogWarning("ContinentModel.CallGet " + partner_id + "'s Map");
            Boo.Lang.Hash t_params = new Boo.Lang.Hash();
            t_params.Add("continent", continent_id);
            // Uses the same endpoint as CallGet plus a "partner" parameter; its handler puts
            // decorations and spots into GameModels.partner_user instead.
            t_params.Add("partner", partner_id);
            base.CallApi("continent/get", t_params, new GameServer.MyDelegateMethod(new ContinentModel.PartnerMapHandler(new ContinentModel.PartnerMapState(callback), this).Invoke));
        }
        return;
    }

    /// <summary>
    /// Adds areas from data["areas"], whose keys are numeric strings such as "12" that are parsed
    /// into int ids.
    /// </summary>
    private void setAreas (System.Collections.Generic.Dictionary<int, AreaModel.Area> areas, System.Collections.Hashtable data)
    {
        System.Collections.Hashtable t_areas = data["areas"] as System.Collections.Hashtable;
        System.Collections.IEnumerator keyEnumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(t_areas.Keys);
        while (keyEnumerator.MoveNext())
        {
            object i_key = keyEnumerator.Current;
            UnityScript.Lang.UnityRuntimeServices.Update(keyEnumerator, i_key);
            string str = i_key as string;
            int id = UnityScript.Lang.UnityBuiltins.parseInt(str);
            // Areas that are already loaded are kept, not replaced, and the repeat is only logged.
            // Loading another continent or a partner's map therefore adds only new ids.
            if (areas.ContainsKey(id))
            {
                UnityEngine.Debug.LogWarning("already has a continent data!");
                continue;
            }
            System.Collections.Hashtable data_o_a = JSonUtil.GetValue<System.Collections.Hashtable>(t_areas, str);
            AreaModel.Area area = new AreaModel.Area(id, data_o_a);
            areas.Add(id, area);
        }
        return;
    }

    /// <summary>
    /// data["user_decorations"] maps owner id strings to arrays of decoration entries. Each array
    /// becomes one list, which is passed to JSonUtil.AddDict under the parsed owner id.
    /// </summary>
    private void setUserDecos (System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<DecorationModel.UserDecoration>> user_decorations, System.Collections.Hashtable data)
    {
        System.Collections.Hashtable data_decorations = data["user_decorations"] as System.Collections.Hashtable;
        System.Collections.IEnumerator keyEnumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(data_decorations.Keys);
        while (keyEnumerator.MoveNext())
        {
            object owner_key = keyEnumerator.Current;
            UnityScript.Lang.UnityRuntimeServices.Update(keyEnumerator, owner_key);
            string str = owner_key as string;
            int owner_id = UnityScript.Lang.UnityBuiltins.parseInt(str);
            System.Collections.Generic.List<DecorationModel.UserDecoration> arr = new System.Collections.Generic.List<DecorationModel.UserDecoration>();
            System.Collections.ArrayList t_arr = JSonUtil.GetValue<System.Collections.ArrayList>(data_decorations, str);
            int i = 0;
            while (i < t_arr.Count)
            {
                System.Collections.Hashtable data_deco = t_arr[i] as System.Collections.Hashtable;
                arr.Add(new DecorationModel.UserDecoration(data_deco));
                i = i + 1;
            }
            JSonUtil.AddDict<int, System.Collections.Generic.List<DecorationModel.UserDecoration>>(user_decorations, owner_id, arr);
        }
        return;
    }

    /// <summary>
    /// data["spots"] maps owner id strings to single spot entries. Each entry is stored as one
    /// UserSpot through JSonUtil.AddDict.
    /// </summary>
    private void setUserSpots (System.Collections.Generic.Dictionary<int, SpotModel.UserSpot> user_spots, System.Collections.Hashtable data)
    {
        System.Collections.Hashtable t_spots = data["spots"] as System.Collections.Hashtable;
        System.Collections.IEnumerator keyEnumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(t_spots.Keys);
        while (keyEnumerator.MoveNext())
        {
            object owner_key = keyEnumerator.Current;
            UnityScript.Lang.UnityRuntimeServices.Update(keyEnumerator, owner_key);
            string str = owner_key as string;
            int owner_id = UnityScript.Lang.UnityBuiltins.parseInt(str);
            System.Collections.Hashtable data_spot = JSonUtil.GetValue<System.Collections.Hashtable>(t_spots, str);
            JSonUtil.AddDict<int, SpotModel.UserSpot>(user_spots, owner_id, new SpotModel.UserSpot(data_spot));
        }
        return;
    }

    /// <summary>
    /// Sends only the continent id and returns the raw reply without merging it into any model.
    /// </summary>
    public virtual void CallPartnerGet (int continent_id, Boo.Lang.ICallable callback)
    {
        Boo.Lang.Hash t_params = new Boo.Lang.Hash();
        t_params.Add("continent", continent_id);
        base.CallApi("continent/get", t_params, new GameServer.MyDelegateMethod(new ContinentModel.PartnerGetHandler(new ContinentModel.PartnerGetState(callback)).Invoke));
        return;
    }

    /// <summary>
    /// Returns the continent list reply unchanged, without parsing it.
    /// </summary>
    public virtual void CallList (Boo.Lang.ICallable callback)
    {
        base.CallApi("continent/list", null, new GameServer.MyDelegateMethod(new ContinentModel.ListHandler(new ContinentModel.ListState(callback)).Invoke));
        return;
    }

    public virtual void Main ()
    {
        return;
    }

    [System.Serializable]
    public class Continent
    {
        public int id;
        public string name;
        public int[] areas;

        public Continent(int id, System.Collections.Hashtable data)
        {
            this.id = id;
            this.name = JSonUtil.GetValue<string>(data, "name");
            this.areas = JSonUtil.ArrayListToIntArr(JSonUtil.GetValue<System.Collections.ArrayList>(data, "areas"));
            return;
        }

        /// <summary>
        /// Does a linear scan of the area ids; an empty array gives false.
        /// </summary>
        public virtual bool HasArea (int area_id)
        {
            int i = 0;
            while (i < this.areas.Length)
            {
                if (this.areas[i] == area_id)
                {
                    return true;
                }
                i = i + 1;
            }
            return false;
        }

        /// <summary>
        /// Maps a location to an area number using 30-unit cells. x in 0–29, 30–59 or 60–89 picks
        /// 1, 2 or 3; y of 30–59 adds 3. For example, x=45, y=40 gives 2 + 3 = 5, and x=10, y=10
        /// gives 1.
        /// </summary>
        public virtual int GetAreaFromLoc (int x, int y)
        {
            int ret = 0;
            // Continent id 99 returns 99 for any location.
            if (this.id == 99)
            {
                ret = 99;
                return ret;
            }
            if ((0 <= x) && (x < 30))
            {
                ret = 1;
            }
            else if (x < 60)
            {
                ret = 2;
            }
            else if (x < 90)
            {
                ret = 3;
            }
            else
            {
                // An x of 90 or more leaves the value at 0, so the result is 0, or 3 when y is
                // 30–59.
                UnityEngine.Debug.LogWarning("over the area position");
            }
            // A y of 60 or more adds nothing, so it yields the same numbers as a y under 30.
            if ((0 <= y) && (y < 30))
            {
            }
            else if (y < 60)
            {
                ret = ret + 3;
            }
            return ret;
        }

    }

    [System.Serializable]
    internal class GetHandler
    {
        internal ContinentModel.GetState state;
        internal ContinentModel owner;
        public GetHandler (ContinentModel.GetState state, ContinentModel owner) : base()
        {
            this.state = state;
            this.owner = owner;
            return;
        }

        /// <summary>
        /// On success, merges areas, user decorations and spots into shared models and then calls
        /// back with the full reply. On failure, calls back with the reply without merging
        /// anything.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            if (!ServerModel.CheckStatus(data))
            {
                this.state.callback.Call(new object[]{data});
            }
            else
            {
                // The master area dictionary is shared across continents and across the player's
                // and partner's maps.
                System.Collections.Generic.Dictionary<int, AreaModel.Area> areas = GameModels.master.areas;
                this.owner.setAreas(areas, data);
                System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<DecorationModel.UserDecoration>> user_decorations = GameModels.user.UserDecorations();
                this.owner.setUserDecos(user_decorations, data);
                // Logs the decoration section as JSON for debugging.
                string debug_msg = JSON.JsonEncode(data["user_decorations"] as System.Collections.Hashtable);
                UnityEngine.Debug.Log("user_decorations" + debug_msg);
                System.Collections.Generic.Dictionary<int, SpotModel.UserSpot> user_spots = GameModels.user.UserSpots();
                this.owner.setUserSpots(user_spots, data);
                this.state.callback.Call(new object[]{data});
            }
        }

    }

    [System.Serializable]
    internal class GetState
    {
        internal Boo.Lang.ICallable callback;
        public GetState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

    [System.Serializable]
    internal class PartnerMapHandler
    {
        internal ContinentModel.PartnerMapState state;
        internal ContinentModel owner;
        public PartnerMapHandler (ContinentModel.PartnerMapState state, ContinentModel owner) : base()
        {
            this.state = state;
            this.owner = owner;
            return;
        }

        /// <summary>
        /// Does the same merge as GetHandler.Invoke, but decorations and spots go to the partner
        /// user's model. Areas still go to the shared master dictionary.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            if (!ServerModel.CheckStatus(data))
            {
                this.state.callback.Call(new object[]{data});
            }
            else
            {
                System.Collections.Generic.Dictionary<int, AreaModel.Area> areas = GameModels.master.areas;
                this.owner.setAreas(areas, data);
                System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<DecorationModel.UserDecoration>> user_decorations = GameModels.partner_user.UserDecorations();
                this.owner.setUserDecos(user_decorations, data);
                System.Collections.Generic.Dictionary<int, SpotModel.UserSpot> user_spots = GameModels.partner_user.UserSpots();
                this.owner.setUserSpots(user_spots, data);
                this.state.callback.Call(new object[]{data});
            }
        }

    }

    [System.Serializable]
    internal class PartnerMapState
    {
        internal Boo.Lang.ICallable callback;
        public PartnerMapState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

    [System.Serializable]
    internal class PartnerGetHandler
    {
        internal ContinentModel.PartnerGetState state;
        public PartnerGetHandler (ContinentModel.PartnerGetState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// Both branches call back with the same reply, so the status result does not change what
        /// the caller gets.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            if (!ServerModel.CheckStatus(data))
            {
                this.state.callback.Call(new object[]{data});
            }
            else
            {
                this.state.callback.Call(new object[]{data});
            }
        }

    }

    [System.Serializable]
    internal class PartnerGetState
    {
        internal Boo.Lang.ICallable callback;
        public PartnerGetState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

    [System.Serializable]
    internal class ListHandler
    {
        internal ContinentModel.ListState state;
        public ListHandler (ContinentModel.ListState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// Calls back with the reply whatever the status result.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            if (ServerModel.CheckStatus(data))
            {
                this.state.callback.Call(new object[]{data});
            }
            else
            {
                this.state.callback.Call(new object[]{data});
            }
            return;
        }

    }

    [System.Serializable]
    internal class ListState
    {
        internal Boo.Lang.ICallable callback;
        public ListState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

}
