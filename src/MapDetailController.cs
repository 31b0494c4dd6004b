/*
 * Each handler plays the select sound, then dispatches ButtonTapEvent with "Retire" or "Speedup"
 * naming the tapped button.
 */
using UnityEngine;

public class MapDetailController : MonoBehaviour
{

	public virtual void RetireButtonTap()
	{
		SoundManager.SE("select");
		EventDispatcher.dispatchEvent<string>("ButtonTapEvent", "Retire");
		
	}
	
	public virtual void SpeedupButtonTap()
	{
		SoundManager.SE("select");
		EventDispatcher.dispatchEvent<string>("ButtonTapEvent", "Speedup");
	}
}
