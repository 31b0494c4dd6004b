/*
 * A static switch that blocks input while loading. On shows the single instance's object, whose
 * OnGUI draws a transparent full-screen box, locks UIManager input and sets the loading flag; Off
 * reverses all three. Awake registers the instance and Start caches UIManager, so On and Off need
 * both to have run first.
 */
using UnityEngine;
using System;

[Serializable]
public class LoadingShield : MonoBehaviour {

	//singleton
	private static LoadingShield instance;
	
	// 화면 사이즈 만큼 입력차단(스페셜 윈도우 2.0용 표지판)
	private Rect screenRect;
	private GameObject _gameObject;
	
	// 캐싱
	private static UIManager _uiManager;
	private static ToughToMouseConverter _t2m;
	
	private static bool _isLoading;

	static LoadingShield() {
	}
	
	public static bool IsLoading() {
		return _isLoading;
	}
	
	public virtual void Awake () {
		if ( instance ) Debug.LogError ("this is singlton class.");
		else {
			// The rectangle is sized once from the screen in Awake, so later resolution changes do
			// not resize it.
			this.screenRect = new Rect(0,0, Screen.width, Screen.height);
			instance = this;
			_gameObject = this.gameObject;
		}
	}

	public virtual void Start()
	{
		// 캐싱
		_uiManager = UIManager.instance;
		_t2m = ToughToMouseConverter.GetInstance();
	}

	public virtual void OnGUI()
	{
		GUI.backgroundColor = Color.clear;
		GUI.Box( screenRect , string.Empty );
	}

	public static void On()
	{
		On(false);
	}

	public static void Off()
	{
		Off(false);
	}

	public static void On( bool doFade )
	{
		// A fade request returns without doing anything.
		if(doFade) return ;
		if( instance == null ) 
		{
			Debug.LogError("instance null error");
			return ;
		}
		
		instance._gameObject.active = true;
		_uiManager.LockInput();
		_isLoading = true;
	}
	
	public static void Off( bool doFade )
	{
		if( doFade ) return ;
		if( instance == null ) 
		{
			Debug.LogError("instance null error");
			return ;
		}
		
		instance._gameObject.active = false;
		_uiManager.UnlockInput();
		_isLoading = false;
	}
    
}
