/*
 * Shows parked shipments and relay claims that a map spot click hands over, and lets the player
 * claim them. Awake starts with an empty base state and subscribes to MapSpotClickEvent. The click
 * handler stores the data, switches to a list state and asks the delegate to change scene mode to
 * NONE. A claim button calls the shipping or relay model, and the callback swaps in a result state
 * that may fire a spot upgrade event or move to the continent map.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class TestParkingPanel : TestGUIDrawer
{    
    public ArrayList shippingData;
    public ShippingModel.Shipping selectedShipping;
    public ArrayList partners;
    /// <summary>
    /// Drawn on every OnGUI pass; the states replace it on the controller themselves.
    /// </summary>
    public IState state;

    #region from MonoBehaviour

    public virtual void Awake()
    {
        state = new BaseState(this);
        // Removed only through Format on destroy, so the listener stays registered while the panel
        // is disabled.
        EventDispatcher.addEventListener("MapSpotClickEvent", this, "onMapSpotClickEvent");
    }


    public virtual void OnDestroy()
    {
        Debug.LogWarning("OnDestory TestParkingPanel");
        Format();
    }

    public virtual void OnDisable()
    {
        Debug.LogWarning("OnDisable TestParkingPanel");
    }

    public override void Format()
    {
        base.Format();
        EventDispatcher.removeEventListener("MapSpotClickEvent", this, "onMapSpotClickEvent");
    }
    #endregion
    public virtual void onMapSpotClickEvent(object data)
    {
        // Expects an ArrayList of Shipping and Claimable items; an object of any other type makes
        // this cast throw.
        shippingData = (ArrayList)data;
        state = new ListState(this);
        ChangeSceneDelegate(MapSceneTest.TestGUISceneMode.NONE);
    }

    public virtual void OnGUI()
    {
        state.Draw();
    }

    public override void Main()
    {
    }
    #region GUI State
    public interface IState
    {
        void Draw();
    }

    [System.Serializable]
    public class BaseState : IState
    {
        protected TestParkingPanel c;
        public Rect backButtonRect;
        
        public BaseState(TestParkingPanel controller)
        {
            backButtonRect = new Rect(0, 0, 100, 80);
            this.c = controller;
        }
        
        public virtual void Draw()
        {
        }

        protected virtual void DrawBackButton()
        {
            if (GUI.Button(backButtonRect, "back"))
            {
                SoundManager.SE("select");
                c.BackSceneDelegate();
            }   
        }
    }
    
    [System.Serializable]
    public class ListState : BaseState
    {
        public ListState(TestParkingPanel controller) : base(controller)
        {
        }
        
        public override void Draw()
        {
            DrawBackButton();
            GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
            GUILayout.Box("PARKED");
            for (int i = 0; i < c.shippingData.Count; ++i)
            {
                // Exact type test: anything that is not exactly a Shipping goes to drawClaimable,
                // and there the as-cast yields null for non-Claimable items.
                if (c.shippingData[i].GetType() == typeof(ShippingModel.Shipping))
                {
                    drawShipping((c.shippingData[i] as ShippingModel.Shipping));
                }else{drawClaimable((c.shippingData[i] as RelayModel.Claimable));}

            }
            GUILayout.EndArea();
        }
        
        private void  drawShipping( ShippingModel.Shipping shipping)
        {
            // Only transferred shipments get a claim button; the others draw nothing.
            if (shipping.is_transferred)
            {
                if (GUILayout.Button("TRANSPORT CLAIM", GUILayout.MinHeight(50)))
                {
                    // Recorded before the request, so it is already set while the finish call is
                    // pending.
                    c.selectedShipping = shipping;
        
                    SoundManager.SE("cheer");
                    GameModels.shipping.CallFinish(shipping, new CallableAction<FinishResponse>(delegate(FinishResponse response) 
                    { 
                        c.state = new ResultState(c, response, shipping);
                    }
                    ));
                }
            }

        }
        private void  drawClaimable(RelayModel.Claimable claimable)
        {
            if (GUILayout.Button("RLAY CLAIM", GUILayout.MinHeight(50)))
            {
                SoundManager.SE("cheer");
                // The error argument is not inspected; the callback builds a ResultState from
                // whatever response it receives.
                GameModels.relay.CallFinish(claimable.id,new CallableAction<FinishResponse, Hashtable>(delegate(FinishResponse response, Hashtable error) 
                { 
                    c.state = new ResultState(c, response, claimable);
                }));

            }   
            
        }
    }

    [System.Serializable]
    public class ResultState : BaseState
    {
        private FinishResponse response;
        /// <summary>
        /// Either a Shipping or a Claimable; it is only shown as text.
        /// </summary>
        private object shipping;

        /// <summary>
        /// The constructor does the follow-up work, so merely creating the state fires map events
        /// or changes scene.
        /// </summary>
        public ResultState(TestParkingPanel controller, FinishResponse response, object shipping) : base(controller)
        {
            this.response = response;
            this.shipping = shipping;
            // Only index 0 is dispatched: with two open spots, only the first goes out as
            // MapSpotUpgradeEvent.
            if (response.open_spots.Length > 0)
            {
                Debug.LogWarning("open spots");
                EventDispatcher.dispatchEvent("MapSpotUpgradeEvent", response.open_spots[0]);
            }
            if (response.open_areas.Length > 0)
            {
               SceneController.MapToContinent();
            }
        }
        
        public override void Draw()
        {
            DrawBackButton();
            GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
            GUILayout.Box("GOOD JOB!!!",GUILayout.MinHeight(50));  
            GUILayout.TextField(response.ToString(), GUILayout.MinHeight(100));
            GUILayout.TextField(shipping.ToString(), GUILayout.MinHeight(100));
            GUILayout.EndArea();
        }
    }
    #endregion
}
