/*
 * Runs the confirm and error alerts for unlocking or buying a truck with cash or coin. Each
 * opening method stores the vehicle and price, then keeps the Hashtable that OpenAlert returns.
 * AlertYes, AlertNo and AlertOk compare each stored table's "id" with the tapped alert's id to
 * learn which dialog answered. A confirmed unlock calls CallOpen and dispatches TruckStoreUpdate.
 * A confirmed purchase goes through CommonCallBuy, which dispatches TruckStoreCloseUpdate on
 * success. Too little cash opens a cash error that leads to the cash store; too few coins opens a
 * coin error.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class TruckStoreAlertController : MonoBehaviour
{
  /// <summary>
  /// The vehicle from the latest UnlockCash, UseCash or UseCoin call; AlertYes and CommonCallBuy
  /// read it, so one of those must run before a dialog is confirmed.
  /// </summary>
  private VehicleModel.MasterVehicle vehicle;
  /// <summary>
  /// Each table holds what OpenAlert returned for one dialog kind; only its "id" entry is compared,
  /// and it stays set after the dialog closes.
  /// </summary>
  private Hashtable unlockCashCautionData;
  private Hashtable unlockCashErrorData;
  private Hashtable coinCautionData;
  private Hashtable coinErrorData;
  private Hashtable cashCautionData;
  private Hashtable cashErrorData;
  private Hashtable serverErrorData;
  private int coin;
  /// <summary>
  /// The unlock check in AlertYes reads cash; the buy checks read vehicle.cash and vehicle.coin
  /// instead.
  /// </summary>
  private int cash;
  private GasCashController gasCashController;
  
  public void Awake(){
	  gasCashController = GasCashController.GetInstance();
  }
  
  public void UnlockCash(VehicleModel.MasterVehicle vehicle){
		this.vehicle=vehicle;
		// Unlocking is priced by cash_to_open, not by the purchase price in vehicle.cash.
		cash=vehicle.cash_to_open;
		Hashtable _data =  new Hashtable(){
			{"message", WordManager.W87[GameModels.user.Language()]},
			{"cash", cash},
		};
		unlockCashCautionData = AlertController.GetInstance().OpenAlert("CashCaution",this,_data);
  }
  
  public void UseCash(VehicleModel.MasterVehicle vehicle){
	  	this.vehicle=vehicle;
		cash=vehicle.cash;
		Hashtable _data = new Hashtable(){
			{"message", WordManager.W86[GameModels.user.Language()]},
			{"cash", cash},
		};
		cashCautionData = AlertController.GetInstance().OpenAlert("CashCaution",this,_data);
  }
  
  public void UseCoin(VehicleModel.MasterVehicle vehicle){
	  	this.vehicle=vehicle;
		coin=vehicle.coin;
		Hashtable _data = new Hashtable(){
			{"message", WordManager.W86[GameModels.user.Language()]},
			{"coin", coin},
		};
		coinCautionData = AlertController.GetInstance().OpenAlert("CoinCaution",this,_data);
  }
  
  public void CoinError(VehicleModel.MasterVehicle vehicle){
		Hashtable _data = new Hashtable(){
		  	{"message", WordManager.W27[GameModels.user.Language()]},
			};
			coinErrorData = AlertController.GetInstance().OpenAlert("CoinError",this,_data);
  }
	
  public void AlertNo(Hashtable alert){
		// Declining any of these dialogs closes every alert, not just the one tapped.
		if(unlockCashCautionData!=null && Equals(unlockCashCautionData["id"], alert["id"]))AlertController.GetInstance().CloseAllAlert();
		if(unlockCashErrorData!=null && Equals(unlockCashErrorData["id"], alert["id"]))AlertController.GetInstance().CloseAllAlert();
		if(cashCautionData!=null && Equals(cashCautionData["id"], alert["id"]))AlertController.GetInstance().CloseAllAlert();
		if(cashErrorData!=null && Equals(cashErrorData["id"], alert["id"]))AlertController.GetInstance().CloseAllAlert();
	  if(coinCautionData!=null && Equals(coinCautionData["id"], alert["id"]))AlertController.GetInstance().CloseAllAlert();
  }
  
  public void AlertYes(Hashtable alert){
      Hashtable _data;
      if (unlockCashCautionData!=null && Equals(unlockCashCautionData["id"], alert["id"])){
        if(GameModels.user.CheckCash (cash)){
        	// Runs after the server answers; it uses CloseAlert where the buy callback uses
        	// CloseAllAlert.
        	Action<Hashtable> successCallback = delegate(Hashtable data) {
        		AlertController.GetInstance().CloseAlert();
        		// An error opens the server's message as the buy path does; a timeout shows none.
        		if(Equals(data["status"], "error")){
        			if(!Equals(data["error"], "RequestTimeout"))
        				serverErrorData = AlertController.GetInstance().OpenAlert("ServerError",this,new Hashtable(){{"message", data["message"]}});
        			return;
        		}
    		  	// TruckStoreController answers this by reloading the vehicle list and passing this
    		  	// vehicle as the unlocked one.
    		  	EventDispatcher.dispatchEvent<VehicleModel.MasterVehicle>("TruckStoreUpdate", vehicle);				
        	};
        	GameModels.vehicle.CallOpen(vehicle.id, new CallableAction<Hashtable>(successCallback));
        }else{
          //キャッシュ足りないエラー
          _data = new Hashtable(){
            {"message", WordManager.W28[GameModels.user.Language()]},
          };
          unlockCashErrorData = AlertController.GetInstance().OpenAlert("CashError",this,_data);
        }
      }
      // Confirming the cash shortage error closes all alerts and opens the cash store.
      if(unlockCashErrorData!=null && Equals(unlockCashErrorData["id"], alert["id"])){
      		AlertController.GetInstance().CloseAllAlert();
      		gasCashController.CashStoreButtonTap();
      }
      if (cashCautionData!=null && Equals(cashCautionData["id"], alert["id"])){
        // The purchase check reads vehicle.cash, the same value UseCash stored in cash.
        if(GameModels.user.CheckCash (vehicle.cash)){
        	CommonCallBuy();
        }else{
          //キャッシュ足りないエラー
          _data = new Hashtable(){
            {"message", WordManager.W28[GameModels.user.Language()]},
          };
          cashErrorData = AlertController.GetInstance().OpenAlert("CashError",this,_data);
        }
      }
      
      if(cashErrorData!=null && Equals(cashErrorData["id"], alert["id"])){
      		AlertController.GetInstance().CloseAllAlert();
      		gasCashController.CashStoreButtonTap();
      }
      
      // A coin shortage opens CoinError, which is answered through AlertOk rather than AlertYes.
      if (coinCautionData!=null && Equals(coinCautionData["id"], alert["id"])){
        if(GameModels.user.CheckCoin(vehicle.coin)){
        	CommonCallBuy();
        }else{
          //コイン足りないエラー
          CoinError(vehicle);
        }
      }
  }
  
  /// <summary>
  /// Handles the single-button alerts: the coin shortage and server errors both just close every
  /// alert.
  /// </summary>
  public void AlertOk(Hashtable alert){
      if(coinErrorData!=null && Equals(coinErrorData["id"], alert["id"])){
        AlertController.GetInstance().CloseAllAlert();
      }
      
      if(serverErrorData!=null && Equals(serverErrorData["id"], alert["id"])){
        AlertController.GetInstance().CloseAllAlert();
      }
  }
  
  public void CommonCallBuy(){
    
    // Every reply closes all alerts first. A RequestTimeout error then shows nothing, another
    // error shows the server's message, and success makes TruckStoreController close the store and
    // refresh the garage.
    Action<Hashtable> successCallback = delegate(Hashtable data) {
    	AlertController.GetInstance().CloseAllAlert();
    	if(Equals(data["status"], "error")){
      		if(Equals(data["error"], "RequestTimeout"))return;
        	Hashtable _data = new Hashtable(){
          		{"message", data["message"]},
        	};
        	serverErrorData = AlertController.GetInstance().OpenAlert("ServerError",this,_data);
      	}else{
      		EventDispatcher.dispatchEvent<bool>("TruckStoreCloseUpdate", true);
      	}
    };
    // Uses the vehicle stored by UseCash or UseCoin.
    GameModels.vehicle.CallBuy(vehicle.id, new CallableAction<Hashtable>(successCallback));
    
  }
  
	public void Main(){}
}
