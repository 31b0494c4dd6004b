/*
 * Runs a screen wipe through one shared instance. On shows the input shield and plays the wipe-in
 * animation. Off plays the wipe-out only after wipe-in has reported "OnComplete"; otherwise
 * offExeFlag makes that report start it later. "OffComplete" resets all flags through Format.
 */
using UnityEngine;
using System;

[Serializable]
public class WipeController : MonoBehaviour
{
	public Transform	shield;
	public Transform	wipe;
	
	bool				wipeingFlag;
	bool				onCompleteFlag;
	bool				offExeFlag;
	
	private static WipeController	instance	= null;
	
	public static WipeController GetInstance()
	{
		return instance;
	}
	
	public virtual void Awake()
	{
		// Only the first instance is kept; later ones still register for "WipeEvent" in Start.
		if( ! instance )
		{
			instance = this;
			shield.gameObject.active = false;
		}
	}
	
	public virtual void Start()
	{
		EventDispatcher.addEventListener("WipeEvent",this,"WipeEvent");
	}
	
	public virtual void OnDestroy()
	{
		EventDispatcher.removeEventListener("WipeEvent",this,"WipeEvent");
	}
	
	public virtual void Format()
	{
		onCompleteFlag	= false;
		wipeingFlag		= false;
		offExeFlag		= false;
	}
	
	public virtual void WipeEvent( string type )
	{
		switch( type )
		{
			case "OnComplete":
				onCompleteFlag = true;
				// This runs an Off that was requested while the wipe-in was still playing.
				if( offExeFlag )
					WipeOff();
				break;
			case "OffComplete":
				Format();
				break;
		}
	}
	
	public static void On()
	{
		if( ! instance ) return;
		
		instance.WipeOn();
	}
	
	public virtual void WipeOn()
	{
		SoundManager.SE("switch_screen");
		wipeingFlag		= true;
		onCompleteFlag	= false;
		shield.gameObject.active	= true;
		AnimeUtil.Play(wipe.gameObject,"WipeOnAnime");
	}
	
	public static void Off()
	{
		if( ! instance ) return;
		
		instance.WipeOff();
	}
	
	public virtual void WipeOff()
	{
		offExeFlag = true;
		if( onCompleteFlag )
		{
			AnimeUtil.Play(wipe.gameObject,"WipeOffAnime");
			// The shield is hidden as the wipe-out starts, not when it finishes.
			shield.gameObject.active = false;
		}
	}
	
	public static bool GetWipeingFlag()
	{
		return ( instance ) ? instance.wipeingFlag : false;
	}
}
