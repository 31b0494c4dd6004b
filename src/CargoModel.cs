/// <summary>
/// Requests cargo data from the game server and turns the JSON replies into Cargo objects for a
/// callback supplied by the caller. Each public Call method wraps its callback in a small state
/// object and gives that to a handler. The handler's Invoke is passed to the server call as the
/// reply delegate. Every handler first turns off the loading shield and then checks the reply with
/// ServerModel.CheckStatus; when that check fails, none of the cargo handlers calls back.
/// CallAvailable and CallList use the same endpoint but shape the result differently: one map keyed
/// by cargo id, or one list per city type.
/// </summary>
[System.Serializable]
public class CargoModel : ServerModel
{
    public static int BOUQUET_ID = 181;

    public CargoModel()
    {
    }

    /// <summary>
    /// Fetches available cargo as a dictionary keyed by cargo id, and also stores it in
    /// GameModels.user before the callback runs.
    /// </summary>
    public virtual void CallAvailable (Boo.Lang.ICallable callback)
    {
        base.CallLocalOrApi("cargo/available", null, new GameServer.MyDelegateMethod(new CargoModel.AvailableHandler(new CargoModel.AvailableState(callback)).Invoke), false);
        return;
    }

    /// <summary>
    /// Uses the same endpoint as CallAvailable, but the reply is grouped into one list per city
    /// type and the user model is left untouched.
    /// </summary>
    public virtual void CallList (Boo.Lang.ICallable callback)
    {
        base.CallLocalOrApi("cargo/available", null, new GameServer.MyDelegateMethod(new CargoModel.ListHandler(new CargoModel.ListState(callback)).Invoke), false);
        return;
    }

    /// <summary>
    /// Sends the cargo id as the "cargo" parameter. The callback receives the raw reply hashtable,
    /// and only when its status check passes.
    /// </summary>
    public virtual void CallOpen (string cargo_id, Boo.Lang.ICallable callback)
    {
        Boo.Lang.Hash t_params = new Boo.Lang.Hash();
        t_params.Add("cargo", cargo_id);
        base.CallApi("cargo/open", t_params, new GameServer.MyDelegateMethod(new CargoModel.OpenHandler(new CargoModel.OpenState(callback)).Invoke));
        return;
    }

    public virtual void Main ()
    {
        return;
    }

    [System.Serializable]
    public class Cargo
    {
        public int id;
        public SpotModel.CityType type;
        public string name;
        public int weight;

        /// <summary>
        /// Reads id, name and weight from the entry hashtable through JSonUtil; type comes from the
        /// caller.
        /// </summary>
        public Cargo(System.Collections.Hashtable data, SpotModel.CityType type)
        {
            this.id = JSonUtil.GetIntValue(data, "id");
            this.type = type;
            this.name = JSonUtil.GetValue<string>(data, "name");
            this.weight = JSonUtil.GetIntValue(data, "weight");
            return;
        }

        public override string ToString ()
        {
            // Builds text for logging in the form " id:3 type:… name:… weight12", with the weight
            // value placed directly after its label.
            return " id:" + this.id + " type:" + this.type + " name:" + this.name + " weight" + this.weight;
        }

    }

