/*
 * Runs decoration editing on an area map as a state machine: SetMode picks the IDecorationState,
 * and the overridden map input callbacks forward down, drag, up and click to it. ShowState waits
 * for a click on a placed decoration and switches to MoveEditState. NewEditState places a newly
 * chosen decoration, and MoveEditState moves, stashes or deletes an existing one. Both edit states
 * drag a held object across grid cells, check the cells against the area matrices, scroll the
 * camera near screen edges, and send their result to DecorationModel; the server callback then
 * updates areaData and the scene. The controller also places decoration bases for special
 * decorations, replaces them with the real objects, and shows grid tiles on decoratable land while
 * editing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class MapDecorationController : MapBaseController
{
	/// <summary>
	/// Contract for each editing mode; the controller calls Setup once when the mode is entered and
	/// then one handler per map input event.
	/// </summary>
	public interface IDecorationState {
	    void  Setup();
	    void  MouseDown();
	    void  MouseDrag();
	    void  MouseUp();
	    void  MouseClick();
	}
	
	/// <summary>
	/// Current mode; it is replaced by SetMode, by ShowState.MouseClick and by the edit states'
	/// GoToShowState.
	/// </summary>
	public IDecorationState state;
	public override void  Start(){
		decorationModel = GameModels.decoration;
	}
    /// <summary>
    /// Adds a 3x3 base when width is over 2 and a 2x2 base otherwise; for example width 3 gives
    /// DecoBase_3x3. Nothing is added for a secret special decoration or when a decoration already
    /// sits at the same x and y. The base gets no component and is not registered with areaData, so
    /// removeSpecialDecoBase can only find it by its position.
    /// </summary>
    public virtual void  AddSpecialDecoBase ( AreaModel.DecorationLoc decoloc  ){
		if ( GameModels.master.special_decos.ContainsKey(decoloc.id) ) { // デコバグ
			if ( GameModels.master.special_decos[decoloc.id].is_secret ) return;	
		}
		for (int i=0; i<areaData.decorations.Count; i++) {
			MapDecorationComponent item = areaData.decorations[i];
			if ( decoloc.x == item.decoration.x && decoloc.y == item.decoration.y ) {
				return;
			}
		}
		if ( !container ) container = areaData.map.Find("Decorations");
		const string BASE_NAME = "Map/Decos/DecoBase_";
		string path = BASE_NAME + (decoloc.width > 2 ? "3x3" : "2x2");
		GameObject deco_obj = Instantiate(Resources.Load(path), Vector3.zero, Quaternion.identity) as GameObject;
		deco_obj.transform.parent = container;
		Debug.LogWarning("add decobase id:" + decoloc.id + " x:" + decoloc.x + " y:" + decoloc.y );
		// decoloc holds continent coordinates; they are turned into area indices before being
		// placed on the grid.
		deco_obj.transform.localPosition = MapUtil.IndexToPosition3D( areaData.ContinentPos2AreaPos(new Vector2(decoloc.x, decoloc.y)) );
		
    }
    /// <summary>
    /// Creates the prefab for a stored user decoration, converts its continent coordinates to an
    /// area position, links the component to the data and registers it with areaData.
    /// </summary>
    public virtual MapDecorationComponent  AddDecoration ( DecorationModel.UserDecoration deco  ){
		if ( !container ) container = areaData.map.Find("Decorations");
		
		string path = DecorationModel.GetPrefabPath( deco.decoration_id );
		GameObject deco_obj = Instantiate(Resources.Load(path), Vector3.zero, Quaternion.identity) as GameObject;
		deco_obj.transform.parent = container;
		deco_obj.transform.localPosition = MapUtil.IndexToPosition3D( areaData.ContinentPos2AreaPos(new Vector2(deco.x, deco.y)) );

		MapDecorationComponent deco_component = deco_obj.GetComponent<MapDecorationComponent>();
		deco_component.decoration = deco;
		
		areaData.AddDecoration(deco_component);
		return deco_component;
    }
    /// <summary>
    /// Only ids in the special decoration table that belong to the current area are handled. The
    /// base at the same location is destroyed before the real decoration is created there, and then
    /// the camera moves to the new object and plays its animation.
    /// </summary>
    public virtual void  AddDecoration ( int master_id  ){
		var specials = GameModels.master.special_decos;
		if ( specials.ContainsKey(master_id) ) {
			DecorationModel.SpecialDecoration value = specials[master_id];
			if ( value.GetAreaID() != AreaDataModel.GetAreaID() ) return;
			DecorationModel.UserDecoration deco = new DecorationModel.UserDecoration("hoge", value.loc_x, value.loc_y, master_id);
			removeSpecialDecoBase(value.loc_x, value.loc_y);
			MapDecorationComponent component = AddDecoration(deco);
			ZoomableCamera.GetInstance().Move( component.transform.position );
			component.AddAnimation();
		} else {
			Debug.Log("this isn't special deco");
		}
    }
    /// <summary>
    /// isNormalDeco treats decoration ids above this value as movable.
    /// </summary>
    public static int SPECIAL_DECO_INDEX  = 4000;

    /// <summary>
    /// Matches a child of the Decorations container by exact equality of localPosition with the
    /// converted cell position, and destroys only the first match. Returns whether anything was
    /// found.
    /// </summary>
    private  bool  removeSpecialDecoBase ( int loc_x , int loc_y  ){
		
		if ( !container ) container = areaData.map.Find("Decorations");
		Vector2 area_index = areaData.ContinentPos2AreaPos(new Vector2(loc_x, loc_y));
		Vector3 position = MapUtil.IndexToPosition3D(area_index);
		foreach ( Transform c in container) {
			if ( c.localPosition ==  position) {
				Destroy(c.gameObject); // in case of moving case do not remove the decoration info from model
				return true;
			}
		}
		return false;
    }


    /// <summary>
    /// Entering "Start" shows the grid tiles and empties the list of ids placed this session.
    /// "Save" also frees that list and clears the model cache. Any other type leaves state as it
    /// is, and state.Setup still runs on it.
    /// </summary>
    public virtual void SetMode(string type, object value){
		Debug.LogWarning("[MapDecorationController.SetMode] type:" + type + " value:" + value);
		if ( !zoomableCamera ) zoomableCamera = ZoomableCamera.GetInstance();
		switch (type) {
			case "Start":
			// Registers a listener that removes itself the first time a DecorationMapEvent
			// arrives.
			dummyEvent();
			state = new ShowState(this);
			
			AddTiles();
			if ( _putted_decorations != null ) _putted_decorations.Clear();
			else _putted_decorations = new List<string>();
			break;
			
			case "NewDeco":
			selected_daco = value as DecorationModel.Decoration;
			state = new NewEditState(this);
			break;
			
			case "Save":
			state = new NoneState(this);
			RemoveTiles();
			if ( _putted_decorations != null ) {
				_putted_decorations.Clear();
				_putted_decorations = null;
			}
			decorationModel.ClearAllCache();
			break;
			
			case "None":
			state = new NoneState(this);
			RemoveTiles();
			break;
			
			
		}
		state.Setup();
	}

	
    /// <summary>
    /// Decoration chosen from the inventory by "NewDeco"; NewEditState reads it in Setup and again
    /// when the server confirms placement.
    /// </summary>
    private DecorationModel.Decoration selected_daco;
    
    /// <summary>
    /// Camera step per drag event when the pointer is in an edge band; EditState.Setup copies this
    /// value.
    /// </summary>
    public float CAMERA_SCROLL_SPEED  = 2;
    
    /// <summary>
    /// Added to the pointer's world y before it is turned into a cell, so the held object is placed
    /// away from the finger.
    /// </summary>
    public float TOUCH_OFFSET_Y  = 15;

    public         Transform  decoGridPrefab  = null;

    public         DecoNewPanel  decoNewPanelPrefab  = null;

    private ZoomableCamera zoomableCamera;

    private Transform container;

    /// <summary>
    /// Ids placed since the last "Start". It stays null until the first "Start" and becomes null
    /// again on "Save", and IsPuttedDecoration needs it to be non-null.
    /// </summary>
    private List<string> _putted_decorations;

    void  dummyEvent ( ){
	    EventDispatcher.addEventListener("DecorationMapEvent", this, "onDummyEvent");
    }

    public virtual void  onDummyEvent ( object data  ){
		EventDispatcher.removeEventListener("DecorationMapEvent", this, "onDummyEvent");
    }

    private  DecorationModel  decorationModel  = null;

    private  Transform  gridsContainer  = null;

    private  bool  _isAddedTiles  = false;

    /// <summary>
    /// The flag keeps repeated "Start" calls from building a second set of tiles. One grid tile is
    /// added for each matrix cell marked LAND_DECOREATABLE, all under one new container, so
    /// RemoveTiles can drop them with a single Destroy.
    /// </summary>
    protected virtual void  AddTiles ( ){
		if ( _isAddedTiles ) return;
		_isAddedTiles = true;
		GameObject go = new GameObject();
		go.name = "DecorationConteiner";
		gridsContainer = go.transform;
		gridsContainer.parent = areaData.map;
		gridsContainer.localPosition = Vector3.zero;
		byte[,] matrix = areaData.master_area.matrix;
		int w = areaData.master_area.width;
		int h = areaData.master_area.height;
		const AreaModel.MatrixType targetType = AreaModel.MatrixType.LAND_DECOREATABLE;
		for (int y=0; y<h; y++) {
			for (int x=0; x<w; x++) {
				// The matrix is indexed as [x, y], with the width as its first dimension.
				int val = (int)matrix[x, y];
				if ( val == (int)targetType ) {
					Transform tile = ( Instantiate( decoGridPrefab , Vector3.zero , Quaternion.identity )) as Transform;
					tile.parent = gridsContainer;
					
					tile.localPosition = MapUtil.IndexToPosition3D(x, y);
				}
			}
		}
    }
    protected virtual void  RemoveTiles ( ){
		if ( !_isAddedTiles ) return;
		Destroy( gridsContainer.gameObject );
		_isAddedTiles = false;
    }

    public override void  OnMapDown ( ){
		state.MouseDown();
    }

    public override void  OnMapDrag ( ){
		state.MouseDrag();
    }

    public override void  OnMapUp ( ){
		state.MouseUp();
    }

    public override void  OnMapClick ( ){
		state.MouseClick();
    }
    protected virtual void  DispatchEnableEvent ( bool b  ){
		EventDispatcher.dispatchEvent("DecorationMapEvent", new Boo.Lang.Hash() { {"type", "ButtonEnable"}, {"value", b} });
    }
    protected virtual void  SetMapIntaraction ( bool b  ){
		areaData.map.SendMessage("SetMapInteractionEnable", b);
    }

    /// <summary>
    /// Linear search over the session list, so its cost grows with the number of placements.
    /// </summary>
    protected virtual bool IsPuttedDecoration ( string id ){
		for (int i = 0; i < _putted_decorations.Count; i++) {
			if ( _putted_decorations[i] == id ) return true;
		}
		return false;
    }

    /// <summary>
    /// Returns true only when the object has a MapDecorationComponent and its decoration_id is
    /// above SPECIAL_DECO_INDEX; for example, 4001 passes and 4000 does not.
    /// </summary>
    private bool isNormalDeco ( Transform t ){
		MapDecorationComponent component = t.GetComponent<MapDecorationComponent>();
		if ( component != null && component.decoration.decoration_id > SPECIAL_DECO_INDEX ) {
			Debug.Log("decoration_id:" + component.decoration.decoration_id);
			return true;
		}
		return false;
    }

    public override void Main(){}

    [System.Serializable]
    public class DecorationState :  IDecorationState {
		protected MapDecorationController c;
		protected AreaDataModel areaData;
		protected byte[,] map_matrix;
		protected bool[,] deco_matrix;
		protected int map_width;
		protected int map_height;
		protected DecorationModel model;
		public DecorationState ( MapDecorationController controller ){
			c = controller;
			areaData = c.areaData;

			// Marks cells already taken by decorations; isEnablePosition rejects any cell set to
			// true here.
			deco_matrix = areaData.decoMatrix;

			map_matrix = areaData.master_area.matrix;
			map_width = areaData.master_area.width;
			map_height = areaData.master_area.height;
			model = GameModels.decoration;
		}
		public virtual void  Setup (){}
		public virtual void  MouseDown (){}
		public virtual void  MouseDrag (){}
		public virtual void  MouseUp (){}
		public virtual void  MouseClick (){}
	}
	
	[System.Serializable]
    public class NoneState: MapDecorationController.DecorationState {
		public NoneState ( MapDecorationController controller ) : base (controller){}

		public override void  Setup ( ){
			c.areaData.map.SendMessage("SetMapInteractionEnable", true);
		}
	}
	[System.Serializable]
	public class ShowState :  MapDecorationController.DecorationState {

		public ShowState ( MapDecorationController controller ) : base (controller){}
		
		/// <summary>
		/// Re-enables map panning and the decoration UI buttons while no object is held.
		/// </summary>
		public override void  Setup ( ){
			c.SetMapIntaraction(true);
			c.DispatchEnableEvent(true);
		}

		/// <summary>
		/// A click on a decoration that isNormalDeco accepts starts a move. The new state's
		/// Setup(Transform) runs before it is assigned to c.state.
		/// </summary>
		public override void  MouseClick ( ){
			Transform hit_deco = areaData.GetHitDecoration(ToughToMouseConverter.GetWorldMousePosition());
			if ( hit_deco && c.isNormalDeco(hit_deco) ) { // check moved position
				var editstate = new MoveEditState(c);
				editstate.Setup( hit_deco );
				c.state = editstate;
			}
		}
	}
	[System.Serializable]
	public class EditState :  MapDecorationController.DecorationState {
		protected Transform selectedDeco;
		protected MapDecorationComponent selectedDecoComponent;

		protected Vector2 selectedIndex;

		// 外で上書きされる前提の変数
		protected Transform cameraTransform;
		protected float CAMERA_SCROLL_SPEED ;
		protected float scrollAreaSize;

		protected int selected_deco_width;
		protected int selected_deco_height;
		
		protected Vector3 current_enable_position;
		protected bool isCurrentPlaceEnable;

		protected DecoNewPanel panel;

		protected bool isDraggingDeco;

		public EditState ( MapDecorationController controller ) : base (controller){ 
			// scrollAreaSize is the width of the edge band that scrolls the camera; a 1000 pixel
			// wide screen gives a 150 pixel band.
			cameraTransform = Camera.main.transform;
			scrollAreaSize = Screen.width * 0.15f;
		}
				

		public override void  Setup ( ){
			CAMERA_SCROLL_SPEED = c.CAMERA_SCROLL_SPEED;
			cameraTransform = Camera.main.transform;
			c.DispatchEnableEvent(false);
		}

		public override void  MouseDown ( ){
			// Grabs the object only when the pointer is within 15 world units of it, with z
			// ignored by the Vector2 conversion. Map interaction is then turned off so the drag
			// moves the object and not the map.
			if ( IsHitWith(ToughToMouseConverter.GetWorldMousePosition(), selectedDeco.position , 15)) {
				Debug.LogWarning("this is selected deco." );
				isDraggingDeco = true;
				c.SetMapIntaraction(false);
				SoundManager.SE("select");
			}
		}

		public override void  MouseDrag ( ){
			if ( !isDraggingDeco ) return;

			Vector3 pos = ToughToMouseConverter.GetWorldMousePosition();
			pos.y += c.TOUCH_OFFSET_Y;
			// The cell is rounded and clamped into 0..width-1 and 0..height-1. For example, on a
			// width of 20, x 20.6 rounds to 21 and is clamped to 19.
			Vector2 index = MapUtil.MousePointToIndex(c.areaData.map, pos);
			index.x = Mathf.Round(index.x);
			index.y = Mathf.Round(index.y);
			
			if ( index.x < 0 ) index.x = 0;
			else if ( index.x >= map_width ) index.x = map_width-1;
			
			if ( index.y < 0 ) index.y = 0;
			else if ( index.y >= map_height ) index.y = map_height-1;
			
			selectedIndex = index;
			Vector3 localPos = MapUtil.IndexToPosition3D(index.x, index.y);
			selectedDeco.localPosition = localPos;
			
			// The object snaps to every cell it passes. Only valid cells update
			// current_enable_position, and the tint shows the player whether the cell is valid.
			if ( isEnablePosition(index, new Vector2(selected_deco_width, selected_deco_height), AreaModel.MatrixType.LAND_DECOREATABLE) ) {
				selectedDecoComponent.SetMode(MapDecorationObjectMode.PLACE_ENABLE);
				current_enable_position = localPos;
				isCurrentPlaceEnable = true;
			}else {
				selectedDecoComponent.SetMode(MapDecorationObjectMode.PLASE_DISABLE);
				isCurrentPlaceEnable = false;
				
			}
			Vector3 mousePos = ToughToMouseConverter.GetMousePosition();
			Vector2 topLeftRange = new Vector2(scrollAreaSize, scrollAreaSize);
			Vector2 bottomRightRange = new Vector2(Screen.width - scrollAreaSize,  Screen.height - scrollAreaSize);
			// The corners are tested before the single edges so a corner scrolls on both axes at
			// once. Screen y grows upward, so a pointer near the bottom moves the camera down.
			if ( mousePos.x < topLeftRange.x && mousePos.y < topLeftRange.y ) cameraTransform.Translate(-CAMERA_SCROLL_SPEED,  -CAMERA_SCROLL_SPEED, 0);
			else if ( mousePos.x > bottomRightRange.x && mousePos.y < topLeftRange.y ) cameraTransform.Translate(CAMERA_SCROLL_SPEED,  -CAMERA_SCROLL_SPEED, 0);
			else if ( mousePos.x > bottomRightRange.x && mousePos.y > bottomRightRange.y ) cameraTransform.Translate(CAMERA_SCROLL_SPEED,  CAMERA_SCROLL_SPEED, 0);
			else if ( mousePos.x < topLeftRange.x && mousePos.y > bottomRightRange.y ) cameraTransform.Translate(-CAMERA_SCROLL_SPEED,  CAMERA_SCROLL_SPEED, 0);
			else if ( mousePos.x < topLeftRange.x ) cameraTransform.Translate(-CAMERA_SCROLL_SPEED,  0, 0);
			else if ( mousePos.x > bottomRightRange.x) cameraTransform.Translate(CAMERA_SCROLL_SPEED,  0, 0);
			else if ( mousePos.y < topLeftRange.y) cameraTransform.Translate(0,  -CAMERA_SCROLL_SPEED, 0);
			else if ( mousePos.y > bottomRightRange.y) cameraTransform.Translate(0,  CAMERA_SCROLL_SPEED, 0);
		}

		public override void  MouseUp ( ){
			isDraggingDeco = false;
			c.SetMapIntaraction(true);
		}



		/// <summary>
		/// Compares 2D distance strictly against the threshold, so a distance exactly equal to it
		/// is not a hit.
		/// </summary>
		protected virtual bool IsHitWith(Vector2 t1 , Vector2 t2, float threthold){
			float dist = Vector2.Distance(t1, t2);
			Debug.Log(dist);
			return dist < threthold;
		}
		/// <summary>
		/// A 1x1 cell is valid when its matrix value equals enable_type and deco_matrix has no
		/// decoration there. A 2x2 object checks its four cells after a bounds test on index plus
		/// size; with width 10, index x 8 gives 10 and passes, while index x 9 gives 11 and fails.
		/// Any other size is always rejected.
		/// </summary>
		protected virtual bool isEnablePosition ( Vector2 index , Vector2 decoSize , AreaModel.MatrixType enable_type  ){
			if ( decoSize.x == 1 && decoSize.y == 1 ) {
				return  !( map_matrix[(int)index.x, (int)index.y] == ((int)enable_type) && !deco_matrix[(int)index.x, (int)index.y] )? false:true;
			}else if ( decoSize.x==2 && decoSize.y==2 ) {
				Vector2 lagesetIndex = index+decoSize;
				return  !( lagesetIndex.x > map_width || lagesetIndex.y > map_height ) && ( isEnablePosition(index, enable_type)
				&& isEnablePosition(new Vector2(index.x+1, index.y), enable_type)
				&& isEnablePosition(new Vector2(index.x, index.y+1), enable_type)
				&& isEnablePosition(new Vector2(index.x+1, index.y+1), enable_type) );	
			}
			
			return false;
		}
		protected virtual bool isEnablePosition ( Vector2 index , AreaModel.MatrixType enable_type  ){
			return isEnablePosition(index, new Vector2(1,1), enable_type);
		}
		
		/// <summary>
		/// Returns whether a panel existed, so calling it twice is harmless.
		/// </summary>
		protected virtual bool  DestroyPanel ( ){
			if ( panel ){
				Destroy(panel.gameObject);
				panel= null;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Leaves editing: the UI buttons come back and a fresh ShowState runs its Setup right
		/// away.
		/// </summary>
		protected virtual void  GoToShowState ( ){
			c.DispatchEnableEvent(true);
			c.state = new ShowState(c);
			c.state.Setup();
		}
	}

	[System.Serializable]
    public class NewEditState: MapDecorationController.EditState, IDecoNewPanelDelegate {
		
		public NewEditState ( MapDecorationController controller ) : base(controller){}

		/// <summary>
		/// Creates the chosen decoration at the cell under the camera's position and parents a
		/// decide/stash panel to it, 10 units up and 10 toward the camera, so the panel follows the
		/// object while it is dragged.
		/// </summary>
		public override void  Setup ( ){
			base.Setup();
			
			DecorationModel.Decoration deco = c.selected_daco;
			selected_deco_width = c.selected_daco.width;
			selected_deco_height = c.selected_daco.height;
			string path = DecorationModel.GetPrefabPath( deco );
			GameObject go = Instantiate( Resources.Load(path) , c.areaData.map.position , Quaternion.identity ) as GameObject;
			selectedDeco = go.transform;
			Transform container = areaData.map.Find("Decorations");
			selectedDeco.parent = container;

			selectedDeco.localPosition = Vector3.zero;
			Vector2 mousepos = MapUtil.MousePointToIndex(c.areaData.map, c.zoomableCamera.targetCamera.transform.position);

			Vector2 index = mousepos;
			selectedIndex = index;
			
			selectedDeco.localPosition = MapUtil.IndexToPosition3D(index);
			
			
			
			selectedDecoComponent = (MapDecorationComponent)go.GetComponent(typeof(MapDecorationComponent));
			
			Vector3 pos = selectedDeco.position;
			pos.y += 10;
			pos.z -= 10;

			panel = (DecoNewPanel)Instantiate(c.decoNewPanelPrefab, pos , Quaternion.identity);
			panel.AddDelegate(this);
			panel.transform.parent = selectedDeco;
			panel.SetMode(DecoNewPanel.PanelType.NEW);
		}
		
		public virtual void  OnClickedDecoNewPanelDeside ( DecoNewPanel panel  ){
			Debug.Log("OnClickedDecoNewPanelDeside");
			// isCurrentPlaceEnable starts false and is set only by a drag onto a valid cell, so
			// deciding before any drag plays the refusal sound. The server needs continent
			// coordinates, so selectedIndex is converted from area to continent coordinates first.
			if ( isCurrentPlaceEnable ) {
				// API Call			
				string id = c.selected_daco.id;
				int continent_id = c.areaData.GetContinentID();
				Vector2 continent_pos = c.areaData.AreaPos2ContinentPos(selectedIndex);
				model.CallPut( id , (int) continent_pos.x , (int) continent_pos.y , continent_id , new HashtableCallable(OnDecorationPut) );
				// The tutorial event fires right after the request is sent, without waiting for
				// the server's reply.
				if ( TutorialController.FinishCheck("TutorialShipping") ) {
					if ( TutorialController.GetContinue() ) {
						if ( TutorialController.GetResult() ) {
							EventDispatcher.dispatchEvent("NewDecoPutEvent", true);
						}
					}
				}
			}else {
				SoundManager.SE("cant_select");
			}
		}
		
		public virtual void  OnClickedDecoNewPanelStash ( DecoNewPanel panel  ){
			// During the shipping tutorial step the decoration cannot be put back, so the handler
			// stops here.
			if ( TutorialController.FinishCheck("TutorialShipping") ) {
				if ( TutorialController.GetContinue() ) {
					if ( TutorialController.GetResult() ) {
						SoundManager.SE("cant_select");
						return;
					}
				}
			}
			SoundManager.SE("select");
			DestroyPanel();
			Destroy(selectedDeco.gameObject);
			GoToShowState();
		}
		
		public virtual void  OnClickedDecoNewPanelDelete ( DecoNewPanel panel  ){}

		/// <summary>
		/// On success the held object becomes a normal placed decoration with area coordinates, and
		/// its inventory id is recorded. If the inventory holds another unplaced copy of the same
		/// decoration, editing goes straight on with that copy; otherwise it returns to ShowState.
		/// </summary>
		public virtual void  OnDecorationPut ( Hashtable data  ){
			if ( Equals(data["status"], "error") ) {
				SoundManager.SE("cant_select");
				return;
			}
			SoundManager.SE("select");
			DecorationModel.Decoration deco = c.selected_daco;
			
			int loc_x = (int) selectedIndex.x;
			int loc_y = (int) selectedIndex.y;
			var newDeco = new DecorationModel.UserDecoration(deco.id , loc_x, loc_y, deco.decoration_id);
			
			
			selectedDecoComponent.decoration = newDeco;
			selectedDecoComponent.SetMode(MapDecorationObjectMode.NORMAL);
			c.areaData.AddDecoration(selectedDecoComponent);
			c._putted_decorations.Add(deco.id);
			
			DestroyPanel();
			DecorationModel.Decoration same_deco = GetSameDeco(deco);
			if ( same_deco != null ) {
				c.SetMode("NewDeco", same_deco);	
			}else {
				GoToShowState();
				return;
			}
			
		}
		/// <summary>
		/// Finds the first inventory entry with the same decoration_id whose id is not yet in the
		/// session list. For example, with entries "a" and "b" and "a" just placed, it returns "b".
		/// Returns null when there is no cache or no match.
		/// </summary>
		protected virtual DecorationModel.Decoration GetSameDeco(DecorationModel.Decoration curr_deco){
			List<DecorationModel.Decoration> list = c.decorationModel.GetInventoryCache();
			if ( list == null ) return null;
			for (int i = 0; i < list.Count; i++) {
				DecorationModel.Decoration item = list[i];
				if ( item.decoration_id == curr_deco.decoration_id ) {
					if ( !c.IsPuttedDecoration(item.id) ) {
						return item;
					}
				}
			}
			return null;
		}
	}
    
	[System.Serializable]
	public class MoveEditState :  MapDecorationController.EditState, IDecoNewPanelDelegate {
		public Vector2 initialIndex;
		public MoveEditState ( MapDecorationController controller ) : base (controller){}

		/// <summary>
		/// This overload is called by ShowState, not by SetMode. The decoration's size comes from
		/// the normal table, or from the special table when it is not in the normal one.
		/// initialIndex records the starting cell.
		/// </summary>
		public virtual void  Setup ( Transform selected  ){
			base.Setup();
			c.DispatchEnableEvent(false);
			Vector3 pos = selected.position;
			pos.y += 10;
			pos.z -= 3;
			panel = (DecoNewPanel)Instantiate(c.decoNewPanelPrefab, pos, Quaternion.identity);
			panel.AddDelegate(this);
			panel.transform.parent = selected;
			panel.SetMode(DecoNewPanel.PanelType.NEW);
			
			selectedDecoComponent= selected.GetComponent<MapDecorationComponent>();
			int deco_id = selectedDecoComponent.decoration.decoration_id;
			DecorationModel.Decoration deco = null;
			if ( GameModels.master.normal_decos.ContainsKey(deco_id) ) deco = GameModels.master.normal_decos[deco_id];
			else deco = GameModels.master.special_decos[deco_id];
			selected_deco_width = deco.width;
			selected_deco_height = deco.height;
			selectedDeco = selected;
			DecorationModel.UserDecoration user_deco = selectedDecoComponent.decoration;
			selectedIndex.x = user_deco.x;
			selectedIndex.y = user_deco.y;
			initialIndex = selectedIndex;
		}

		public override void  MouseDown ( ){
			base.MouseDown();
		}
		/// <summary>
		/// Returning the object to its starting cell always counts as valid, whatever the cell
		/// check says.
		/// </summary>
		public override void  MouseDrag ( ){
			base.MouseDrag();
			if ( selectedIndex == initialIndex ) {
				selectedDecoComponent.SetMode(MapDecorationObjectMode.NORMAL);
				isCurrentPlaceEnable = true;
			}
		}
		public virtual void  OnClickedDecoNewPanelDeside ( DecoNewPanel panel  ){
			Debug.LogWarning("OnClickedDecoNewPanelDeside");
			var p = selectedDecoComponent.decoration;
			Debug.Log("index : " +selectedIndex);
			// Dropping the object where it started only closes the panel and sends no request.
			if ( selectedIndex.x == p.x && selectedIndex.y == p.y ) {
				Debug.LogWarning("is same position");
				DestroyPanel();
				GoToShowState();
				SoundManager.SE("select");
			} else if ( isCurrentPlaceEnable ) {
				Debug.LogWarning("is move position");
				int continent_id = c.areaData.GetContinentID();
				Vector2 continent_pos = c.areaData.AreaPos2ContinentPos(selectedIndex);
				model.CallMove(p.id, (int)continent_pos.x, (int)continent_pos.y, continent_id, new HashtableCallable(delegate(Hashtable data){
					if ( !Equals(data["status"], "error") ) {
						SoundManager.SE("select");
						DestroyPanel();
						GoToShowState();
						// The component is removed from areaData while it still holds its old
						// coordinates, then updated and added again with the new ones.
						c.areaData.RemoveDecoration(selectedDecoComponent);
						moveUserDeco(p, (int)selectedIndex.x, (int)selectedIndex.y);
						selectedDecoComponent.SetMode(MapDecorationObjectMode.NORMAL);
						c.areaData.AddDecoration(selectedDecoComponent);
					}else {
						SoundManager.SE("cant_select");
					}
				}));
			} else {
				SoundManager.SE("cant_select");
			}
			
		}
		
		/// <summary>
		/// Stash and delete both remove the object from the area once the server confirms, then
		/// restart the mode with "Start". That also clears the list of ids placed this session.
		/// </summary>
		public virtual void  OnClickedDecoNewPanelStash ( DecoNewPanel panel  ){
			Debug.LogWarning("OnClickedDecoNewPanelStash");
			SoundManager.SE("select");
			var p = selectedDecoComponent.decoration;
			model.CallStash( p.id , new HashtableCallable(delegate(Hashtable data){
				if ( Equals(data["status"], "error") ) { SoundManager.SE("cant_select"); return; }
				c.areaData.RemoveDecoration(selectedDecoComponent);
				DestroyPanel();
				Destroy(selectedDeco.gameObject);
				c.SetMode("Start", null );				
			}));
		}
		public virtual void  OnClickedDecoNewPanelDelete ( DecoNewPanel panel  ){
			Debug.LogWarning("OnClickedDecoNewPanelDelete");
			SoundManager.SE("select");
			var p = selectedDecoComponent.decoration;
			model.CallDelete( p.id , new HashtableCallable(delegate(Hashtable data){
				if ( Equals(data["status"], "error") ) { SoundManager.SE("cant_select"); return; }
				c.areaData.RemoveDecoration(selectedDecoComponent);
				DestroyPanel();
				Destroy(selectedDeco.gameObject);
				c.SetMode("Start", null );				
			}));
		}
		
		private void  moveUserDeco ( DecorationModel.UserDecoration deco , int x , int y  ){
			deco.x = x;
			deco.y = y;
		}
    }
    [System.Serializable]
	public class DeleteAlertState :  MapDecorationController.DecorationState {
		public DeleteAlertState ( MapDecorationController controller ) : base (controller){}
	}

}
