/*
 * Builds a tiled area map and turns pointer input on it into calls on mapController. MakeArea
 * clears any earlier tiles, loads one sprite per tile, fits a box collider and the shield around
 * them, sets the camera's scroll area and its zoom and drag polygons, then moves the map so the
 * collider centre sits at the origin. The mouse handlers pass down, drag and up through, and
 * report a click only when press and release are close in both time and position. Awake must run
 * before MakeArea, and MakeArea before SetMapInteractionEnable or the shield event, because those
 * use the list and components it sets up.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class MapMaker : MonoBehaviour
{
    public bool guiDevelopMode;
    public MapBaseController mapController;
    public SimpleSprite shield;
    /// <summary>
    /// Longest time in seconds between press and release for the release to count as a click; a
    /// single press is enough.
    /// </summary>
    public float doubleClickDuration = 0.3f;

    /// <summary>
    /// Largest pointer movement between press and release that still counts as a click; any larger
    /// movement is treated as a drag.
    /// </summary>
    public float dragSensitybity = 40;

    private float lastClickTime;
    private Vector2 lastClickPoint;
    private List<GameObject> children;
    private BoxCollider boxCollider;
    private Vector3 colliderSize;
    
    /// <summary>
    /// Tile counts stay at these defaults until MakeArea overwrites them; OnDrawGizmos reads them.
    /// </summary>
    private int tileWidth = 5;

    private int tileHeight = 4;
    
    private DraggableCamera draggableCamera;
    private ZoomableCamera zoomableCamera;

    private string _logText = String.Empty;

    const int MAP_PIXCEL_DIMENTION = 512;

    /// <summary>
    /// A 512-pixel tile is 128 world units, so tile (j, i) sits at (128j, -128i).
    /// </summary>
    const int MAP_WORLD_DIMENTION = MAP_PIXCEL_DIMENTION / 4;

    /// <summary>
    /// Area ID that makes MakeArea use the 20-cell grid instead of the 30-cell one.
    /// </summary>
    const int TUTORIAL_MAP_ID = 99;
    const int GRID_SIZE_99 = 20;
    const int GRID_SIZE = 30;
    


    public virtual void Awake()
    {
        children = new List<GameObject>();
    }

    /// <summary>
    /// Needs MakeArea to have run, since that is where both camera components are added.
    /// </summary>
    public virtual void SetMapInteractionEnable(bool b)
    {
        draggableCamera.isOn = b;
        zoomableCamera.isOn = b;
    }

    public virtual void OnEnable()
    {
        // Listeners are registered by method name and removed in OnDisable, so a disabled map
        // ignores both events.
        EventDispatcher.addEventListener("MapShieldActiveEvent", this, "OnMapShieldActiveEvent");
        EventDispatcher.addEventListener("MapShadowActiveEvent", this, "OnMapShadowActiveEvent");
    }

    public virtual void OnDisable()
    {
        EventDispatcher.removeEventListener("MapShieldActiveEvent", this, "OnMapShieldActiveEvent");
        EventDispatcher.removeEventListener("MapShadowActiveEvent", this, "OnMapShadowActiveEvent");
    }

    public virtual void OnDrawGizmos()
    {
        // With no area ID available here, the small grid is chosen when the width is six tiles.
        int GRID_SIZE = this.tileWidth == 6 ? MapMaker.GRID_SIZE_99 : MapMaker.GRID_SIZE;

        Gizmos.color = Color.magenta;

        // Centre of the tile block; with the 5x4 defaults this is ((5-1)*128/2, -(4-1)*128/2) =
        // (256, -192).
        var start = new Vector3((this.tileWidth - 1) * MapMaker.MAP_WORLD_DIMENTION / 2, (0 - (this.tileHeight - 1)) * MapMaker.MAP_WORLD_DIMENTION / 2, 0);

        var corner0 = MapUtil.IndexToPosition(0, 0 - 0.5f) - (Vector2)start;
        var corner1 = MapUtil.IndexToPosition(0, GRID_SIZE - 0.5f) - (Vector2)start;
        var corner2 = MapUtil.IndexToPosition(GRID_SIZE, GRID_SIZE - 0.5f) - (Vector2)start;
        var corner3 = MapUtil.IndexToPosition(GRID_SIZE, 0 - 0.5f) - (Vector2)start;

        Gizmos.DrawLine(corner0, corner1);
        Gizmos.DrawLine(corner1, corner2);
        Gizmos.DrawLine(corner2, corner3);
        Gizmos.DrawLine(corner3, corner0);

        Vector3 s = new Vector3();
        Vector3 e = new Vector3();

        var o = transform.position;

        // Draws whole-index lines in magenta and half-index lines in yellow over a fixed 20-cell
        // range, offset by the object's position.
        for (int i = -1; i <= 20; ++i)
        {
            Gizmos.color = Color.magenta;

            s = MapUtil.IndexToPosition(0, i);
            e = MapUtil.IndexToPosition(20, i);
            Gizmos.DrawLine(s + o, e + o);

            s = MapUtil.IndexToPosition(i, 0);
            e = MapUtil.IndexToPosition(i, 20);
            Gizmos.DrawLine(s + o, e + o);

            Gizmos.color = Color.yellow;

            s = MapUtil.IndexToPosition(0, i + 0.5f);
            e = MapUtil.IndexToPosition(20, i + 0.5f);
            Gizmos.DrawLine(s + o, e + o);

            s = MapUtil.IndexToPosition(i + 0.5f, 0);
            e = MapUtil.IndexToPosition(i + 0.5f, 20);
            Gizmos.DrawLine(s + o, e + o);
        }
    }

    /// <summary>
    /// A zero-size collider stops the OnMouse handlers from firing; false restores the size saved
    /// in MakeArea.
    /// </summary>
    public virtual void OnMapShieldActiveEvent(bool b)
    {
        if (b)
            boxCollider.size = Vector3.zero;
        else
            boxCollider.size = colliderSize;
    }

    public virtual void OnMapShadowActiveEvent(bool b)
    {
        if (b)
            this.shield.gameObject.active = true;
        else
            this.shield.gameObject.active = false;
    }

	public virtual void MakeArea(int areaID, int width, int height, Transform parent){
        if (children.Count > 0)
			DestroyMap();

        tileWidth = width;
        tileHeight = height;

        Debug.LogWarning("tileWidth:" + width + " tileHeight:" + height);

        // 選択エリアが99のときは特別なマップになる
		int GRID_SIZE = areaID == MapMaker.TUTORIAL_MAP_ID ? MapMaker.GRID_SIZE_99 : MapMaker.GRID_SIZE;

        for (int i = 0; i < height; ++i)
        {
            for (int j = 0; j < width; ++j)
            {
   				// Tiles are numbered row by row, so in area 3 with width 5, column 2 of row 1
   				// loads "Map/Area/3/7".
   				var path = "Map/Area/" + areaID + "/" + (j + i * width);
                var tile = MakeTile(path, j, i, parent);
                // A tile that fails to load is skipped, so DestroyMap only sees tiles that were
                // made.
                if(tile)
                	children.Add(tile);
            }
        }

		if (!boxCollider) boxCollider = gameObject.AddComponent<BoxCollider>();

        // コライダーを包含
        var size = boxCollider.size;
        // One extra tile in each direction gives half a tile of margin per side; for 5x4 the size
        // is 768 by 640 and the centre is (256, -192).
        size.x = (width + 1) * MapMaker.MAP_WORLD_DIMENTION;
        size.y = (height + 1) * MapMaker.MAP_WORLD_DIMENTION;
        boxCollider.size = size;
        var center = boxCollider.center;
        center.x = (width - 1) * MapMaker.MAP_WORLD_DIMENTION / 2;
        center.y = (0 - (height - 1)) * MapMaker.MAP_WORLD_DIMENTION / 2;
        boxCollider.center = center;

        // The shield extends 640 units beyond the collider, which is 2.5 tiles per side, and
        // starts hidden.
        int space = 5 * MAP_WORLD_DIMENTION;
        this.SetShield(boxCollider.size + new Vector3(space, space), boxCollider.center);


        // Saved so that OnMapShieldActiveEvent can restore the collider after shrinking it.
        this.colliderSize = boxCollider.size;

        if (!draggableCamera) draggableCamera = gameObject.AddComponent<DraggableCamera>();
        // The scroll area is 90% of the tile block, centred on the origin; for width 5, w is 576
        // and the area starts at x = -288.
        float w = width * MapMaker.MAP_WORLD_DIMENTION * 0.9f;
        float h = height * MapMaker.MAP_WORLD_DIMENTION * 0.9f;
        draggableCamera.scrollArea = new Rect(-w * 0.5f, -h * 0.5f, w, h);

        var start = new Vector2((this.tileWidth - 1) * MapMaker.MAP_WORLD_DIMENTION / 2, (0 - (this.tileHeight - 1)) * MapMaker.MAP_WORLD_DIMENTION / 2);

        // ズームできる領域

        var polygons = new UnityScript.Lang.Array();

        // The zoom polygon widens the grid by two cells on each side. Every corner is shifted by
        // start so it matches the map once it is moved to the origin.
        float Z0 = 2;

        polygons.Add(MapUtil.IndexToPosition(0 - Z0, 0 - Z0) - start); // 0,0
        polygons.Add(MapUtil.IndexToPosition(0 - Z0, GRID_SIZE + Z0) - start); // 0,z
        polygons.Add(MapUtil.IndexToPosition(GRID_SIZE + Z0, GRID_SIZE + Z0) - start);  // z,z
        polygons.Add(MapUtil.IndexToPosition(GRID_SIZE + Z0, 0 - Z0) - start);  // z,0

        draggableCamera.SetPolygons(polygons);

        // ドラッグできない領域

        polygons.Clear();

        // This polygon is inset one cell on the first index and half a cell on the second.
        polygons.Add(MapUtil.IndexToPosition(1, 0.5f) - start); // 1,0
        polygons.Add(MapUtil.IndexToPosition(1, GRID_SIZE - 0.5f) - start); // 1,z
        polygons.Add(MapUtil.IndexToPosition(GRID_SIZE - 1, GRID_SIZE - 0.5f) - start);  // z,z
        polygons.Add(MapUtil.IndexToPosition(GRID_SIZE - 1, 0.5f) - start);  // z,0

        draggableCamera.SetInnerPolygons(polygons);

        if (!zoomableCamera) zoomableCamera = gameObject.AddComponent<ZoomableCamera>();
        var localPosition = transform.localPosition;
        // Moves the map so the collider centre lands at the parent origin, for example (-256, 192)
        // for a 5x4 map.
        localPosition.x = -boxCollider.center.x;
        localPosition.y = -boxCollider.center.y;
        transform.localPosition = localPosition;

    }

    private void SetShield(Vector2 size, Vector2 offset)
    {
        this.shield.width = size.x;
        this.shield.height = size.y;
        this.shield.SetOffset(offset);
        // The shield stays hidden until a MapShadowActiveEvent with true arrives.
        this.shield.gameObject.active = false;
    }

    public virtual GameObject MakeTile(String path, int posX, int posY, Transform parent)
    {
        var position = new Vector3(posX * MAP_WORLD_DIMENTION, (0 - posY) * MAP_WORLD_DIMENTION, 0);
        return GameObjectUtil.InstantiateSpriteFromPath(path, position, parent);
    }


    public virtual void DestroyMap()
    {
        foreach (GameObject map in children)
        {
            // Destroy takes effect at the end of the frame, but the list is emptied at once so the
            // next build starts clean.
            Destroy(map);
        }
        children.Clear();
    }


    public virtual void OnMouseDown()
    {
        mapController.OnMapDown();
        // Stores the press time and position that OnMouseUp compares against.
        lastClickTime = Time.time;
        lastClickPoint = ToughToMouseConverter.GetMousePosition();
        logText("OnMapDown");
    }

    public virtual void OnMouseDrag()
    {
        mapController.OnMapDrag();
    }

    public virtual void OnMouseUp()
    {
        mapController.OnMapUp();

        var now = Time.time;
        // OnMapUp has already been sent; for example, a press at 1.0s released at 1.35s fails the
        // 0.3s limit and gives no click.
        if (now - lastClickTime >= doubleClickDuration)
            return;

        var p = ToughToMouseConverter.GetMousePosition();
        var d = p - (Vector3)lastClickPoint;
        if (d.magnitude >= dragSensitybity) {
            logText("OnMapUp : " + d.magnitude);
            return;
        }

        // While the loading shield is showing, a valid click is dropped.
        if (LoadingShield.IsLoading())
            return;

        mapController.OnMapClick();
        logText("OnMapClick : " + d.magnitude);
    }

    /// <summary>
    /// Only in develop mode is the last message kept for OnGUI and written to the console.
    /// </summary>
    private void logText(String message)
    {
        if (guiDevelopMode)
        {
            _logText = message;
            Debug.Log(message);
        }
    }

    public virtual void OnGUI()
    {
        if (guiDevelopMode)
        {
            // The log is shown as a text area that starts 80% of the way down the screen.
            GUILayout.BeginArea(new Rect(0, Screen.height * 0.8f, Screen.width, Screen.height));
            GUILayout.TextArea(_logText);
            GUILayout.EndArea();
        }
    }
}
