/*
 * Draws yellow diamond gizmos to check how many diamond-shaped grid tiles an object covers: one, a
 * block of four, or a block of nine, based on gridSize. Start removes the component outside the
 * Windows and macOS editors. Each tile spans 2*size.x by 2*size.y around its centre.
 */
using UnityEngine;

[System.Serializable]
public class GridLayoutChecker : MonoBehaviour {
	
	public GridSizeType gridSize;
	
	public GridLayoutChecker()
	{
		this.gridSize = GridSizeType.ONE;
	}
	
	public virtual void Start()
	{
		if( !( Application.platform == RuntimePlatform.WindowsEditor  || 
			 Application.platform == RuntimePlatform.OSXEditor ) )
			Object.Destroy( this );
	}
	
	// 그리드 체크용 기즈모 사이즈 체크용 
	public virtual void OnDrawGizmos(){
		var size = MapUtil.ONE_BLOCK;

		switch( this.gridSize )
		{
			case GridSizeType.ONE	:
				drawGridGizmos( transform.position );
				break;
			case GridSizeType.TWO	:
				drawGridGizmos( transform.position );
				// Neighbouring tiles are offset by half a width and half a height, so centres at
				// (0,0), (±x,y) and (0,2y) form a two-by-two diamond.
				drawGridGizmos( transform.position + new Vector3( size.x, size.y ) );
				drawGridGizmos( transform.position + new Vector3( -size.x, size.y ) );
				drawGridGizmos( transform.position +  new Vector3( 0, size.y * 2 ) );
				break;
			case GridSizeType.THREE	:
				drawGridGizmos( transform.position );
				drawGridGizmos( transform.position + new Vector3( size.x, size.y ) );
				drawGridGizmos( transform.position + new Vector3( -size.x, size.y ) );

				drawGridGizmos( transform.position +  new Vector3( 0, size.y * 2 ) );
				// The nine centres form rows of 1, 2, 3, 2 and 1 tiles at heights 0 to 4*size.y,
				// making a three-by-three diamond.
				drawGridGizmos( transform.position +  new Vector3( -size.x*2, size.y *2 ) );
				drawGridGizmos( transform.position +  new Vector3( size.x*2, size.y *2 ) );
				
				drawGridGizmos( transform.position +  new Vector3( -size.x*1, size.y *3 ) );
				drawGridGizmos( transform.position +  new Vector3( size.x *1, size.y *3 ) );
				
				drawGridGizmos( transform.position +  new Vector3( size.x *0, size.y *4 ) );
				break;
		}
	}
	
	private void drawGridGizmos( Vector3 p ){
		Vector2 size = MapUtil.ONE_BLOCK;

		// Vertices sit size.x left and right and size.y above and below the centre. Converting
		// through Vector2 drops p.z, so the gizmo is drawn at z = 0.
		Vector3 top 	= new Vector2( 0, size.y ) + (Vector2)p;
		Vector3 right 	= new Vector2( size.x, 0 ) + (Vector2)p;
		Vector3 bottom 	= new Vector2( 0, -size.y ) + (Vector2)p;
		Vector3 left 	= new Vector2( -size.x, 0 ) + (Vector2)p;
		// Diamond
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine( top, right );
		Gizmos.DrawLine( right, bottom );
		Gizmos.DrawLine( bottom, left );
		Gizmos.DrawLine( left, top );
		
		// The magenta cross marks the tile's two diagonals.
		Gizmos.color = Color.magenta;
		Gizmos.DrawLine( top, bottom );
		Gizmos.DrawLine( left, right );
	}

}
