/*
 * Asks the player to confirm selling a truck and sells it on yes. Sale stores the truck, works out
 * the refund and opens a CoinCaution alert. AlertYes and AlertNo act only when the answered
 * alert's id equals that stored alert's id, and a finished sale broadcasts GarageUpdate with the
 * Vehicle, which GarageController treats as a sell.
 */
using System;
using System.Collections;
using UnityEngine;

using static VehicleModel;

[System.Serializable]
public class GarageAlertController : MonoBehaviour {
	private Vehicle vehicle;
	private MasterVehicle masterVehicle;
	private Hashtable coinCautionData;
	private int coin;
	private int cash;
	
	public GarageAlertController () {}
	
	public virtual void Awake () {}
	
	public virtual void Sale ( Vehicle vehicle, MasterVehicle masterVehicle ) {
		this.vehicle = vehicle;
		this.masterVehicle = masterVehicle;
		// The refund is half the master price, rounded down; if the coin half is zero, as for coin
		// 0 and cash 50, the cash half (25) goes in the coin field instead.
		this.coin = (int)Mathf.Floor(masterVehicle.coin/2);
		this.cash = (int)Mathf.Floor(masterVehicle.cash/2);
		if ( this.coin <= 0 ) this.coin = this.cash;
		Hashtable hash = new Hashtable();
			hash.Add( "message", WordManager.W42[GameModels.user.Language()] );
			hash.Add( "coin", this.coin );
		this.coinCautionData = AlertController.GetInstance().OpenAlert( "CoinCaution", this, hash );
	}
	
	public virtual void AlertNo ( Hashtable alert ) {
		if ( this.coinCautionData != null && object.Equals( this.coinCautionData["id"], alert["id"] ) ) {
			AlertController.GetInstance().CloseAllAlert();
		}
	}
	
	public virtual void AlertYes ( Hashtable alert ) {
		if ( this.coinCautionData != null && object.Equals( this.coinCautionData["id"], alert["id"] ) ) {
			GameModels.vehicle.CallSell( this.vehicle.id, new HashtableCallable(delegate ( Hashtable data ) {
				AlertController.GetInstance().CloseAlert();
				EventDispatcher.dispatchEvent( "GarageUpdate", this.vehicle );
			}));
		}
	}
	
	public virtual void AlertOk ( Hashtable alert ) {}
		
	public virtual void Main () {}
}