    [System.Serializable]
    internal class AvailableHandler
    {
        internal CargoModel.AvailableState state;
        public AvailableHandler (CargoModel.AvailableState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// Expects data["cargoes"] to map city type names to arrays of cargo entry hashtables.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            if (!ServerModel.CheckStatus(data))
            {
            }
            else
            {
                // Flattens every city type into one map, so ids must be unique across types.
                // Dictionary.Add throws on a repeated key, and then neither the user model nor the
                // callback is reached.
                System.Collections.Generic.Dictionary<int, CargoModel.Cargo> available_cargo = new System.Collections.Generic.Dictionary<int, CargoModel.Cargo>();
                System.Collections.Hashtable cargoes = JSonUtil.GetValue<System.Collections.Hashtable>(data, "cargoes");
                System.Collections.IEnumerator keyEnumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(cargoes.Keys);
                while (keyEnumerator.MoveNext())
                {
                    object cargo_key = keyEnumerator.Current;
                    UnityScript.Lang.UnityRuntimeServices.Update(keyEnumerator, cargo_key);
                    string city_type_name = cargo_key as string;
                    System.Collections.ArrayList t_cargoes = cargoes[cargo_key] as System.Collections.ArrayList;
                    UnityScript.Lang.UnityRuntimeServices.Update(keyEnumerator, cargo_key);
                    int i = 0;
                    while (i < t_cargoes.Count)
                    {
                        System.Collections.Hashtable t_cargo = t_cargoes[i] as System.Collections.Hashtable;
                        // For each entry, the city type is resolved from the key name by
                        // SpotModel.GetCityType.
                        CargoModel.Cargo cargo = new CargoModel.Cargo(t_cargo, SpotModel.GetCityType(city_type_name));
                        available_cargo.Add(cargo.id, cargo);
                        i = i + 1;
                    }
                }
                // Stored on the user model before the callback runs, so code in the callback can
                // already read it there.
                GameModels.user.AvailableCargoes(available_cargo);
                this.state.callback.Call(new object[]{available_cargo});
            }
        }

    }

    [System.Serializable]
    internal class AvailableState
    {
        internal Boo.Lang.ICallable callback;
        public AvailableState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

    [System.Serializable]
    internal class ListHandler
    {
        internal CargoModel.ListState state;
        public ListHandler (CargoModel.ListState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// Takes the same input shape as AvailableHandler.Invoke but keeps the grouping. For
        /// example, {"a":[e1,e2],"b":[e3]} becomes two dictionary entries holding 2 and 1 Cargo
        /// items.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            if (!ServerModel.CheckStatus(data))
            {
            }
            else
            {
                System.Collections.Generic.Dictionary<SpotModel.CityType, System.Collections.Generic.List<CargoModel.Cargo>> all_cargo = new System.Collections.Generic.Dictionary<SpotModel.CityType, System.Collections.Generic.List<CargoModel.Cargo>>();
                System.Collections.Hashtable cargoes = JSonUtil.GetValue<System.Collections.Hashtable>(data, "cargoes");
                System.Collections.IEnumerator keyEnumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(cargoes.Keys);
                while (keyEnumerator.MoveNext())
                {
                    object cargo_key = keyEnumerator.Current;
                    UnityScript.Lang.UnityRuntimeServices.Update(keyEnumerator, cargo_key);
                    string city_type_name = cargo_key as string;
                    System.Collections.ArrayList t_cargoes = cargoes[cargo_key] as System.Collections.ArrayList;
                    UnityScript.Lang.UnityRuntimeServices.Update(keyEnumerator, cargo_key);
                    // Resolved once per key and shared by every entry in that key's list.
                    SpotModel.CityType city_type = SpotModel.GetCityType(city_type_name);
                    System.Collections.Generic.List<CargoModel.Cargo> cargoes_per_type = new System.Collections.Generic.List<CargoModel.Cargo>();
                    int i = 0;
                    while (i < t_cargoes.Count)
                    {
                        System.Collections.Hashtable t_cargo = t_cargoes[i] as System.Collections.Hashtable;
                        CargoModel.Cargo cargo = new CargoModel.Cargo(t_cargo, city_type);
                        cargoes_per_type.Add(cargo);
                        i = i + 1;
                    }
                    // Two key names that resolve to the same city type would make this Add throw
                    // before the callback is reached.
                    all_cargo.Add(city_type, cargoes_per_type);
                }
                this.state.callback.Call(new object[]{all_cargo});
            }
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

    [System.Serializable]
    internal class OpenHandler
    {
        internal CargoModel.OpenState state;
        public OpenHandler (CargoModel.OpenState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// Forwards the reply without parsing it; a failed status ends the flow here with no
        /// callback.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            if (ServerModel.CheckStatus(data))
            {
                this.state.callback.Call(new object[]{data});
            }
            return;
        }

    }

    [System.Serializable]
    internal class OpenState
    {
        internal Boo.Lang.ICallable callback;
        public OpenState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

}
