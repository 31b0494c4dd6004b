/*
 * Draws a 100-pixel "Start" button that sends "MapWIP" to the controller's GameObject when
 * clicked.
 */
using UnityEngine;

[System.Serializable]
public class MapWIPHUD : MonoBehaviour
{
	public MapWIPController mapWIPController;
	
	public virtual void OnGUI()
	{
		if (GUI.Button(new Rect(0, 0, 100, 100), "Start")) {
			mapWIPController.SendMessage("MapWIP");
		}
	}
}
