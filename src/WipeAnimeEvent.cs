/*
 * Relays the wipe animation's two completion points as "WipeEvent" broadcasts for WipeController.
 */
using UnityEngine;
using System;
		
[Serializable]
public class WipeAnimeEvent : MonoBehaviour
{
	public virtual void OnComplete()
	{
		EventDispatcher.dispatchEvent<string>("WipeEvent","OnComplete");
	}

	public virtual void OffComplete()
	{
		EventDispatcher.dispatchEvent<string>("WipeEvent","OffComplete");
	}
}
