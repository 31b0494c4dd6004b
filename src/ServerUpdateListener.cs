/*
 * Turns server and native events from EventDispatcher into update models, applies them, forwards
 * them to observers and shows them as news or info. It also handles lost connections. A disconnect
 * with value 0 waits three seconds, reconnects the socket and logs in again with stored
 * credentials. Other disconnects, failed connects and same-account logins open a ServerError alert
 * whose OK returns to the login scene. Listeners are added in OnEnable and removed in OnDisable;
 * socketReady is only listened for during a reconnect.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang;


[Serializable]
public class ServerUpdateListener : MonoObserver {
	
	// Singleton
	private static ServerUpdateListener instance;
	public static ServerUpdateListener getInstance() { return instance; }

	private static string SAME_USER_LOGIN = 
		"Someone has logged in with the same account. Please log-in again.";

	private static string DISCONNECTED_FROM_SERVER = 
		"We are unable to connect to the server at this time. Please log-in again.";
	
	public override void Awake(){
		
		base.Awake();
		
		// A second instance only warns and then replaces the stored one, so getInstance returns
		// the latest.
		if( instance ) Debug.LogWarning("this class is Singleton. use getInstance");
		ServerUpdateListener.instance = this;
	}
	
	public virtual void Start(){
	}
	
	public virtual void CheckNetwork()
	{
	}

	public virtual void OnEnable(){
		// Handlers are named by string, so these names must match the public methods below
		// exactly.
		EventDispatcher.addEventListener(  "update", this, "onServerUpdate" );
		EventDispatcher.addEventListener(  "disconnect", this, "onDisconnect" );
		EventDispatcher.addEventListener(  "connectFailed", this, "onConnectFailed" );
		
		EventDispatcher.addEventListener(  "purchaseCompleted", this, "onPurchaseCompleted" );
		EventDispatcher.addEventListener(  "cashAdded", this, "onCashAdded" );
	}

	public virtual void OnDisable(){
		EventDispatcher.removeEventListener(  "update", this, "onServerUpdate" );
		EventDispatcher.removeEventListener(  "disconnect", this, "onDisconnect" );
		EventDispatcher.removeEventListener(  "connectFailed", this, "onConnectFailed" );
		
		EventDispatcher.removeEventListener(  "purchaseCompleted", this, "onPurchaseCompleted" );
		EventDispatcher.removeEventListener(  "cashAdded", this, "onCashAdded" );
	}
		
    public virtual void onServerUpdate( Hashtable val )
    {
    	Debug.LogWarning( "onUpdate: " + JSON.JsonEncode( val ) );
    	
    	// Create update model.
    	// 서버 업데이터를 모델로 생성 + 전처리
		UpdateModel.BaseUpdate updateModel = UpdateModel.Create( val );
		
		// 모델 업데이트
		updateModel.ModelUpdate();
		
		// Send message
		SendMessageObserver( updateModel.msgFunction, updateModel );

		// 전처리 이후에 뉴스 처리
		if( updateModel.showMode == UpdateModel.ShowMode.NEWS )
		{
			GameModels.user.AddNotification( updateModel );
			UIUpdateManager.Common();
			Debug.Log("news came");
		}
		else if( updateModel.showMode == UpdateModel.ShowMode.INFO )
		{
			UIUpdateManager.InfoAdd( updateModel );	
			Debug.Log("info came");
		}

		// Same user login.
		else if( updateModel.type == UpdateModel.Type.LOGOUT )
		{
			// 다른 기기에서 로그인시 알림
			this.logout( SAME_USER_LOGIN );
		}
    }
	
	public virtual void onPurchaseCompleted( int val )
	{
		// Native purchase and cash events skip ModelUpdate and always go to the notifications
		// list.
		UpdateModel.BaseUpdate updateModel = UpdateModel.NativePurchaseCompleted.Make(val);
		updateModel.type = UpdateModel.Type.NATIVE_PURCHASE_COMPLETED;
		SendMessageObserver( updateModel.msgFunction, updateModel );
		GameModels.user.AddNotification( updateModel );
		UIUpdateManager.Common();
		
		Debug.Log("onPurchaseCompleted came val:" + val);
	}
	
	public virtual void onCashAdded( int val )
	{
		UpdateModel.BaseUpdate updateModel = UpdateModel.NativeCashAdded.Make(val);
		updateModel.type = UpdateModel.Type.NATIVE_CASH_ADDED;
		SendMessageObserver( updateModel.msgFunction, updateModel );
		GameModels.user.AddNotification( updateModel );
		UIUpdateManager.Common();
		
		Debug.Log("onCashAdded came val:" + val);
	}

	public virtual void onDisconnect( object val )
	{
		//== 소켓 재접속 메커니즘
		Debug.LogWarning( "disconnected from server" );
		Debug.LogWarning("==============================================");
		LoadingShield.Off();
		// ignore if is initializing.
		if( LoginSceneController.IsInitializing() ) return;
		if( WipeController.GetWipeingFlag() )
			this.logout( DISCONNECTED_FROM_SERVER );
		//  3초 정도 기다렸다가 재 접속처리 요청
		else if( object.Equals( val, 0 ) )
		{
			StartCoroutine("reInit");
		}
		else
			this.logout( DISCONNECTED_FROM_SERVER );
	}

	public virtual IEnumerator reInit()
	{
		// The shield stays up until the login callback or onConnectFailed turns it off.
		LoadingShield.On();
		
		// n초 기달리기
		yield return new WaitForSeconds( 3 );

		// 소켓 초기화
		EventDispatcher.addEventListener(  "socketReady", this, "onSocketReady" );
		GameServer.init();
	}
	
	// 재접속 처리 : 소켓 초기화됨
	public virtual void onSocketReady( object val )
	{
		// Removed first so a later socketReady does not start a second login.
		EventDispatcher.removeEventListener(  "socketReady", this, "onSocketReady" );

		this.login();
	}
	
	// 로컬에 저장된 id와 pass를 가져와서 로그인
	private void login() {
		string login = AuthModel.GetLogin();
		string password = AuthModel.GetPassword();
		
		GameModels.auth.CallLogin( login, password, new HashtableCallable(delegate(Hashtable data) {
			// The shield comes down whether login succeeds or fails; a failed re-login only logs
			// and stays on the current scene.
			LoadingShield.Off();

			if( ServerModel.CheckStatus( data ) )
			{
				Debug.Log("successed re login.");
			}
			else
			{
				Debug.Log( DISCONNECTED_FROM_SERVER );
			}
		}));
	}
	
	// 로그아웃 처리
	private void logout( string msg )
	{
		// The alert calls back into this object: AlertOk closes every alert and returns to login,
		// while AlertYes and AlertNo do nothing.
		AlertController
		.GetInstance()
		.OpenAlert( 
					"ServerError", 
					this, 
					new Hash() { {"message", msg} } 
				);
	}
	
	public virtual void AlertOk( Hashtable alert )
	{
		AlertController.GetInstance().CloseAllAlert();
		SceneController.BackToLogin();
	}
    public virtual void AlertNo( Hashtable alert ){}
    public virtual void AlertYes( Hashtable alert ){}
	
	public virtual void onConnectFailed( object val )
	{
		LoadingShield.Off();
		//리트라이 제거 이벤트 제거.
		EventDispatcher.removeEventListener(  "socketReady", this, "onSocketReady" );
		// Checked after cleanup, so the shield and the pending socketReady listener are cleared
		// even during initialization.
		if( LoginSceneController.IsInitializing() ) return;
		this.logout( DISCONNECTED_FROM_SERVER );
	}
}
