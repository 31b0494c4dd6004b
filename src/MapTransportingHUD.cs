/*
 * Draws a 100-pixel "Start" button at top-left; clicking sends "MapTransporting" to the
 * controller's GameObject.
 */
using UnityEngine;

[System.Serializable]
public class MapTransportingHUD : MonoBehaviour
{
	public MapTransportingController mapTransportingController;
	
	public virtual void OnGUI()
	{
		if (GUI.Button(new Rect(0, 0, 100, 100), "Start")) {
			mapTransportingController.SendMessage("MapTransporting");
		}
	}
}
