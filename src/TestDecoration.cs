/*
 * Drives an IMGUI decoration screen through swappable state objects. OnEnable shows a loading
 * state, asks the decoration model for its inventory, and switches to the show state once that
 * call returns. From there, ADD opens a list of inventory items. Picking one stores it in
 * selectedDecorataion, broadcasts a NewDeco event and moves to an edit state, while SAVE or BACK
 * hands control back through BackSceneDelegate. A ButtonEnable map event resets to the show state
 * and sets a static flag that hides or shows ADD and SAVE in every state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TestDecoration : TestGUIDrawer
{
   	/// <summary>
   	/// OnGUI draws whatever this holds, and the states replace it on the controller themselves when
   	/// a button is pressed. Format sets it to null, but Unity only calls OnGUI on an enabled
   	/// component, after OnEnable has assigned a state again.
   	/// </summary>
   	public ITestDecorationState state;
    /// <summary>
    /// Set by ListState when an entry is clicked, just before EditState takes over.
    /// </summary>
    internal DecorationModel.Decoration selectedDecorataion;
    
    public DecorationModel model;
    
    
    public TestDecoration()
    {
    }
    
    public virtual void OnEnable() 
    {
        // Setup must follow construction, because a state gets its controller only through Setup,
        // and Draw in the button states reads it.
        state = new LoadingState();
        state.Setup(this);
        // The callback ignores the returned list; ListState fetches the inventory again on its own
        // when ADD is pressed.
        GameModels.decoration.CallInventory(new CallableAction<List<DecorationModel.Decoration>>(delegate(List<DecorationModel.Decoration> data)
                { 
                state = new ShowState();
                state.Setup(this);} ));
        // The handler is registered by name, so this string must match the method name here and in
        // Format.
        EventDispatcher.addEventListener("DecorationMapEvent", this,"OnDecorationMapEvent"); 
        // Tells listeners that decoration mode is on; BackSceneDelegate sends the matching false.
        EventDispatcher.dispatchEvent("MapDecoEvent", true);
    }
    
    public virtual void OnDisable() 
    {
 		Format();
    }

    /// <summary>
    /// Reached from OnDisable; it removes the listener that OnEnable registered, so each
    /// enable/disable cycle adds and removes it once.
    /// </summary>
    public override void Format() 
    {
        base.Format();
        state = null;
        model = null;
        EventDispatcher.removeEventListener("DecorationMapEvent", this,"OnDecorationMapEvent"); 
    }
    
    /// <summary>
    /// Any ButtonEnable message replaces the current state with a fresh ShowState, even while the
    /// list or edit state is on screen. Other message types are ignored.
    /// </summary>
    public virtual void OnDecorationMapEvent(Hashtable data)
    {
        if((data["type"] as string) == "ButtonEnable")
        {
            state = new ShowState();
            state.Setup(this);
            // Writes the static flag, so the value reaches every state created later, not just
            // this one.
            state.ButtonEnable(JSonUtil.GetValue<bool>(data, "value"));
        }
    }

    public virtual void OnGUI()
    {
        this.state.Draw();
    }

    /// <summary>
    /// Sends MapDecoEvent false before handing over, undoing the true that OnEnable sent.
    /// </summary>
    public override void BackSceneDelegate()
    {
        EventDispatcher.dispatchEvent("MapDecoEvent", false);
        base.BackSceneDelegate();
    }

    public override void Main()
    {
    }
    #region GUI State
    public  interface ITestDecorationState
    {
        void Setup(TestDecoration controller);
        void Draw();
        void ButtonEnable(bool b);
    }
    
    [System.Serializable]
    public class TestDecorationBaseState : ITestDecorationState
    {
        protected TestDecoration c;
        protected Rect backButtonRect;
        /// <summary>
        /// Static, so one value is shared by every state instance and survives state swaps. A
        /// ShowState created after ButtonEnable(false) still hides its buttons.
        /// </summary>
        protected static bool isButtonEnable = true;
        protected Rect okButtonRect;

        public TestDecorationBaseState()
        {
            backButtonRect = new Rect(0, 0, 100, 80);
            // Screen.width is read once at construction, so the right-hand button keeps its
            // position if the screen size changes while the state is alive.
            okButtonRect = new Rect(Screen.width - 100, 0, 100, 80);
        }
        
        public virtual void  Setup(TestDecoration controller)
        {
            c = controller;
        }
        
        public virtual void  Draw()
        {
        }

        public virtual void ButtonEnable(bool b)
        {
            isButtonEnable = b;
        }
    }
    
    [System.Serializable]
    public class LoadingState : TestDecorationBaseState
    {
        public LoadingState()
        {
            
        }
        
        public override void  Draw()
        {
            GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
            GUILayout.Box("Now loading...");
            GUILayout.EndArea();
        }
    }

    [System.Serializable]
    public class ShowState : TestDecorationBaseState
    {
        public ShowState()
        {
        }

        public override void Draw()
        {
            // The flag is checked first, so a disabled button is not drawn at all rather than
            // drawn inactive.
            if(isButtonEnable && GUI.Button(backButtonRect, "ADD"))
            {
                c.state = new ListState();
    			c.state.Setup(c);
                SoundManager.SE("select");
    		}
            if(isButtonEnable && GUI.Button(okButtonRect, "SAVE"))
            {
                c.BackSceneDelegate();
                SoundManager.SE("select");
            }
        }
    }
    
    [System.Serializable]
    public class ListState : TestDecorationBaseState
    {
        public List<DecorationModel.Decoration> inventory;
        
        public ListState()
        {
            
        }
        
        public override void  Setup(TestDecoration controller)
        {
            base.Setup(controller);
            // Until the callback fills inventory it stays null, and Draw returns early, so even
            // BACK is hidden while the list loads.
            GameModels.decoration.CallInventory(new CallableAction<List<DecorationModel.Decoration>>(delegate(List<DecorationModel.Decoration> data) { inventory = data;}));
        }
        
        public override void  Draw()
        {
            if (inventory == null)
            {
                return;
            }
            // BACK ignores the shared button flag, unlike ADD and SAVE in the other states.
            if (GUI.Button(backButtonRect, "BACK"))
            {
                c.BackSceneDelegate();
                SoundManager.SE("select");
            }
            GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
            GUILayout.Box("PARKED");
            
            for (int  i = 0;  i < inventory.Count; i++)
            {
                var deco = inventory[i];
                if (GUILayout.Button(deco.ToString(),GUILayout.MinHeight(80)))
                {
                    c.selectedDecorataion= deco;
                    c.state = new EditState();
                    c.state.Setup(c);
                    // Listeners get the chosen decoration under value, with type NewDeco.
                    EventDispatcher.dispatchEvent("DecorationGUIEvent", new Boo.Lang.Hash{{"type", "NewDeco"}, {"value", deco}});
                    SoundManager.SE("select");
                }
            }
            GUILayout.EndArea();
        }
    }
    
    [System.Serializable]
    public class EditState :TestDecorationBaseState
    {
        public EditState()
        {
        }

        public override void Draw()
        {
            // Same ADD and SAVE pair as ShowState. ADD returns to a freshly loading list, leaving
            // selectedDecorataion as it was.
            if(isButtonEnable && GUI.Button(backButtonRect, "ADD"))
            {
                c.state = new ListState();
				c.state.Setup(c);
                SoundManager.SE("select");
			}
           
            if(isButtonEnable && GUI.Button(okButtonRect, "SAVE"))
            {
                c.BackSceneDelegate();
                SoundManager.SE("select");
            }

            GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
            GUILayout.Box("SELECT DECORATION PLACE");
            GUILayout.EndArea();
        }
    }
#endregion
}
