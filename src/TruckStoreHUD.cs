/*
 * Draws a 100×100 Start button at the top left that runs the store controller's Slide coroutine,
 * toggling the panel.
 */
using UnityEngine;
using System;

[Serializable]
public class TruckStoreHUD : MonoBehaviour
{
	public TruckStoreController truckStoreController;
  public void OnGUI () {
     if (GUI.Button (new Rect (0, 0, 100, 100), "Start")){
       truckStoreController.StartCoroutine(truckStoreController.Slide());
		 }
	}
	public void Main(){}
}
