// DecoInfo Button Test Scnece
using UnityEngine;

/// <summary>
/// Test harness whose three buttons switch objA, objB and objC together to NORMAL, PLACE_ENABLE or
/// PLASE_DISABLE. All three fields must be assigned before a click.
/// </summary>
public class MapDecorationSceneTest : MonoBehaviour
{
	
	public MapDecorationComponent objA;
	public MapDecorationComponent objB;
	public MapDecorationComponent objC;
	//--表示機能----
	public virtual void OnGUI()
	{
		// The buttons stack in a 200-pixel-wide strip on the left edge that spans the screen
		// height, and each button is at least 50 pixels tall.
		GUILayout.BeginArea(new Rect(0,0,200,Screen.height));

		if (GUILayout.Button("Normal", GUILayout.MinHeight(50))) {
			objA.SetMode(MapDecorationObjectMode.NORMAL);
			objB.SetMode(MapDecorationObjectMode.NORMAL);
			objC.SetMode(MapDecorationObjectMode.NORMAL);
		}
		
		if (GUILayout.Button("Enable", GUILayout.MinHeight(50))) {
			objA.SetMode(MapDecorationObjectMode.PLACE_ENABLE);
			objB.SetMode(MapDecorationObjectMode.PLACE_ENABLE);
			objC.SetMode(MapDecorationObjectMode.PLACE_ENABLE);
		}
			
		if (GUILayout.Button("Disable", GUILayout.MinHeight(50))) {
			objA.SetMode(MapDecorationObjectMode.PLASE_DISABLE);
			objB.SetMode(MapDecorationObjectMode.PLASE_DISABLE);
			objC.SetMode(MapDecorationObjectMode.PLASE_DISABLE);
		}
		GUILayout.EndArea();
	}
}
