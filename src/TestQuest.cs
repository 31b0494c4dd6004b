/*
 * Runs the quest flow for a map shipping as a chain of state objects: vehicle selection, route
 * selection, a waiting state, and a partner help screen. A true MapShippingEvent sets the map
 * scene mode to QUEST and enables the component. OnEnable then subscribes to the map and GUI
 * select events and starts vehicle selection, which loads the available vehicles. States talk to
 * the map by broadcasting QuestGUISelectEvent and related events. Map replies through
 * QuestMapSelectEvent move the flow on or close the panel. OnDisable unsubscribes, clears the
 * vehicle data and tells the map that the shield and shipping modes are off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TestQuest : TestGUIDrawer
{
    /// <summary>
    /// The constructor sets a DefaultState without Setup; every later state goes through
    /// CreateState.
    /// </summary>
    public ITestQuestState state;
    public Dictionary<string,List<VehicleModel.Vehicle>> vehicles;
    public VehicleModel.Vehicle selected_vehicle;

    /// <summary>
    /// Its id is what PartnersState sends along with the ids of the ticked partners.
    /// </summary>
    public QuestModel.Quest _selectedQuest;
    /// <summary>
    /// Set true on enable and on every map select event; set false when a state moves forward or
    /// backs out.
    /// </summary>
    public bool _isOK;
    /// <summary>
    /// Last value payload from the map; RouteSelectState only renders it when it is a Boo hash.
    /// </summary>
    public object mapEventData;

    public TestQuest()
    {
        state = new DefaultState();
    }
    
    /// <summary>
    /// Hands the controller to the new state and returns it, so a state can be built and assigned
    /// in one expression. A state built without this has no controller.
    /// </summary>
    public virtual ITestQuestState CreateState(ITestQuestState s)
    {
        s.Setup(this);
        return s;
    }

    public virtual void Awake()
    {
        // Subscribed in Awake rather than OnEnable, so the map can wake the panel while it is
        // disabled.
        EventDispatcher.addEventListener("MapShippingEvent", this,"OnMapShippingEvent");
    }

    public virtual void OnDestroy() 
    {
        Format();
    }

    public override void Format() 
    {
        base.Format();
        EventDispatcher.removeEventListener("MapShippingEvent", this,"OnMapShippingEvent");
    }

    public virtual void OnMapShippingEvent(object b)
    {
        // A false payload, which this class itself sends when leaving, does not reopen the panel.
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(b))
        {
            // MapSceneTest must sit on the same GameObject as this component.
            MapSceneTest mapSceneTest = GetComponent<MapSceneTest>();
            mapSceneTest.currentScene = MapSceneTest.TestGUISceneMode.QUEST;
            // Enabling runs OnEnable right away, so the select listeners and vehicle selection
            // start before mapEventData is assigned below.
            this.enabled = true;
            Hashtable h = b as Hashtable;
            mapEventData = h["value"];
        }
    }

    public virtual void OnGUI()
    {
        state.Draw();
    }
    
    public virtual void OnEnable() 
    {
        // Paired with the removals in OnDisable; the names must match the handler methods.
        EventDispatcher.addEventListener("QuestMapSelectEvent", this, "onQuestMapSelectEvent");
        EventDispatcher.addEventListener("QuestGUISelectEvent", this, "onQuestGUISelectEvent");
        // Each enable starts over at vehicle selection with a fresh vehicle request.
        state = CreateState(new VehicleSelectState());
        _isOK =  true;
    }
    
    public virtual void OnDisable() 
    {
        EventDispatcher.removeEventListener("QuestMapSelectEvent", this, "onQuestMapSelectEvent");
        EventDispatcher.removeEventListener("QuestGUISelectEvent", this, "onQuestGUISelectEvent");
        vehicles = null;
        this.selected_vehicle = null;
        // The MapShippingEvent false sent here is ignored by this class's own handler.
        EventDispatcher.dispatchEvent("MapShieldActiveEvent", false);
        EventDispatcher.dispatchEvent("MapShippingEvent", false);
    }
    
    public virtual void onQuestMapSelectEvent(Hashtable data) 
    {
        _isOK = true;
        // Every map select event overwrites mapEventData, including RequestGet, whose value is a
        // status table.
        this.mapEventData = data["value"];
        var type = JSonUtil.GetValue<string>(data, "type");
#region RouteSelect
        // RouteSelect only prints the payload and leaves the state as it is.
        if (type == "RouteSelect")
        {

            print(this.mapEventData);
        }
#endregion

#region BranchSelect
        else if (type == "BranchSelect")
        {
            // A branch choice on the map reopens route selection, which then shows the new
            // mapEventData.
            state = CreateState(new RouteSelectState());
        }
#endregion
#region RequestGet
        else if (type == "RequestGet")
        {
            var value = data["value"] as Hashtable;
            // A missing status reads as null and takes the failure branch.
            var status = value["status"] as string;
            if (status == "ok")
            {    
                // A successful shipping create closes the quest panel; failure logs and returns to
                // the route selection, whose buttons lead back or out.
                BackSceneDelegate();
            }
            else
            {
                Debug.LogError("shipping/create error");
                state = CreateState(new RouteSelectState());
            }
        }
#endregion
    }

    public virtual void onQuestGUISelectEvent(Hashtable data)
    {
        var type = JSonUtil.GetValue<string>(data, "type");
        // Only QuestSelect is matched; the VehicleSelect and RouteSelect messages this class
        // broadcasts on the same event fall through.
        if (type == "QuestSelect")
        {
            state = CreateState(new VehicleSelectState());
        }
    }

    public override void Main()
    {
    }
    #region GUI State

    [System.Serializable]
    public class QuestStateBase : ITestQuestState
    {
        /// <summary>
        /// backButtonRect is fixed in the constructor, while okButtonRect is only set in Setup.
        /// </summary>
        protected Rect backButtonRect;
        protected Rect okButtonRect;
        protected TestQuest c;

        public QuestStateBase()
        {
            backButtonRect = new Rect(0, 0, 100, 80);
        }

        public virtual void Setup(TestQuest controller)
        {
            this.c = controller;
            // Read here, not in the constructor: TestQuest's own constructor builds a state.
            okButtonRect = new Rect(Screen.width - 100, 0, 100, 80);
        }

        public virtual void Draw()
        {
        }
    }
    
    [System.Serializable]
    public class DefaultState : QuestStateBase
    {

        public DefaultState()
        {
        }

        public override void Draw()
        {
        }
    }
    
    [System.Serializable]
    public class PartnersState : QuestStateBase
    {
        List<PartnerModel.Partner> _partners;
        /// <summary>
        /// One toggle per partner, at the same index as in _partners. The constructor sizes it, so
        /// the partner list must keep its length afterwards.
        /// </summary>
        bool[] _sends;
        
        public PartnersState(List<PartnerModel.Partner> partners)
        {
            _partners = partners;
            _sends = new bool[_partners.Count];
        }
        
        public override void  Draw()
        {
            if (GUI.Button(backButtonRect, "BACK"))
            {
                // BACK resets to an inert DefaultState before leaving, and clears both map modes
                // around the delegate call.
                c.state = null;
                c.state = c.CreateState(new DefaultState());
                c._isOK = false;
                EventDispatcher.dispatchEvent("MapShippingEvent", false);
                c.BackSceneDelegate();
                EventDispatcher.dispatchEvent("MapShieldActiveEvent", false);
                SoundManager.SE("select");
            }   
            
            // OK is only drawn while at least one partner is ticked.
            if (IsAnableSend() && GUI.Button(okButtonRect, "OK"))
            {
                SoundManager.SE("select");
                SendHelpTicket();
            }
            GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
            for (int  i = 0;  i < _partners.Count; i++)
            {
                DrawPartner(_partners[i],i );
            } 
            GUILayout.EndArea();
        }
        
        private void  DrawPartner(PartnerModel.Partner partner,int index)
        {
            // Toggle returns the new value each pass, and writing it back is what keeps the tick.
            _sends[index] = GUILayout.Toggle(_sends[index], partner.ToString());
        }
        
        private void  SendHelpTicket()
        {
            // Collects the ids of ticked partners in list order: with toggles false, true, true,
            // the ids of partners 1 and 2 are sent.
            ArrayList  ids = new ArrayList ();
            for (int  i = 0;  i < _sends.Length; i++)
            {
                if (_sends[i])
                {
                    ids.Add(_partners[i].id);
                }
            } 
            // The response table is not read; any reply turns off map shipping mode and closes the
            // quest.
            GameModels.relay.CallOffer(c._selectedQuest.id, ids, new HashtableCallable(delegate(Hashtable data) {
                EventDispatcher.dispatchEvent("MapShippingEvent", false);
                c.BackSceneDelegate();
            }));
        }
        
        private bool  IsAnableSend()
        {
            for (int  i = 0;  i < _sends.Length; i++)
            {
                if (_sends[i])
                {
                    return true;
                }   
            }   
            return false;
        }
    }

    
    [System.Serializable]
    public class VehicleSelectState : QuestStateBase
    {
        /// <summary>
        /// False until the vehicle callback runs, and Draw shows nothing before that.
        /// </summary>
        bool _isLoaded;
        
        public VehicleSelectState()
        {
        }

        public override void Setup(TestQuest controller)
        {
            base.Setup(controller);
            // Each VehicleSelectState makes its own request; the callback writes the whole vehicle
            // map to the controller.
            GameModels.vehicle.CallAvailable(new CallableAction<Dictionary<string,List<VehicleModel.Vehicle>>>(delegate(Dictionary<string,List<VehicleModel.Vehicle>> data) 
                {
                    c.vehicles = data; 
                    _isLoaded = true;
                }));            
        }
        
        public override void  Draw()
        {
            if (!_isLoaded)
            {
                return;
            }
            // The branches are exclusive, so on a pass where back or ok is pressed, the vehicle
            // list is not drawn.
            if (GUI.Button(backButtonRect, "back"))
            {
                c.state = c.CreateState(new DefaultState());
                c.BackSceneDelegate();
                EventDispatcher.dispatchEvent("MapShippingEvent", false);
                EventDispatcher.dispatchEvent("MapShieldActiveEvent", false);
                SoundManager.SE("select");
            }
            else if (c.selected_vehicle != null && GUI.Button(okButtonRect, "ok"))
            {
                c.state = c.CreateState(new RouteSelectState());
                EventDispatcher.dispatchEvent("MapShieldActiveEvent", false);
                // Sends the chosen vehicle to listeners; this class's own GUI select handler does
                // not match VehicleSelect.
                EventDispatcher.dispatchEvent("QuestGUISelectEvent", new Boo.Lang.Hash{{"type", "VehicleSelect"}, {"value", c.selected_vehicle}});
                c._isOK = false;
                SoundManager.SE("select");
            }
            else
            {
                GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
                GUILayout.Box("SELECT VEHICLE");
                // Only the road list is offered. The dictionary indexer throws
                // KeyNotFoundException when the data has no road key.
                var vs = c.vehicles["road"];
                for (int  i = 0;  i < vs.Count; i++)
                {
                    var v = vs[i];
                    var text ="name:" + v.name + "  mileage:" + v.mileage;
                    if (GUILayout.Button(text, GUILayout.MinHeight(50)))
                    {
                        c.selected_vehicle = v;
                        SoundManager.SE("select");
                    }
                    
                }
                GUILayout.EndArea();
            }
        }
    }


    [System.Serializable]
    public class RouteSelectState : QuestStateBase
    {
        protected Rect exitButtonRect;

        public RouteSelectState()
        {
            exitButtonRect = new Rect(0, 80, 100, 80);
        }
        
        public override void Draw()
        {
            if (GUI.Button(backButtonRect, "back"))
            {
                c._isOK = false;
                // Tells listeners the route was rejected, then returns to vehicle selection, which
                // requests vehicles again.
                EventDispatcher.dispatchEvent("QuestGUISelectEvent", new Boo.Lang.Hash{{"type", "RouteSelect"}, {"value", false}});
                c.state = c.CreateState(new VehicleSelectState());
                SoundManager.SE("select");
            }
            if(GUI.Button(okButtonRect, "ok"))
            {
                // Accepting moves to LoadingState; the map's RequestGet reply then closes the
                // panel or reopens route selection.
                EventDispatcher.dispatchEvent("QuestGUISelectEvent", new Boo.Lang.Hash{{"type", "RouteSelect"}, {"value", true}});
                c.state = c.CreateState(new LoadingState());
                c._isOK = false;
                SoundManager.SE("select");
            }
            if( GUI.Button(exitButtonRect, "exit"))
            {
                // exit leaves through the delegate without broadcasting any map event or resetting
                // the state.
                c.BackSceneDelegate();
            }
            
            
            GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
            GUILayout.Box("SELECT ROUTE");
            // The exact Boo.Lang.Hash type is required; a plain Hashtable shows NO DATA.
            if (c.mapEventData != null && c.mapEventData.GetType() == typeof(Boo.Lang.Hash))
            {
                var h = c.mapEventData as Hashtable;
                GUILayout.Box("distance:"+ h["distance"] + "  count:" + h["count"] + " gas:" + h["gas"] + " time:" + h["time"] );
                var s = string.Empty;
                // cargoes must be an int array. Each value gets a trailing comma, so cargoes 3 and
                // 5 show as 3,5,.
                var ints = h["cargoes"] as int[];
                for (var i = 0; i < ints.Length; ++i)
                {
                    s += ints[i].ToString() + ",";
                }
                GUILayout.TextArea(s);
            }else
            {
                GUILayout.TextArea("NO DATA");
            }
            GUILayout.EndArea();
        }
    }

    [System.Serializable]
    public class LoadingState : QuestStateBase
    {
        public LoadingState()
        {
        }
        
        /// <summary>
        /// Draws nothing; the panel stays blank until a QuestMapSelectEvent replaces this state.
        /// </summary>
        public override void Draw()
        {
        }
    }

    public  interface ITestQuestState
    {
        void Setup(TestQuest controller);
        void Draw();
    }
    #endregion
}
