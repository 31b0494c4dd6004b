/*
 * Lets the user drag a camera around the map, bounded by a polygon. Without smooth, a drag moves
 * the camera by the pointer offset, and only to positions inside scrollPolygons when isArea is
 * set. With smooth, a drag sets the velocity vecScroll, which Update applies and decays each
 * frame. If the camera leaves the polygon, its velocity reverses and input is ignored until it
 * slows down.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Beltelio/Components/Draggable Camera")]
public class DraggableCamera : MonoBehaviour {
	
	//
    // Variables
    //
	public bool isOn;
	public bool isArea;
	public Camera targetCamera;
	private Vector2[] scrollPolygons;
	private Vector2[] innerPolygons;
	
	public bool smooth;
	public float smoothFactor;
	
	// 좌하, 우상
	public Rect scrollArea = new Rect( 0, 0, 0, 0);
	
	private Vector3 mouseDownPosition;
	private Transform cameraTransform;
	
	private Vector3 vecScroll;
	
	private bool isMouseDown;
	private bool isRevesing;
	
	public DraggableCamera()
	{
		this.isOn = true;
		this.isArea = true;
		this.smoothFactor = 0.2f;
		scrollPolygons = new Vector2[4];
		innerPolygons = new Vector2[4];
	}
	
	/// <summary>
	/// OnDrawGizmos reads indices 0 to 3, so fewer than four points makes it throw.
	/// </summary>
	public virtual void SetPolygons( UnityScript.Lang.Array polygons ) 
	{
		scrollPolygons = polygons.ToBuiltin( typeof(Vector2) ) as Vector2[];
	}
	
	public virtual void SetInnerPolygons( UnityScript.Lang.Array polygons ) {
		
		innerPolygons = polygons.ToBuiltin( typeof(Vector2) ) as Vector2[];
		
	}
	
	//
    // Unity Messages
    //
	// Use this for initialization
	public virtual void  Start (){
		if( this.targetCamera == null ) targetCamera = Camera.main;
		this.cameraTransform = targetCamera.transform;
	}
	
	// Update is called once per frame
	public virtual void  Update () {
		// 스무스 스크롤
		if( this.smooth )
		{
			// The camera moves against the drag vector. With smoothFactor 0.2 and 0.9 decay, a
			// released vector of 10 moves it 2 units, then 1.8, then 1.62.
			cameraTransform.position = cameraTransform.position - vecScroll * this.smoothFactor;
			vecScroll *= 0.9f;
			
			// bounch back
			if( this.scrollArea.width > 0 && !this.isRevesing )
			{
				if( !MapUtil.ContainsPoint( this.scrollPolygons, cameraTransform.position ) )
				{
					Debug.Log("vecScroll:" + vecScroll );
					vecScroll = -vecScroll;
					this.isRevesing = true;
				}
			}
			else if( this.isRevesing &&
					 !this.isMouseDown && 
					 vecScroll.magnitude < 0.01f)
				this.isRevesing = false;
		}
	}
	
	public virtual void OnDrawGizmos()
	{	
		
		if( scrollPolygons != null )
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawLine( scrollPolygons[0], scrollPolygons[1] );
			Gizmos.DrawLine( scrollPolygons[1], scrollPolygons[2] );
			Gizmos.DrawLine( scrollPolygons[2], scrollPolygons[3] );
			Gizmos.DrawLine( scrollPolygons[3], scrollPolygons[0] );
		}
	}
	
	public virtual void OnMouseDown()
	{
		if( this.isRevesing ) return;

		// The press point is in world coordinates, and drag vectors are measured from it.
		mouseDownPosition = ToughToMouseConverter.GetWorldMousePosition();
		this.isMouseDown = true;
	}
	
	public virtual void OnMouseDrag(){
	
		if( !this.isOn ) return;
		if( this.isRevesing ) return;
		
		var mousePos = ToughToMouseConverter.GetWorldMousePosition();

		if( this.smooth )
		{
			// Outside the polygon the vector is negated, so the camera follows the drag direction
			// instead of moving against it.
			if( MapUtil.ContainsPoint( this.scrollPolygons, cameraTransform.position ) )
				vecScroll = mousePos - mouseDownPosition;
			else
				vecScroll = ( -mousePos + mouseDownPosition )*1f;
		}
		else
		{
			// Offset from the press point to the current pointer in world units, added to the
			// camera position.
			Vector3 cameraPos = cameraTransform.position + ( mouseDownPosition - mousePos );
		
			if( !this.isArea )
				cameraTransform.position = cameraPos;
			else
			{	
				// restricted area inner.
				if ( MapUtil.ContainsPoint( this.scrollPolygons, cameraPos ) )
				{
					cameraTransform.position = cameraPos;
				}
			}
		}
	}
    
	public virtual void OnMouseUp()
	{
		this.isMouseDown = false;
	}
}
